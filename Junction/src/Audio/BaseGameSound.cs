using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Junction.Utils;

namespace Junction.Audio
{
    /// <summary>
    /// Wraps one SoundEffectInstance and disposes it. Play and RePlay only raise a flag, and the
    /// instance starts in Update after 3D settings are applied, so a 3D sound has its position
    /// before it is heard.
    /// </summary>
    public class BaseGameSound : System.IDisposable
    {
        SoundEffectInstance _SoundEffectInstance = null;
        AudioEmitter _AudioEmitter;
        bool _IsEnabled = false;
        bool _IsStarting = false;
        readonly bool _Is3D;
        SoundEnvelope _Envelope = new SoundEnvelope();

        /// <summary>
        /// Returns TRUE if the sound is still active (playing or loaded and will play), or FALSE
        /// otherwise.  Only safe to call this in the main thread.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // A pending start counts as active, so Update runs for a sound that was requested
                // but has not begun. A paused instance with no pending start reads as inactive.
                return _SoundEffectInstance != null && (_SoundEffectInstance.State == SoundState.Playing || _IsStarting);
            }
        }

        /// <summary>
        /// Play the sound if it is not already playing.  The sound starts at the next Update.
        /// </summary>
        public void Play()
        {
            // Does nothing after Dispose or while playing. Otherwise the start waits for Update.
            if (_SoundEffectInstance != null && _SoundEffectInstance.State != SoundState.Playing)
                _IsStarting = true;

        }
        /// <summary>
        /// Stop then play the sound.
        /// </summary>
        public void RePlay()
        {
            if (_SoundEffectInstance != null)
            {
                // Stop with no argument ends the sound at once. The flag then restarts it from the
                // beginning at the next Update.
                _SoundEffectInstance.Stop();
                _IsStarting = true;
            }
        }

        /// <summary>
        /// Stop the sound playing immediately, with no fade
        /// </summary>
        public void Stop()
        {
            // Does not clear a pending start, so a Play called earlier still starts the sound at
            // the next Update.
            if (_SoundEffectInstance != null)
                _SoundEffectInstance.Stop(true);
        }

        /// <summary>
        /// Returns TRUE if this sound is 3D and attached to an object in the world
        /// </summary>
        public bool Is3D
        {
            get { return _Is3D; }
        }

        /// <summary>
        /// Make a new BaseGameSound, passing in the base SFX instance.
        /// </summary>
        /// <param name="sfxi">SoundEffectInstance</param>
        public BaseGameSound(SoundEffectInstance sfxi)
            : this(sfxi, false, false, false, Vector3.Zero, Vector3.Zero)
        { }

        /// <summary>
        /// Make a new BaseGameSound, passing in the base SFX instance. Also specify if Looped.
        /// </summary>
        /// <param name="sfxi">SoundEffectInstance</param>
        /// <param name="IsLooped">Is this sound looped?</param>
        public BaseGameSound(SoundEffectInstance sfxi, bool IsLooped)
            : this(sfxi, false, IsLooped, false, Vector3.Zero, Vector3.Zero)
        { }

        /// <summary>
        /// Make a new BaseGameSound, passing in the base SFX instance.
        /// </summary>
        /// <param name="sfxi">SoundEffectInstance</param>
        /// <param name="IsLooped">Is this sound looped?</param>
        /// <param name="e"></param>
        public BaseGameSound(SoundEffectInstance sfxi, bool IsLooped, SoundEnvelope e)
            : this(sfxi, false, IsLooped, false, Vector3.Zero, Vector3.Zero)
        {
            // Replaces the default envelope created with the field.
            _Envelope = e;
        }

        /// <summary>
        /// Create a new game sound.  To vary sounds, pass in a randomly chosen base sound.
        /// </summary>
        /// <param name="sfxi"></param>
        /// <param name="PlayNow"></param>
        /// <param name="IsLooped"></param>
        /// <param name="Is3D"></param>
        /// <param name="Position"></param>
        /// <param name="Velocity"></param>
        public BaseGameSound(SoundEffectInstance sfxi, bool PlayNow, bool IsLooped, bool Is3D, Vector3 Position, Vector3 Velocity)
        {
            _SoundEffectInstance = sfxi;
            // sfxi must not be null. The instance is used as given and changed in place. The
            // shorter constructors pass PlayNow false, so their sounds wait for Play.
            _SoundEffectInstance.IsLooped = IsLooped;
            _Is3D = Is3D;
            if (Is3D)
                _AudioEmitter = new AudioEmitter() { Position = Position, Velocity = Velocity };
            _IsStarting = PlayNow;
        }

        /// <summary>
        /// Stop playing and clean up
        /// </summary>
        public void Dispose()
        {
            if (_SoundEffectInstance != null)
            {
                if (!_SoundEffectInstance.IsDisposed)
                {
                    _SoundEffectInstance.Volume = 0; // silence it completely so eardrums don't hurt
                    _SoundEffectInstance.Stop();
                    _SoundEffectInstance.Dispose();
                }
                // Clearing the reference makes Play, RePlay, Stop, Enabled and Update do nothing
                // and IsActive read false afterwards. Volume and Pitch must not be used after
                // Dispose.
                _SoundEffectInstance = null;
            }
        }
        /// <summary>
        /// This version is for mono-processing.
        /// Call this only in a synchronized context to apply 3D positional parameters and start playing.
        /// </summary>
        /// <param name="MyGameTime"></param>
        public void Update(Junction.Utils.TimeController MyGameTime, ref AudioListener[] AudioListeners, ref AudioEmitter AudioEmitter)
        {
            Update(MyGameTime.ElapsedMS, ref AudioListeners, ref AudioEmitter);
        }

        /// <summary>
        /// For multiple-processing, use this.
        /// Call this only in a synchronized context to apply 3D positional parameters and start playing.
        /// </summary>
        /// <param name="ElapsedMS"></param>
        public void Update(float ElapsedMS, ref AudioListener[] AudioListeners, ref AudioEmitter AudioEmitter)
        {
            // The envelope only advances while the sound is active, so fades pause while it is
            // stopped.
            if (!IsActive)
                return;

            if (Is3D)
                _SoundEffectInstance.Apply3D(AudioListeners, AudioEmitter);

            // After the 3D stuff is setup, we can play the sound on the main thread.
            if (_IsStarting)
            {
                _SoundEffectInstance.Play();
                _IsStarting = false;
            }

            // Control for per-instance fading
            if (this.Envelope.IsActive)
            {
                // control pitch of this instance.
                this.Envelope.Update(ElapsedMS);
                // While the envelope is active, it overwrites Pitch and Volume on every Update, so
                // values set through the properties last only until the next Update. This
                // assignment bypasses the Pitch property's clamp.
                _SoundEffectInstance.Pitch = this.Envelope.PitchCurrent;
                _SoundEffectInstance.Volume = this.Envelope.VolumeCurrent;
            }
        }

        /// <summary>
        /// For multiple-processing, use this.
        /// Call this only in a synchronized context to apply 3D positional parameters and start playing.
        /// Uses this sound's own AudioEmitter, which is only set for 3D sounds.
        /// </summary>
        /// <param name="ElapsedMS"></param>
        public void Update(float ElapsedMS, ref AudioListener[] AudioListeners)
        {
            Update(ElapsedMS, ref AudioListeners, ref _AudioEmitter);
        }


        /// <summary>
        /// Apply volume change immediately.  0 is silence.  1f is the full volume of this effect instance.
        /// </summary>
        public float Volume
        {
            get { return _SoundEffectInstance.Volume; }
            set { _SoundEffectInstance.Volume = value; }
        }

        /// <summary>
        /// Apply a change in pitch to the sound.  1 is one full octave up in pitch from normal.  0 is normal.
        /// </summary>
        public float Pitch
        {
            get { return _SoundEffectInstance.Pitch; }
            // XNA accepts pitch only from -1 to 1, so out-of-range values are clamped rather than
            // passed on.
            set { _SoundEffectInstance.Pitch = MathHelper.Clamp(value, -1f, 1f); }
        }

        /// <summary>
        /// Envelope enforces pitch and volume characteristics over time
        /// </summary>
        public SoundEnvelope Envelope
        {
            get { return _Envelope; }
            set { _Envelope = value; }
        }

        /// <summary>
        /// Returns or sets if this sound will be played.
        /// </summary>
        public bool Enabled
        {
            get { return _IsEnabled; }
            set
            {
                // A repeated value is ignored. With no instance the flag is left unchanged, so
                // after Dispose Enabled keeps its last value.
                if (_IsEnabled == value)
                    return;

                if (_SoundEffectInstance == null)
                    return;

                _IsEnabled = value;
                if (_IsEnabled)
                {
                    // Enable the sound to resume.  If the sound is looped, then start a new loop
                    // even if the sound is currently playing.
                    if (_SoundEffectInstance.IsLooped)
                    {
                        _Envelope.Reset();
                        // Disabling sets Volume to 0, so full volume is restored before playing
                        // again.
                        _SoundEffectInstance.Volume = 1f;
                        _SoundEffectInstance.Play();
                    }
                    else if (_SoundEffectInstance.State == SoundState.Stopped)
                    {
                        _SoundEffectInstance.Volume = 1f;
                        _SoundEffectInstance.Play();
                    }

                }
                else
                {
                    // Disable the sound to stop.
                    _SoundEffectInstance.Volume = 0;
                    // Stop halts the sound at once, after the volume has already been dropped to
                    // 0.
                    _SoundEffectInstance.Stop();

                }
            }
        }

        /// <summary>
        /// Define a voleme and pitch envelope to apply to this sound.
        /// </summary>
        public void Fade(SoundEnvelope e)
        {
            // Same as setting Envelope. It takes effect at the next Update, while both the sound
            // and the envelope are active.
            _Envelope = e;
        }
    }
}
