/*
 * Tests two bounding-volume collision trees, one of oriented boxes and one of spheres, each built
 * by adding triangles to a root volume that is split down to a depth limit. Meshes supplies a flat
 * two-triangle panel and a seeded scatter of small triangles, and helper methods build trees from
 * them. Each query is a static method that takes the ray, point or second tree, the tree and a
 * world matrix by ref, and writes its result into a ref argument; on a miss a null or false
 * argument stays that way. The tests cover nearest and first ray hits, point and tree-versus-tree
 * queries, node counts, merging, cloning and transforms. After Transform, listed nodes sit at the
 * moved place, but ray queries and TransformNode still start from the untransformed volumes and
 * apply only the matrix they are given.
 */
using System;
using System.Collections.Generic;
using Junction.Primitives;
using Microsoft.Xna.Framework;
using Xunit;

namespace Junction.Tests.Primitives
{
    /// <summary>
    /// Meshes that the box and sphere trees are built over.
    /// </summary>
    static class Meshes
    {
        /// <summary>
        /// A square of side 1.6 in the plane z = 0.3, as two triangles.
        /// </summary>
        public static Triangle[] Panel()
        {
            Vector3 a = new Vector3(-0.8f, -0.8f, 0.3f), b = new Vector3(0.8f, -0.8f, 0.3f);
            Vector3 c = new Vector3(0.8f, 0.8f, 0.3f), d = new Vector3(-0.8f, 0.8f, 0.3f);
            // The corners run round the square, so triangles abc and acd share the diagonal ac and
            // together cover the square once.
            return new[] { new Triangle(a, b, c), new Triangle(a, c, d) };
        }

        /// <summary>
        /// Small triangles of side 0.05 scattered within 0.8 of the origin.
        /// </summary>
        public static List<Triangle> Scatter(int count)
        {
            // Seed 1 makes the scatter the same on every run, so counts asserted on trees built
            // from it stay stable.
            Random r = new Random(1);
            List<Triangle> tris = new List<Triangle>();
            for (int i = 0; i < count; i++)
            {
                Vector3 p = RandomFunctions.RndV3(r) * RandomFunctions.Rnd(r, 0, 0.8f);
                // Each triangle has a corner p and two legs of 0.05 along X and Y, so it lies flat
                // at the z of p.
                tris.Add(new Triangle(p, p + new Vector3(0.05f, 0, 0), p + new Vector3(0, 0.05f, 0)));
            }
            return tris;
        }
    }

    public class BoxTreeTests
    {
        static CollisionBVHOOBB BuildPanelTree()
        {
            // The root is the cube from -1 to 1, built from depth 0 with a limit of 4. The panel
            // at z = 0.3 lies inside it.
            CollisionBVHOOBB tree = new CollisionBVHOOBB(new OOBB(new BoundingBox(-Vector3.One, Vector3.One)), 0, 4, 0.1f);
            foreach (Triangle t in Meshes.Panel())
            {
                tree.AddTriangle(t);
            }
            return tree;
        }

        [Fact]
        public void RayAtTheBuiltTree_HitsTheNearestLeafBox()
        {
            CollisionBVHOOBB tree = BuildPanelTree();
            // Both panel triangles fit in the root, so both are counted and the root is split.
            Assert.Equal(2, tree.Triangles);
            Assert.False(tree.IsLeaf);

            // Vector3.Backward is +Z, so the ray climbs from z = -10 and meets the leaf boxes at
            // their lower face z = 0, 10 units along.
            Ray ray = new Ray(new Vector3(0.5f, 0.5f, -10), Vector3.Backward);
            Matrix w = Matrix.Identity;
            float? distance = null;
            OOBB hit = default(OOBB);
            CollisionBVHOOBB.IntersectsNearest(ref ray, ref tree, ref w, ref distance, ref hit);
            // The leaf boxes are a sixteenth of the root deep at depth 4: z from 0 to 0.5.
            Assert.Equal(10f, distance.Value, 3);
            Assert.Equal(ContainmentType.Contains, hit.Contains(new Vector3(0.5f, 0.5f, 0.3f)));

            // Vector3.Forward is -Z, away from the tree, so the distance stays null.
            Ray miss = new Ray(new Vector3(0.5f, 0.5f, -10), Vector3.Forward);
            float? none = null;
            CollisionBVHOOBB.IntersectsNearest(ref miss, ref tree, ref w, ref none, ref hit);
            Assert.Null(none);
        }

