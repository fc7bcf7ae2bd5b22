/*
 * Envelope is a Timer under another name: both constructors forward to Timer's and it adds no
 * behaviour.
 */
using Junction.Library;
using Microsoft.Xna.Framework;

namespace Junction
{
    public class Envelope : Timer
    {
        public Envelope()
            : base()
        {

        }

        public Envelope(float TotalMS)
            : base(TotalMS)
        {

        }
    }
}
