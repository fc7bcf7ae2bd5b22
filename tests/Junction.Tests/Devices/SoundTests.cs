/*
 * Provides helpers and device tests for BaseGameSound, BaseGameSounds, BaseGameSoundPool and
 * PooledSound, played as real tones through OpenAL. Tone builds short sine effects so each sound
 * has a known length. Until polls because playback ends in real time rather than game time.
 * SourcePosition reads OpenAL's own source position through a private field and a native call, to
 * check 3D placement. The tests drive sounds with Play, Update, Stop and Dispose, and read
 * SoundEffectInstance state to see when a sound really starts, ends or is disposed.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Junction.Audio;
using Junction.Library.Audio;
using Junction.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Junction.Tests.Devices
{
    /// <summary>
    /// Real sound through OpenAL Soft (its null output under ALSOFT_DRIVERS=null), which plays in
    /// real time.
    /// </summary>
    public static class Sound
    {
        /// <summary>
        /// A sine tone as 16-bit mono PCM at 22050 Hz.
        /// </summary>
        public static SoundEffect Tone(double seconds)
        {
            // For example 0.2 s gives 4410 samples, which need 8820 bytes at two bytes each.
            int samples = (int)(22050 * seconds);
            byte[] pcm = new byte[samples * 2];
            for (int i = 0; i < samples; i++)
            {
                // A step of 0.125 radians per sample at 22050 Hz is about 439 Hz; 8000 stays well
                // inside the 16-bit range, and each sample is stored low byte first
                // (little-endian).
                short s = (short)(Math.Sin(i * 0.125) * 8000);
                pcm[2 * i] = (byte)s;
                pcm[2 * i + 1] = (byte)(s >> 8);
            }
            return new SoundEffect(pcm, 22050, AudioChannels.Mono);
        }

        /// <summary>
        /// Waits up to five seconds for the condition.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition runs again on each pass, every 10 ms, so a condition with side
            // effects, such as one that calls Play, repeats them; the test fails once 5 s pass
            // without it holding.
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out waiting");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Binds the native OpenAL call directly, so these helpers work only where libopenal.so can
        /// be loaded.
        /// </summary>
        [DllImport("libopenal.so")]
        static extern void alGetSource3f(int source, int param, out float x, out float y, out float z);

        /// <summary>
        /// Where OpenAL has placed the instance's source (AL_POSITION).
        /// </summary>
        public static Vector3 SourcePosition(SoundEffectInstance instance)
        {
            // SourceId is a non-public instance field of SoundEffectInstance read by reflection;
            // if GetField finds no such field it returns null and this line throws.
            int id = (int)typeof(SoundEffectInstance).GetField("SourceId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance);
            float x, y, z;
            alGetSource3f(id, 0x1004, out x, out y, out z);
            return new Vector3(x, y, z);
        }
    }

    public class GameSoundTests
    {
        AudioListener[] _Listeners = { new AudioListener() };
        AudioEmitter _Emitter = new AudioEmitter();

        [Fact]
        public void PlayStartsOnUpdate_StopAndRePlayControlIt()
        {
            SoundEffectInstance instance = Sound.Tone(0.2).CreateInstance();
            BaseGameSound sound = new BaseGameSound(instance);
            Assert.False(sound.IsActive);
            // Play only marks the sound active; the instance stays Stopped until the next Update
            // starts it.
            sound.Play();
            Assert.True(sound.IsActive);
            Assert.Equal(SoundState.Stopped, instance.State);
            sound.Update(16, ref _Listeners);
            Assert.Equal(SoundState.Playing, instance.State);

            sound.Stop();
            Assert.Equal(SoundState.Stopped, instance.State);
            Assert.False(sound.IsActive);
            // RePlay followed by the TimeController overload of Update starts it again; then the
            // 0.2 s tone ends by itself and IsActive drops without a Stop.
            sound.RePlay();
            sound.Update(new TimeController(), ref _Listeners, ref _Emitter);
            Assert.Equal(SoundState.Playing, instance.State);
            Sound.Until(() => !sound.IsActive);

            sound.Dispose();
            Assert.True(instance.IsDisposed);
            // After Dispose, Play and Update neither throw nor make the sound active again.
            sound.Play();
            sound.Update(16, ref _Listeners);
            Assert.False(sound.IsActive);
        }

        [Fact]
        public void Enabled_StartsAndSilencesTheSound()
        {
            SoundEffectInstance instance = Sound.Tone(0.5).CreateInstance();
            BaseGameSound sound = new BaseGameSound(instance, true);
            // With the looped flag set, enabling starts the instance at volume 1, and disabling
            // both stops it and sets its volume to 0.
            sound.Enabled = true;
            Assert.Equal(SoundState.Playing, instance.State);
            Assert.Equal(1f, instance.Volume);
            Assert.True(instance.IsLooped);

            sound.Enabled = false;
            Assert.Equal(SoundState.Stopped, instance.State);
            Assert.Equal(0f, instance.Volume);
            sound.Enabled = true;
            Assert.Equal(SoundState.Playing, instance.State);

            sound.Dispose();
            // After Dispose, setting Enabled is ignored and it still reads true.
            sound.Enabled = false;
            Assert.True(sound.Enabled);

            SoundEffectInstance once = Sound.Tone(0.5).CreateInstance();
            BaseGameSound single = new BaseGameSound(once, false);
            single.Enabled = true;
            Assert.Equal(SoundState.Playing, once.State);
            single.Dispose();
        }

        [Fact]
        public void Fade_MovesPitchAndVolumeEachUpdate()
        {
            SoundEffectInstance instance = Sound.Tone(1).CreateInstance();
            // After 100 of 200, pitch has moved halfway from 0 to 0.5, giving 0.25, and volume
            // halfway from 1 to 0.2, giving 0.6.
            BaseGameSound sound = new BaseGameSound(instance, false, new SoundEnvelope(200, 0, 0.5f, 1, 0.2f));
            sound.Play();
            sound.Update(100, ref _Listeners);
            Assert.Equal(0.25f, sound.Pitch, 4);
            Assert.Equal(0.6f, sound.Volume, 4);

            // The new envelope replaces the old one: halfway through 100, pitch goes from -1 to
            // -0.75 and volume from 0.5 to 0.75.
            sound.Fade(new SoundEnvelope(100, -1, -0.5f, 0.5f, 1));
            sound.Update(50, ref _Listeners);
            Assert.Equal(-0.75f, instance.Pitch, 4);
            Assert.Equal(0.75f, instance.Volume, 4);
            // Reaching 110 of 100 ends the envelope, and pitch settles on its end value of -0.5
            // rather than overshooting.
            sound.Update(60, ref _Listeners);
            Assert.False(sound.Envelope.IsActive);
            Assert.Equal(-0.5f, instance.Pitch, 4);

            // Once the envelope is done, the properties stay as set; Pitch is clamped.
            sound.Pitch = 3;
            sound.Volume = 0.3f;
            sound.Update(50, ref _Listeners);
            // A Pitch of 3 reaches the instance as 1, the top of the -1 to 1 pitch range.
            Assert.Equal(1f, instance.Pitch);
            Assert.Equal(0.3f, instance.Volume, 4);
            sound.Dispose();
        }

        [Fact]
        public void Sound3D_IsPlacedByItsEmitter()
        {
            SoundEffectInstance placed = Sound.Tone(1).CreateInstance();
            // The 3D flag is on, with the emitter at (10, 0, 0) and the default listener at the
            // origin.
            BaseGameSound sound = new BaseGameSound(placed, true, false, true, new Vector3(10, 0, 0), Vector3.Zero);
            Assert.True(sound.Is3D);
            sound.Update(16, ref _Listeners);
            Assert.Equal(SoundState.Playing, placed.State);
            sound.Update(16, ref _Listeners);
            // Checked after a second Update, once the sound is already playing.
            Near.Equal(new Vector3(10, 0, 0), Sound.SourcePosition(placed));

            SoundEffectInstance flat = Sound.Tone(1).CreateInstance();
            BaseGameSound plain = new BaseGameSound(flat, true, false, false, new Vector3(10, 0, 0), Vector3.Zero);
            plain.Update(16, ref _Listeners);
            plain.Update(16, ref _Listeners);
            // With the 3D flag off, the same position never reaches OpenAL and the source's X
            // stays 0.
            Assert.Equal(0f, Sound.SourcePosition(flat).X, 4);
            sound.Dispose();
            plain.Dispose();
        }

        [Fact]
        public void SoundSet_DisposesFinishedAndRemovedSounds()
        {
            BaseGameSounds set = new BaseGameSounds();
            SoundEffectInstance instance = Sound.Tone(0.2).CreateInstance();
            // Add leaves the instance stopped, and the set's next Update starts it.
            set.Add(instance, new Vector3(0, 0, -5), Vector3.Zero);
            Assert.Equal(SoundState.Stopped, instance.State);
            set.Update(16, ref _Listeners);
            Assert.Equal(SoundState.Playing, instance.State);
            set.Update(new TimeController(), _Listeners);
            Assert.False(instance.IsDisposed);
            Sound.Until(() => instance.State == SoundState.Stopped);
            // Once the 0.2 s tone has stopped by itself, the next Update disposes its instance.
            set.Update(16, ref _Listeners);
            Assert.True(instance.IsDisposed);

            SoundEffectInstance outside = Sound.Tone(0.2).CreateInstance();
            // Remove disposes the instance even of a sound that was never added to the set.
            set.Remove(new BaseGameSound(outside));
            Assert.True(outside.IsDisposed);

            SoundEffectInstance held = Sound.Tone(1).CreateInstance();
            set.Add(held, Vector3.Zero, Vector3.Zero);
            set.Update(16, ref _Listeners);
            // Disposing the set also disposes the sounds it still holds.
            set.Dispose();
            Assert.True(held.IsDisposed);
        }

        [Fact]
        public void Pool_SpacesPlaysAndGoesRound()
        {
            // 0.2 s over a pool of three: plays at least 200 ms of game time apart.
            BaseGameSoundPool pool = new BaseGameSoundPool(Sound.Tone(0.2), 3);
            pool.Play(100, Vector3.Zero, Vector3.Zero, 0);
            Assert.True(pool.IsPlaying(0));
            // 250 is only 150 after the play at 100, so nothing starts; 301 is 201 after, so
            // instance 1 plays, and 502 is 201 after that, so instance 2 plays.
            pool.Play(250, Vector3.Zero, Vector3.Zero, 0);
            Assert.False(pool.IsPlaying(1));
            pool.Play(301, Vector3.Zero, Vector3.Zero, 0.5f);
            Assert.True(pool.IsPlaying(1));
            pool.Update(ref _Listeners);
            pool.Play(502, Vector3.One, Vector3.Zero, -0.5f);
            pool.Update(ref _Listeners);
            Assert.True(pool.IsPlaying(2));

            pool.Stop();
            Assert.False(pool.IsPlaying(0) || pool.IsPlaying(1) || pool.IsPlaying(2));
            // The gate is open again and the next play wraps back to the first instance.
            pool.Play(1, Vector3.Zero, Vector3.Zero, 0);
            // It plays even though time 1 comes before the last play at 502, so Stop also reset
            // the spacing.
            Assert.True(pool.IsPlaying(0));
            Assert.False(pool.IsPlaying(1));
            pool.Update(ref _Listeners);
            Sound.Until(() => !pool.IsPlaying(0));
            pool.Dispose();

            // One effect with no spacing: Play makes IsPlaying true at once and Stop clears it.
            PooledSound single = new PooledSound(Sound.Tone(0.2));
            single.Play(Vector3.Zero, Vector3.Zero, 0);
            Assert.True(single.IsPlaying);
            single.Update(ref _Listeners);
            single.Stop();
            Assert.False(single.IsPlaying);
            single.Dispose();
        }
    }
}
