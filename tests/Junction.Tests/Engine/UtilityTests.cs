/*
 * Unit tests for engine helpers: a clamped scalar with word descriptions, string-formatting
 * extensions, assembly identity, a frame-rate counter and scene-lighting constructors. Each test
 * builds its values directly and asserts on the results, and no state is shared between tests. The
 * formatting test switches the current culture to the invariant one and restores it in a finally
 * block, because the expected strings depend on its decimal and group separators.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Junction.Utils;
using Microsoft.Xna.Framework;
using Xunit;

namespace Junction.Tests.Engine
{
    public class CoefficientTests
    {
        [Fact]
        public void Coefficient_ValueFactorAndDescriptions()
        {
            // The expected factors fit Factor = (Value + 1) / 2: 0.75 here, 0.25 for -0.5 and 0
            // for -1.
            Coefficient c = new Coefficient(0.5f);
            Assert.Equal(0.75f, c.Factor);
            Assert.Equal("High", c.DescShort().ToString());
            Assert.Equal("High", c.DescFull().ToString());
            // Input 3 lies outside -1..1, so the expected "V. High" is the word for the top of the
            // range.
            Assert.Equal("V. High", new Coefficient(3).DescShort().ToString());
            Assert.Equal("Negligible", new Coefficient(-1).DescFull().ToString());
            Assert.Equal("Below Average", new Coefficient(-0.2f).DescFull().ToString());

            // Setting Value out of range clamps it, so -4 reads back as -1, whose factor is 0.
            c.Value = -4;
            Assert.Equal(-1f, c.Value);
            Assert.Equal(0f, c.Factor);

            // The padded words come back trimmed. A value of 1 picks the last word, and -0.5 with
            // two builders picks the first.
            string[] words = { " low ", " mid ", " high " };
            Assert.Equal("mid", Coefficient.GetDesc(0.5f, ref words));
            Assert.Equal("high", new Coefficient(1).DescList(ref words));
            StringBuilder[] builders = { new StringBuilder("a"), new StringBuilder("b") };
            Assert.Equal("a", Coefficient.GetDesc(-0.5f, ref builders).ToString());
        }

        [Fact]
        public void Coefficient_AveragesNegatesAndCompares()
        {
            // The 1.6 input is clamped to 1 before averaging, so the mean is (0.5 - 0.1 + 1) / 3 =
            // 1.4 / 3 rather than 2.0 / 3.
            Coefficient avg = Coefficient.AverageCoeff(new Coefficient(0.5f), new Coefficient(-0.1f), new Coefficient(1.6f));
            Assert.Equal(1.4f / 3, avg.Value, 4);
            Assert.Equal(avg.Value, new Coefficient(new Coefficient(0.5f), new Coefficient(-0.1f), new Coefficient(1.6f)).Value);
            // An empty argument list averages to 0.
            Assert.Equal(0f, Coefficient.AverageCoeff().Value);

            // Unary minus negates Value, so the factor drops from 0.75 to 0.25. CompareTo orders
            // coefficients by Value.
            Coefficient neg = -new Coefficient(0.5f);
            Assert.Equal(-0.5f, neg.Value);
            Assert.Equal(0.25f, neg.Factor);
            Assert.Equal(-1, neg.CompareTo(new Coefficient(0.5f)));
            Assert.Equal(1, new Coefficient(0.5f).CompareTo(neg));
            Assert.Equal(0, neg.CompareTo(new Coefficient(-0.5f)));

            // The fixed seed makes the draws repeatable. The random constructor must give a value
            // within -1..1.
            Random r = new Random(2);
            Assert.InRange(new Coefficient(r).Value, -1f, 1f);
            // With bounds 0 and 1, a coefficient of 1 must pass all 20 draws and a coefficient of
            // -1 must fail all 20.
            for (int i = 0; i < 20; i++)
            {
                Assert.True(Coefficient.RandomCoeffEvent(r, new Coefficient(1), 0, 1));
                Assert.False(Coefficient.RandomCoeffEvent(r, new Coefficient(-1), 0, 1));
            }
        }
    }

    public class FormatTests
    {
        [Fact]
        public void AsString_FormsAndFormats()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Plain floats format with two decimals and a group separator, so 1234.5 becomes
                // "1,234.50". The int overload sets the number of decimals.
                Assert.Equal("3.14", 3.14159f.AsString());
                Assert.Equal("1,234.50", 1234.5f.AsString());
                Assert.Equal("2.718", 2.71828f.AsString(3));
                // A Vector3 prints six decimals joined by slashes, and a null nullable vector
                // prints "null". The normalised form scales (0, 0, -9) to unit length before
                // printing.
                Assert.Equal("1.000000/2.500000/-3.000000", new Vector3(1, 2.5f, -3).AsString());
                Assert.Equal("null", ((Vector3?)null).AsString());
                Assert.Equal("0.000000/5.000000/0.000000", ((Vector3?)new Vector3(0, 5, 0)).AsString());
                Assert.Equal("0.000000/0.000000/-1.000000", Format.AsNormalisedString(new Vector3(0, 0, -9)));
                Assert.Equal("null", Format.AsNormalisedString(null));
                Assert.Equal("1.00,2.00", new Vector2(1, 2).AsString());
                Assert.Equal("0.00/0.00/0.00/1.00", Quaternion.Identity.AsString());
                // A box prints its size, Max - Min: (4 - 1) x (6 - 2) x (9 - 3) = 3 x 4 x 6.
                Assert.Equal("3.00 x 4.00 x 6.00", new BoundingBox(new Vector3(1, 2, 3), new Vector3(4, 6, 9)).AsString());
                Assert.Equal("(1, 2, 3, 4)", new Rectangle(1, 2, 3, 4).AsString());
                Assert.Equal("true", true.AsString());
                Assert.Equal("false", false.AsString());
                // Zero becomes a dash, and other integers print as plain digits with no group
                // separator.
                Assert.Equal("-", 0.AsStringOrDash());
                Assert.Equal("12345", 12345.AsStringOrDash());

                // Credit and light-year forms round to one decimal. Tonnes round to whole numbers,
                // so 12.6 becomes 13.
                Assert.Equal("12.3 cr", 12.34f.AsFormatCredit());
                Assert.Equal("5 tn", 5.AsFormatTonnes());
                Assert.Equal("13 tn", 12.6f.AsFormatTonnes());
                Assert.Equal("12.3 cr / tn", 12.34f.AsFormatPrice("tn"));
                Assert.Equal("4.3 light years", 4.26f.AsFormatLightYearsLong());
                Assert.Equal("4.3 lt/yrs", 4.26f.AsFormatLightYearsMedium());
                Assert.Equal("4.3", 4.26f.AsFormatLightYearsVeryShort());
                Assert.Equal("0.1", 0.05f.AsFormatWealthVeryShort());
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }
    }

    public class IdentityAndCounterTests
    {
        [Fact]
        public void GameIdentity_ReadsTheAssemblyAttributes()
        {
            // The identity is read from the test assembly's own attributes, so these strings must
            // match the attributes set on that project.
            global::Utils.GameIdentity id = new global::Utils.GameIdentity(typeof(IdentityAndCounterTests).Assembly);
            Assert.Equal("Junction Test Game", id.TitleFull);
            Assert.Equal("Junction Test Game", id.WindowTitle);
            Assert.Equal("Junction.Tests", id.TitleShort);
            Assert.Equal("Junction Studio", id.Company);
            Assert.Equal("(c) 2026 Junction Studio", id.Copyright);
            Assert.Equal("1.2.3.0", id.Version);
        }

        [Fact]
        public void FPSCounter_ReportsAfterTwoSeconds()
        {
            FPSCounter fps = new FPSCounter();
            // Each update adds 20 ms of elapsed time while total time stays zero, so the counter
            // depends on elapsed time alone.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20));
            for (int i = 0; i < 100; i++)
            {
                fps.Update(frame);
            }
            // After 100 frames exactly 2000 ms have passed and no rate is reported yet. The 101st
            // frame crosses two seconds and reports 101 / 2 = 50.5.
            Assert.Equal("", fps.Rate);
            fps.Update(frame);
            // double.ToString uses the current culture, so the expected text follows the machine's
            // decimal separator.
            Assert.Equal(50.5.ToString(), fps.Rate);
            Assert.True(long.Parse(fps.Mem) > 0);
            // Another 101 frames give the same 50.5, so the count starts again after each report.
            for (int i = 0; i < 101; i++)
            {
                fps.Update(frame);
            }
            Assert.Equal(50.5.ToString(), fps.Rate);
        }
    }

    public class SceneLightingTests
    {
        [Fact]
        public void Constructors_ClampTheirValues()
        {
            // An ambient of 0.05 is raised to 0.1 on each colour channel, with alpha 1. Negative
            // shine and specular power clamp to 0, and the light colour defaults to white.
            SceneLighting low = new SceneLighting(0.05f, -1, -5);
            Assert.Equal(new Vector4(0.1f, 0.1f, 0.1f, 1), low.SceneLightAmbient);
            Assert.Equal(0f, low.Shine);
            Assert.Equal(0f, low.SpecularPower);
            Assert.Equal(Vector4.One, low.SceneLightColor);

            // Ambient and shine of 2 clamp to 1, and a specular power of 200 clamps to 130.
            SceneLighting high = new SceneLighting(new Vector3(1, 2, 3), new Vector3(1, 0.5f, 0), 2, 2, 200);
            Assert.Equal(Vector4.One, high.SceneLightAmbient);
            Assert.Equal(1f, high.Shine);
            Assert.Equal(130f, high.SpecularPower);
            Assert.Equal(new Vector3(1, 2, 3), high.SceneLightPosition);
            Assert.Equal(new Vector4(1, 0.5f, 0, 1), high.SceneLightColor);

            // The default constructor gives an ambient of 0.65, a specular power of 60 and the
            // same light position as the first constructor.
            SceneLighting plain = new SceneLighting();
            Assert.Equal(new Vector4(0.65f, 0.65f, 0.65f, 1), plain.SceneLightAmbient);
            Assert.Equal(low.SceneLightPosition, plain.SceneLightPosition);
            Assert.Equal(60f, plain.SpecularPower);
        }
    }
}
