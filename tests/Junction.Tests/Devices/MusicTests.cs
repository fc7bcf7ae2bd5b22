using System;
using System.Threading;
using Junction.Library.Audio;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Junction.Tests.Devices
{
    /// <summary>
    /// Two songs of 0.3 s (Data/a.ogg and Data/b.ogg) played through MonoGame's MediaPlayer. The
    /// collection works on threads, and an operation asked for while another is pending is
    /// dropped, so the polls below repeat the call until the state shows it.
    /// </summary>
    public class MusicTests
    {
        static CustomSongCollection TwoSongs()
        {
            return new CustomSongCollection
            {
                Song.FromUri("a", new Uri("Data/a.ogg", UriKind.Relative)),
                Song.FromUri("b", new Uri("Data/b.ogg", UriKind.Relative))
            };
        }

        static void StopAll(CustomSongCollection songs)
        {
            Sound.Until(() => { songs.Stop(); return songs.IsStopped && MediaPlayer.State == MediaState.Stopped; });
        }

        [Fact]
        public void Playlist_PlaysPausesResumesAndStops()
        {
            CustomSongCollection songs = TwoSongs();
            Assert.False(songs.SetCurrentSong("zzz"));
            Assert.True(songs.SetCurrentSong("b"));
            Assert.Equal(1, songs.CurrentSongIndex);
            songs.Next();
            Assert.Equal("a", songs.CurrentSong.Name);
            songs.Next();
            Assert.Equal("b", songs.CurrentSong.Name);

            Sound.Until(() => { songs.Play(); return songs.IsPlaying; });
            Assert.Equal("b", MediaPlayer.Queue.ActiveSong.Name);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            songs.Pause();
            Assert.True(songs.IsPaused);
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            songs.Play();
            Assert.True(songs.IsPlaying);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);

            // A song chosen while another plays is stopped for, and starts on the very next Play,
            // even when a listener holds up the player's change of state.
            EventHandler<EventArgs> slow = (s, e) => Thread.Sleep(50);
            MediaPlayer.MediaStateChanged += slow;
            Assert.True(songs.SetCurrentSong("a"));
            MediaPlayer.MediaStateChanged -= slow;
            Assert.True(songs.IsStopped);
            songs.Play();
            Sound.Until(() => songs.IsPlaying && MediaPlayer.Queue.ActiveSong.Name == "a");

            StopAll(songs);
            songs.Pause();
            Assert.True(songs.IsStopped);
            Assert.Throws<DivideByZeroException>(() => new CustomSongCollection().Next());
        }

        [Fact]
        public void Playlist_MovesOnWhenASongEnds()
        {
            CustomSongCollection songs = TwoSongs();
            Assert.True(songs.SetCurrentSong("a"));
            songs.UpdateSettings();
            Sound.Until(() => { songs.Play(); return songs.IsPlaying; });
            Assert.Equal("a", MediaPlayer.Queue.ActiveSong.Name);
            Sound.Until(() => songs.CurrentSongIndex == 1 && MediaPlayer.Queue.ActiveSong.Name == "b" && MediaPlayer.State == MediaState.Playing);
            // After the last song it wraps to the first.
            Sound.Until(() => songs.CurrentSongIndex == 0 && MediaPlayer.Queue.ActiveSong.Name == "a");
            StopAll(songs);
        }

        [Fact]
        public void Playlist_GoesOnAfterASongFailsToStart()
        {
            CustomSongCollection songs = TwoSongs();
            songs[0].Dispose();
            // The disposed song is queued, then throws in the media player; the next song still plays.
            songs.Play();
            Sound.Until(() => MediaPlayer.Queue.ActiveSong == songs[0]);
            Assert.True(songs.SetCurrentSong("b"));
            songs.Play();
            Sound.Until(() => songs.IsPlaying);
            Assert.Equal("b", MediaPlayer.Queue.ActiveSong.Name);
            StopAll(songs);
        }

        [Fact]
        public void SetMediaVolume_ClampsAndReachesTheMediaPlayer()
        {
            // A collection runs one volume thread at a time, so each change here has its own.
            new CustomSongCollection().SetMediaVolume(1.5f);
            Sound.Until(() => MediaPlayer.Volume == 1f);
            new CustomSongCollection().SetMediaVolume(-2);
            Sound.Until(() => MediaPlayer.Volume == 0f);
            new CustomSongCollection().SetMediaVolume(0.4f);
            Sound.Until(() => Math.Abs(MediaPlayer.Volume - 0.4f) < 1e-6f);
        }
    }
}
