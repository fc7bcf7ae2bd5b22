/*
 * Checks that two Vector3 values lie close together, and makes xUnit run every test in this
 * assembly one at a time.
 */
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Junction.Tests
{
    /// <summary>
    /// Approximate comparisons for the XNA vector types.
    /// </summary>
    public static class Near
    {
        public static void Equal(Vector3 expected, Vector3 actual, float tolerance = 1e-4f)
        {
            // Uses straight-line distance, so the tolerance bounds all three component differences
            // together.
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + " but got " + actual);
        }
    }
}
