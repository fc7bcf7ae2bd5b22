/*
 * Extension methods on XNA Rectangle, Point, Vector2, Vector4, Color and int, used for screen
 * layout, projection and color scaling. The Rectangle helpers (apart from the Union overloads)
 * work on a copy of the struct and return it, so the caller's value stays as it was. Project turns
 * a world-space point into pixel coordinates inside a viewport rectangle. FitNear places a
 * rectangle beside another one by trying each side in turn and clamping each try with Fit. The
 * Vector2-to-Point conversion used throughout truncates toward zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Junction.Library;

namespace Junction.Extensions
{
	public static class Extension
	{
		/// <summary>
		/// Multiplies world, then view, then projection, which is the row-vector order XNA uses,
		/// then hands the combined matrix to the ref overload.
		/// </summary>
		public static Vector3 Project(this Rectangle value, Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			Matrix wvp = Matrix.Multiply(Matrix.Multiply (world, view), projection);
			Vector3 vector;
			Project (ref value, ref source, ref wvp, out vector);
			return vector;
		}
		public static void Project(ref Rectangle Rect, ref Vector3 source, ref Matrix wvp, out Vector3 vector)
		{
			Vector3.Transform (ref source, ref wvp, out vector);
			
			// a is the homogeneous w of the transformed point, and dividing by it turns clip space
			// into normalized device coordinates in -1..1; the divide is skipped only when w
			// equals 1.
			float a = (((source.X * wvp.M14) + (source.Y * wvp.M24)) + (source.Z * wvp.M34)) + wvp.M44;
			if (!WithinEpsilon(a, 1f))
			{
				vector = vector / a;
			}
			// Maps normalized coordinates to pixels, flipping Y because screen rows grow downward:
			// in a rect (0,0,800,600), (0,0) lands at (400,300) and a Y of 1 lands on row 0.
			vector.X = (((vector.X + 1f) * 0.5f) * Rect.Width) + Rect.X;
			vector.Y = (((-vector.Y + 1f) * 0.5f) * Rect.Height) + Rect.Y;
		}		
		private static bool WithinEpsilon(float a, float b)
		{
			float difference = a - b;
			// float.Epsilon is the smallest positive float, so for values near 1 this is
			// effectively an exact equality test.
			return ((-float.Epsilon <= difference) && (difference <= float.Epsilon));
		}		
		
		public static Point Min(this Rectangle value)
		{
			return value.Location;
		}
		public static Point Max(this Rectangle value)
		{
			return new Point(value.Right, value.Bottom);
		}
		/// <summary>
		/// Grows value in place to cover r by folding in r's top-left and bottom-right corners.
		/// </summary>
		public static void Union(ref Rectangle value, Rectangle r)
		{
			Union (ref value, r.Location);
			Union (ref value, r.Max ());
		}
		public static void Union(ref Rectangle value, Point p)
		{

			// Each axis moves only the edge that the point lies beyond. Example: value (10,10,5,5)
			// and p (4,20) give dx 6, so X becomes 4 and Width becomes 11, keeping the right edge
			// at 15; Y 20 is past the bottom edge at 15, so Height grows by 5.
			if (p.X > value.Right)
			{
				value.Width += (p.X - value.Right);
			}
			else if (p.X < value.X)
			{
				int dx = value.X - p.X;
				value.X -= dx;
				value.Width += dx;
			}
			if (p.Y > value.Bottom)
			{
				value.Height += (p.Y - value.Bottom);
			}
			else if (p.Y < value.Y)
			{
				int dy = value.Y - p.Y;
				value.Y -= dy;
				value.Height += dy;
			}
		}		
		
		public static Rectangle MaxSquare(this Rectangle value)
		{
			Rectangle ret = new Rectangle(value.Center.X, value.Center.Y, 0, 0);
			int Axis = 0;
			if (value.Width > value.Height)
			{
				Axis = value.Height;
			}
			else
			{
				Axis = value.Width;
			}
			// Side is twice the half of the shorter edge, so odd sizes lose one pixel. Example:
			// (0,0,100,60) has center (50,30) and Axis 30, and inflating gives (20,0,60,60).
			Axis /= 2;
			ret.Inflate(Axis, Axis);
			return ret;
		}		
		public static float AspectRatio(this Rectangle value)
		{
			// The cast makes this a float division; a zero height gives infinity or NaN instead of
			// throwing.
			return (float)value.Width/value.Height;
		}
		public static Rectangle Lerp(Rectangle start, Rectangle end, float factor)
		{
			// Location and size are interpolated separately, and each result is truncated to whole
			// pixels.
			Point p = Vector2.Lerp (ToVector2(start.Location), ToVector2(end.Location), factor).ToPoint();
			Point Dims = Vector2.Lerp (ToVector2(start.Dimensions()), ToVector2(end.Dimensions()), factor).ToPoint();
			return new Rectangle(p.X,p.Y, Dims.X, Dims.Y);
		}
		public static Rectangle LerpPosition(this Rectangle value, Rectangle end, float factor)
		{
			Point p = Vector2.Lerp (ToVector2(value.Location), ToVector2(end.Location), factor).ToPoint();
			value.Location = p;
			return value;
		}
		public static Point Dimensions(this Rectangle value)
		{
			return new Point (value.Width, value.Height);
		}
		public static bool Contains(this Rectangle value, Vector2 v)
		{
			// The comparisons are strict, so points lying exactly on an edge count as outside.
			if (v.X > value.X &&
			    v.X < (value.X + value.Width) &&
			    v.Y > value.Y &&
			    v.Y < (value.Y + value.Height))
			{
				return true;
			}
			return false;
		}
		public static Rectangle FitNear(this Rectangle value, Rectangle MaxExtent, Point Default, Rectangle rect)
		{
			Rectangle ret = value;
			// The tries go above, below, right, then left of rect, each centered on rect's
			// matching axis and keeping value's size.
			for (int i = 0; i < 4; i++)
			{
				switch (i)
				{
					case 0:
					{
						ret.X = rect.Center.X - ret.Width / 2;
						ret.Y = rect.Y - ret.Height;
						break;
					}
					case 1:
					{
						ret.X = rect.Center.X - ret.Width / 2;
						ret.Y = rect.Bottom;
						break;
					}
					case 2:
					{
						ret.X = rect.Right;
						ret.Y = rect.Center.Y - ret.Height / 2;
						break;
					}
					case 3:
					{
						ret.X = rect.X - ret.Width;
						ret.Y = rect.Center.Y - ret.Height / 2;
						break;
					}
				}
				// Clamping into MaxExtent can push the try back over rect, which is why the
				// overlap is tested only after Fit.
				ret = ret.Fit(MaxExtent);
				if (!ret.Intersects(rect))
				{
					return ret;
				}
			}
			// If every side overlaps, value's size is placed at Default without clamping.
			return new Rectangle(Default.X, Default.Y, value.Width, value.Height);
		}					
		public static Rectangle Fit(this Rectangle value, Rectangle r)
		{			
			Rectangle ret = value;
			int x = 0;
			int y = 0;
			// Fit only moves the rectangle and never resizes it. On each axis it corrects one
			// edge, checking left and top first, so a rectangle larger than r lines up with r's
			// left or top and overflows on the other side. Example: (-5,0,10,10) inside
			// (0,0,100,100) gets x = 5 and moves to (0,0,10,10).
			if (ret.X < r.X)
			{
				x = r.X - ret.X;
			}
			else if (ret.Right > r.Right)
			{
				x = r.Right - ret.Right;
			}
			if (ret.Y < r.Y)
			{
				y = r.Y - ret.Y;
			}
			else if (ret.Bottom > r.Bottom)
			{
				y = r.Bottom - ret.Bottom;
			}
			ret.Offset (x, y);
			return ret;
		}
		public static Rectangle Grow(this Rectangle value, Vector2 v)
		{
			// v scales the half-size, and the result is inflated from a zero-size rect at the
			// center. Example: (0,0,100,60) with v (2,2) gives half-size (100,60) and returns
			// (-50,-30,200,120).
			v = v * (value.Dimensions().ToVector2() / 2);
			Rectangle ret = new Rectangle(value.Center.X, value.Center.Y,0,0);
			return Inflate(ret, v);
		}
		public static Rectangle Inflate(this Rectangle value, Vector2 v)
		{
			Point p = v.ToPoint();
			Rectangle ret = value;
			ret.Inflate(p.X, p.Y);
			return ret;
		}
		public static Rectangle Stretch(this Rectangle value, Vector2 v)
		{
			// The Vector2.One shortcut returns value untouched; other factors scale the size while
			// keeping X and Y.
			if (v == Vector2.One)
			{
				return value;
			}
			return value.Stretch(v.X, v.Y);
		}
		public static Rectangle Stretch(this Rectangle value, float x, float y)
		{
			Rectangle ret = value;
			
			ret.Width = (int)(x * ret.Width);
			ret.Height = (int)(y * ret.Height);
			return ret;
		}
		public static Rectangle PositionExpand(this Rectangle value, Vector2 v)
		{
			return value.PositionExpand(new Point(), v);
		}
		public static Rectangle PositionExpand(this Rectangle value, LayoutScale v)
		{
			return value.PositionExpand(v.Location, v.Proportion);
		}
		public static Rectangle PositionExpand(this Rectangle value, Point p, Vector2 v)
		{
			Rectangle ret = value;
			
			// Position and size are both scaled by v, and then the position is offset by p.
			// Example: (10,20,30,40) with v (2,2) and p (5,5) gives (25,45,60,80).
			ret.X = p.X + (int)(v.X * ret.X);
			ret.Y = p.Y + (int)(v.Y * ret.Y);
			ret.Width = (int)(v.X * ret.Width);
			ret.Height = (int)(v.Y * ret.Height);
			return ret;
		}
		public static Rectangle Expand(this Rectangle value, int x, int y)
		{
			Rectangle ret = value;
			ret.Width += x;
			ret.Height += y;
			return ret;
		}		
		public static Rectangle Expand(this Rectangle value, Rectangle ExpandBy)
		{
			// ExpandBy's X and Y move the top-left inward while shrinking the size, so the right
			// and bottom edges stay put; then Width and Height add to the size. Example:
			// (0,0,100,100) expanded by (10,10,5,5) gives (10,10,95,95).
			Rectangle ret = value;
			ret.X += ExpandBy.X;
			ret.Width -= ExpandBy.X;
			ret.Y += ExpandBy.Y;
			ret.Height -= ExpandBy.Y;
			
			ret.Width += ExpandBy.Width;
			ret.Height += ExpandBy.Height;
			return ret;
		}
		public static Rectangle Expand(this Rectangle value, Vector2 v)
		{
			// Grows the size by a fraction of the rectangle's own size, keeping its top-left.
			return value.Expand(new Point((int)(value.Width * v.X), (int)(value.Height * v.Y)));
		}
		public static Rectangle Expand(this Rectangle value, Point p)
		{
			return value.Expand(p.X, p.Y);
		}
		public static Rectangle Down(this Rectangle value, int amt)
		{
			Rectangle ret = value;
			ret.Offset(0,amt);
			return ret;
		}
		public static Vector2 CenterRelative(this Rectangle value, Rectangle other)
		{
			Vector2 size = value.Dimensions ().ToVector2 ();
			Vector2 otherSize = other.Dimensions ().ToVector2 ();
			// Returns the top-left that centers value inside other. Example: a 20x10 value in
			// (100,100,60,40) gives (120,115).
			return ((otherSize - size) / 2) + other.Location.ToVector2 ();
		}	
		public static Rectangle Shift(this Rectangle value, Point p)
		{
			return value.Shift(p.X, p.Y);
		}
		public static Rectangle Shift(this Rectangle value, Vector2 v)
		{
			return value.Shift((int)v.X, (int)v.Y);
		}
		public static Rectangle Shift(this Rectangle value, int X, int Y)
		{
			Rectangle ret = value;
			ret.Offset(X, Y);
			return ret;
		}		
		public static Vector4 Clamp(this Vector4 value, Vector4 Min, Vector4 Max)
		{
			Vector4 ret = new Vector4(MathHelper.Clamp(value.X, Min.X, Max.X),
			                          MathHelper.Clamp(value.Y, Min.Y, Max.Y),
			                          MathHelper.Clamp(value.Z, Min.Z, Max.Z),
			                          MathHelper.Clamp(value.W, Min.W, Max.W));
			return ret;
		}
		
		public static Vector2 ToVector2(this Point value)
		{
			return new Vector2(value.X, value.Y);
		}
		public static Point Subtract(this Point p0, Point p1)
		{
			return new Point(p0.X - p1.X, p0.Y - p1.Y);
		}
		public static Vector2 R1(this Vector2 value)
		{
			// Math.Round rounds midpoints to the nearest even digit by default, so 0.25 rounds to
			// 0.2.
			value.X = (float)Math.Round(value.X, 1);
			value.Y = (float)Math.Round(value.Y, 1);
			return value;
		}			
		public static Vector2 R0(this Vector2 value)
		{
			value.X = (float)Math.Round(value.X);
			value.Y = (float)Math.Round(value.Y);
			return value;
		}		
		public static Point ToPoint(this Vector2 value)
		{
			// The int cast truncates toward zero, so -0.7 becomes 0 instead of -1.
			return new Point((int)value.X, (int)value.Y);
		}
		public static Color Bright(this Color c)
		{
			return c.Mul(2);
		}
		public static Color Dim(this Color c)
		{
			return c.Mul(.5f);
		}
		public static Color Mul(this Color c, float factor)
		{
			// Each channel is capped at 255, and alpha is left unchanged.
			c.R = (byte)Math.Min((int)(c.R * factor), 255);
			c.G = (byte)Math.Min((int)(c.G * factor), 255);
			c.B = (byte)Math.Min((int)(c.B * factor), 255);
			return c;
		}		
		public static int Clamp(this int value, int Min, int Max)
		{
			// Max is tested first, so if Min is greater than Max, values above Max return Max.
			if (value > Max)
			{
				return Max;
			}
			if (value < Min)
			{
				return Min;
			}
			return value;
		}
	}
}