        [Fact]
        public void Counts_FollowTheSplits()
        {
            CollisionBVHOOBB tree = BuildPanelTree();
            // Depth 4 halves X, Y, Z then X again: leaves of 0.5 x 1 x 1 that touch z = 0.3.
            Assert.Equal(8, tree.LeafCount());
            // Along X the panel spans four leaf widths of 0.5, and along Y two widths of 1, which
            // gives the 8 leaves. The smallest node side is 0.5.
            Assert.Equal(0.5f, tree.SmallestNode(), 4);
            Assert.Equal(8, tree.ListLeafSpheres(Matrix.Identity).Count);
            // At depth 3 each of the four depth-2 nodes keeps only the z half that holds the
            // panel. That gives 4 nodes at depth 3 and 1 + 2 + 4 + 4 + 8 = 19 nodes in all.
            Assert.Equal(4, tree.ListNodes(3).Count);
            Assert.Equal(1 + 2 + 4 + 4 + 8, tree.NodeCount());
        }

        [Fact]
        public void Merge_CollapsesLeafPairsBottomUp()
        {
            CollisionBVHOOBB tree = BuildPanelTree();
            // Merge collapses each depth-3 node whose two children are leaves and removes those 8
            // leaves, leaving 19 - 8 = 11 nodes and 4 leaves.
            CollisionBVHOOBB.Merge(tree);
            // The z = 0.3 panel fills only one half of each z split, so merging stops there.
            Assert.True(tree.L.L.R.IsLeaf);
            Assert.False(tree.L.L.IsLeaf);
            Assert.Equal(1 + 2 + 4 + 4, tree.NodeCount());
            Assert.Equal(4, tree.LeafCount());

            CollisionBVHOOBB other = BuildPanelTree();
            // Called on the root, MergeChildren leaves it internal because its children are not
            // leaves.
            other.MergeChildren();
            Assert.False(other.IsLeaf);
            // Called on a depth-3 node with two leaf children, it turns that node into a single
            // leaf, so the leaf count falls from 8 to 8 - 2 + 1 = 7.
            other.L.L.R.MergeChildren();
            Assert.True(other.L.L.R.IsLeaf);
            Assert.Equal(7, other.LeafCount());
        }

        [Fact]
        public void Transform_MovesEveryNodeAndIsRemembered()
        {
            CollisionBVHOOBB tree = BuildPanelTree();
            // Leaf centres lie between x = -0.75 and 0.75, so after a shift of 100 every listed
            // node centre exceeds 98.
            Matrix moved = Matrix.CreateTranslation(100, 0, 0);
            tree.Transform(moved);
            foreach (OOBB b in tree.ListNodes(4))
            {
                Assert.True(b.Center.X > 98);
            }

            Ray ray = new Ray(new Vector3(100.5f, 0.5f, -10), Vector3.Backward);
            float? distance = null;
            OOBB hit = default(OOBB);
            // The first-hit query is given the same shift as its world matrix, so the ray at x =
            // 100.5 enters the shifted leaves at z = 0, 10 units along.
            CollisionBVHOOBB.Intersects(ref ray, ref tree, ref moved, ref distance, ref hit);
            Assert.Equal(10f, distance.Value, 3);

            // TransformNode starts from the untransformed root, so with the identity matrix its
            // centre stays at the origin.
            OOBB node = tree.TransformNode(Matrix.Identity);
            Near.Equal(Vector3.Zero, node.Center);
            Assert.Equal(8, tree.ListLeafSpheres(moved).FindAll(b => b.Center.X > 98).Count);
        }

