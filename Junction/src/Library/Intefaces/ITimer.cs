/*
 * Declares a timer with a Duration that is advanced by elapsed milliseconds, a GameTime or a
 * TimeController, reports elapsed, total and fractional progress, can be looped, deactivated,
 * reset or completed, and raises Elapsed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Junction.Utils;

namespace Junction.Library.Intefaces
{
    //------------------------------------------------------------------------------------
    public interface ITimer
    {
        //------------------------------------------------------------------------------------
        bool IsLooped { get; set; }
        float ElapsedMS { get; }
        float TotalMS { get; }
        float Fraction { get; }
        bool IsActive { get; set; }
        float Duration { get; }
        /// <summary>
        /// Handlers use the delegate type nested in MultiPartEnvelope.
        /// </summary>
        event MultiPartEnvelope.ElapsedEventHandler Elapsed;
        void Reset();
        void Reset(float[] pts);
        void Update(float ElapsedMS);
        void Complete();
        void Update(GameTime gameTime);
        void Update(TimeController MyGameTime);
        //------------------------------------------------------------------------------------
    }
}
