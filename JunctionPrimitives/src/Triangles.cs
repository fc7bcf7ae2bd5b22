/*
 * Stores triangles as a flat vertex array, three consecutive vertices per triangle, built from a
 * list, an array or raw vertices. Triangle(index) rebuilds one triangle, Transform produces a new
 * transformed set, and BoundingBox caches the axis-aligned box of all vertices.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Junction.Primitives;

namespace Junction.Primitives
{
    public class Triangles
    {
        BoundingBox _bx;
        Vector3[] _Verticies;

        public Microsoft.Xna.Framework.Vector3[] Verticies
        {
            get { return _Verticies; }
            set { _Verticies = value; _bx = default(BoundingBox); }
        }
        int _length;
        public int Length
        {
            get { return _length; }
            set { _length = value; }
        }

        //
        // Constructors
        //
        public Triangles()
        {
        }
        public Triangles(List<Triangle> tris)
        {
            _Verticies = new Vector3[tris.Count * 3];
            int i = 0;
            foreach (Triangle t in tris)
            {
                _Verticies[i++] = t.P0;
                _Verticies[i++] = t.P1;
                _Verticies[i++] = t.P2;
            }
            _length = _Verticies.Length / 3;
        }
        public Triangles(Triangle[] tris)
        {
            _Verticies = new Vector3[tris.Length * 3];
            for (int i = 0; i < tris.Length; i++)
            {
                _Verticies[i * 3] = tris[i].P0;
                _Verticies[i * 3 + 1] = tris[i].P1;
                _Verticies[i * 3 + 2] = tris[i].P2;
            }
            _length = _Verticies.Length / 3;
        }
        public Triangles(Vector3[] Verts)
        {
            _Verticies = (Vector3[])Verts.Clone();
            // Clones the input so later edits to Verts do not reach this set. Length uses integer
            // division, so 7 vertices give 2 triangles.
            _length = _Verticies.Length / 3;
        }
        public Triangle Triangle(int index)
        {
            // Index 2 reads vertices 6, 7 and 8; an index that runs past the array throws from the
            // array access.
            int i = index * 3;
            return new Junction.Primitives.Triangle(_Verticies[i], _Verticies[i + 1], _Verticies[i + 2]);
        }
        //
        // general functions
        //
        public virtual Triangles Transform(Matrix m)
        {
            Vector3[] _transpoints = null;
            // The ref overload allocates the output array, and the Vector3[] constructor copies it
            // again into the new set.
            Transform(m, ref _transpoints);
            return new Triangles(_transpoints);
        }
        public virtual void Transform(Matrix m, ref Vector3[] _transpoints)
        {
            _transpoints = new Vector3[_Verticies.Length];
            // Applies m to every vertex as a point, translation included, and writes into the new
            // array so the original vertices stay unchanged.
            Vector3.Transform(_Verticies, ref m, _transpoints);
        }
        public BoundingBox BoundingBox()
        {
            // A box with Min equal to Max is treated as not yet computed. A single-point mesh is
            // recomputed on every call. Setting Verticies clears the box, but vertices changed in
            // place after the first call are not picked up.
            if (_bx.Min == _bx.Max)
            {
                _bx = Microsoft.Xna.Framework.BoundingBox.CreateFromPoints(_Verticies);
            }
            return _bx;
        }
    }
}
