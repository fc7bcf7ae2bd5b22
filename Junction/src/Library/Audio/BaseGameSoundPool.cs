/*
 * Plays one SoundEffect through a fixed ring of PooledSound instances, so that overlapping plays
 * of the same effect don't cut each other off. Play hands each request to the next slot in turn
 * and rate-limits requests using the caller's clock. Update must be called each frame to pass the
 * listeners on to every slot, and Dispose releases every slot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using Junction.Library.Audio;

namespace Junction.Library.Audio
{    
    public class BaseGameSoundPool : System.IDisposable
    {
        private int _IdxNext;
        private float _NextMS;
        private float _DurationMS;
        
        private int _PoolSz;
        private PooledSound[] _Pool;        
        public BaseGameSoundPool(SoundEffect SFX, int PoolSz)
        {
            _PoolSz = PoolSz;
            _Pool = new PooledSound[_PoolSz];
            for (int i = 0; i < _PoolSz; i++)
            {
            	_Pool[i] = new PooledSound(SFX);
            }
            // Minimum spacing between plays. Example: a 500 ms sound with 5 slots gives 1000/4 =
            // 250 ms. With one slot the divisor is zero and the spacing becomes infinite, so only
            // Stop allows another play.
            _DurationMS = (float)(SFX.Duration.TotalMilliseconds * 2) / (_PoolSz - 1);
            _IdxNext = 0;
            _NextMS = 0;
        }
        private void Increment(ref int idx)
        {
            idx++;
            idx = idx % _PoolSz;
        }
        public void Play(float TotalMS, Vector3 Position, Vector3 Velocity, float pitch)
        {
            // Requests that arrive before _NextMS are dropped, not queued; TotalMS must come from
            // the same clock on every call.
            if (TotalMS > _NextMS)
            {
                _Pool[_IdxNext].Play(Position, Velocity, pitch);
                Increment(ref _IdxNext);
                _NextMS = TotalMS + _DurationMS;                
            }
        }
        public void Stop()
        {
            for (int i = 0; i < _PoolSz; i++)
            {
                _Pool[i].Stop();
            }
            // Clearing the gate lets the next Play start immediately.
            _NextMS = 0;
        }
        public bool IsPlaying(int i)
        {
        	return _Pool[i].IsPlaying;
        }
        public void Update(ref AudioListener[] AudioListeners)
        {
            foreach (PooledSound s in _Pool)
            {
                s.Update(ref AudioListeners);
            }
        }        
        public void Dispose()
        {
	        foreach (PooledSound s in _Pool)
	        {
            	s.Dispose();
        	}
        }
    }
}
