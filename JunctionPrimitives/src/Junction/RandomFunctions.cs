/*
 * Helpers over System.Random that give uniform floats in [0,1) or in a given range, and random
 * unit vectors.
 */
using System;
using Microsoft.Xna.Framework;

namespace Junction
{
    public static class RandomFunctions
    {
        public static float Rnd(Random r)
        {
            return (float)r.NextDouble();
        }
        public static float Rnd(Random r, float min, float max)
        {
            // Example: NextDouble 0.25 with min 2 and max 6 gives 0.25*4+2 = 3.
            float ret = Rnd(r);
            ret *= (max - min);
            ret += min;
            return ret;
        }
        public static Vector3 RndV3(Random r)
        {
            Vector3 rndvec = Vector3.Zero;
            rndvec.X = Rnd(r, -1.0f, 1.0f);
            rndvec.Y = Rnd(r, -1.0f, 1.0f);
            rndvec.Z = Rnd(r, -1.0f, 1.0f);
            rndvec = Vector3.Normalize(rndvec);

            return rndvec;
        }
    }
}
