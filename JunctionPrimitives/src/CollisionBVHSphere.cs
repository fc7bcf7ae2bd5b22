/*
 * Builds and queries a tree of bounding spheres around triangle geometry, where each non-leaf node
 * splits into up to eight smaller child spheres. Triangles go in one at a time through AddTriangle
 * on the root. A non-leaf node that a triangle touches tries all eight child positions and creates
 * a child only where Triangle.Intersects reports the triangle touching that child's sphere. Every
 * node keeps its sphere as built (Bs) and a transformed copy (BoundingSphere). Transform refreshes
 * the copy for a whole subtree at once, while TransformNode refreshes one node and caches the last
 * matrix. The static Intersects methods walk the transformed spheres against a ray, a point or a
 * second tree, report leaf spheres and skip any subtree whose sphere misses.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Junction.Primitives
{
    public class CollisionBVHSphere
    {
        /// <summary>
        /// Child slots stay null until CreateNode fills one for a triangle that touches it.
        /// AddTriangle fixes each slot's offset from this node's center, and every walk in this
        /// class visits the slots in the declared order.
        /// </summary>
        private CollisionBVHSphere _LUF;
        private CollisionBVHSphere _RUF;
        private CollisionBVHSphere _LLF;
        private CollisionBVHSphere _RLF;

        private CollisionBVHSphere _LUB;
        private CollisionBVHSphere _RUB;
        private CollisionBVHSphere _LLB;
        private CollisionBVHSphere _RLB;

        private string _Name;
        /// <summary>
        /// The sphere as built, in the tree's own space; the leaf rule, the triangle tests, child
        /// placement and SmallestNode all use it rather than the transformed copy.
        /// </summary>
        private BoundingSphere _bs;
        /// <summary>
        /// A copy of _bs transformed by _lastTrans; the queries and list methods return this one.
        /// </summary>
        private BoundingSphere _transbs;

        private int _depth;
        /// <summary>
        /// Counts the triangles that passed this node's intersection test in AddTriangle; adding
        /// the same triangle twice counts it twice.
        /// </summary>
        private int _triangles;
        /// <summary>
        /// Set from radius and depth by the constructor and later switched to true by AddTriangle;
        /// once it is true, only the public setter can clear it.
        /// </summary>
        private bool _IsLeaf;

        /// <summary>
        /// These defaults apply to the parameterless and single-sphere constructors. The
        /// five-argument constructor replaces both, and CreateNode hands this node's values on to
        /// its children.
        /// </summary>
        private int _MaxTraversalDepth = 6;
        private float _MinLeafNodeSize = 0.1f;
        /// <summary>
        /// Starts as Identity, which matches _transbs being a plain copy of _bs after construction,
        /// so TransformNode(Matrix.Identity) on a fresh node returns without recomputing.
        /// </summary>
        private Matrix _lastTrans = Matrix.Identity;



        #region Accesors
        /// <summary>
        /// Changing these limits after construction doesn't re-evaluate IsLeaf on this node; only
        /// children that CreateNode builds later see the new values.
        /// </summary>
        public int MaxTraversalDepth
        {
            get { return _MaxTraversalDepth; }
            set { _MaxTraversalDepth = value; }
        }

        public float MinLeafNodeSize
        {
            get { return _MinLeafNodeSize; }
            set { _MinLeafNodeSize = value; }
        }

        public CollisionBVHSphere LUF
        {
            get { return _LUF; }
            set { _LUF = value; }
        }

        public CollisionBVHSphere RUF
        {
            get { return _RUF; }
            set { _RUF = value; }
        }

        public CollisionBVHSphere LLF
        {
            get { return _LLF; }
            set { _LLF = value; }
        }

        public CollisionBVHSphere RLF
        {
            get { return _RLF; }
            set { _RLF = value; }
        }

        public CollisionBVHSphere LUB
        {
            get { return _LUB; }
            set { _LUB = value; }
        }

        public CollisionBVHSphere RUB
        {
            get { return _RUB; }
            set { _RUB = value; }
        }

        public CollisionBVHSphere LLB
        {
            get { return _LLB; }
            set { _LLB = value; }
        }

        public CollisionBVHSphere RLB
        {
            get { return _RLB; }
            set { _RLB = value; }
        }

        /// <summary>
        /// Setting Bs doesn't refresh BoundingSphere. The copy keeps its old value until Transform
        /// runs, or until TransformNode is called with a matrix different from the cached one.
        /// </summary>
        public BoundingSphere Bs
        {
            get { return _bs; }
            set { _bs = value; }
        }

        /// <summary>
        /// Returns the transformed sphere, not Bs, so it reflects whichever matrix was applied
        /// last.
        /// </summary>
        public BoundingSphere BoundingSphere
        {
            get { return _transbs; }
            set { _transbs = value; }
        }

        public int Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        public int Triangles
        {
            get { return _triangles; }
            set { _triangles = value; }
        }

        public bool IsLeaf
        {
            get { return _IsLeaf; }
            set { _IsLeaf = value; }
        }
        #endregion


        public CollisionBVHSphere()
        {
        }

        /// <summary>
        /// This node is always a leaf, whatever its radius, and it uses the default limits at depth
        /// 0, so AddTriangle on it only counts triangles.
        /// </summary>
        public CollisionBVHSphere(BoundingSphere bs)
        {
            _bs = bs;
            _transbs = bs;
            _IsLeaf = true;
        }

        /// <summary>
        /// CreateNode passes the parent's depth plus one, so depth grows by one per level below the
        /// node built first.
        /// </summary>
        public CollisionBVHSphere(string Name, BoundingSphere bs, int depth, int MaxTraversalDepth, float MinLeafNodeSize)
        {
            _Name = Name;
            _bs = bs;
            _transbs = bs;
            _depth = depth;
            _MaxTraversalDepth = MaxTraversalDepth;
            _MinLeafNodeSize = MinLeafNodeSize;

            _triangles = 0;
            // A node is a leaf when its sphere is already small enough or the depth limit is
            // reached. Example for a root of radius 1 at depth 0 with limits 6 and 0.1: radii
            // shrink by 0.6 per level to 0.6, 0.36, 0.216, 0.1296 and then 0.0778 at depth 5.
            // Depth 5 is the first level at or below 0.1, so nodes there are leaves before the
            // depth limit applies.
            if (_bs.Radius <= _MinLeafNodeSize || _depth >= _MaxTraversalDepth)
            {
                _IsLeaf = true;
            }
            else
            {
                _IsLeaf = false;
            }
        }

        /// <summary>
        /// Transforms the whole subtree eagerly and records m for TransformNode.
        /// </summary>
        public void Transform(Matrix m)
        {
            // Recomputes every time, even when m equals _lastTrans, unlike TransformNode; the
            // whole subtree is transformed even if no query reads it later.
            _transbs = _bs.Transform(m);
            _lastTrans = m;

            // Absent children are skipped, and each present child recurses with the same matrix,
            // so every node ends with _lastTrans equal to m.
            if (_LUF != null)
            {
                _LUF.Transform(m);
            }

            if (_RUF != null)
            {
                _RUF.Transform(m);
            }

            if (_LLF != null)
            {
                _LLF.Transform(m);
            }

            if (_RLF != null)
            {
                _RLF.Transform(m);
            }

            if (_LUB != null)
            {
                _LUB.Transform(m);
            }

            if (_RUB != null)
            {
                _RUB.Transform(m);
            }

            if (_LLB != null)
            {
                _LLB.Transform(m);
            }

            if (_RLB != null)
            {
                _RLB.Transform(m);
            }
        }

        /// <summary>
        /// Refreshes only this node, not its children. The query methods call it on each node they
        /// visit, so branches they don't reach keep their older transforms.
        /// </summary>
        public BoundingSphere TransformNode(Matrix m)
        {
            // Matrix inequality compares all sixteen elements exactly, so any change at all
            // triggers a recompute and an identical matrix reuses the cached sphere.
            if(_lastTrans != m)
            {
                _transbs = _bs.Transform(m);
                _lastTrans = m;                
            }
            return _transbs;
        }

        /// <summary>
        /// Fills the child slot passed by ref, so a new node lands directly in this node's field,
        /// and then passes the triangle down to that child.
        /// </summary>
        private void CreateNode(string Name, ref CollisionBVHSphere cn, int newdepth, Vector3 center, float radius, Triangle t)
        {
            BoundingSphere newbs;
            // Stops any child from being created or fed past the depth limit.
            if (newdepth <= _MaxTraversalDepth)
            {
                // An existing child keeps the sphere it was given when first created; only an
                // empty slot builds a new sphere and tests the triangle against it.
                if (cn == null)
                {
                    newbs = new BoundingSphere(center, radius);
                    bool boundIntersect = t.Intersects(newbs);

                    // A triangle that misses the child's sphere leaves the slot null, so children
                    // exist only where some triangle reached them.
                    if (boundIntersect)
                    {
                        cn = new CollisionBVHSphere(Name, newbs, newdepth, _MaxTraversalDepth, _MinLeafNodeSize);
                    }
                }

                // Reached both for a child just created and for an existing one. The child's
                // AddTriangle repeats the intersection test, so an existing child ignores a
                // triangle that misses it.
                if (cn != null)
                {
                    cn.AddTriangle(t);
                }
            }
        }

        /// <summary>
        /// The child radius is 0.6 of the parent's; for example 10 becomes 6, which makes delta in
        /// AddTriangle equal to 4.
        /// </summary>
        private static float NewRadius(float CurrentRadius)
        {
            float newRadius = CurrentRadius * 0.6f;
            return newRadius;
        }

        /// <summary>
        /// Pushes one triangle down the subtree and creates children on demand. Leaves, including
        /// nodes that collapsed earlier, only count the triangle.
        /// </summary>
        public void AddTriangle(Triangle t)
        {
            // A triangle that misses this node's untransformed sphere is dropped here and not
            // counted.
            if (t.Intersects(_bs))
            {
                _triangles++;

                if (IsLeaf == false)
                {
                    float newRadius = NewRadius(_bs.Radius);
                    // Each child center is the parent center plus delta along a diagonal of plus
                    // or minus one on every axis. Example: a parent of radius 10 at the origin
                    // gives children of radius 6 centred at (±4, ±4, ±4), about 6.93 from the
                    // origin. Two neighbours that are 8 apart on one axis overlap, since their
                    // radii sum to 12.
                    float delta = _bs.Radius - newRadius;

                    Vector3 center = this._bs.Center;
                    // Each of the eight calls can create its slot, reuse it or leave it empty for
                    // this triangle.
                    CreateNode(_Name + "_LUF", ref _LUF, _depth + 1, (Vector3.Left + Vector3.Up + Vector3.Forward) * delta + center, newRadius, t);
                    CreateNode(_Name + "_RUF", ref _RUF, _depth + 1, (Vector3.Right + Vector3.Up + Vector3.Forward) * delta + center, newRadius, t);
                    CreateNode(_Name + "_LLF", ref _LLF, _depth + 1, (Vector3.Left + Vector3.Down + Vector3.Forward) * delta + center, newRadius, t);
                    CreateNode(_Name + "_RLF", ref _RLF, _depth + 1, (Vector3.Right + Vector3.Down + Vector3.Forward) * delta + center, newRadius, t);

                    CreateNode(_Name + "_LUB", ref _LUB, _depth + 1, (Vector3.Left + Vector3.Up + Vector3.Backward) * delta + center, newRadius, t);
                    CreateNode(_Name + "_RUB", ref _RUB, _depth + 1, (Vector3.Right + Vector3.Up + Vector3.Backward) * delta + center, newRadius, t);
                    CreateNode(_Name + "_LLB", ref _LLB, _depth + 1, (Vector3.Left + Vector3.Down + Vector3.Backward) * delta + center, newRadius, t);
                    CreateNode(_Name + "_RLB", ref _RLB, _depth + 1, (Vector3.Right + Vector3.Down + Vector3.Backward) * delta + center, newRadius, t);

                    // After the triangle is placed, a node whose eight children all exist and are
                    // all leaves drops them and becomes a single leaf, and later triangles stop
                    // here. If any slot is still empty, or any child is not a leaf, the children
                    // are kept.
                    if (_LUF != null && _RUF != null && _LLF != null && _RLF != null && _LUB != null && _RUB != null && _LLB != null && _RLB != null)
                    {
                        if (_LUF.IsLeaf && _RUF.IsLeaf && _LLF.IsLeaf && _RLF.IsLeaf && _LUB.IsLeaf && _RUB.IsLeaf && _LLB.IsLeaf && _RLB.IsLeaf)
                        {
                            _LUF = null;
                            _RUF = null;
                            _LLF = null;
                            _RLF = null;
                            _LUB = null;
                            _RUB = null;
                            _LLB = null;
                            _RLB = null;
                            _IsLeaf = true;
                        }
                    }
                    else if (_LUF == null && _RUF == null && _LLF == null && _RLF == null && _LUB == null && _RUB == null && _LLB == null && _RLB == null)
                    {
                        // No child position touched the triangle, so this node becomes a leaf and
                        // later triangles no longer subdivide it.
                        _IsLeaf = true;
                    }
                }
            }
        }

        /// <summary>
        /// Collects BoundingSphere, the transformed copy as last computed, for every node exactly
        /// at level ofdepth, and stops descending at that level. A depth the tree never reaches, or
        /// one smaller than this node's own depth, yields an empty list.
        /// </summary>
        public List<BoundingSphere> ListSpheres(int ofdepth)
        {
            List<BoundingSphere> listBounds = new List<BoundingSphere>();

            if (_depth == ofdepth)
            {
                listBounds.Add(BoundingSphere);
            }
            else
            {
                if (_LUF != null)
                {
                    listBounds.AddRange(_LUF.ListSpheres(ofdepth));
                }

                if (_RUF != null)
                {
                    listBounds.AddRange(_RUF.ListSpheres(ofdepth));
                }

                if (_LLF != null)
                {
                    listBounds.AddRange(_LLF.ListSpheres(ofdepth));
                }

                if (_RLF != null)
                {
                    listBounds.AddRange(_RLF.ListSpheres(ofdepth));
                }

                if (_LUB != null)
                {
                    listBounds.AddRange(_LUB.ListSpheres(ofdepth));
                }

                if (_RUB != null)
                {
                    listBounds.AddRange(_RUB.ListSpheres(ofdepth));
                }

                if (_LLB != null)
                {
                    listBounds.AddRange(_LLB.ListSpheres(ofdepth));
                }

                if (_RLB != null)
                {
                    listBounds.AddRange(_RLB.ListSpheres(ofdepth));
                }
            }
            return listBounds;
        }

        /// <summary>
        /// Collects every leaf's sphere transformed by m and refreshes each leaf through its cache
        /// on the way; inner nodes are not transformed. A non-leaf node with no children
        /// contributes nothing.
        /// </summary>
        public List<BoundingSphere> ListLeafSpheres(Matrix m)
        {
            List<BoundingSphere> listBounds = new List<BoundingSphere>();

            if (this.IsLeaf)
            {
                // The returned sphere is ignored because the property read on the next line holds
                // the same refreshed value.
                this.TransformNode(m);
                listBounds.Add(this.BoundingSphere);
            }
            else
            {
                if (_LUF != null)
                {
                    listBounds.AddRange(_LUF.ListLeafSpheres(m));
                }

                if (_RUF != null)
                {
                    listBounds.AddRange(_RUF.ListLeafSpheres(m));
                }

                if (_LLF != null)
                {
                    listBounds.AddRange(_LLF.ListLeafSpheres(m));
                }

                if (_RLF != null)
                {
                    listBounds.AddRange(_RLF.ListLeafSpheres(m));
                }

                if (_LUB != null)
                {
                    listBounds.AddRange(_LUB.ListLeafSpheres(m));
                }

                if (_RUB != null)
                {
                    listBounds.AddRange(_RUB.ListLeafSpheres(m));
                }

                if (_LLB != null)
                {
                    listBounds.AddRange(_LLB.ListLeafSpheres(m));
                }

                if (_RLB != null)
                {
                    listBounds.AddRange(_RLB.ListLeafSpheres(m));
                }
            }
            return listBounds;
        }

        /// <summary>
        /// Gets as close a sphere as possible to the ray intersection
        /// </summary>
        public static void IntersectsNearest(ref Ray r, ref CollisionBVHSphere cn, ref Matrix w, ref float? result, ref BoundingSphere resultbs)
        {
            // Null is accepted so that callers can pass child slots directly. The result and
            // resultbs arguments carry the best hit across the whole recursion, so start with
            // result null, or with a distance that only closer leaves may replace.
            if (cn == null)
            {
                return;
            }

            // Only nodes on the path the ray reaches get transformed.
            float? tempresult = r.Intersects(cn.TransformNode(w));
            // A miss on a node's sphere rules out its whole subtree.
            if (!tempresult.HasValue)
            {
                return;
            }

            // The distance kept is to the leaf sphere, not to any triangle. Example: leaves hit at
            // 5 and then at 3 leave result at 3 with the second leaf's sphere. A later tie at 3
            // does not replace it, because the comparison is strict.
            if (cn.IsLeaf)
            {
                if (result.HasValue)
                {
                    if (tempresult.Value < result.Value)
                    {
                        result = tempresult;
                        resultbs = cn.BoundingSphere;
                    }
                }
                else
                {
                    result = tempresult;
                    resultbs = cn.BoundingSphere;
                }
                return;
            }

            // Every child is searched with no early exit, because a later child may hold a nearer
            // leaf.
            IntersectsNearest(ref r, ref cn._LUF, ref w, ref result, ref resultbs);
            IntersectsNearest(ref r, ref cn._RUF, ref w, ref result, ref resultbs);
            IntersectsNearest(ref r, ref cn._LLF, ref w, ref result, ref resultbs);
            IntersectsNearest(ref r, ref cn._RLF, ref w, ref result, ref resultbs);
            IntersectsNearest(ref r, ref cn._LUB, ref w, ref result, ref resultbs);
            IntersectsNearest(ref r, ref cn._RUB, ref w, ref result, ref resultbs);
            IntersectsNearest(ref r, ref cn._LLB, ref w, ref result, ref resultbs);
            IntersectsNearest(ref r, ref cn._RLB, ref w, ref result, ref resultbs);
        }

        /// <summary>
        /// Finds the first leaf the ray hits in child order, not the nearest; IntersectsNearest
        /// does the full search when the distance matters.
        /// </summary>
        public static void Intersects(ref Ray r, ref CollisionBVHSphere cn, ref Matrix w, ref float? result, ref BoundingSphere resultbs)
        {
            if (cn == null)
            {
                return;
            }

            // Once any leaf is found, every remaining call returns at once; a result that already
            // has a value on entry makes the whole search do nothing.
            if (result.HasValue)
            {
                return;
            }

            cn.TransformNode(w);
            float? tempresult = r.Intersects(cn.BoundingSphere);
            if (!tempresult.HasValue)
            {
                return;
            }

            // Inner nodes never set result, so a ray that hits an inner sphere but no leaf leaves
            // result null.
            if (cn.IsLeaf)
            {
                result = tempresult;
                resultbs = cn.BoundingSphere;
                return;
            }

            Intersects(ref r, ref cn._LUF, ref w, ref result, ref resultbs);
            Intersects(ref r, ref cn._RUF, ref w, ref result, ref resultbs);
            Intersects(ref r, ref cn._LLF, ref w, ref result, ref resultbs);
            Intersects(ref r, ref cn._RLF, ref w, ref result, ref resultbs);
            Intersects(ref r, ref cn._LUB, ref w, ref result, ref resultbs);
            Intersects(ref r, ref cn._RUB, ref w, ref result, ref resultbs);
            Intersects(ref r, ref cn._LLB, ref w, ref result, ref resultbs);
            Intersects(ref r, ref cn._RLB, ref w, ref result, ref resultbs);
        }

        /// <summary>
        /// Finds the first leaf, in child order, whose transformed sphere contains or touches the
        /// point; result must be false on entry for the search to run.
        /// </summary>
        public static void Intersects(ref Vector3 v, ref CollisionBVHSphere cn, ref Matrix w, ref bool result, ref BoundingSphere resultbs)
        {
            if (cn == null)
            {
                return;
            }

            if (result)
            {
                return;
            }

            BoundingSphere bs = cn.TransformNode(w);
            // Any containment result other than Disjoint counts as a hit.
            bool tempresult = bs.Contains(v) != ContainmentType.Disjoint;
            if (!tempresult)
            {
                return;
            }

            // Only a leaf reports a hit, so an inner sphere that contains the point while none of
            // its leaves do leaves result false.
            if (cn.IsLeaf)
            {
                result = tempresult;
                resultbs = cn.BoundingSphere;
                return;
            }

            Intersects(ref v, ref cn._LUF, ref w, ref result, ref resultbs);
            Intersects(ref v, ref cn._RUF, ref w, ref result, ref resultbs);
            Intersects(ref v, ref cn._LLF, ref w, ref result, ref resultbs);
            Intersects(ref v, ref cn._RLF, ref w, ref result, ref resultbs);
            Intersects(ref v, ref cn._LUB, ref w, ref result, ref resultbs);
            Intersects(ref v, ref cn._RUB, ref w, ref result, ref resultbs);
            Intersects(ref v, ref cn._LLB, ref w, ref result, ref resultbs);
            Intersects(ref v, ref cn._RLB, ref w, ref result, ref resultbs);
        }

        /// <summary>
        /// Finds the first pair of overlapping leaves, one from each tree, with each tree placed by
        /// its own matrix. The result comes back as the array {leaf of cn1, leaf of cn2}, or it
        /// stays null.
        /// </summary>
        public static void Intersects(ref CollisionBVHSphere cn1, ref CollisionBVHSphere cn2, ref Matrix w1, ref Matrix w2, ref BoundingSphere[] result)
        {
            if (cn1 == null)
            {
                return;
            }

            if (cn2 == null)
            {
                return;
            }

            // A non-null array means a pair was already found, so the caller must pass null to
            // start a search.
            if (result != null)
            {
                return;
            }

            // Disjoint spheres rule out this pair of subtrees together.
            if (!cn1.TransformNode(w1).Intersects(cn2.TransformNode(w2)))
            {
                return;
            }

            // A leaf is not split further. It is paired against each child of the other node, and
            // only the non-leaf side descends.
            if (cn1.IsLeaf)
            {
                if (cn2.IsLeaf)
                {
                    // The array is created only here, at the first leaf pair reached, and its
                    // existence ends all remaining calls.
                    result = new BoundingSphere[2];
                    result[0] = cn1.BoundingSphere;
                    result[1] = cn2.BoundingSphere;
                }
                else
                {
                    Intersects(ref cn1, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1, ref cn2._RLB, ref w1, ref w2, ref result);
                }
            }
            else
            {
                if (cn2.IsLeaf)
                {
                    Intersects(ref cn1._LUF, ref cn2, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2, ref w1, ref w2, ref result);
                }
                else
                {
                    // Both sides are inner nodes, so all 64 child pairs are tried in order; pairs
                    // with an empty slot return at the null checks.
                    Intersects(ref cn1._LUF, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUF, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUF, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUF, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUF, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUF, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUF, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUF, ref cn2._RLB, ref w1, ref w2, ref result);

                    Intersects(ref cn1._RUF, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUF, ref cn2._RLB, ref w1, ref w2, ref result);

                    Intersects(ref cn1._LLF, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLF, ref cn2._RLB, ref w1, ref w2, ref result);

                    Intersects(ref cn1._RLF, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLF, ref cn2._RLB, ref w1, ref w2, ref result);

                    Intersects(ref cn1._LUB, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LUB, ref cn2._RLB, ref w1, ref w2, ref result);

                    Intersects(ref cn1._RUB, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RUB, ref cn2._RLB, ref w1, ref w2, ref result);

                    Intersects(ref cn1._LLB, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._LLB, ref cn2._RLB, ref w1, ref w2, ref result);

                    Intersects(ref cn1._RLB, ref cn2._LUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2._RUF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2._LLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2._RLF, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2._LUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2._RUB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2._LLB, ref w1, ref w2, ref result);
                    Intersects(ref cn1._RLB, ref cn2._RLB, ref w1, ref w2, ref result);
                }
            }
        }

        /// <summary>
        /// Deep-copies the structure and spheres. The constructor recomputes IsLeaf from radius and
        /// depth, so it is overwritten to keep nodes that AddTriangle collapsed or emptied as
        /// leaves. The triangle count and the transform cache are not copied.
        /// </summary>
        public CollisionBVHSphere Clone()
        {
            CollisionBVHSphere bvh = new CollisionBVHSphere(this._Name, this._bs, this._depth, this.MaxTraversalDepth, this.MinLeafNodeSize);
            bvh._IsLeaf = this._IsLeaf;

            // Each child is cloned into the same slot, so the copy shares no nodes with this tree.
            if (_LUF != null)
            {
                bvh._LUF = _LUF.Clone();
            }
            if (_RUF != null)
            {
                bvh._RUF = _RUF.Clone();
            }
            if (_LLF != null)
            {
                bvh._LLF = _LLF.Clone();
            }
            if (_RLF != null)
            {
                bvh._RLF = _RLF.Clone();
            }

            if (_LUB != null)
            {
                bvh._LUB = _LUB.Clone();
            }
            if (_RUB != null)
            {
                bvh._RUB = _RUB.Clone();
            }
            if (_LLB != null)
            {
                bvh._LLB = _LLB.Clone();
            }
            if (_RLB != null)
            {
                bvh._RLB = _RLB.Clone();
            }

            return bvh;
        }

        /// <summary>
        /// Counts the leaves at and below this node. A non-leaf node with no children counts 0, as
        /// a new non-leaf root does before any triangle reaches a child.
        /// </summary>
        public int LeafCount()
        {
            if (IsLeaf)
            {
                return 1;
            }
            else
            {
                int leavecount = 0;

                if (_LUF != null)
                {
                    leavecount = leavecount + _LUF.LeafCount();
                }
                if (_RUF != null)
                {
                    leavecount = leavecount + _RUF.LeafCount();
                }
                if (_LLF != null)
                {
                    leavecount = leavecount + _LLF.LeafCount();
                }
                if (_RLF != null)
                {
                    leavecount = leavecount + _RLF.LeafCount();
                }

                if (_LUB != null)
                {
                    leavecount = leavecount + _LUB.LeafCount();
                }
                if (_RUB != null)
                {
                    leavecount = leavecount + _RUB.LeafCount();
                }
                if (_LLB != null)
                {
                    leavecount = leavecount + _LLB.LeafCount();
                }
                if (_RLB != null)
                {
                    leavecount = leavecount + _RLB.LeafCount();
                }

                return leavecount;
            }
        }

        /// <summary>
        /// Returns the smallest leaf radius among the untransformed spheres, so scaling applied by
        /// Transform has no effect on it.
        /// </summary>
        public float SmallestNode()
        {
            if (IsLeaf)
            {
                return _bs.Radius;
            }
            else
            {
                // The search starts at 100, so an inner node with no children, or one whose leaves
                // are all larger than 100, reports 100.
                float smallestnode = 100.0f;

				if (_LUF != null)
				{
					smallestnode = System.Math.Min(smallestnode, _LUF.SmallestNode());
				}
				if (_RUF != null)
				{
					smallestnode = System.Math.Min(smallestnode, _RUF.SmallestNode());
				}
				if (_LLF != null)
				{
					smallestnode = System.Math.Min(smallestnode, _LLF.SmallestNode());
				}
				if (_RLF != null)
				{
					smallestnode = System.Math.Min(smallestnode, _RLF.SmallestNode());
				}

				if (_LUB != null)
				{
					smallestnode = System.Math.Min(smallestnode, _LUB.SmallestNode());
				}
				if (_RUB != null)
				{
					smallestnode = System.Math.Min(smallestnode, _RUB.SmallestNode());
				}
				if (_LLB != null)
				{
					smallestnode = System.Math.Min(smallestnode, _LLB.SmallestNode());
				}
				if (_RLB != null)
				{
					smallestnode = System.Math.Min(smallestnode, _RLB.SmallestNode());
				}

				return smallestnode;
			}
        }

		/// <summary>
		/// Counts this node and all of its descendants, inner nodes and leaves alike; a node with
		/// no children gives 1.
		/// </summary>
		public int NodeCount()
		{
			int nodecount = 1;

			
				if (_LUF != null)
				{
					nodecount = nodecount + _LUF.NodeCount();
				}
				if (_RUF != null)
				{
					nodecount = nodecount + _RUF.NodeCount();
				}
				if (_LLF != null)
				{
					nodecount = nodecount + _LLF.NodeCount();
				}
				if (_RLF != null)
				{
					nodecount = nodecount + _RLF.NodeCount();
				}

				if (_LUB != null)
				{
					nodecount = nodecount + _LUB.NodeCount();
				}
				if (_RUB != null)
				{
					nodecount = nodecount + _RUB.NodeCount();
				}
				if (_LLB != null)
				{
					nodecount = nodecount + _LLB.NodeCount();
				}
				if (_RLB != null)
				{
					nodecount = nodecount + _RLB.NodeCount();
				}

			return nodecount;
		}
    }
}
