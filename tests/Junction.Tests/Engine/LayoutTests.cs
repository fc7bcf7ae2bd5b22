/*
 * Checks the Rectangle, Color and number extension methods used for screen layout, plus a few
 * small value types. Most tests compare one call with a hand-worked result, so each expected
 * rectangle can be traced from its input by simple arithmetic. LayoutScale is checked on its own
 * and through PositionExpand, which matches an explicit point and scale. The queue, wrapped float
 * and meter tests pin down results at the limits: an empty queue, values past the wrap, and values
 * outside the meter's range.
 */
using System;
using Junction.Extensions;
using Junction.Library;
using Junction.Library.Library;
using Microsoft.Xna.Framework;
using Xunit;

namespace Junction.Tests.Engine
{
    public class RectangleLayoutTests
    {
        [Fact]
        public void Project_MapsClipSpaceOntoTheRectangle()
        {
            Rectangle screen = new Rectangle(10, 20, 200, 100);
            // The clip-space origin maps to the rectangle's centre, (10 + 200 / 2, 20 + 100 / 2) =
            // (110, 70). Clip (1, 1) maps to the right edge 210 and the top edge 20, so clip-space
            // Y up becomes screen Y down.
            Assert.Equal(new Vector3(110, 70, 0), screen.Project(Vector3.Zero, Matrix.Identity, Matrix.Identity, Matrix.Identity));
            Assert.Equal(new Vector3(210, 20, 0), screen.Project(new Vector3(1, 1, 0), Matrix.Identity, Matrix.Identity, Matrix.Identity));

            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 2, 1, 100);
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up);
            // From (0, 0, 10) with a 90 degree view and aspect 2, the plane z = 0 shows x from -20
            // to 20. The point x = 10 is halfway to the right edge, so screen X is 110 + 0.5 * 100
            // = 160 and Y stays at the centre, 70.
            Vector3 p = screen.Project(new Vector3(10, 0, 0), projection, view, Matrix.Identity);
            Assert.Equal(160f, p.X, 3);
            Assert.Equal(70f, p.Y, 3);
        }

        [Fact]
        public void Union_GrowsOnlyTowardThePoint()
        {
            Rectangle r = new Rectangle(10, 10, 10, 10);
            // A point already inside leaves the rectangle unchanged. The point (5, 30) moves the
            // left edge to 5 and the bottom to 30 while the right edge stays at 20, giving width
            // 15 and height 20.
            Extension.Union(ref r, new Point(15, 15));
            Assert.Equal(new Rectangle(10, 10, 10, 10), r);
            Extension.Union(ref r, new Point(5, 30));
            Assert.Equal(new Rectangle(5, 10, 15, 20), r);
            // Union with a rectangle keeps the outermost edge on each side: left and top 0, right
            // 40, and bottom still 30.
            Extension.Union(ref r, new Rectangle(0, 0, 40, 2));
            Assert.Equal(new Rectangle(0, 0, 40, 30), r);
        }

        [Fact]
        public void MaxSquareFitAndFitNear()
        {
            // A 100 by 50 rectangle gives a 50 square centred across at x = (100 - 50) / 2 = 25.
            // For 11 by 21, the test expects a side of 10 at y 5.
            Assert.Equal(new Rectangle(25, 0, 50, 50), new Rectangle(0, 0, 100, 50).MaxSquare());
            Assert.Equal(new Rectangle(0, 5, 10, 10), new Rectangle(0, 0, 11, 21).MaxSquare());

            Rectangle extent = new Rectangle(0, 0, 200, 200);
            // Fit moves a rectangle without resizing it. A y of -10 becomes 0 inside the 300
            // extent, and in the 200 extent (190, 190) moves back to (200 - 20, 200 - 30) = (180,
            // 170).
            Assert.Equal(new Rectangle(190, 0, 20, 30), new Rectangle(190, -10, 20, 30).Fit(new Rectangle(0, 0, 300, 300)));
            Assert.Equal(new Rectangle(180, 170, 20, 30), new Rectangle(190, 190, 20, 30).Fit(extent));

            Rectangle tip = new Rectangle(0, 0, 20, 10);
            // The expected placements are above the area at y 90 - 10 = 80 when there is room, and
            // below it at y 20 when above would leave the extent. The tip goes to the right,
            // vertically centred at (20, 95), when the area fills the extent's height, and at the
            // given point (5, 5) when the area fills the whole extent.
            Assert.Equal(new Rectangle(90, 80, 20, 10), tip.FitNear(extent, new Point(5, 5), new Rectangle(90, 90, 20, 20)));
            Assert.Equal(new Rectangle(90, 20, 20, 10), tip.FitNear(extent, new Point(5, 5), new Rectangle(90, 0, 20, 20)));
            Assert.Equal(new Rectangle(20, 95, 20, 10), tip.FitNear(new Rectangle(0, 0, 40, 200), new Point(5, 5), new Rectangle(0, 0, 20, 200)));
            Assert.Equal(new Rectangle(5, 5, 20, 10), tip.FitNear(new Rectangle(0, 0, 20, 20), new Point(5, 5), new Rectangle(0, 0, 20, 20)));
        }

        [Fact]
        public void GrowStretchExpandAndShift()
        {
            Rectangle r = new Rectangle(10, 20, 30, 40);
            // Grow scales about the centre: a zero scale leaves an empty rectangle at (10 + 15, 20
            // + 20) = (25, 40). Stretch keeps the top-left corner and scales only the size.
            Assert.Equal(new Rectangle(25, 40, 0, 0), r.Grow(Vector2.Zero));
            Assert.Equal(r, r.Grow(Vector2.One));
            Assert.Equal(new Rectangle(10, 20, 15, 80), r.Stretch(new Vector2(0.5f, 2)));
            Assert.Equal(r, r.Stretch(Vector2.One));

            // PositionExpand scales position and size and then adds the offset: x = 10 * 2 + 5 =
            // 25 and y = 20 * 0.5 + 5 = 15, with a size of 60 by 20.
            Assert.Equal(new Rectangle(25, 15, 60, 20), r.PositionExpand(new Point(5, 5), new Vector2(2, 0.5f)));
            Assert.Equal(new Rectangle(20, 10, 60, 20), r.PositionExpand(new Vector2(2, 0.5f)));
            Assert.Equal(new Rectangle(25, 15, 60, 20), r.PositionExpand(new LayoutScale(new Point(5, 5), new Vector2(2, 0.5f))));

            // Expand with integers adds to the size. With a Vector2 it grows by that fraction: 30
            // * 1.5 = 45 and 40 * 1.25 = 50. With a rectangle, the expected result moves the
            // corner by 5 and grows the size by 5.
            Assert.Equal(new Rectangle(10, 20, 33, 44), r.Expand(3, 4));
            Assert.Equal(new Rectangle(10, 20, 33, 44), r.Expand(new Point(3, 4)));
            Assert.Equal(new Rectangle(10, 20, 45, 50), r.Expand(new Vector2(0.5f, 0.25f)));
            Assert.Equal(new Rectangle(15, 25, 35, 45), r.Expand(new Rectangle(5, 5, 10, 10)));

            Assert.Equal(new Rectangle(13, 16, 30, 40), r.Shift(3, -4));
            Assert.Equal(new Rectangle(13, 16, 30, 40), r.Shift(new Point(3, -4)));
            // Vector2 shifts are truncated toward zero, 3.7 to 3 and -4.2 to -4, so the result
            // matches the integer shifts.
            Assert.Equal(new Rectangle(13, 16, 30, 40), r.Shift(new Vector2(3.7f, -4.2f)));
        }

        [Fact]
        public void LerpContainsAndCenterRelative()
        {
            // Each field is interpolated on its own, so halfway from (0, 0, 10, 10) to (10, 20,
            // 30, 40) is (5, 10, 20, 25).
            Assert.Equal(new Rectangle(5, 10, 20, 25), Extension.Lerp(new Rectangle(0, 0, 10, 10), new Rectangle(10, 20, 30, 40), 0.5f));
            Rectangle r = new Rectangle(0, 0, 10, 10);
            // MonoGame's own Rectangle.Contains(Vector2) keeps the edges; this one leaves them out.
            Assert.True(Extension.Contains(r, new Vector2(5, 5)));
            Assert.False(Extension.Contains(r, new Vector2(0, 5)));
            Assert.False(Extension.Contains(r, new Vector2(5, 10)));
            // CenterRelative returns the top-left corner that centres the 20 by 10 rectangle in
            // the other: 100 + (60 - 20) / 2 = 120 and 100 + (30 - 10) / 2 = 110.
            Assert.Equal(new Vector2(120, 110), new Rectangle(0, 0, 20, 10).CenterRelative(new Rectangle(100, 100, 60, 30)));
        }

        [Fact]
        public void ColoursAndClamps()
        {
            Color c = new Color(100, 200, 50, 77);
            // Bright doubles and Dim halves the colour channels, and Mul scales them by its
            // factor. Each caps at 255 and keeps alpha at 77, so 200 becomes 255 under both
            // doubling and 1.5.
            Assert.Equal(new Color(200, 255, 100, 77), c.Bright());
            Assert.Equal(new Color(50, 100, 25, 77), c.Dim());
            Assert.Equal(new Color(150, 255, 75, 77), c.Mul(1.5f));
            Assert.Equal(5, 9.Clamp(0, 5));
            Assert.Equal(0, (-3).Clamp(0, 5));
            Assert.Equal(3, 3.Clamp(0, 5));
            // Clamp works on each Vector4 component separately.
            Assert.Equal(new Vector4(0, 0.5f, 1, 1), new Vector4(-1, 0.5f, 2, 1).Clamp(Vector4.Zero, Vector4.One));
        }
    }

    public class LayoutScaleTests
    {
        [Fact]
        public void Scale_OffsetsThenScales()
        {
            LayoutScale scale = new LayoutScale(10, 0, 2, 1.5f);
            // The offset is added before scaling: (100 + 10) * 2 = 220 and (40 + 0) * 1.5 = 60.
            // The rectangle's size is scaled but not offset, so 50 by 20 becomes 100 by 30.
            Assert.Equal(new Vector2(220, 60), scale.Scale(new Vector2(100, 40)));
            Assert.Equal(new Rectangle(220, 60, 100, 30), scale.Scale(new Rectangle(100, 40, 50, 20)));
            // The offset is truncated to whole pixels for rectangles.
            LayoutScale half = new LayoutScale(new Vector2(0.5f, 0.5f), new Vector2(2, 2));
            // The vector keeps the fraction, (1 + 0.5) * 2 = 3, while the rectangle drops it, (1 +
            // 0) * 2 = 2.
            Assert.Equal(new Vector2(3, 3), half.Scale(Vector2.One));
            Assert.Equal(new Rectangle(2, 2, 2, 2), half.Scale(new Rectangle(1, 1, 1, 1)));
        }
    }

    public class QueueAndWrapTests
    {
        [Fact]
        public void FlexiQueue_EnqueuesAtBothEnds()
        {
            FlexiQueue<string> q = new FlexiQueue<string>();
            q.Enqueue("a");
            q.Enqueue("b");
            // EnqueueAtTop puts the item at the front, so it is peeked and dequeued ahead of
            // earlier items.
            q.EnqueueAtTop("c");
            Assert.Equal(3, q.Count);
            Assert.Equal("c", q.Peek());
            q.Dequeue();
            Assert.Equal("a", q.Peek());
            q.Clear();
            Assert.Equal(0, q.Count);
            // An empty queue throws ArgumentOutOfRangeException from both Dequeue and Peek.
            Assert.Throws<ArgumentOutOfRangeException>(() => q.Dequeue());
            Assert.Throws<ArgumentOutOfRangeException>(() => q.Peek());
        }

        [Fact]
        public void WrappedFloat_WrapsByMax()
        {
            WrappedFloat w = new WrappedFloat(10);
            // Values past the maximum wrap by it, so 25 gives 5 and 12.5 gives 2.5. The negative
            // -1 is expected to be kept as given.
            w.Value = 25;
            Assert.Equal(5f, w.Value);
            w.Value = 12.5f;
            Assert.Equal(2.5f, w.Value);
            w.Value = -1;
            Assert.Equal(-1f, w.Value);
        }
    }

    public class MeterTests
    {
        [Fact]
        public void Meter_ClampsAndKeepsItsFraction()
        {
            // With 5 in a range of 0 to 10 the fraction is 0.5. Setting 20 clamps to 10, and
            // SetFraction clamps too, so -3 gives 0.
            Meter m = new Meter(5, 0, 10);
            Assert.Equal(0.5f, m.Fraction);
            m.Value = 20;
            Assert.Equal(10f, m.Value);
            Assert.Equal(1f, m.Fraction);
            m.SetFraction(0.25f);
            Assert.Equal(2.5f, m.Value);
            m.SetFraction(-3);
            Assert.Equal(0f, m.Value);

            m.Value = 4;
            // Rescale multiplies both the maximum and the value, giving 20 and 8. The fraction
            // stays at 0.4, the same as 4 against 10 gave.
            m.Rescale(2);
            Assert.Equal(20f, m.Max);
            Assert.Equal(8f, m.Value);
            Assert.Equal(0.4f, m.Fraction, 4);

            // Lowering Max does not re-clamp the value.
            m.Max = 4;
            Assert.Equal(8f, m.Value);
            Assert.Equal(2f, m.Fraction);

            // A two-argument meter holding 3 reports a fraction of 0. The copy constructor keeps
            // its source's fraction of 0.7.
            Meter flat = new Meter(3, 3);
            Assert.Equal(3f, flat.Value);
            Assert.Equal(0f, flat.Fraction);
            Meter copy = new Meter(new Meter(7, 0, 10));
            Assert.Equal(0.7f, copy.Fraction, 4);
        }

        [Fact]
        public void Meter_ComparesAndRandomises()
        {
            Meter m = new Meter(5, 0, 10);
            // At fraction 0.5, IsLessThan is strict and fails at 0.5, while IsGreaterThan succeeds
            // at 0.5 and fails at 0.6.
            Assert.True(m.IsLessThan(0.6f));
            Assert.False(m.IsLessThan(0.5f));
            Assert.True(m.IsGreaterThan(0.5f));
            Assert.False(m.IsGreaterThan(0.6f));

            // The fixed seed makes the run repeat. Every randomised value must lie in 0 to 10 and
            // agree with Fraction.
            Random r = new Random(4);
            for (int i = 0; i < 50; i++)
            {
                m.Randomise(r);
                Assert.InRange(m.Value, 0f, 10f);
                Assert.Equal(m.Value / 10f, m.Fraction, 4);
            }
        }
    }
}
