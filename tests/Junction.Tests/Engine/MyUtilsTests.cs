/*
 * Checks the MyUtils helpers: random names and picks, maths and colour helpers, comparisons, enum
 * and text helpers, and disposal. The random tests seed System.Random so every run sees the same
 * draws. They check properties that must hold for each result, such as length range, letter
 * pattern or membership in the source, rather than exact values, and the name tests sweep 200
 * seeds. The other tests compare single calls with hand-worked results, and a small Counted class
 * records how often Dispose reaches each object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Junction.Utils;
using Microsoft.Xna.Framework;
using Xunit;

namespace Junction.Tests.Engine
{
    public class RandomPickTests
    {
        /// <summary>
        /// These are the letters the name tests treat as vowels; every other letter counts as a
        /// consonant.
        /// </summary>
        const string Vowels = "aeiou";

        [Fact]
        public void RandomName_AlternatesVowelsAndConsonants()
        {
            // The same seed gives the same name, and a length range of 0 to 1 gives an empty
            // string.
            Assert.Equal(MyUtils.RandomName(42, 4, 9), MyUtils.RandomName(42, 4, 9));
            Assert.Equal("", MyUtils.RandomName(1, 0, 1));
            for (int seed = 0; seed < 200; seed++)
            {
                string name = MyUtils.RandomName(seed, 4, 9);
                // Bounds of 4 and 9 give lengths 4 to 8, so the upper bound is exclusive.
                Assert.InRange(name.Length, 4, 8);
                Assert.All(name, ch => Assert.InRange(ch, 'a', 'z'));
                for (int i = 2; i < name.Length; i++)
                {
                    // No three letters in a row may be all vowels or all consonants.
                    bool v0 = Vowels.Contains(name[i - 2]), v1 = Vowels.Contains(name[i - 1]), v2 = Vowels.Contains(name[i]);
                    Assert.False(v0 == v1 && v1 == v2, name);
                }
                for (int i = 1; i < name.Length; i++)
                {
                    // A letter may repeat only if it is one of those listed.
                    Assert.True(name[i] != name[i - 1] || "abdefglmnoprst".Contains(name[i]), name);
                }
            }
        }

        [Fact]
        public void RandomName2_FollowsItsLetterTable()
        {
            // The int-seed overload must give the same name as passing a Random built from that
            // seed.
            Assert.Equal(MyUtils.RandomName2(7, 5, 10), MyUtils.RandomName2(new Random(7), 5, 10));
            for (int seed = 0; seed < 200; seed++)
            {
                string name = MyUtils.RandomName2(seed, 3, 12);
                // Bounds of 3 and 12 give lengths 3 to 11, and the first two letters are always
                // one vowel and one consonant.
                Assert.InRange(name.Length, 3, 11);
                Assert.NotEqual(Vowels.Contains(name[0]), Vowels.Contains(name[1]));
                for (int i = 2; i < name.Length; i++)
                {
                    // After a doubled letter, the next one must switch between vowel and
                    // consonant. After q only i or u may follow, and after h, v, w, x, y or z only
                    // a vowel may follow.
                    if (name[i - 1] == name[i - 2])
                    {
                        Assert.NotEqual(Vowels.Contains(name[i - 1]), Vowels.Contains(name[i]));
                    }
                    else if (name[i - 1] == 'q')
                    {
                        Assert.Contains(name[i], "iu");
                    }
                    else if ("hvwxyz".Contains(name[i - 1]))
                    {
                        Assert.Contains(name[i], Vowels);
                    }
                }
            }
        }

        [Fact]
        public void Picks_ComeFromTheirSources()
        {
            Random r = new Random(9);
            List<string> src = new List<string> { "x", "y", "z" };
            for (int i = 0; i < 50; i++)
            {
                // RndString splits on either separator character, so the three parts a, b and c
                // are the only possible results.
                Assert.Contains(MyUtils.RndString(r, ",;", "a,b;c"), new[] { "a", "b", "c" });
                Assert.Contains(MyUtils.RndObject(r, src), src);
                Assert.Contains(MyUtils.RndObject(r, 3, 5, 7), new[] { 3, 5, 7 });
                // RndArray returns an object, hence the cast before the membership check.
                Assert.Contains((int)MyUtils.RndArray(r, new[] { 1, 2 }), new[] { 1, 2 });
                // RndI's upper bound is exclusive, so 3 to 6 gives 3 to 5, while Rnd's float range
                // may reach both ends. RndPoint draws each coordinate below the given size.
                Assert.InRange(MyUtils.RndI(r, 3, 6), 3, 5);
                Assert.InRange(MyUtils.Rnd(r, -2, 2), -2f, 2f);
                // The random 3D vector, 2D vector and quaternion helpers all give unit-length
                // results.
                Assert.Equal(1f, MyUtils.RndV3N(r).Length(), 4);
                Assert.Equal(1f, MyUtils.RndV2(r).Length(), 4);
                Assert.Equal(1f, MyUtils.RndQ(r).Length(), 4);
                Point p = MyUtils.RndPoint(r, new Point(4, 2));
                Assert.InRange(p.X, 0, 3);
                Assert.InRange(p.Y, 0, 1);

                // Each checked channel lies between the two colours' values for that channel.
                Color c = MyUtils.RndColor(r, new Color(10, 20, 30, 40), new Color(20, 40, 60, 80));
                Assert.InRange(c.R, 10, 20);
                Assert.InRange(c.B, 30, 60);
                Assert.InRange(c.A, 40, 80);
                // RndGray gives equal red, green and blue between 0.2 * 255 = 51 and 0.4 * 255 =
                // 102, and an alpha of 1 becomes 255.
                Color g = MyUtils.RndGray(r, 0.2f, 0.4f, 1, 1);
                Assert.Equal(g.R, g.G);
                Assert.Equal(g.R, g.B);
                Assert.InRange(g.R, 51, 102);
                Assert.Equal(255, g.A);
            }
            Assert.True(MyUtils.RndSeed() >= 0);
        }

        [Fact]
        public void ItemCountsAndOdds()
        {
            Random r = new Random(3);
            // With these arguments the seeded draws give fixed counts of 2 and 5.
            Assert.Equal(2, MyUtils.RndItems(r, 5, 2, 1, 0.5f));
            Assert.Equal(5, MyUtils.RndItems(r, 5, 2, 0, 1));
            List<string> src = new List<string> { "ore", "gas" };
            // Four picks come from a two-item source, so items repeat, and every pick is one of
            // the source items.
            List<string> picked = MyUtils.RndItemList(r, src, 4, 3, 0, 1);
            Assert.Equal(4, picked.Count);
            Assert.All(picked, s => Assert.Contains(s, src));
            // These arguments return an empty list.
            Assert.Empty(MyUtils.RndItemList(r, src, 4, 1, 0.5f));
            for (int i = 0; i < 20; i++)
            {
                // Odds of 1 always succeed.
                Assert.True(MyUtils.RndOdds(r, 1));
                Assert.InRange(MyUtils.RndItems(r, 6, 1, 0.5f, 1), 1, 6);
            }
            // Odds of 4 succeed about one time in four. Two thousand draws average 500, which the
            // test checks within 400 to 600.
            int hits = Enumerable.Range(0, 2000).Count(i => MyUtils.RndOdds(r, 4));
            Assert.InRange(hits, 400, 600);
        }
    }

    public class MathHelperTests
    {
        /// <summary>
        /// The values are spaced apart, so GetEnumValues is seen to return the declared members
        /// rather than the numbers 0 to 2.
        /// </summary>
        enum Phase { Wait = 1, Run = 4, Stop = 9 }

        [Fact]
        public void Lerps()
        {
            Assert.Equal(7.5f, MyUtils.Lerp(5, 10, 0.5f));
            // With three colour stops, 0.5 lands on the middle stop, 1 on the last, and 0.25
            // halfway between the first two. A single stop is returned for any amount.
            Assert.Equal(Color.Yellow, MyUtils.Lerp(0.5f, Color.Red, Color.Yellow, Color.Lime));
            Assert.Equal(Color.Lime, MyUtils.Lerp(1f, Color.Red, Color.Yellow, Color.Lime));
            Assert.Equal(Color.Lerp(Color.Red, Color.Yellow, 0.5f), MyUtils.Lerp(0.25f, Color.Red, Color.Yellow, Color.Lime));
            Assert.Equal(Color.Blue, MyUtils.Lerp(0.7f, Color.Blue));
            Assert.Equal(Color.Lerp(Color.Red, Color.Blue, 0.3f), MyUtils.Lerp(0.3f, Color.Red, Color.Blue));
            // Slerp on rectangles gives the field-by-field midpoint at 0.5 and the start at 0.
            Assert.Equal(new Rectangle(5, 10, 20, 25), MyUtils.Slerp(new Rectangle(0, 0, 10, 10), new Rectangle(10, 20, 30, 40), 0.5f));
            Assert.Equal(new Rectangle(0, 0, 10, 10), MyUtils.Slerp(new Rectangle(0, 0, 10, 10), new Rectangle(10, 20, 30, 40), 0));
        }

        [Fact]
        public void ColoursAddAndMultiplyWithClamping()
        {
            // AddColor caps each channel at 255, so 200 + 100 gives 255. MultiplyColor of red and
            // lime zeroes every colour channel and keeps alpha at 255.
            Assert.Equal(Color.White, MyUtils.AddColor(Color.White, Color.Gray));
            Assert.Equal(new Color(255, 128, 0, 255), MyUtils.AddColor(new Color(200, 0, 0, 255), new Color(100, 128, 0, 255)));
            Assert.Equal(new Color(0, 0, 0, 255), MyUtils.MultiplyColor(Color.Red, Color.Lime));
            // The Vector4 forms clamp each component to 0 to 1: 0.5 + 0.7 gives 1, and 2 and -1
            // clamp to 1 and 0.
            Assert.Equal(Vector4.One, MyUtils.AddColor(new Vector4(0.5f), new Vector4(0.7f)));
            Assert.Equal(new Vector4(0.25f), MyUtils.MultiplyColor(new Vector4(0.5f), new Vector4(0.5f)));
            Assert.Equal(new Vector4(1, 0, 1, 1), MyUtils.MultiplyColor(new Vector4(2, -1, 1, 1), Vector4.One));
        }

        [Fact]
        public void Compares()
        {
            // CompareFloat accepts a difference equal to the tolerance, so 0.5 passes and 0.6
            // fails.
            Assert.True(MyUtils.CompareFloat(1, 1.5f, 0.5f));
            Assert.False(MyUtils.CompareFloat(1, 1.6f, 0.5f));
            Assert.True(MyUtils.CompareQuaternion(Quaternion.Identity, new Quaternion(0.01f, 0, 0, 1), 0.02f));
            Assert.False(MyUtils.CompareQuaternion(Quaternion.Identity, new Quaternion(0, 0, 0, 0.9f), 0.02f));
            // CompareVector is strict: a distance of 1 against a tolerance of 1 fails, and even
            // equal vectors fail with a tolerance of 0. The point (0.5, 0.5) is about 0.707 from
            // the origin and passes.
            Assert.True(MyUtils.CompareVector(Vector3.Zero, new Vector3(0.9f, 0, 0), 1));
            Assert.False(MyUtils.CompareVector(Vector3.Zero, new Vector3(1, 0, 0), 1));
            Assert.False(MyUtils.CompareVector(Vector2.Zero, Vector2.Zero, 0));
            Assert.True(MyUtils.CompareVector(Vector2.Zero, new Vector2(0.5f, 0.5f), 1));
            // Between excludes its ends. Fraction gives the position within the range: (3 - 2) /
            // (6 - 2) = 0.25.
            Assert.True(5.Between(4, 6));
            Assert.False(5.Between(5, 10));
            Assert.Equal(0.25f, 3f.Fraction(2, 6));
        }

        [Fact]
        public void FitNearestAndDivRem()
        {
            // A square source in 800 by 600 takes the full height, 600 by 600, centred at x = (800
            // - 600) / 2 = 100. A 16:9 source takes the full width, 800 by 450, centred at y =
            // (600 - 450) / 2 = 75.
            Assert.Equal(new Rectangle(100, 0, 600, 600), MyUtils.FitWithAspectRatio(800, 600, 400, 400));
            Assert.Equal(new Rectangle(0, 75, 800, 450), MyUtils.FitWithAspectRatio(800, 600, 1600, 900));

            Vector3 at = Vector3.Zero;
            // Distances from the origin are 5, 1 and 2, so (0, 1, 0) wins. In the second call, (0,
            // 0, -1) is nearest at a distance of 1.
            Assert.Equal(new Vector3(0, 1, 0), MyUtils.NearestVector(at, new Vector3(5, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 2)));
            Assert.Equal(new Vector3(0, 0, -1), MyUtils.NearestVector(at, new Vector3(5, 0, 0), new Vector3(0, 2, 0), new Vector3(0, 0, 3), new Vector3(0, 0, -1)));
            Vector3[] all = { new Vector3(3, 0, 0), new Vector3(-3, 0, 0), new Vector3(2, 2, 2) };
            // (3, 0, 0) and (-3, 0, 0) tie at 3, while (2, 2, 2) is about 3.46 away. The first of
            // the tied vectors is returned.
            Assert.Equal(new Vector3(3, 0, 0), MyUtils.NearestVector(at, ref all));
            Vector3 v1 = new Vector3(1, 0, 0), v2 = new Vector3(-1, 0, 0), result;
            float d1 = 1, dist;
            // v1 and v2 are both 1 from the origin, and v1 is the expected result.
            MyUtils.NearestVector(ref at, ref v1, ref d1, ref v2, out result, out dist);
            Assert.Equal(v1, result);

            int rem;
            // DivRem truncates toward zero, so -7 / 3 gives -2 with remainder -1; the remainder
            // takes the dividend's sign.
            Assert.Equal(2, MyUtils.DivRem(7, 3, out rem));
            Assert.Equal(1, rem);
            Assert.Equal(-2, MyUtils.DivRem(-7, 3, out rem));
            Assert.Equal(-1, rem);
        }

        [Fact]
        public void EnumsTextAndTime()
        {
            // Values and names come in declaration order, and a non-enum type argument throws
            // ArgumentException.
            Assert.Equal(new[] { Phase.Wait, Phase.Run, Phase.Stop }, MyUtils.GetEnumValues<Phase>());
            Assert.Equal(new[] { "Wait", "Run", "Stop" }, MyUtils.GetEnumStrings<Phase>());
            Assert.Throws<ArgumentException>(() => MyUtils.GetEnumValues<int>());
            Assert.Throws<ArgumentException>(() => MyUtils.GetEnumStrings<Vector2>());

            // Capitalise upper-cases the first letter and lower-cases the rest. CapitaliseFirst
            // changes only the first letter, and null gives an empty string.
            Assert.Equal("Hello", "hELLO".Capitalise());
            Assert.Equal("HELLO wORLD", "hELLO wORLD".CapitaliseFirst());
            Assert.Equal("", MyUtils.CapitaliseFirst(null));

            // With days present, the text shows days, hours and minutes; with hours, it shows
            // hours and minutes. With minutes it shows minutes and seconds, and below a minute
            // only whole seconds. Smaller parts are dropped without rounding: 59 seconds do not
            // lift 15 minutes, and 9.8 seconds shows as 9.
            Assert.Equal("1 days 2 hrs 0 minutes", new TimeSpan(1, 2, 0, 30).ToShortDesc());
            Assert.Equal("3 hrs 15 minutes", new TimeSpan(3, 15, 59).ToShortDesc());
            Assert.Equal("4 minutes 5 seconds", new TimeSpan(0, 4, 5).ToShortDesc());
            Assert.Equal("9 seconds", TimeSpan.FromSeconds(9.8).ToShortDesc());
        }

        /// <summary>
        /// Counts Dispose calls, so the tests can see whether each object was disposed once, twice
        /// or not at all.
        /// </summary>
        sealed class Counted : IDisposable
        {
            public int Disposed;
            public void Dispose() { Disposed++; }
        }

        [Fact]
        public void Disposal()
        {
            Counted a = new Counted(), b = new Counted();
            List<IDisposable> list = new List<IDisposable> { a, b };
            // DisposeList disposes each item once and empties the list.
            MyUtils.DisposeList(list);
            Assert.Empty(list);
            Assert.Equal(1, a.Disposed);
            Assert.Equal(1, b.Disposed);

            IDisposable held = a;
            // MyDispose disposes the held object and sets the reference to null, so a second call
            // finds null and disposes nothing more.
            MyUtils.MyDispose(ref held);
            Assert.Null(held);
            Assert.Equal(2, a.Disposed);
            MyUtils.MyDispose(ref held);
            Assert.Equal(2, a.Disposed);
        }
    }
}