        /// <summary>
        /// Wraps the nearest-hit query so tests can pass plain values instead of ref locals. It
        /// returns null on a miss.
        /// </summary>
        static float? Nearest(CollisionBVHOOBB tree, Ray ray, Matrix w)
        {
            float? distance = null;
            OOBB hit = default(OOBB);
            CollisionBVHOOBB.IntersectsNearest(ref ray, ref tree, ref w, ref distance, ref hit);
            return distance;
        }

        [Fact]
        public void Leaf_HasItsWorldBoxAndKeepsTrackOfTransforms()
        {
            // A tree built from a single box with no depth settings acts as one leaf. The ray from
            // z = -10 enters the box at z = -1, 9 units along.
            CollisionBVHOOBB leaf = new CollisionBVHOOBB(new OOBB(new BoundingBox(new Vector3(-1, 4, -1), new Vector3(1, 6, 1))));
            Assert.Equal(9f, Nearest(leaf, new Ray(new Vector3(0, 5, -10), Vector3.Backward), Matrix.Identity).Value, 4);

            CollisionBVHOOBB moved = new CollisionBVHOOBB(new OOBB(new BoundingBox(-Vector3.One, Vector3.One)));
            // The shift of 100 does not move the box for the query: with the identity matrix it
            // still hits at 9. A world scale of 3 widens the box to start at z = -3, which gives
            // 7.
            moved.Transform(Matrix.CreateTranslation(100, 0, 0));
            Assert.Equal(9f, Nearest(moved, new Ray(new Vector3(0, 0, -10), Vector3.Backward), Matrix.Identity).Value, 4);
            Assert.Equal(7f, Nearest(moved, new Ray(new Vector3(0, 0, -10), Vector3.Backward), Matrix.CreateScale(3)).Value, 4);
        }

        [Fact]
        public void PointQuery_FindsPointsInsideTheTreeOnly()
        {
            CollisionBVHOOBB tree = BuildPanelTree();
            Matrix w = Matrix.Identity;
            Vector3 inside = new Vector3(0.5f, 0.5f, 0.3f);
            bool found = false;
            OOBB hit = default(OOBB);
            CollisionBVHOOBB.Intersects(ref inside, ref tree, ref w, ref found, ref hit);
            Assert.True(found);
            Assert.Equal(ContainmentType.Contains, hit.Contains(inside));

            // This point is inside the root cube but in the z half that held no triangles and has
            // no node, so nothing is found.
            Vector3 outside = new Vector3(0.5f, 0.5f, -0.7f);
            bool missed = false;
            CollisionBVHOOBB.Intersects(ref outside, ref tree, ref w, ref missed, ref hit);
            Assert.False(missed);
        }

        [Fact]
        public void TreeAgainstTree_ReportsTheFirstOverlappingLeaves()
        {
            CollisionBVHOOBB a = BuildPanelTree();
            // Equal node and leaf counts check that the clone copies the whole structure.
            CollisionBVHOOBB b = a.Clone();
            Assert.Equal(a.NodeCount(), b.NodeCount());
            Assert.Equal(a.LeafCount(), b.LeafCount());

            Matrix wa = Matrix.Identity;
            // Shifting the clone 1.5 along X moves its leaves to x = 0.5..2.5, which overlaps the
            // original's -1..1. The query returns the first overlapping pair of leaf boxes.
            Matrix near = Matrix.CreateTranslation(1.5f, 0, 0);
            OOBB[] result = null;
            CollisionBVHOOBB.Intersects(ref a, ref b, ref wa, ref near, ref result);
            Assert.Equal(2, result.Length);
            Assert.True(Intersections.OOBB_OOBB(result[0], result[1]));

            // Shifted 1.5 along Z, the clone's leaves start at z = 1.5, above the original root's
            // top at z = 1. No pair overlaps, so the result stays null.
            Matrix far = Matrix.CreateTranslation(0, 0, 1.5f);
            OOBB[] none = null;
            CollisionBVHOOBB.Intersects(ref a, ref b, ref wa, ref far, ref none);
            Assert.Null(none);
        }
    }

