/*
 * Runs a timed envelope that carries both pitch and volume from their start values toward their
 * end values. Each Update advances the base Envelope and then recomputes the current pitch and
 * volume from its Fraction.
 */
using Junction.Utils;

namespace Junction.Audio {
    public class SoundEnvelope : Envelope {
        
        private float _PitchStart;
        private float _PitchEnd;
        private float _PitchCurrent;
        private float _VolumeStart;
        private float _VolumeEnd;
        private float _VolumeCurrent;

        public float PitchStart { get { return _PitchStart; } }
        public float PitchEnd { get { return _PitchEnd; } }
        public float PitchCurrent { get { return _PitchCurrent; } }
        public float VolumeStart { get { return _VolumeStart; } }
        public float VolumeEnd { get { return _VolumeEnd; } }
        public float VolumeCurrent { get { return _VolumeCurrent;} }



        public SoundEnvelope() { }
        /// <summary>
        /// The parameterless constructor leaves every start, end and current value at 0.
        /// </summary>
        public SoundEnvelope(float TotalMS, float PitchStart, float PitchEnd, float VolumeStart, float VolumeEnd) : base(TotalMS) {
            this._PitchStart = PitchStart;
            this._PitchEnd = PitchEnd;
            this._VolumeStart = VolumeStart;
            this._VolumeEnd=VolumeEnd;
        }

        /// <summary>
        /// This works only while the envelope is active. The base Update runs first so that
        /// Fraction is current, and then both values are interpolated with MyUtils.Lerp. When the
        /// envelope is inactive, the current values keep their last result.
        /// </summary>
        public override void Update (float ElapsedMS) {
            if (IsActive) {
                base.Update(ElapsedMS);
                _VolumeCurrent = MyUtils.Lerp(_VolumeStart, _VolumeEnd, Fraction);
                _PitchCurrent = MyUtils.Lerp(_PitchStart, _PitchEnd, Fraction);
            }
        }
    }
}
