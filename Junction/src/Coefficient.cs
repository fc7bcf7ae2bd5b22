/*
 * Holds a value clamped to -1..1 together with its factor, which is the same value mapped linearly
 * onto 0..1. The factor can be mapped onto a grade from a list, such as the eight built-in short
 * or full descriptions. Every path that sets the value, whether a constructor, the setter or the
 * averaging, recomputes the factor so the two stay in step.
 */
using System;
using System.Text;
using Junction.Utils;
using Microsoft.Xna.Framework;

namespace Junction {
	
	/// <summary>
	/// Represents some factor within a range. Value can be retrieved as a coefficient (-1 - 1) or factor (usually 0 - 1)
	/// </summary>		
	public struct Coefficient : IComparable<Coefficient> {
		
		private static StringBuilder[] DEFAULT_DESCRIPTIONS_FULL = {
			new StringBuilder("Negligible"),
			new StringBuilder("Very Low"),
			new StringBuilder("Low"),
			new StringBuilder("Below Average"),
			new StringBuilder("Average"),
			new StringBuilder("Above Average"),
			new StringBuilder("High"),
			new StringBuilder("Very High")
		};
		private static StringBuilder[] DEFAULT_DESCRIPTIONS_SHRT = {
			new StringBuilder("Negl."),
			new StringBuilder("V.Low"),
			new StringBuilder("Low"),
			new StringBuilder("Bel.Avg"),
			new StringBuilder("Avg"),
			new StringBuilder("Abv.Avg"),
			new StringBuilder("High"),
			new StringBuilder("V. High")
		};
		
		private float _Value;
		private float _Factor;
		
		public float Value {
			get { return _Value; }
			set { _Value = MathHelper.Clamp(value, -1, 1); _Factor = Factorise(_Value); }
		}

		public float Factor {
			get { return _Factor; }
		}
		
		public int CompareTo(Coefficient c) {
			if (Value < c.Value) {
				return -1;
			} else if (Value > c.Value) {
				return 1;
			} else {
				return 0;
			}
		}
		
		public static Coefficient operator -(Coefficient a) {
			return new Coefficient(-a.Value);
		}
		
		/// <summary>
		/// Maps -1..1 onto 0..1; for example, -0.5 gives 0.25 and 1 gives 1. Normalise below is its
		/// inverse.
		/// </summary>
		public static float Factorise(float coefficient) {
			return (coefficient/2f)+(0.5f);
		}
	
		public static float Normalise(float factor) {
			return (factor*2)-1;
		}
		
		/// <summary>
		/// Returns the plain arithmetic mean of the values, each counted once. An empty list
		/// divides 0 by 1 and yields a coefficient of 0, whose factor is 0.5.
		/// </summary>
		public static Coefficient AverageCoeff(params Coefficient[] weights) {
			float sum = 0;
			float weightedsum = 0;
			float product = 0;
			for (int i=0;i<weights.Length;i++) {
				weightedsum += 1;
				sum += weights[i].Value;				
			}			
			if (weightedsum == 0) weightedsum = 1;
			product = sum/weightedsum;
			return new Coefficient(product);
		}

		public Coefficient(float v) {
			_Value = MathHelper.Clamp(v,-1,1);
			_Factor = Factorise(_Value);
		}

		public Coefficient(Random r) {
			_Value = MyUtils.Rnd(r,-1,1);
			_Factor = Factorise(_Value);			
		}
		
		/// <summary>
		/// Arguments can be an array of inputs
		/// </summary>
		/// <param name="weights"></param>
		public Coefficient(params Coefficient[] weights) {
			_Value = AverageCoeff(weights).Value;
			_Factor = Factorise(_Value);
		}
					
		public string Desc {
			get { return string.Format("[{0}]",Value.R1()); }
		}
		
		public StringBuilder DescShort() {
			return DescList(ref DEFAULT_DESCRIPTIONS_SHRT);
		}
		
		public StringBuilder DescFull() {
			return DescList(ref DEFAULT_DESCRIPTIONS_FULL);
		}
				
		public string DescList(ref string[] List) {
			return GetDesc(Factor,ref List);
		}
		
		public StringBuilder DescList(ref StringBuilder[] List) {
			return GetDesc(Factor,ref List);
		}
			
		/// <summary>
		/// Splits 0..1 into as many equal bands as the list has entries. With eight entries, a
		/// factor of 0.5 gives floor(4) = index 4, which is Average. A factor of 1 gives 8, which
		/// is clamped to the last entry. The list element itself is returned, so the static
		/// builders are shared by all callers.
		/// </summary>
		public static StringBuilder GetDesc(float factor, ref StringBuilder[] List) {
			int i = List.Length;
			int d = (int)Math.Floor(factor*i);
			d = MathHelper.Clamp(d,0,i-1);
			return List[d];
		}
		
		public static string GetDesc(float factor, ref string[] List) {
			int i = List.Length;
			int d = (int)Math.Floor(factor*i);
			d = MathHelper.Clamp(d,0,i-1);
			// The string overload also trims surrounding whitespace from the chosen entry.
			return List[d].Trim();
		}
		
		public static bool RandomCoeffEvent(Random r, Coefficient coeff, float minCertainty, float maxCertainty) {
			return MyUtils.RandomEvent(r, coeff.Factor, minCertainty, maxCertainty);
		}
	}
}
