/*
 * Pairs an integer index with an array of 3D points, storing and returning the array as given.
 */
using Microsoft.Xna.Framework;

namespace Junction.ProceduralModel
{
    public class Polygon
    {
        int _idx;
        Vector3[] _points;

        public Polygon( int idx, Vector3[] points )
        {
            _idx = idx;
            _points = points;
        }

        public int Idx { get { return _idx; } }
        public Vector3[] Points { get { return _points; } }
    }
}
