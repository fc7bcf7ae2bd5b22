/*
 * Extension methods that turn vectors, numbers, rectangles, dates and game quantities into display
 * strings. Floats go through Math.Round and an "N" format, which uses the current culture and
 * digit grouping. Ints use the invariant culture with no grouping, so under en-US 1234.5f shows as
 * "1,234.50" but the int 1234 shows as "1234".
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Junction.Primitives;

namespace Junction.Utils
{
    public static class Format
    {
        public static string AsNormalisedString(Vector3? v)
        {
            // Unlike most methods here this is not an extension method; a zero vector normalises
            // to NaN components.
            if (v != null)
            {
                return AsString(Vector3.Normalize(v.Value));
            }
            return "null";

        }
        public static string AsString(this Vector3? v)
        {
            if (v != null)
            {
                return AsString(v.Value);
            }
            return "null";

        }
        public static string AsString(this bool v)
        {
            if (v) return "true";
            return "false";
        }
        public static string AsString(this Vector2 v)
        {
            return AsString(v.X) + "," + AsString(v.Y);
        }
        public static string AsString(this Vector3 v)
        {
            // Vector3 uses six decimals with '/' separators, while Vector2 uses two decimals with
            // a comma.
            return AsString(v.X, 6) + "/" + AsString(v.Y, 6) + "/" + AsString(v.Z, 6);
        }
        public static string AsString(this Quaternion v)
        {
            return AsString(v.X) + "/" + AsString(v.Y) + "/" + AsString(v.Z) + "/" + AsString(v.W);
        }
        public static string AsString(this BoundingBox bbx)
        {
            var w = bbx.Width();
            var h = bbx.Height();
            var d = bbx.Depth();
            return AsString(w) + " x " + AsString(h) + " x " + AsString(d);
        }
        public static string AsString(this float value)
        {
            return Math.Round(value, 2).ToString("N2");
        }
        public static string AsString(this float value, int decimals)
        {
            return Math.Round(value, decimals).ToString("N" + decimals);
        }
        public static string AsString(this Rectangle value)
        {
            return string.Format("({0}, {1}, {2}, {3})", value.X, value.Y, value.Width, value.Height);
        }
        public static string AsDateTimeString(this DateTime value)
        {
            // Short date and time formats come from the current culture.
            return value.ToShortDateString() + " " + value.ToShortTimeString();
        }
        public static string AsStringOrDash(this int value)
        {
            // Zero shows as "-"; any other value goes through the invariant int format.
            if (value == 0) return "-";
            return AsString(value);
        }
        public static string AsString(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
        public static string AsFormatCredit(this float value)
        {
            return AsString(value, 1) + " cr";
        }
        public static string AsFormatTonnes(this int Weight)
        {
            return AsString(Weight) + " tn";
        }
        public static string AsFormatTonnes(this float Weight)
        {
            // Rounds to whole tonnes: 12.6 becomes "13 tn".
            return AsString(Weight, 0) + " tn";
        }
        public static string AsFormatPrice(this float value, string WeightDesc)
        {
            // Under en-US, AsFormatPrice(12.34f, "tn") rounds to one decimal and returns "12.3 cr
            // / tn".
            return AsFormatCredit(value) + " / " + WeightDesc;
        }
        public static string AsFormatLightYearsLong(this float value)
        {
            return AsString(value, 1) + " light years";
        }
        public static string AsFormatLightYearsMedium(this float value)
        {
            return AsString(value, 1) + " lt/yrs";
        }
        public static string AsFormatLightYearsVeryShort(this float value)
        {
            return AsString(value, 1);
        }
        public static string AsFormatWealthVeryShort(this float value)
        {
            return AsString(value, 1);
        }
    }
}
