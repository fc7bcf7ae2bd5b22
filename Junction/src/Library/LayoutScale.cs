using Junction.Extensions;
using Microsoft.Xna.Framework;

namespace Junction.Library
{
    /// <summary>
    /// The offset is added before the proportion is applied, so Offset is in design-size units and
    /// is scaled along with the position.
    /// </summary>
    public class LayoutScale
    {
        Vector2 _Offset = Vector2.Zero;
        Vector2 _Proportion = Vector2.One;

        /// <summary>
        /// Simple class can be used to translate the layout of a menu to cope with screens that
        /// are in size different from the design size.
        /// Initialize with an offset into the screen and the proportion to scale width/height by.
        /// </summary>
        /// <param name="Offset"></param>
        /// <param name="Proportion"></param>
        public LayoutScale(Vector2 Offset, Vector2 Proportion)
        {
            _Offset = Offset;
            _Proportion = Proportion;
        }

        /// <summary>
        /// Simple class can be used to translate the layout of a menu to cope with screens that
        /// are in size different from the design size.
        /// Initialize with an offset into the screen and the proportion to scale width/height by.
        /// </summary>
        /// <param name="Offset"></param>
        /// <param name="Proportion"></param>
        public LayoutScale(Point Offset, Vector2 Proportion)
            : this(Offset.ToVector2(), Proportion)
        { }

        /// <summary>
        /// Simple class can be used to translate the layout of a menu to cope with screens that
        /// are in size different from the design size.
        /// Initialize with an offsetX, offsetY and the proportion to scale width/height by.
        /// </summary>
        /// <param name="Offset"></param>
        /// <param name="Proportion"></param>
        public LayoutScale(float XOffset, float YOffset, float XScale, float YScale)
            : this(new Vector2(XOffset, YOffset), new Vector2(XScale, YScale))
        { }

        public Point Location { get { return _Offset.ToPoint(); } set { _Offset = value.ToVector2(); } }
        public Vector2 Offset { get { return _Offset; } set { _Offset = value; } }
        public Vector2 Proportion { get { return _Proportion; } set { _Proportion = value; } }

        /// <summary>
        /// Translate an input Vector2 v position by the Offset and then scale it by the Proportion
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector2 Scale(Vector2 v)
        {
            // Example: Offset (10,0), Proportion (2,1.5) and v (100,40) give (220,60).
            v += _Offset;
            v *= _Proportion;
            return v;
        }
        /// <summary>
        /// Take a rectangle that is posotioned and sclaed locally and proportionally scale it to the target
        /// by Offset and Proportion.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public Rectangle Scale(Rectangle r)
        {
            // The offset is truncated to whole pixels before scaling, and each result is truncated
            // again. Width and Height get only the proportion. Example: (100,40,50,20) with Offset
            // (10,0) and Proportion (2,1.5) gives (220,60,100,30).
            r.X += (int)_Offset.X;
            r.Y += (int)_Offset.Y;
            r.X = (int)(_Proportion.X * r.X);
            r.Y = (int)(_Proportion.Y * r.Y);
            r.Width = (int)(_Proportion.X * r.Width);
            r.Height = (int)(_Proportion.Y * r.Height);
            return r;
        }

    }

}
