/*
 * Plays a list of XNA songs through MediaPlayer and controls its volume, with each start, stop,
 * state-change reaction and volume change run on its own thread pinned to one processor. Song
 * operations go through OperateSongState, which starts one worker at a time and drops requests
 * while _OpStateSong is Pending; each worker sets it back to Ready, also when MediaPlayer throws.
 * _SongState follows the player and decides what Play and Pause do. While UpdateSettings has
 * subscribed the MediaStateChanged handler, a song that stops moves to the next index and starts,
 * so the list plays round; Stop removes that handler, so UpdateSettings must run again afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;
using Junction.Primitives;
using System.Threading;

namespace Junction.Library.Audio
{
	public class CustomSongCollection : List<Song>
	{
		/// <summary>
		/// Latest requested volume, from 0 to 1; the volume thread reads it and checks it again
		/// under _VolumeLock before it ends.
		/// </summary>
		private float _Volume = .1f;
		/// <summary>
		/// Play and Pause branch on this, and it only changes once a worker finishes, so it can
		/// trail the real player state.
		/// </summary>
		private SongState _SongState = SongState.Stopped;
		/// <summary>
		/// Pending while a song worker runs; OperateSongState ignores new requests until it is
		/// Ready again.
		/// </summary>
		private OperationState _OpStateSong = OperationState.Ready;
		private OperationState _OpStateVolume = OperationState.Ready;
		private readonly object _VolumeLock = new object();
		/// <summary>
		/// Hardware thread index passed to SetProcessorAffinity by every worker this class starts.
		/// </summary>
		public const int XBOX_PROCESSOR_AFFINITY_SONG = 4;
		private int _SongIndex;
		/// <summary>
		/// Last worker started by OperateSongState; SetCurrentSong joins it.
		/// </summary>
		private Thread _SongThread;
		public int CurrentSongIndex { get { return _SongIndex; } }
		//------------------------------------------------------------------------------------
		public Song CurrentSong { get { return this[_SongIndex]; } }
		//------------------------------------------------------------------------------------
		public bool SetCurrentSong(string Name)
		{
			// Stopping first, after any pending operation and waiting for the stop itself, makes
			// the next Play start the chosen song from a stopped state instead of being dropped
			// or resuming the old one.
			if (_SongThread != null) _SongThread.Join();
			Stop();
			if (_SongThread != null) _SongThread.Join();
			// Stays -1 when no song has the name; for duplicate names the first match wins.
			int SongIndex = -1;
			for (int iSong = 0; iSong < this.Count; iSong++)
			{
				if (this[iSong].Name == Name)
				{
					SongIndex = iSong;
					break;
				}
			}
			// On no match the index is unchanged and false is returned, but the player has already
			// been stopped.
			if (SongIndex >= 0)
			{
				this._SongIndex = SongIndex;
				return true;
			}
			return false;
		}
		//------------------------------------------------------------------------------------
		public TimeSpan PlayPosition 
		{ 
			get 
			{ 
				try 
				{
					// Any exception from MediaPlayer yields a zero TimeSpan.
					return MediaPlayer.PlayPosition;
				}
				catch { return default(TimeSpan); }
			} 
		}
		//------------------------------------------------------------------------------------
		public void Next()
		{
			// Wraps round, e.g. with three songs index 2 becomes 0; it does not start playback
			// itself.
			this._SongIndex = (_SongIndex + 1) % this.Count;
		}
		//------------------------------------------------------------------------------------
		public bool IsPlaying { get { return _SongState == SongState.Playing; } }
		public bool IsStopped { get { return _SongState == SongState.Stopped; } }
		public bool IsPaused { get { return _SongState == SongState.Paused; } }
		//------------------------------------------------------------------------------------
		public void UpdateSettings()
		{
			// Removing first stops repeated calls from attaching the handler twice; it is attached
			// again only while the game has control of the player.
			MediaPlayer.MediaStateChanged -= this.MediaPlayer_MediaStateChanged;

			if (MediaPlayer.GameHasControl)
			{
				MediaPlayer.MediaStateChanged += this.MediaPlayer_MediaStateChanged;
			}

		}
		//------------------------------------------------------------------------------------
		public void SetMediaVolume(float MusicVolume)
		{
			MusicVolume = MathHelper.Clamp(MusicVolume, 0.0f, 1.0f);
			// An unchanged value returns here without taking the lock or starting a thread.
			if (_Volume == MusicVolume)
			{
				return;
			}
			lock (_VolumeLock)
			{
				_Volume = MusicVolume;
				if (_OpStateVolume == OperationState.Pending)
				{
					return;
				}
				// Only one volume thread runs at a time; a newer value set while it is pending is
				// stored in _Volume, and that thread applies it before it is done.
				_OpStateVolume = OperationState.Pending;
			}
			Thread thread = new Thread(this.ThreadedSetMediaVolume);
			thread.Start();
			
		}
		//------------------------------------------------------------------------------------
		private void ThreadedSetMediaVolume()
		{
			try
			{
				Thread.CurrentThread.SetProcessorAffinity(XBOX_PROCESSOR_AFFINITY_SONG);
				while (true)
				{
					float Volume = _Volume;
					MediaPlayer.Volume = Volume;
					// A value stored meanwhile is applied next; only the latest one ends the thread.
					lock (_VolumeLock) { if (Volume == _Volume) { _OpStateVolume = OperationState.Ready; return; } }
				}
			}
			catch { _OpStateVolume = OperationState.Ready; }
		}
		//------------------------------------------------------------------------------------
		public void Play()
		{
			if (!MediaPlayer.GameHasControl)
			{
				return;
			}
			switch (_SongState)
			{
				// Already playing: nothing to do.
				case SongState.Playing: { break; }
				case SongState.Paused: 
				{
					// Resuming runs at once on the caller's thread, unlike a start from Stopped.
					MediaPlayer.Resume();
					_SongState = SongState.Playing;
					return;
				}
				case SongState.Stopped:
				{
					// _SongState stays Stopped until the worker sets Playing, so a second Play
					// meanwhile is dropped by OperateSongState.
					this.OperateSongState(ThreadedMediaStart);
					break;
				}
			}
		}
		//------------------------------------------------------------------------------------
		public void Pause()
		{
			if (!MediaPlayer.GameHasControl)
			{
				return;
			}
			switch (_SongState)
			{
				// Only a playing song falls through to be paused.
				case SongState.Playing: { break; }
				case SongState.Paused: { return; }
				case SongState.Stopped: { return; }
			}
			MediaPlayer.Pause();
			_SongState = SongState.Paused;
		}
		//------------------------------------------------------------------------------------
		public void Stop()
		{
			// Unsubscribing first keeps the stop from reaching the handler, which would move to
			// the next song and start it.
			MediaPlayer.MediaStateChanged -= this.MediaPlayer_MediaStateChanged;

			if (!MediaPlayer.GameHasControl)
			{
				return;
			}
			this.OperateSongState(ThreadedMediaStop);
		}
		//------------------------------------------------------------------------------------
		void MediaPlayer_MediaStateChanged(object sender, EventArgs e)
		{
			// Runs on a worker; if a song operation is pending, this notification is dropped.
			OperateSongState(ThreadedMediaStateChanged);
		}
		//------------------------------------------------------------------------------------
		private void OperateSongState(ThreadStart Method)
		{
			if (_OpStateSong == OperationState.Pending)
			{
				return;
			}
			_OpStateSong = OperationState.Pending;
			_SongThread = new Thread(Method);
			_SongThread.Start();
		}
		//------------------------------------------------------------------------------------
		private void ThreadedMediaStop()
		{
			try
			{
				Thread.CurrentThread.SetProcessorAffinity(XBOX_PROCESSOR_AFFINITY_SONG);
				MediaPlayer.Stop();
				_SongState = SongState.Stopped;
				_OpStateSong = OperationState.Ready;
			}
			// If MediaPlayer throws, the operation still ends, so later ones are not ignored.
			catch { _OpStateSong = OperationState.Ready; }
		}
		//------------------------------------------------------------------------------------
		private void ThreadedMediaStart()
		{
			try
			{
				Thread.CurrentThread.SetProcessorAffinity(XBOX_PROCESSOR_AFFINITY_SONG);
				MediaPlayer.Play(CurrentSong);
				// Without repeating, the song ends and raises a state change, which the handler
				// uses to advance.
				MediaPlayer.IsRepeating = false;
				_SongState = SongState.Playing;
				_OpStateSong = OperationState.Ready;
			}
			catch { _OpStateSong = OperationState.Ready; }
		}
		//------------------------------------------------------------------------------------
		private void ThreadedMediaStateChanged()
		{
			try
			{
				Thread.CurrentThread.SetProcessorAffinity(XBOX_PROCESSOR_AFFINITY_SONG);
				// Starts the next song directly on this thread, since this worker already holds
				// the Pending state.
				if (MediaPlayer.State == MediaState.Stopped)
				{
					_SongState = SongState.Stopped;
					Next();
					ThreadedMediaStart();
				}
				else if (MediaPlayer.State == MediaState.Paused)
				{
					_SongState = SongState.Paused;
				}
				else if (MediaPlayer.State == MediaState.Playing)
				{
					_SongState = SongState.Playing;
				}
				// Reached after the start above too, which has set Ready already.
				_OpStateSong = OperationState.Ready;
			}
			catch { _OpStateSong = OperationState.Ready; }
		}
		//------------------------------------------------------------------------------------

		private enum SongState { Playing, Paused, Stopped }
		private enum OperationState { Pending, Ready }
	}

}
