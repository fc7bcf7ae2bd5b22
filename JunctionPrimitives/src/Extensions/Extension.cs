/*
 * Extension helpers that convert a Vector4 to a Color and return a rectangle's right-bottom
 * corner.
 */
using Microsoft.Xna.Framework;

namespace Junction.Primitives.Extensions
{
    public static class Extension
    {
        public static Color ToColor(this Vector4 value)
        {
            return new Color(value.X, value.Y, value.Z, value.W);
        }

        /// <summary>
        /// Right and Bottom are X+Width and Y+Height, so this point lies one past the last covered
        /// pixel.
        /// </summary>
        public static Point RightBottom(this Rectangle value)
        {
            return new Point(value.Right, value.Bottom);
        }
    }
}
