/*
 * Keeps three clocks, fed from the frame GameTime passed to Update: a real clock, a scene clock
 * and a game clock scaled by TimeSpeed. It also caches the game time as float milliseconds and
 * advances a 0..1 flash phase. The cached values change only when Update runs, so Update must be
 * called once per frame before they are read.
 */
using System;
using Microsoft.Xna.Framework;

using Junction;
using Junction.Library;

namespace Junction.Utils
{
	public class TimeController : GameTime
	{
		public const int FLASHEFFECT_CYCLE_TIME_MS = 10000; 
		
		private TimeSpan _GameTimeTotal;
		private TimeSpan _SceneTimeTotal;
		private TimeSpan _GameTimeElapsed;
		
		private TimeSpan _RealTimeTotal;
		private TimeSpan _RealTimeElapsed;
		
		private float _ElapsedMS;
		private float _TotalMS;
		private float _FlashMS;		

		/// <summary>
		/// Value is used as the multiplier on frame time; the constructor sets it to 1.
		/// </summary>
		private Meter _TimeSpeed = new Meter(1, 20);
		public Meter TimeSpeed
		{
			get
			{
				return _TimeSpeed;
			}	
			set
			{
				_TimeSpeed = value;
			}
		}
		public TimeSpan GameTimeTotal
		{
			get
			{
				return _GameTimeTotal;
			}
		}
		public TimeSpan SceneTimeTotal
		{
			get
			{
				return _SceneTimeTotal;
			}
		}
		public TimeSpan RealTimeTotal
		{
			get
			{
				return _RealTimeTotal;
			}
		}
		public float FlashMS
		{
			get
			{
				return _FlashMS;
			}
		}		
		public float ElapsedMS
		{
			get
			{
				return _ElapsedMS;
			}
		}
		public float TotalMS
		{
			get
			{
				return _TotalMS;
			}
		}
		public float TotalRealMS
		{
			get
			{
				return (float)_RealTimeTotal.TotalMilliseconds;
			}
		}
		public TimeSpan GameTimeElapsed
		{
			get
			{
				return _GameTimeElapsed;
			}		
		}
		public TimeSpan RealTimeElapsed
		{
			get
			{
				return _RealTimeElapsed;
			}		
		}
		
		public TimeController() : base()
		{
			_TimeSpeed.Value = 1;
			_RealTimeTotal = TimeSpan.Zero;
			_RealTimeElapsed = TimeSpan.Zero;
			_GameTimeTotal = TimeSpan.Zero;
			_GameTimeElapsed = TimeSpan.Zero;
			_SceneTimeTotal = TimeSpan.Zero;
		}
		public void Reset()
		{
			_GameTimeTotal = TimeSpan.Zero;
			_GameTimeElapsed = TimeSpan.Zero;
		}
		public void Update(GameTime gameTime)
		{
			_RealTimeElapsed = gameTime.ElapsedGameTime;
			_RealTimeTotal = _RealTimeTotal.Add(_RealTimeElapsed);
			_SceneTimeTotal = _SceneTimeTotal.Add(_RealTimeElapsed);
			// Real time is never scaled. Example: a 16 ms frame with Value 2 adds 32 ms of game
			// time.
			_GameTimeElapsed = new TimeSpan((long)(gameTime.ElapsedGameTime.Ticks *_TimeSpeed.Value));
			
			_GameTimeTotal = _GameTimeTotal.Add(_GameTimeElapsed);
			_ElapsedMS = (float)_GameTimeElapsed.TotalMilliseconds;
			_TotalMS = (float)_GameTimeTotal.TotalMilliseconds;
			// A 16 ms frame adds 0.0016, so the phase wraps after about 10 s of game time;
			// subtracting 1 keeps the overshoot.
			_FlashMS += (_ElapsedMS / FLASHEFFECT_CYCLE_TIME_MS);
			if (_FlashMS > 1)
			{
				_FlashMS--;
			}
		}
		
	}
}
