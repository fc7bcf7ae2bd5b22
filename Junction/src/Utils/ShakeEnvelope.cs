using System;
using Microsoft.Xna.Framework;

namespace Junction.Utils
{

    /// <summary>
    /// ShakeEnvelope is used to control the amount of pseudo-earthquake keyframe time-delta motion to get a shake effect during game events.
    /// </summary>

    public class ShakeEnvelope : Envelope
    {
        /// <summary>
        /// Scales the caller's magnitude factor. A factor of 2 gives a shake magnitude of 0.1.
        /// </summary>
        private const float SHAKE_MAGNITUDE_FACTOR = 0.05f;
        Vector3 _ShakeOffset = Vector3.Zero;
        /// <summary>
        /// Set by the constructor, Reset or Add.
        /// </summary>
        float _ShakeMagnitude = 0.02f;

        System.Random _Random = new System.Random();

        public ShakeEnvelope(float DurationMS, float MagnitudeFactor)
        {
            _Random = new System.Random(MyUtils.RndSeed());
            Reset(DurationMS, MagnitudeFactor);
        }

        /// <summary>
        /// Used to get the random offset (x,y,z) in 3D co-ords that you can apply to anything
        /// </summary>
        public Vector3 ShakeOffset { get { return _ShakeOffset; } }

        public void Reset(float DurationMS, float MagnitudeFactor)
        {
            Reset(DurationMS);
            _ShakeMagnitude = MagnitudeFactor * SHAKE_MAGNITUDE_FACTOR;
        }

        public void Add(float DurationMS, float MagnitudeFactor)
        {
            Add(DurationMS);
            // The new factor replaces the current magnitude rather than adding to it.
            _ShakeMagnitude = MagnitudeFactor * SHAKE_MAGNITUDE_FACTOR;
        }

        public override void Update(float ElapsedMS)
        {
            if (IsActive)
            {
                // The offset uses Fraction from before this frame's time step, and the factor 1 -
                // Fraction² shrinks it. At Fraction 0.5 it is 0.75 of the magnitude, and at 1 it
                // is 0.
                _ShakeOffset = MyUtils.RndV3(_Random) * (1f - Fraction*Fraction) * _ShakeMagnitude;
                base.Update(ElapsedMS);

                // Once the envelope ends, the offset is zeroed so the last random shake is not
                // left applied.
                if (!IsActive)
                {
                    _ShakeOffset = Vector3.Zero;
                }
            }
        }
    }
}
