/*
 * Keeps a list of BaseGameSound objects, drives them each frame and disposes them once they go
 * inactive. Add wraps a SoundEffectInstance at a given position and velocity. Update forwards the
 * frame time and listener array to every entry, then culls the inactive ones. Remove and Dispose
 * release entries early. Every entry the list drops is disposed, so a sound handed in here should
 * not be used again by the caller.
 */
using System.Collections.Generic;
using Junction.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Junction.Audio
{

    public class BaseGameSounds : System.IDisposable
    {
        private readonly List<BaseGameSound> _List = new List<BaseGameSound>();

        public BaseGameSounds()
        {
            _List = new List<BaseGameSound>();
        }

        public virtual void Dispose()
        {
            foreach (var b in _List)
            {
                b.Dispose();
            }
            _List.Clear();
        }

        /// <summary>
        /// Disposes s whether or not it was in the list; a null argument does nothing.
        /// </summary>
        public void Remove(BaseGameSound s)
        {
            if (_List.Contains(s)) _List.Remove(s);
            if (s != null) s.Dispose();
        }

        public void Update(TimeController MyGameTime, AudioListener[] AudioListeners)
        {
            Update(MyGameTime.ElapsedMS, ref AudioListeners);
        }
        public virtual void Update(float ElapsedMS, ref AudioListener[] AudioListeners)
        {
            // Removal waits for a second pass because changing a List inside foreach throws; the
            // flag skips that pass on frames where every sound is still active.
            bool needs2remove = false;
            foreach (BaseGameSound sound in _List)
            {
                sound.Update(ElapsedMS, ref AudioListeners);
                needs2remove = needs2remove || !sound.IsActive;
            }
            if (needs2remove)
            {
                // Walking backwards keeps the indices of unvisited entries valid as RemoveAt
                // shifts later items down.
                for (int i = _List.Count - 1; i >= 0; i--)
                {
                    if (!_List[i].IsActive)
                    {
                        _List[i].Dispose();
                        _List.RemoveAt(i);
                    }
                }
            }
        }

        public void Add(SoundEffectInstance sfxi, Vector3 Position, Vector3 Velocity)
        {
            _List.Add(new BaseGameSound(sfxi, true, false, true, Position, Velocity));
        }

    }

}