    public class SphereTreeTests
    {
        static CollisionBVHSphere BuildScatterTree()
        {
            // The root is a sphere of radius 1 at the origin, with a depth limit of 3.
            CollisionBVHSphere tree = new CollisionBVHSphere("root", new BoundingSphere(Vector3.Zero, 1), 0, 3, 0.1f);
            foreach (Triangle t in Meshes.Scatter(400))
            {
                tree.AddTriangle(t);
            }
            return tree;
        }

        [Fact]
        public void RayAtTheBuiltTree_HitsTheNearestLeafSphere()
        {
            CollisionBVHSphere tree = new CollisionBVHSphere("root", new BoundingSphere(Vector3.Zero, 1), 0, 3, 0.1f);
            foreach (Triangle t in Meshes.Panel())
            {
                tree.AddTriangle(t);
            }
            Assert.Equal(2, tree.Triangles);

            // The ray crosses the panel at (0.3, 0.3, 0.3), 10.3 units along. A hit between 9 and
            // 10.3 means it met a leaf sphere around that spot, and that sphere is smaller than
            // the root.
            Ray ray = new Ray(new Vector3(0.3f, 0.3f, -10), Vector3.Backward);
            Matrix w = Matrix.Identity;
            float? distance = null;
            BoundingSphere hit = new BoundingSphere();
            CollisionBVHSphere.IntersectsNearest(ref ray, ref tree, ref w, ref distance, ref hit);
            Assert.True(distance.Value > 9 && distance.Value < 10.3f);
            Assert.True(hit.Intersects(new Ray(new Vector3(0.3f, 0.3f, 0.3f), Vector3.Backward)).HasValue);
            Assert.True(hit.Radius < 1);

            // Every leaf the ray meets must be no nearer than the reported hit, which makes that
            // hit the nearest.
            foreach (BoundingSphere leaf in tree.ListLeafSpheres(w))
            {
                float? d = ray.Intersects(leaf);
                Assert.True(!d.HasValue || d.Value >= distance.Value);
            }
        }

        [Fact]
        public void Counts_AndListsFollowTheOctants()
        {
            CollisionBVHSphere tree = BuildScatterTree();
            // All 400 scatter triangles lie inside the root. Level 0 lists only the root, and
            // level 1 holds at most the 8 octant children.
            Assert.Equal(400, tree.Triangles);
            Assert.Single(tree.ListSpheres(0));
            Assert.Equal(tree.LeafCount(), tree.ListLeafSpheres(Matrix.Identity).Count);
            Assert.True(tree.NodeCount() > tree.LeafCount());
            Assert.True(tree.ListSpheres(1).Count <= 8);
            Assert.Equal(0.216f, tree.SmallestNode(), 3);

            // Triangles outside the root are not counted.
            tree.AddTriangle(new Triangle(new Vector3(5, 5, 5), new Vector3(6, 5, 5), new Vector3(5, 6, 5)));
            Assert.Equal(400, tree.Triangles);
        }

        [Fact]
        public void Clone_FindsTheSameNearestHit()
        {
            CollisionBVHSphere tree = BuildScatterTree();
            // The clone must give the same nearest distance and the same sphere for the same ray.
            CollisionBVHSphere clone = tree.Clone();
            Assert.Equal(tree.LeafCount(), clone.LeafCount());

            Ray ray = new Ray(new Vector3(0, 0, -10), Vector3.Backward);
            Matrix w = Matrix.Identity;
            float? treeHit = null, cloneHit = null;
            BoundingSphere a = new BoundingSphere(), b = new BoundingSphere();
            CollisionBVHSphere.IntersectsNearest(ref ray, ref tree, ref w, ref treeHit, ref a);
            CollisionBVHSphere.IntersectsNearest(ref ray, ref clone, ref w, ref cloneHit, ref b);
            Assert.Equal(treeHit.Value, cloneHit.Value, 4);
            Assert.Equal(a, b);
        }

