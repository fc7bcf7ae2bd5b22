/*
 * Tracks elapsed time through a sequence of consecutive parts, reporting which part is current and
 * how far through it the clock is, and raising Elapsed when the last part ends. Reset(float[])
 * turns per-part lengths into cumulative end times. Update advances the clock and the part index
 * against those end times. A looped envelope restarts itself from zero after firing. Timer builds
 * on this class as a one-part envelope.
 */
using Microsoft.Xna.Framework;
using Junction.Library.Intefaces;

namespace Junction.Library
{
    /// <summary>
    /// Class to handle periodic (looped) messages
    /// </summary>
    public class MultiPartEnvelope : ITimer
    {
        #region MEMBERS
        // internals
        private float _ElapsedMS;
        protected float _TotalMS;
        private float _Fraction;
        private bool _IsActive;
        public delegate void ElapsedEventHandler();
        public event ElapsedEventHandler Elapsed;
        public bool IsLooped { get; set; }

        /// <summary>
        /// Holds cumulative end times, not lengths: lengths {100, 50, 200} are stored as {100, 150,
        /// 350}.
        /// </summary>
        public float[] Parts;

        public int PartIdx;
        #endregion

        #region PROPS
        public float ElapsedMS
        {
            get { return _ElapsedMS; }
        }

        public float TotalMS
        {
            get { return _TotalMS; }
        }

        public float Fraction
        {
            get { return _Fraction; }
        }

        public bool IsActive {
            get { return _IsActive; }
            set { _IsActive = value; }
        }

        #endregion

        #region METHODS

        public MultiPartEnvelope()
        {
        }
        public MultiPartEnvelope(float[] pts)
        {
            Reset(pts);
        }

        /// <summary>
        /// Expects Parts to be assigned, which the parameterless constructor does not do. An empty
        /// array or a zero total leaves the envelope inactive, so Update then does nothing.
        /// </summary>
        public void Reset()
        {
            this.PartIdx = 0;
            _ElapsedMS = 0f;
            _Fraction = 0f;
            if (Parts.Length > 0)
            {
                _TotalMS = Parts[Parts.Length - 1];
            }
            else
            {
                _TotalMS = 0f;
            }
            _IsActive = _TotalMS > 0f;
        }
        
        public void Reset(float[] pts)
        {
            float total = 0f;
            Parts = new float[pts.Length];
            for(int i = 0;i < pts.Length; i++)
            {
                total += pts[i];
                Parts[i] = total;
            }
            Reset();
        }

        public float Duration
        {
            // Throws on an empty Parts array.
            get { return Parts[Parts.Length - 1]; }
        }
        public virtual void Update(float ElapsedFrameMS)
        {
            if (!_IsActive) return ;
            _ElapsedMS += ElapsedFrameMS;
            // Advances past every boundary reached this frame, so a large step may skip whole
            // parts.
            while (PartIdx < Parts.Length && _ElapsedMS >= Parts[PartIdx])
            {
                PartIdx++;
            }
            // Elapsed fires after Fraction is 1 and IsActive already reflects IsLooped; for a
            // looped envelope Reset then zeroes the clock, dropping any time past the end.
            if (PartIdx >= Parts.Length)
            {
                _Fraction = 1f;
                _IsActive = IsLooped;
                if (Elapsed != null) Elapsed();
                if (IsLooped) Reset();
            }
            else
            {
                if (PartIdx == 0)
                {
                    _Fraction = _ElapsedMS / Parts[0];
                }
                else
                {
                    // The loop leaves Parts[PartIdx-1] <= elapsed < Parts[PartIdx]. With {100,
                    // 150, 350} and 120 ms elapsed, PartIdx is 1 and Fraction is
                    // (120-100)/(150-100) = 0.4.
                    _Fraction = (_ElapsedMS - Parts[PartIdx - 1]) / (Parts[PartIdx] - Parts[PartIdx - 1]);
                }
            }
        }

        /// <summary>
        /// Jumps the clock to the end and runs one zero-length step, so Elapsed fires and a looped
        /// envelope restarts; an inactive envelope is left untouched.
        /// </summary>
        public void Complete()
        {
            if (!_IsActive) return;
            _ElapsedMS = _TotalMS;
            Update(0f);
        }

        public void Update(GameTime gameTime)
        {
            Update((float)gameTime.ElapsedGameTime.TotalMilliseconds);
        }
        public void Update(Junction.Utils.TimeController MyGameTime)
        {
            Update(MyGameTime.ElapsedMS);
        }

        /// <summary>
        /// Only drops event subscribers; the envelope itself can still be reset and updated.
        /// </summary>
        public void Dispose()
        {
            Elapsed = null;
        }
        #endregion
    }
}
