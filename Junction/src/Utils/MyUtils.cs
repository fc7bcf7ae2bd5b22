/*
 * Static helpers for a MonoGame/XNA program: seeded pseudo-word generators, draws of numbers,
 * vectors, points, colours and list items from a caller's System.Random, tolerance comparisons,
 * rounding, colour blending, enum reflection and disposal. Nearly every random helper goes through
 * RndI or Rnd, so a Random built from a fixed seed replays the same sequence of results. The two
 * name generators build a word one letter at a time from the letter tables below, using the
 * previous one or two letters to choose the next letter set. The shown methods only read the
 * static tables and never change them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Junction.Extensions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Junction.Utils
{
    public static class MyUtils
    {
		private const string VOWELS = "aeiou";
		private const string CONSONANTS_FOLL = "hlry";
		private const string CONSONANTS_COMM = "bcdfgkmnpstw";
		private const string CONSONANTS_RARE = "jvqxz";
		/// <summary>
		/// The vowels followed by the FOLL, COMM and RARE sets: 26 letters, each listed once.
		/// </summary>
		private const string LETTERS = "aeiouhlrybcdfgkmnpstwjvqxz";
		/// <summary>
		/// LETTERS without the vowels, so it and VOWELS split the alphabet with no overlap.
		/// </summary>
		private const string CONSONANTS = "hlrybcdfgkmnpstwjvqxz";
		private const string ALLOWED_DUPES = "abdefglmnoprst";
		private const string COMMON = "aeiouhlrybcdfgkmnpstw";
		
		/// <summary>
		/// Maps the last letter to the letters allowed next. RndLetter picks by position, so a
		/// letter listed twice is twice as likely: the "" entry has 47 characters, with "a" twice
		/// (2/47) and "j" once (1/47). Every lowercase letter has a key, so a lookup on a generated
		/// letter always succeeds.
		/// </summary>
		private static Dictionary<string,string> RndLetterDict = new Dictionary<string, string>{ 
			{ "",   "aeiouhlrybcdfgkmnpstwabcdefghijklmnopqrstuvwxyz" },
			{ "a", "aeiouhlrybcdfgkmnpstwabcdefghijklmnopqrstuvwxyz" },
			{ "b" , "abehiloruy"},
			{ "c" , "aehikloruw"},
			{ "d" , "adehioru"},
			{ "e" , "aeiouhlrybcdfgkmnpstwabcdefgijklmnopqrstuvwxyz"},
			{ "f" , "aefhiloru"},
			{ "g" , "aeghiloru"},
			{ "h" , VOWELS },
			{ "i", "aeiouhlrybcdfgkmnpstwabcdefghjlmnopqrstuvwxyz" },
			{ "j" , "aehiou"},
			{ "k" , "aeikloru"},
			{ "l" , "aehilou"},
			{ "m" , "aeimou"},
			{ "n" , "aehinou"},
			{ "o" , "aeiouhlrybcdfgkmnpstwabcdefghijklmnopqrstuvwxyz"},
			{ "p" , "aehilopru"},
			{ "q" , "iu"},
			{ "r" , "aeioru"},
			{ "s" , "acehiklmnoprstuv"},
			{ "t" , "aehilortu"},
			{ "u" , "aeiouhlrybcdfgkmnpstwabcdefgijklmnopqrstwxz"},
			{ "v" , VOWELS },
			{ "w" , VOWELS },
			{ "x" , VOWELS },
			{ "y" , VOWELS},
			{ "z" , VOWELS },

		};
		public static string RandomName2(int Seed, int min, int max)
		{
			// The same seed gives the same name; the overload below takes a shared Random instead.
			var r = new System.Random(Seed);
			return RandomName2(r, min, max);
		}
		public static string RandomName2(Random r, int min, int max)
		{
			
			// Random.Next is exclusive of its bound, so the length falls in [min, max-1], or is
			// exactly min when max equals min. max below min makes Next throw.
			var len = RndI(r,max - min) + min;
			if (len <= 0) return "";
			var ret = new StringBuilder();
			var text = "";
			var last = "";
			var plast = "";
  
			// Each pass appends one letter, so the result has exactly len letters.
			while(ret.Length < len)
			{
				// The shift keeps the two previous letters. On the first pass last is "", and on
				// the second plast is "".
				plast = last;
				last = text;
				text = "";
				if(last == "")
				{
					text = RndLetter(r,RndLetterDict[""]);
				}
				else if(plast == "")
				{
					// The second letter always has the other type from the first.
					text = OppositeTypeLetter(r,last);
				}
				else if(last == plast)
				{
					// A letter that came out twice (as "e" after "e" can) forces the other type
					// next, so no letter appears three times in a row.
					text = OppositeTypeLetter(r,last);
				}
				else
				{
					text = RndLetter(r,RndLetterDict[last.Substring(0,1)]);
				}
				ret.Append(text);
			}
			return ret.ToString();
    	}
		static string OppositeTypeLetter(Random r, string s)
		{
			// IsVowel lowercases its argument, while the sets searched here are all lowercase.
			if(IsVowel(s))
			{
				return RndLetter(r,CONSONANTS);
			}
			else
			{
				return RndLetter(r,VOWELS);	
			}
		}
		public static string RndLetter(Random r, string LETTERSET)
		{
			// An empty set makes Next(0) return 0, and Substring(0, 1) then throws.
			int idx = RndI(r,LETTERSET.Length);
      		return LETTERSET.Substring(idx, 1);
		}
		public static string Capitalise(this string value)
		{
			// The rest of the string is lowercased. An empty string makes Substring throw.
			return value.Substring(0, 1).ToUpper()
             + value.Substring(1, value.Length - 1).ToLower();
		}
		public static string CapitaliseFirst(this string value)
		{
			// Null gives "", but an empty string still throws in Substring. Unlike Capitalise, the
			// rest keeps its case.
			if(value == null) return "";
			return value.Substring(0, 1).ToUpper()
					+ value.Substring(1, value.Length - 1);
		}
		public static bool IsVowel(this string value)
		{
			if(value == "") return false;
			// Contains searches for a substring, so a multi-letter run such as "ae" also counts as
			// a vowel.
			if(VOWELS.Contains(value.ToLower())) return true;
			return false;
		}
		public static bool IsConsonant(this string value)
		{
			if(value == "") return false;
			// No lowercasing here, so an uppercase consonant returns false.
			if(CONSONANTS.Contains(value)) return true;
			return false;
		}
		public static string RandomName(int Seed, int min, int max)
		{
			var r = new System.Random(Seed);
			// Same length rule as RandomName2: [min, max-1], or min when max equals min.
			var len = RndI(r,max - min) + min;
			if (len <= 0) return "";
			var ret = "";
			var text = "";
			var last = "";
			var plast = "";
			
			
			while(ret.Length < len)
			{
				plast = last;
				last = text;
				text = "";
				
				// The first letter comes from the whole alphabet. Empty plast on the second pass
				// is neither vowel nor consonant, so that pass always reaches the last branch.
				if(last == "")
				{
					text = RndLetter(r,LETTERS );
				}
				else if(IsVowel(plast) && IsVowel(last))
				{
					text = RndLetter(r,CONSONANTS );
					
				}
				else if(IsConsonant(plast) && IsConsonant(last))
				{
					text = RndLetter(r,VOWELS );
					
				}
				else
				{
					// last is always one letter, and the four sets together cover all 26, so one
					// branch below always sets PickFrom.
					string PickFrom = "";
					if(VOWELS.Contains(last))
					{
						PickFrom = LETTERS;
					}
					else if(CONSONANTS_FOLL.Contains(last))
					{
						PickFrom = VOWELS;
					}
					else if(CONSONANTS_COMM.Contains(last))
					{	
						// After a common consonant only a vowel or h, l, r or y may follow.
						PickFrom = "aeiouhlry";
					}
					else if(CONSONANTS_RARE.Contains(last))
					{
						PickFrom = VOWELS;
					}
					// The reroll only matters after i or u: they are in LETTERS but not in
					// ALLOWED_DUPES. Every other set here either allows the repeat or cannot
					// contain last.
					bool dupes = ALLOWED_DUPES.Contains(last);
					do
					{
						text = RndLetter(r,PickFrom);
					}while(text == last && dupes == false); //loop only until we get a non-dupe (we can have dupes for letters "abdefglmnoprst")
					
				}
				ret += text;
			}
			
			return ret;
			
		}
		public static bool RandomEvent(Random r, float factor, float minCertainty, float maxCertainty)
		{
			//interpolate
			float rangeCertainty = (maxCertainty - minCertainty) * factor;
			rangeCertainty += minCertainty;
			//create a random event
			float rr = Rnd(r);
			//check if the event is successful.
			return rr < rangeCertainty;
			
		}
		public static float Lerp(float value1, float value2, float amountper)
		{
			// amountper is not clamped, so values outside [0, 1] extrapolate past the ends.
			var xd = (value2 - value1) * amountper;
			return xd + value1;
		}
		
		public static float R(this float value)
		{
			// Math.Round rounds halves to even by default, so 0.125 becomes 0.12 rather than 0.13.
			return (float)Math.Round(value, 2);
		}
		public static float R1(this float value)
		{
			return (float)Math.Round(value, 1);
		}
		public static float R0(this float value)
		{
			return (float)Math.Round(value, 0);
		}
		
		public static Vector3 R(this Vector3 value)
		{
			// Vector3 is a struct passed by value, so only the returned copy is rounded and the
			// caller's vector is unchanged.
			value.X = R(value.X);
			value.Y = R(value.Y);
			value.Z = R(value.Z);
			return value;
		}
		public static bool Between(this int value, int v1, int v2)
		{
			// Both bounds are exclusive: 5.Between(5, 10) is false. Any v1 >= v2 gives false.
			return value > v1 && value < v2;
		}
		
		public static Rectangle Slerp(Rectangle r0, Rectangle r1, float amountper)
		{
			//Slerp used for smooth sliding
			Vector2 v0 = r0.Location.ToVector2();
			Vector2 v1 = r1.Location.ToVector2();
			Vector2 s0 = new Vector2(r0.Width,r0.Height);
			Vector2 s1 = new Vector2(r1.Width,r1.Height);
			// SmoothStep eases in and out over amountper. The int casts truncate toward zero.
			Vector2 pos = Vector2.SmoothStep(v0,v1,amountper);
			Vector2 siz = Vector2.SmoothStep(s0,s1,amountper);
			Rectangle ret = new Rectangle((int)pos.X,(int)pos.Y,(int)siz.X,(int)siz.Y);
			return ret;		
		}
		public static bool CompareFloat(float f1, float f2, float diff)
		{
			float sub = f1-f2;
			// The tolerance is inclusive here: a difference equal to diff still counts as equal.
			if(Math.Abs(sub) > diff)
			{
				return false;	
			}
			return true;
		}
		public static bool CompareQuaternion(Quaternion v1, Quaternion v2, float diff)
		{
			// Each of the four components must be within diff on its own.
			if(CompareFloat(v1.X,v2.X,diff)
				&& CompareFloat(v1.Y,v2.Y,diff)
				&& CompareFloat(v1.Z,v2.Z,diff)
				&& CompareFloat(v1.W,v2.W,diff)
			)
			{
				return true;	
			}
			return false;
		}
		public static bool CompareVector(Vector3 v1, Vector3 v2, float diff)
		{
			// Squared distances avoid a square root. The test is strictly less, so a distance of
			// exactly diff is not equal.
			return Vector3.DistanceSquared(v1,v2) < diff*diff;	
		}
		public static bool CompareVector(Vector2 v1, Vector2 v2, float diff)
		{
			return Vector2.DistanceSquared(v1,v2) < diff*diff;	
		}
		public static int RndSeed()
		{
			var d = DateTime.Now;
			// The product peaks at 999*59*59*23 = 79,982,937, within int range. It is 0 whenever
			// any factor is 0, such as during second 0 or hour 0.
			float seed = d.Millisecond;
            seed *= d.Second;
            seed *= d.Minute;
            seed *= d.Hour;
            return (int)seed;
        }
		
		public static string RndString(Random r, string delim, string List)
		{
			// Every character of delim is a separator and empty pieces stay, so "a,,b" gives three
			// choices, one of them "".
			string[] arr = List.Split(delim.ToCharArray());
			var len = arr.GetLength(0);
			var ri = RndI(r,len);
			return arr[ri];
			
		}
		public static object RndArray(Random r, Array o)
		{
			// An empty array gives index 0, and GetValue then throws.
			var ri = RndI(r,o.Length);
			
			return o.GetValue(ri);
		}
		
		
		public static T RndObject<T>(Random r, List<T> list)
		{
			// Next(0) returns 0, so an empty list throws on the indexer.
			var ri = RndI(r,list.Count);
			return list[ri];
			
		}
		public static T RndObject<T>(Random r, params T[] o)
		{
			var ri = RndI(r,o.Length);
			
			return o[ri];
		}
		public static List<T> RndItemList<T>(Random r, List<T> srclist, int MaxItems, float ProbabilityOfZero, float szfactor)
		{
			return MyUtils.RndItemList<T>(r,srclist,MaxItems,0,ProbabilityOfZero,szfactor);	
		}
		public static List<T> RndItemList<T>(Random r, List<T> srclist, int MaxItems, int MinItems, float ProbabilityOfZero, float szfactor)
		{
			var ret = new List<T>();
			
			// Items are drawn with replacement, so the list can repeat entries.
			var nItems = RndItems(r,MaxItems,MinItems,ProbabilityOfZero,szfactor);
			
			for(var i = 0; i < nItems; i++)
			{
				ret.Add(RndObject(r,srclist));
			}
			
			return ret;
		}
		public static int RndItems(Random r, int MaxItems, int MinItems, float ProbabilityOfZero, float szfactor)
		{
			// Starts at MinItems. Each step stops with chance ProbabilityOfZero / szfactor (0.3
			// with szfactor 1), otherwise adds one, up to MaxItems. If MinItems >= MaxItems,
			// MinItems returns with no draw.
			var nCom = MinItems;
			while(nCom < MaxItems)
			{
				
				float rr = MyUtils.Rnd(r);
				rr *= szfactor;
				if(rr<ProbabilityOfZero)
				{
					return nCom;
				}
				else
				{
					nCom += 1;
				}
			}
			return nCom;
		}
		public static bool RndOdds(Random r, int OneOfThisNumber)
		{
			// True with chance 1/n. n = 1 always gives true, and so does 0, because Next(0)
			// returns 0.
			var i = RndI(r,OneOfThisNumber);
			return i == 0;
		}
		
		//Random number generator functions
		public static bool RndB(Random r)
		{
			return RndI(r, 2) == 0;
		}
		
		public static int RndI(Random r, int max)
		{
			return r.Next(max);
		}
		public static int RndI(Random r, int min, int max)
		{
			// Result is in [min, max).
			return MyUtils.RndI(r,max - min) + min;
		}
		public static float Rnd(Random r)
		{
			return (float)r.NextDouble();
		}
		public static float Rnd(Random r, float min, float max)
		{
			float ret = Rnd(r);
			// Scales [0, 1) onto [min, max). With max below min the range runs downward from min.
			ret *= (max - min);
			ret += min;
			return ret;
		}
		public static Rectangle AbsRect(int x1, int y1, int x2, int y2)
		{
			// Takes two corners; x2 < x1 gives a negative width.
			return new Rectangle(x1,y1,x2-x1,y2-y1);	
		}
		
		
		public static Vector3 RndV3Pos(Random r)
        {
            Vector3 ret = Vector3.Zero;
            ret.X = MyUtils.Rnd(r, 0.0f, 1.0f);
            ret.Y = MyUtils.Rnd(r, 0.0f, 1.0f);
            ret.Z = MyUtils.Rnd(r, 0.0f, 1.0f);
            return ret;
        }
		public static Vector3 RndV3(Random r)
        {
            Vector3 ret = Vector3.Zero;
            // Each component is in [-1, 1), and the vector is not normalized.
            ret.X = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.Y = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.Z = MyUtils.Rnd(r, -1.0f, 1.0f);
            return ret;
        }
		
		public static Vector3 RndV3N(Random r)
        {
            Vector3 ret = Vector3.Zero;
            ret.X = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.Y = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.Z = MyUtils.Rnd(r, -1.0f, 1.0f);
            // Normalized, so the result has unit length.
            ret = Vector3.Normalize(ret);
            return ret;
        }

        public static Vector2 RndV2(Random r)
        {
            Vector2 ret = Vector2.Zero;
            ret.X = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.Y = MyUtils.Rnd(r, -1.0f, 1.0f);
            // Normalized even though the name has no N, unlike RndV3N.
            ret = Vector2.Normalize(ret);
            return ret;
        }
		public static Vector2 RndV2Pos(Random r)
        {
            Vector2 ret = Vector2.Zero;
            ret.X = MyUtils.Rnd(r, 0.0f, 1.0f);
            ret.Y = MyUtils.Rnd(r, 0.0f, 1.0f);
            return ret;
        }
		public static Point RndPoint(Random r, Point Max)
		{
			Point ret = Point.Zero;
            // RndI(r, 0, n) is r.Next(n), so this matches the MaxX/MaxY overload below for the
            // same Random state.
            ret.X = MyUtils.RndI(r, 0, Max.X);
            ret.Y = MyUtils.RndI(r, 0, Max.Y);
            return ret;
		}
        public static Quaternion RndQ(Random r)
        {
            Quaternion ret = Quaternion.Identity;
            ret.X = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.Y = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.Z = MyUtils.Rnd(r, -1.0f, 1.0f);
            ret.W = MyUtils.Rnd(r, -1.0f, 1.0f);
            // All four components are drawn and then scaled to unit length.
            ret = Quaternion.Normalize(ret);
            return ret;
        }
		public static Point RndPoint(Random r, int MaxX,int MaxY)
        {
        	var rx = r.Next(MaxX);
        	var ry = r.Next(MaxY);
        	return new Point(rx,ry);
        }
		public static Color RndColor(Random r, Color Min, Color Max)
		{
			
			// Alpha is drawn too, between Min.A and Max.A.
			Vector4 v4 = MyUtils.RndV4(r, Min.ToVector4(), Max.ToVector4());
			return new Color(v4);
		}
		public static float AverageRGB(Color c1)
		{
			Vector3 v3 = c1.ToVector3();
			// Alpha is ignored. The result is the mean of R, G and B on a 0–1 scale.
			return (v3.X + v3.Y + v3.Z) / 3.0f;
		}
		public static Color AddColor(Color c1, Color c2)
		{
			Vector4 v4 = c1.ToVector4() + c2.ToVector4();
			v4 = v4.Clamp(Vector4.Zero, Vector4.One);
			return new Color(v4);
		}
		public static Color MultiplyColor(Color c1, Color c2)
		{
			Vector4 v4 = c1.ToVector4() * c2.ToVector4();
			v4 = v4.Clamp(Vector4.Zero, Vector4.One);
			return new Color(v4);
		}
		public static Vector4 AddColor(Vector4 c1, Vector4 c2)
		{
			var p = c1 + c2;
			return p.Clamp(Vector4.Zero, Vector4.One);
		}
		public static Vector4 MultiplyColor(Vector4 c1, Vector4 c2)
		{
			var p = c1 * c2;
			return p.Clamp(Vector4.Zero, Vector4.One);
		}
		public static Color RndGray(Random r, float ColorMin, float ColorMax, float AlphaMin, float AlphaMax)
		{
			float f1 = MyUtils.Rnd(r,ColorMin,ColorMax);
			float a = MyUtils.Rnd(r,AlphaMin,AlphaMax);
			// One value for R, G and B gives a gray; alpha is drawn on its own.
			return new Color(new Vector4(f1,f1,f1,a));
		}
		public static Vector4 RndV4(Random r, Vector4 Min, Vector4 Max)
		{
			float x = MyUtils.Rnd(r, Min.X,Max.X);
			float y = MyUtils.Rnd(r, Min.Y,Max.Y);
			float z = MyUtils.Rnd(r, Min.Z,Max.Z);
			float w = MyUtils.Rnd(r, Min.W,Max.W);
			return new Vector4(x,y,z,w);
		}
		/// <summary>
        /// Like Math.DivRem - comments: http://msdn.microsoft.com/en-us/library/system.math.divrem.aspx
        /// </summary>
        public static int DivRem(int a, int b, out int result)
        {
            // C# division truncates toward zero, so DivRem(-7, 2) returns -3 with remainder -1. b
            // = 0 throws.
            result = a % b;
            return a / b;
        }

		public static Rectangle FitWithAspectRatio(int TrgWidth, int TrgHeight, int ImageWidth, int ImageHeight)
		{
			Rectangle src = new Rectangle(0, 0, ImageWidth, ImageHeight);

			float widthratio = ((float)TrgWidth / ImageWidth);
			float heightratio = ((float)TrgHeight / ImageHeight);

			// Both axes use the smaller ratio: a 400x400 image in 800x600 gets 1.5 from the ratios
			// 2 and 1.5.
			if (widthratio > heightratio)
			{
				src = src.Stretch(heightratio,heightratio);
			}
			else
			{
				src = src.Stretch(widthratio,widthratio);
			}

			// Centering uses the size returned by Stretch, so any spare space is split evenly on
			// each side.
			src.X = (int)(((float)TrgWidth - src.Width) / 2f);
			src.Y = (int)(((float)TrgHeight - src.Height) / 2f);

			return src;
		}
        /// <summary>
        /// http://www.codeproject.com/Articles/11114/Enums-and-Strings-Part-
        /// </summary>
        public static T[] GetEnumValues<T>()
        {
            Type t = typeof(T);

            // T has no enum constraint, so the check happens at run time.
            if (!t.IsEnum)
                throw new ArgumentException("Type '" + t.Name + "' is not an enum");

            // An enum's members are its public static literal fields. The value__ field is an
            // instance field, so it is left out.
            return t.GetFields(System.Reflection.BindingFlags.Public |
              System.Reflection.BindingFlags.Static).Where(n => n.IsLiteral).Select(
              field => (T)field.GetValue(null)).ToArray();
        }
        public static string[] GetEnumStrings<T>()
        {
            Type t = typeof(T);

            if (!t.IsEnum)
                throw new ArgumentException("Type '" + t.Name + "' is not an enum");

            return t.GetFields(System.Reflection.BindingFlags.Public |
              System.Reflection.BindingFlags.Static).Where(n => n.IsLiteral).Select(
              field => field.Name).ToArray();
        }

		public static void DisposeList(List<IDisposable> lst)
		{
			while(lst.Count > 0)
			{
				// Each item leaves the list before Dispose, so if Dispose throws, that item is
				// gone while the rest stay in the list.
				var d = lst[0];
				lst.RemoveAt(0);
				d.Dispose();
			}
		}
		public static string ToShortDesc(this TimeSpan d)
		{
			// Uses the largest nonzero unit and drops smaller ones: 1 day 2 h 3 min 4 s shows no
			// seconds. A negative span falls through to the seconds line.
			if(d.Days > 0) return string.Format("{0} days {1} hrs {2} minutes",Format.AsString(d.Days),Format.AsString(d.Hours),Format.AsString(d.Minutes));
			if(d.Hours > 0) return string.Format("{0} hrs {1} minutes",Format.AsString(d.Hours),Format.AsString(d.Minutes));
			if(d.Minutes > 0) return string.Format("{0} minutes {1} seconds",Format.AsString(d.Minutes),Format.AsString(d.Seconds));
			return string.Format("{0} seconds",Format.AsString(d.Seconds));
		}
		public static Color TrueColour(this bool value, Color CTrue, Color CFalse)
		{
			return value ? CTrue : CFalse;
		}
		public static string TrueString(this bool value, string STrue, string SFalse)
		{
			
			return value ? STrue : SFalse;
		}
		public static float Fraction(this float value,float Min, float Max)
		{
			// Inverse of Lerp: 5 in [0, 20] gives 0.25. The result is not clamped, and Min equal
			// to Max divides by zero.
			return (value - Min) / (Max - Min);
		}
		/// <summary>
        /// Performs a piecewise color interpolation. For instance, given the input colors red, yellow, and green
        /// and fraction=.5, this function would return yellow.
        /// </summary>
        /// <param name="fraction">Position in [0, 1]</param>
        /// <param name="colors">Any number of colors</param>
        public static Color Lerp(float fraction, params Color[] colors)
        {
            int count = colors.Length;

            if (count == 1)
                return colors[0];

            if (count == 2)
                return Color.Lerp(colors[0], colors[1], fraction);

            int imax = count - 1;
            // With three colors and fraction 0.75: imax 2, val 1.5, i 1, f 0.5, so the result is
            // halfway between colors[1] and colors[2].
            float val = fraction * imax;
            int i = (int)Math.Floor(val);
            // fraction 1 gives i = imax, which would index past the end. Clamping to imax - 1 with
            // f = 1 returns the last color. An empty array still ends in an index exception.
            if (i >= imax) i = imax - 1;
            float f = val - i;

            return Color.Lerp(colors[i], colors[i + 1], f);
        }
		
		

		public static void NearestVector(ref Vector3 CurrentPosition, ref Vector3 v1, ref float v1DistSQ, ref Vector3 v2, out Vector3 result, out float resultDistSQ)
		{
			// result is copied from v1 before v2 is measured, so callers can pass one variable as
			// both v1 and result.
			result = v1;
			resultDistSQ = v1DistSQ;
			var v2DistSQ = Vector3.DistanceSquared(CurrentPosition, v2);
			// Strictly less, so ties keep v1 and the earlier candidate wins.
			if (v2DistSQ < resultDistSQ)
			{
				result = v2;
				resultDistSQ = v2DistSQ;
			}
		}
		public static Vector3 NearestVector(Vector3 CurrentPosition,Vector3 v1, Vector3 v2, Vector3 v3)
		{
			Vector3 ret = v1;
			float retDist = Vector3.DistanceSquared(CurrentPosition,v1);
			MyUtils.NearestVector(ref CurrentPosition,ref ret,ref retDist,ref v2,out ret,out retDist);
			MyUtils.NearestVector(ref CurrentPosition,ref ret,ref retDist,ref v3,out ret,out retDist);
			return ret;
		}
		public static Vector3 NearestVector(Vector3 CurrentPosition,Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4)
		{
			Vector3 ret = v1;
			float retDist = Vector3.DistanceSquared(CurrentPosition,v1);
			MyUtils.NearestVector(ref CurrentPosition,ref ret,ref retDist,ref v2,out ret,out retDist);
			MyUtils.NearestVector(ref CurrentPosition,ref ret,ref retDist,ref v3,out ret,out retDist);
			MyUtils.NearestVector(ref CurrentPosition,ref ret,ref retDist,ref v4,out ret,out retDist);
			return ret;
		}
		public static Vector3 NearestVector(Vector3 CurrentPosition, ref Vector3[] v)
		{
			// An empty array throws here.
			Vector3 ret = v[0];
			float retDist = Vector3.DistanceSquared(CurrentPosition,v[0]);
			for(int i = 1; i < v.Length; i++)
			{
				MyUtils.NearestVector(ref CurrentPosition,ref ret,ref retDist,ref v[i],out ret,out retDist);
			}
			return ret;
		}
		/// <summary>
		/// Disposes of an IDisposable object, and sets it to null.  This removes the chance of dangling pointers!
		/// </summary>
		/// <param name="a">The IDisposable to dispose of.</param>
		public static void MyDispose(ref IDisposable a)
		{
			// Because of ref, the caller's variable is nulled. The argument must be a variable
			// declared as IDisposable.
			if(a == null) return;
			a.Dispose();
			a = null;
		}
		public static void RenderFor3D(GraphicsDevice GraphicsDevice)
		{
			RenderState.RevertDefault(GraphicsDevice);
		}
	}
	
}