        [Fact]
        public void Transform_IsRememberedByLaterQueries()
        {
            // After Transform, both the leaf's own sphere and its listed sphere sit at x = 100.
            CollisionBVHSphere leaf = new CollisionBVHSphere(new BoundingSphere(Vector3.Zero, 1));
            leaf.Transform(Matrix.CreateTranslation(100, 0, 0));
            Assert.Equal(new Vector3(100, 0, 0), leaf.BoundingSphere.Center);
            Assert.Equal(new Vector3(100, 0, 0), leaf.ListSpheres(0)[0].Center);

            Ray ray = new Ray(new Vector3(0, 0, -10), Vector3.Backward);
            Matrix identity = Matrix.Identity;
            float? distance = null;
            BoundingSphere hit = new BoundingSphere();
            // The query still starts from the unmoved sphere, so with the identity matrix the ray
            // from z = -10 meets it at z = -1, 9 units along. TransformNode likewise returns the
            // origin.
            CollisionBVHSphere.IntersectsNearest(ref ray, ref leaf, ref identity, ref distance, ref hit);
            Assert.Equal(9f, distance.Value, 4);
            Assert.Equal(Vector3.Zero, leaf.TransformNode(identity).Center);
        }

        [Fact]
        public void FirstHit_PointAndTreeQueries()
        {
            CollisionBVHSphere tree = BuildScatterTree();
            // The world matrix lifts the tree 5 along Z, which puts the root's near side at z = 4,
            // 14 units from the start of the ray.
            Matrix w = Matrix.CreateTranslation(0, 0, 5);
            Ray ray = new Ray(new Vector3(0, 0, -10), Vector3.Backward);
            float? distance = null;
            BoundingSphere hit = new BoundingSphere();
            CollisionBVHSphere.Intersects(ref ray, ref tree, ref w, ref distance, ref hit);
            Assert.True(distance.Value > 13 && distance.Value < 15);
            Assert.True(hit.Center.Z > 4);

            // The hit sphere's centre is fed back as a point and must be found in a leaf that
            // contains or touches it.
            Vector3 point = hit.Center;
            bool found = false;
            BoundingSphere holder = new BoundingSphere();
            CollisionBVHSphere.Intersects(ref point, ref tree, ref w, ref found, ref holder);
            Assert.True(found);
            Assert.NotEqual(ContainmentType.Disjoint, holder.Contains(point));
            // With the tree at z = 5, the point at z = -5 is 10 units away, far outside the
            // radius-1 root.
            Vector3 away = new Vector3(0, 0, -5);
            bool missed = false;
            CollisionBVHSphere.Intersects(ref away, ref tree, ref w, ref missed, ref holder);
            Assert.False(missed);

            CollisionBVHSphere other = tree.Clone();
            // Both trees sit at z = 5, and their roots, each of radius 1, are 1.5 apart along X,
            // less than 2, so a pair of leaves is reported. At 3 apart the roots cannot meet, and
            // the pair stays null.
            Matrix touching = Matrix.CreateTranslation(1.5f, 0, 5);
            BoundingSphere[] pair = null;
            CollisionBVHSphere.Intersects(ref tree, ref other, ref w, ref touching, ref pair);
            Assert.True(pair[0].Intersects(pair[1]));
            Matrix apart = Matrix.CreateTranslation(3, 0, 5);
            BoundingSphere[] none = null;
            CollisionBVHSphere.Intersects(ref tree, ref other, ref w, ref apart, ref none);
            Assert.Null(none);
        }
    }
}
