/*
 * Measures frame rate and managed memory in windows of about two seconds, refreshing the Rate and
 * Mem strings once each window ends.
 */
using System;
using Microsoft.Xna.Framework;

namespace Junction.Utils
{
    public class FPSCounter
    {

        private const float MAX_MS = 2000;
        public string Rate { get { return _Rate; } }
        public string Mem { get { return _Mem; } }

        private float _MS = MAX_MS;
        private float _frames = 0;
        public string _Rate = "";
        public string _Mem = "";
        public string _TS = "";

        public FPSCounter()
        {
        }

        public void Update(GameTime gameTime)
        {
            _MS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            _frames++;
            // The window is taken as exactly MAX_MS even when the countdown overshoots: 120 frames
            // gives Rate "60" and 121 frames gives "60.5". Rate stays empty until the first window
            // closes.
            if (this._MS < 0)
            {
                _Rate = (Math.Round(_frames / MAX_MS * 1000f, 2).ToString());
                _MS = MAX_MS; 
                _frames = 0;
                // GetTotalMemory(false) reports current managed heap use without forcing a
                // collection; dividing by 1024 gives whole kilobytes.
                long memoryKB = GC.GetTotalMemory(false) / 1024;
                _Mem = memoryKB.ToString();
            }
        }
    }
}
