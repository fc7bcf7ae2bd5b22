/*
 * Builds and queries a binary tree of oriented boxes over a triangle mesh. The root box is given
 * in model space, and AddTriangle splits an inner node's box in two with OOBB.SplitBox, creating a
 * child only where the triangle touches that half. A node becomes a leaf when its box is small
 * enough or its depth reaches the limit, and Merge and MergeChildren can later fold pairs of
 * leaves back into their parent. Each node keeps its model-space box and a cached world-space
 * copy: Transform refreshes that copy for the whole tree, and TransformNode refreshes one node
 * only when the matrix differs from the last one applied. The ray, point and tree-against-tree
 * queries pass a world matrix down and skip any subtree whose box misses.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Junction.Primitives;

namespace Junction.Primitives
{
	/// <summary>
	/// Children copy MaxTraversalDepth and MinLeafNodeSize from the node that creates them, so
	/// changing these on the root affects only children that the root itself creates later.
	/// </summary>
	public class CollisionBVHOOBB
	{
		/// <summary>
		/// Nodes at this depth or deeper are made leaves, and CreateNode makes no child beyond it.
		/// </summary>
		private int _MaxTraversalDepth = 20;
		public int MaxTraversalDepth
		{
			get {return _MaxTraversalDepth; }
			set { _MaxTraversalDepth = value; }
		}
		/// <summary>
		/// A node whose box has its largest dimension at or below this size is made a leaf.
		/// </summary>
		private float _MinLeafNodeSize = 0.1f;
		public float MinLeafNodeSize
		{
			get {return _MinLeafNodeSize; }
			set { _MinLeafNodeSize = value; }
		}
		private CollisionBVHOOBB _L;
		public CollisionBVHOOBB L
		{
			get { return _L; }
			set { _L = value; }
		}
		private CollisionBVHOOBB _R;
		public CollisionBVHOOBB R
		{
			get { return _R; }
			set { _R = value; }
		}
		/// <summary>
		/// The model-space box, used while building and as the source for every world transform.
		/// </summary>
		private OOBB _bbx;
		public OOBB BBx
		{
			get { return _bbx; }
			set { _bbx = value; }
		}
		/// <summary>
		/// The world-space copy returned by MyOOBB, which every query reads.
		/// </summary>
		private OOBB _transbx;
		public OOBB MyOOBB
		{
			get { return _transbx; }
			set { _transbx = value; }
		}
		private int _depth;
		public int Depth
		{
			get { return _depth; }
			set { _depth = value; }
		}
		/// <summary>
		/// Counts triangles that touched this node's model-space box, one per successful
		/// AddTriangle.
		/// </summary>
		private int _triangles;
		public int Triangles
		{
			get { return _triangles; }
			set { _triangles = value; }
		}
		/// <summary>
		/// Set by the building constructor and possibly changed later by Merge or MergeChildren;
		/// AddTriangle never gives a leaf children.
		/// </summary>
		private bool _IsLeaf;
		public bool IsLeaf
		{
			get { return _IsLeaf; }
			set { _IsLeaf = value; }
		}

		/// <summary>
		/// Starts at Identity because _transbx starts equal to _bbx, so
		/// TransformNode(Matrix.Identity) has nothing to recompute.
		/// </summary>
		private Matrix _lastTrans = Matrix.Identity;
		//
		// Constructor
		//
		public CollisionBVHOOBB()
		{
		}
		/// <summary>
		/// Makes a single leaf whose cached world box starts as the given box.
		/// </summary>
		public CollisionBVHOOBB(OOBB bbx)
		{
			// Depth stays 0 and AddTriangle only counts triangles here, because the node is
			// already a leaf.
			_bbx = bbx;
			_transbx = bbx;
			_IsLeaf = true;
		}
		public CollisionBVHOOBB(OOBB bbx, int depth, int MaxTraversalDepth, float MinLeafNodeSize)
		{
			_bbx = bbx;
			_transbx = bbx;
			_depth = depth;
			_MaxTraversalDepth = MaxTraversalDepth;
			_MinLeafNodeSize = MinLeafNodeSize;
			_triangles = 0;

			// Example with the defaults: a box whose largest side is 0.08 is a leaf because 0.08
			// <= 0.1, and so is any box at depth 20 whatever its size.
			if (_bbx.MaxDimension() <= _MinLeafNodeSize || _depth >= _MaxTraversalDepth)
			{
				_IsLeaf = true;
				return;
			}
			_IsLeaf = false;
		}
        //
        // Global Transform this
        //
        public void Transform(Matrix m)
        {
            // Recurses through the whole tree, which keeps every node's MyOOBB in step with m, and
            // records m for TransformNode.
            OOBB.Transform(ref _bbx, ref m, out _transbx);
            _lastTrans = m;

            // Children get the same matrix, not one composed with the parent's, because every
            // node's box is stored in the same model space.
            if (_L != null)
            {
                _L.Transform(m);
            }
            if (_R != null)
            {
                _R.Transform(m);
            }
        }
        //
        // Transform this node only, skipping it if the same matrix was already applied
        //
        public OOBB TransformNode(Matrix m)
        {
            // Matrix equality compares all sixteen elements exactly, so a matrix rebuilt with tiny
            // float differences triggers a fresh transform.
            if(_lastTrans != m)
            {
                OOBB.Transform(ref _bbx, ref m, out _transbx);
                _lastTrans = m;
            }

            return _transbx;
        }
        //
        // Create node
        //
        private void CreateNode(ref CollisionBVHOOBB cn, int newdepth, OOBB bbx, Triangle t)
        {
            // The child is created lazily, the first time a triangle touches its half-box, so a
            // half that no triangle reaches keeps a null child.
            if (newdepth <= _MaxTraversalDepth)
            {
                if (cn == null)
                {
                    bool ints = t.Intersects(bbx);
                    if (ints)
                    {
                        cn = new CollisionBVHOOBB(bbx, newdepth, _MaxTraversalDepth, _MinLeafNodeSize);
                    }
                }

                // An existing child receives the triangle even if it misses that child's box;
                // AddTriangle then ignores it after its own intersection test.
                if (cn != null)
                {
                    cn.AddTriangle(t);
                }
            }
        }
        //
        // Add a Triangle
        //
        public void AddTriangle(Triangle t)
        {
            // The test uses the model-space box, so triangles must be given in the same space as
            // the root box.
            if (t.Intersects(_bbx))
            {
                _triangles++;
                // Only inner nodes split. Example: an inner node at depth 3 splits its box and
                // offers t to children at depth 4, each created only if t touches its half.
                if (IsLeaf == false)
                {
                    OOBB bbxl = default(OOBB);
                    OOBB bbxr = default(OOBB);
                    // Both halves are recomputed from the model-space box on every call rather
                    // than stored.
                    OOBB.SplitBox(ref _bbx, ref bbxl, ref bbxr);
                    CreateNode(ref _L, _depth + 1, bbxl, t);
                    CreateNode(ref _R, _depth + 1, bbxr, t);
                }
            }
        }
        /// <summary>
        /// Works bottom-up: children are merged first, so a parent whose two children both became
        /// leaves in this call is folded too. A node with only one child is never folded, and if
        /// every inner node has two children the whole tree ends as one leaf. A folded node keeps
        /// its box and triangle count.
        /// </summary>
        public static void Merge(CollisionBVHOOBB bvh)
        {
            if (bvh.IsLeaf == true)
            {
                return;
            }

            if (bvh.L != null && bvh.L.IsLeaf == false)
            {
                Merge(bvh.L);
            }
            if (bvh.R != null && bvh.R.IsLeaf == false)
            {
                Merge(bvh.R);
            }

            if (bvh.L != null && bvh.R != null)
            {
                if (bvh.L.IsLeaf == true && bvh.R.IsLeaf == true)
                {
                    bvh.L = null;
                    bvh.R = null;
                    bvh.IsLeaf = true;
                }        
            }
        }
        /// <summary>
        /// The same fold as Merge, applied to this node only and without recursing.
        /// </summary>
        public void MergeChildren()
        {
            if (IsLeaf)
            { return; }

            //  now we need to delete children to make this a Leaf
            if (_L != null && _R != null && _L.IsLeaf && _R.IsLeaf)
            {
                _L = null;
                _R = null;
                _IsLeaf = true;
            }
        }
        //
        // returns the boxes of the nodes at the given depth
        //
        public List<OOBB> ListNodes(int ofdepth)
        {
            // Returns the cached world boxes without transforming them, so call Transform first to
            // get current positions. Descent stops at the requested depth, and a depth the tree
            // never reaches yields an empty list.
            List<OOBB> l = new List<OOBB>();
            
            if (_depth == ofdepth)
            {
                l.Add(MyOOBB);
            }
            else
            {
                if (_L != null)
                {
                    l.AddRange(_L.ListNodes(ofdepth));
                }
                if (_R != null)
                {
                    l.AddRange(_R.ListNodes(ofdepth));
                }
            }

            return l;
        }
        /// <summary>
        /// Collects OOBBs. Each leaf is brought to matrix m through TransformNode, whose cache
        /// skips the work when m is unchanged, while inner nodes are left as they are.
        /// </summary>
        public List<OOBB> ListLeafSpheres(Matrix m)
        {
            List<OOBB> l = new List<OOBB>();

            if (IsLeaf)
            {
                TransformNode(m);
                l.Add(MyOOBB);
            }
            else
            {
                if (_L != null)
                {
                    l.AddRange(_L.ListLeafSpheres(m));
                }
                if (_R != null)
                {
                    l.AddRange(_R.ListLeafSpheres(m));
                }
            }

            return l;
        }
        //
        // Ray Collisions
        //
        //
        // Finds the *NEAREST* leaf box hit by the Ray 
        //
        public static void IntersectsNearest(ref Ray r, ref CollisionBVHOOBB cn, ref Matrix w, ref float? result, ref OOBB resultbx)
        {
            // result must come in null, or only leaves nearer than the incoming value are
            // recorded. Both children of a hit node are always visited, so the smallest leaf-box
            // distance wins; the distance is to a leaf box, not to a triangle inside it.
            if (cn == null) { return; }

            //  if this node/bvh doesn't intersect the ray then we can 
            //   'shortcircuit' all of its 'sub' containment checks
            float? fret = Extension.Intersects(r, cn.TransformNode(w));
            // A null distance means the ray misses this box, so the whole subtree is skipped.
            if (fret == null) { return; }

            if (cn.IsLeaf == false)
            {
                CollisionBVHOOBB.IntersectsNearest(ref r, ref cn._L, ref w, ref result, ref resultbx);
                CollisionBVHOOBB.IntersectsNearest(ref r, ref cn._R, ref w, ref result, ref resultbx);
            }
            else
            {
                // Example: leaves hit at 5.0 and then 3.2 leave result at 3.2 with that leaf's
                // box, and a later hit at 4.0 changes nothing.
                if (result != null)
                {
                    if (fret < result)
                    {
                        result = fret;
                        resultbx = cn.MyOOBB;
                    }
                }
                else
                {
                    result = fret;
                    resultbx = cn.MyOOBB;
                }
            }
        }
        /// <summary>
        /// Returns the first leaf hit in left-before-right order, not the nearest. The non-null
        /// check ends the search once a hit is set, so result must come in null.
        /// </summary>
        public static void Intersects(ref Ray r, ref CollisionBVHOOBB cn, ref Matrix w, ref float? result, ref OOBB resultbx)
        {
            if (cn == null) { return; }
            if (result != null) { return; } //  already got a collision stop recursive calling

            // Refreshes the cached world box before MyOOBB is read.
            cn.TransformNode(w);
            //  if this node/bvh doesn't intersect the ray then we can 'shortcircuit' all of its 'sub' containment checks
            float? fret = Extension.Intersects(r, cn.MyOOBB);
            if (fret == null) { return; }

            if (cn.IsLeaf == false)
            {
                CollisionBVHOOBB.Intersects(ref r, ref cn._L, ref w, ref result, ref resultbx);
                CollisionBVHOOBB.Intersects(ref r, ref cn._R, ref w, ref result, ref resultbx);
            }
            else
            {
                result = fret;
                resultbx = cn.MyOOBB;
            }
        }
        /// <summary>
        /// The same first-hit search for a point. Any containment other than Disjoint counts, so a
        /// point on a box face is a hit, and result must start false.
        /// </summary>
        public static void Intersects(ref Vector3 v, ref CollisionBVHOOBB cn, ref Matrix w, ref bool result, ref OOBB resultbx)
        {
            if (cn == null) { return; }
            if (result) { return; } //  already got a collision stop recursive calling
            
            
            //  if this node/bvh doesn't contain the point then we can 'shortcircuit' all of its 'sub' containment checks
            bool fret = (cn.TransformNode(w).Contains(v) != ContainmentType.Disjoint);
            if (fret==false) { return; }

            if (cn.IsLeaf == false)
            {
                CollisionBVHOOBB.Intersects(ref v, ref cn._L, ref w, ref result, ref resultbx);
                CollisionBVHOOBB.Intersects(ref v, ref cn._R, ref w, ref result, ref resultbx);
            }
            else
            {
                result = fret;
                resultbx = cn.MyOOBB;
            }
        }

        //
        //  Collisions
        //
        // It only gives the 'first' hit
        public static void Intersects(ref CollisionBVHOOBB cn1, ref CollisionBVHOOBB cn2, ref Matrix w1, ref Matrix w2, ref OOBB[] result)
        {
            // Finds one overlapping pair of leaves from two trees, each placed by its own world
            // matrix. result must start null and becomes a two-element array holding the cn1 leaf
            // box and then the cn2 leaf box.
            if (cn1 == null) { return; }
            if (cn2 == null) { return; }

            //  enough already
            if (result != null)
            {
                return;
            }

            //  if these nodes don't intersect then we can 'shortcircuit' all of their 'sub' containment checks
            if (cn1.TransformNode(w1).Intersects(cn2.TransformNode(w2)) == false) { return; }

            // When one side is a leaf, only the other side descends; when neither is, all four
            // child pairs are tried, and the null check at entry ends the remaining calls once a
            // pair is found.
            if (cn1.IsLeaf == true)
            {
                // cn2 with cn1
                if (cn2.IsLeaf == true)
                {
                    result = new OOBB[2];
                    result[0] = cn1.MyOOBB;
                    result[1] = cn2.MyOOBB;
                    return;
                }
                else
                {
                    CollisionBVHOOBB.Intersects(ref cn1, ref cn2._L, ref w1, ref w2, ref result);
                    CollisionBVHOOBB.Intersects(ref cn1, ref cn2._R, ref w1, ref w2, ref result);
                }
            }
            //  cn2 is a leaf
            else if (cn2.IsLeaf == true)
            {
                CollisionBVHOOBB.Intersects(ref cn1._L, ref cn2, ref w1, ref w2, ref result);
                CollisionBVHOOBB.Intersects(ref cn1._R, ref cn2, ref w1, ref w2, ref result);
            }
            //  no leafs at this level for the two subjects
            else
            {
                CollisionBVHOOBB.Intersects(ref cn1._L, ref cn2._L, ref w1, ref w2, ref result);
                CollisionBVHOOBB.Intersects(ref cn1._L, ref cn2._R, ref w1, ref w2, ref result);
                CollisionBVHOOBB.Intersects(ref cn1._R, ref cn2._L, ref w1, ref w2, ref result);
                CollisionBVHOOBB.Intersects(ref cn1._R, ref cn2._R, ref w1, ref w2, ref result);
            }
        }
        //
        // Cloning , and other informationals..
        //
        public CollisionBVHOOBB Clone()
        {
            // Copies boxes, depth, limits and leaf flag, and clones the children recursively.
            // _IsLeaf is copied explicitly because the constructor can decide differently from a
            // merged source. In the copy the triangle count starts at zero and the world box
            // starts equal to the model box.
            CollisionBVHOOBB o = new CollisionBVHOOBB(this._bbx, this._depth, this.MaxTraversalDepth, this.MinLeafNodeSize);
            o._IsLeaf = this._IsLeaf;

            if (_L != null)
            {
                o._L = _L.Clone();
            }
            if (_R != null)
            {
                o._R = _R.Clone();
            }

            return o;
        }
        public int LeafCount()
        {
            // An inner node with no children adds zero.
            if (this.IsLeaf) { return 1; }

            int leafcount = 0;
            if (_L != null) { leafcount += _L.LeafCount(); }
            if (_R != null) { leafcount += _R.LeafCount(); }
            
            return leafcount;
        }
        public float SmallestNode()
        {
            if (IsLeaf)
            {
                return _bbx.MaxDimension();
            }
            
            // Starts from 100, so a tree whose leaves are all larger than 100 reports 100; the
            // sizes measured are of the model-space boxes.
            float s = 100;
            if (_L != null) { s = Math.Min(s, _L.SmallestNode()); }
            if (_R != null) { s = Math.Min(s, _R.SmallestNode()); }

            return s;
        }
        public int NodeCount()
        {
            // Counts this node plus every descendant, both inner nodes and leaves.
            int count = 1;

            if (_L != null) { count += _L.NodeCount(); }
            if (_R != null) { count += _R.NodeCount(); }

            return count;
        }
    }

}
