/*
 * Wraps one SoundEffectInstance with its own AudioEmitter so a sound can be replayed at a new
 * position, velocity and pitch. Play only records the settings and marks a pending start. The next
 * Update applies 3D positioning against the listeners and only then starts playback, so Update
 * must run after Play for anything to be heard.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Junction.Utils;

namespace Junction.Library.Audio
{
    public class PooledSound : IDisposable
    {
        SoundEffectInstance _SFX;
        AudioEmitter _AudioEmitter;
        bool _Starting;

        public PooledSound(SoundEffect SFX)
        {
            this._SFX = SFX.CreateInstance();
            this._AudioEmitter = new AudioEmitter();
        }

        public void Play(Vector3 Position, Vector3 Velocity, float pitch)
        {
            this._AudioEmitter.Position = Position;
            this._AudioEmitter.Velocity = Velocity;
            this._SFX.Pitch = pitch;
            this._SFX.Volume = 1f;
            this._Starting = true;
        }
        public void Stop()
        {
            _SFX.Volume = 0f;
            _SFX.Stop(true);
        }
        public bool IsPlaying
        {
            get
            {
                return _SFX.State == SoundState.Playing || _Starting;
            }
        }
        public void Update(ref AudioListener[] AudioListeners)
        {
            // IsPlaying counts a pending start, so a sound just queued by Play is not skipped
            // here.
            if (!IsPlaying) return;
            _SFX.Apply3D(AudioListeners, _AudioEmitter);
            // Apply3D has already run above, so the first output of a new start uses the emitter's
            // position.
            if (_Starting)
            {
                _SFX.Play();
                _Starting = false;
            }
        }
        public void Dispose()
        {
            this._SFX.Dispose();
        }
    }
}
