using Microsoft.Xna.Framework;

namespace Junction.Utils {
	/// <summary>
	/// Fading, with wait and hold, at both ends. Useful for flare oscillation.
	/// </summary>
	public class Part4Envelope : Junction.Library.MultiPartEnvelope {
		
		private float _FractionAlpha;
		
		
		/// <summary>
		/// Parts run in the order Wait, FadeIn, Sustain, FadeOut, which are PartIdx 0 to 3.
		/// </summary>
		public Part4Envelope (float Wait, float FadeIn, float Sustain, float FadeOut) {
			Reset(new float[] {Wait, FadeIn, Sustain, FadeOut});
		}
		
		/// <summary>
		/// Starts fading in at once, with no wait.
		/// </summary>
		public Part4Envelope(float FadeIn, float Sustain, float FadeOut) : this(0, FadeIn, Sustain, FadeOut) {
		}
		
		public void Reset(float Wait, float FadeIn, float Sustain, float FadeOut) {
			Reset(new float[] {Wait, FadeIn, Sustain, FadeOut});
		}

		public void Reset(float FadeIn, float Sustain, float FadeOut) {
			Reset(0, FadeIn, Sustain, FadeOut);
		}
		
		/// <summary>
		/// Alpha is 0 while waiting, rises from 0 to 1 during fade in, stays at 1 while sustained,
		/// then falls from 1 to 0. Once ended, alpha is 0.
		/// </summary>
		public override void Update (float ElapsedMS)
		{
			base.Update (ElapsedMS);
			if (IsWaiting) {
				_FractionAlpha = 0;
			} else if (IsFadingIn) {
				_FractionAlpha = Fraction;
			} else if (IsSustained) {
				_FractionAlpha = 1;
			} else if (IsFadingOut) {
				_FractionAlpha = 1 - Fraction;			
			} else {
				_FractionAlpha = 0;
			}
		}
		
		public bool IsWaiting { get { return PartIdx == 0; } }
		public bool IsFadingIn { get { return PartIdx == 1; } }
		public bool IsSustained { get { return PartIdx == 2; } }
		public bool IsFadingOut { get { return PartIdx == 3; } }
		public float FractionAlpha { get { return _FractionAlpha; } }
	
	}
}
