/*
 * A MultiPartEnvelope with a single part, so it counts down one timeout and raises Elapsed when it
 * passes; a timeout of zero leaves it inactive.
 */
using Microsoft.Xna.Framework;

namespace Junction.Library
{
    /// <summary>
    /// Class to handle a timer
    /// </summary>
    public class Timer : MultiPartEnvelope
    {

        public Timer(float TimeoutMS)
        {
            this.Reset(new float[] { TimeoutMS });
        }

        public Timer() 
            : this(0f)
        {
        }

        public void Reset(float TimeoutMS)
        {
            this.Reset(new float[] { TimeoutMS });
        }

        public void Add(float TimeoutMS) {
            // While running, Add extends the one deadline in place: a 1000 ms timer at 400 ms
            // elapsed given Add(500) ends at 1500 ms, 1100 ms away. Once stopped, it starts afresh
            // with just the new timeout.
            if (this.IsActive) { this.Parts[0] += TimeoutMS; _TotalMS = Duration; } else { this.Reset(new float[] { TimeoutMS }); }
        }

    }
}
