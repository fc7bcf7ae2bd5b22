/*
 * Tests run against one real GraphicsDevice shared through the "Graphics" collection fixture.
 * RenderStateTests checks that each RenderState mode puts the expected blend, depth, rasterizer
 * and sampler states on the device, and that RenderState remembers the last mode it set.
 * ModelCollisionTests checks the Intersections model tests against mesh spheres and against the
 * ModelTagProperties held in Model.Tag. Models are built in code from bounding spheres alone, with
 * no mesh parts and a single bone, so no content files are loaded.
 */
using System;
using System.Collections.Generic;
using Junction.Primitives;
using Junction.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Junction.Tests.Devices
{
    [Collection("Graphics")]
    public class RenderStateTests
    {
        readonly GraphicsDevice _Device;

        public RenderStateTests(GraphicsFixture graphics)
        {
            _Device = graphics.Device;
        }

        /// <summary>
        /// Assert.Same checks identity, so the device must hold the shared static state objects
        /// rather than equal copies; sampler slots 0 and 1 are expected to hold SamplerStateClamp
        /// in every mode checked here.
        /// </summary>
        void AssertStates(BlendState blend, DepthStencilState depth, RasterizerState rasterizer)
        {
            Assert.Same(blend, _Device.BlendState);
            Assert.Same(depth, _Device.DepthStencilState);
            Assert.Same(rasterizer, _Device.RasterizerState);
            Assert.Same(RenderState.SamplerStateClamp, _Device.SamplerStates[0]);
            Assert.Same(RenderState.SamplerStateClamp, _Device.SamplerStates[1]);
        }

        [Fact]
        public void EachMode_SetsItsStates()
        {
            // In this sequence IsThreeD is true only after RevertDefault and RenderFor3D, the two
            // calls that leave opaque blending with full depth.
            RenderState.RevertDefault(_Device);
            AssertStates(BlendState.Opaque, DepthStencilState.Default, RasterizerState.CullCounterClockwise);
            Assert.True(RenderState.IsThreeD(_Device));

            RenderState.RevertAdditive(_Device);
            AssertStates(BlendState.Additive, DepthStencilState.DepthRead, RasterizerState.CullCounterClockwise);
            Assert.False(RenderState.IsThreeD(_Device));

            RenderState.RevertAdditiveNoCull(_Device);
            AssertStates(BlendState.Additive, DepthStencilState.DepthRead, RasterizerState.CullNone);
            Assert.False(RenderState.IsThreeD(_Device));

            RenderState.RevertAlphaBlend(_Device);
            AssertStates(BlendState.AlphaBlend, DepthStencilState.DepthRead, RasterizerState.CullCounterClockwise);
            Assert.False(RenderState.IsThreeD(_Device));

            // LaserDefault is checked by its blend factors rather than by identity: additive-style
            // colour with source alpha, while depth stays fully on, unlike the other non-3D modes.
            RenderState.LaserDefault(_Device);
            Assert.Equal(Blend.SourceAlpha, _Device.BlendState.ColorSourceBlend);
            Assert.Equal(Blend.One, _Device.BlendState.ColorDestinationBlend);
            Assert.Equal(Blend.One, _Device.BlendState.AlphaDestinationBlend);
            Assert.Same(DepthStencilState.Default, _Device.DepthStencilState);
            Assert.False(RenderState.IsThreeD(_Device));

            MyUtils.RenderFor3D(_Device);
            AssertStates(BlendState.Opaque, DepthStencilState.Default, RasterizerState.CullCounterClockwise);
            Assert.True(RenderState.IsThreeD(_Device));
        }

        [Fact]
        public void Modes_RememberTheLastStateSet()
        {
            RenderState.RevertAdditive(_Device);
            // A change made outside RenderState is not seen, so the same mode is not set again.
            _Device.BlendState = BlendState.Opaque;
            RenderState.RevertAdditive(_Device);
            Assert.Same(BlendState.Opaque, _Device.BlendState);
            // Switching to another mode and back makes RevertAdditive write its states again,
            // which puts Additive back on the device.
            RenderState.RevertDefault(_Device);
            RenderState.RevertAdditive(_Device);
            Assert.Same(BlendState.Additive, _Device.BlendState);

            RenderState.RevertDefault(_Device);
            _Device.SamplerStates[0] = SamplerState.LinearWrap;
            // IsThreeD reads the device itself, so swapping sampler 0 outside RenderState makes it
            // false, and here RevertDefault restores the states even though default was the last
            // mode set.
            Assert.False(RenderState.IsThreeD(_Device));
            RenderState.RevertDefault(_Device);
            Assert.True(RenderState.IsThreeD(_Device));
        }
    }

    [Collection("Graphics")]
    public class ModelCollisionTests
    {
        readonly GraphicsDevice _Device;

        public ModelCollisionTests(GraphicsFixture graphics)
        {
            _Device = graphics.Device;
        }

        /// <summary>
        /// Each sphere becomes one ModelMesh with no parts and that BoundingSphere, in the order
        /// given; the tag goes into Model.Tag, where ModelTagProperties() and the tag-based
        /// intersections read it.
        /// </summary>
        Model MakeModel(object tag, params BoundingSphere[] meshSpheres)
        {
            List<ModelMesh> meshes = new List<ModelMesh>();
            foreach (BoundingSphere s in meshSpheres)
            {
                meshes.Add(new ModelMesh(_Device, new List<ModelMeshPart>()) { BoundingSphere = s });
            }
            return new Model(_Device, new List<ModelBone> { new ModelBone() }, meshes) { Tag = tag };
        }

        /// <summary>
        /// Box from -size to size on each axis and a sphere 1.5 times size at the origin; Tag(1)
        /// gives a box half-width of 1 and a sphere radius of 1.5.
        /// </summary>
        static ModelTagProperties Tag(float size)
        {
            return new ModelTagProperties
            {
                BoundingBox = new BoundingBox(new Vector3(-size), new Vector3(size)),
                BoundingSphere = new BoundingSphere(Vector3.Zero, size * 1.5f)
            };
        }

        [Fact]
        public void Ray_ModelMeshSpheres_TakesTheFirstMeshHit()
        {
            Model ship = MakeModel(Tag(1), new BoundingSphere(new Vector3(0, 0, 0), 1), new BoundingSphere(new Vector3(0, 5, 0), 1));
            Matrix world = Matrix.CreateTranslation(10, 0, 0);
            // The world moves mesh 1 to (10, 5, 0) with radius 1; the ray from z = -10 along +Z
            // meets it at z = -1, a distance of 9.
            Assert.Equal(9f, Intersections.Ray_ModelMeshSpheres(ship, world, new Ray(new Vector3(10, 5, -10), Vector3.Backward)).Value, 4);
            // Both meshes lie on this ray; the first in mesh order wins, not the nearest.
            Assert.Equal(19f, Intersections.Ray_ModelMeshSpheres(ship, world, new Ray(new Vector3(10, 20, 0), Vector3.Down)).Value, 4);
            // At x = 0 the ray passes 10 units from both translated spheres, so the result is
            // null.
            Assert.Null(Intersections.Ray_ModelMeshSpheres(ship, world, new Ray(new Vector3(0, 0, -10), Vector3.Backward)));
        }

        [Fact]
        public void TagShapes_AgainstPlanesAndEachOther()
        {
            Model a = MakeModel(Tag(1), new BoundingSphere(Vector3.Zero, 1));
            Model b = MakeModel(Tag(1), new BoundingSphere(Vector3.Zero, 1));
            // Uses the tag sphere of radius 1.5: with its centre 1 above the plane it reaches the
            // plane, and 2 above it clears the plane.
            Assert.True(Intersections.ModelSphere_Plane(a, Matrix.CreateTranslation(0, 1, 0), new Plane(Vector3.Up, 0)));
            Assert.False(Intersections.ModelSphere_Plane(a, Matrix.CreateTranslation(0, 2, 0), new Plane(Vector3.Up, 0)));

            // Two tag spheres of radius 1.5 meet while their centres are under 3 apart, so 2.9
            // overlaps and 3.1 does not.
            Assert.True(Intersections.ModelSphere_ModelSphere(a, Matrix.Identity, b, Matrix.CreateTranslation(2.9f, 0, 0)));
            Assert.False(Intersections.ModelSphere_ModelSphere(a, Matrix.Identity, b, Matrix.CreateTranslation(3.1f, 0, 0)));

            // Tag boxes have half-width 1, so the boxes overlap at 1.9 apart and not at 2.2;
            // scaled by 3, box a reaches x = 3, past b's near face at 3.5 - 1 = 2.5.
            Assert.True(Intersections.ModelOOBB_ModelOOOB(a, Matrix.Identity, b, Matrix.CreateTranslation(1.9f, 0, 0)));
            Assert.False(Intersections.ModelOOBB_ModelOOOB(a, Matrix.Identity, b, Matrix.CreateTranslation(2.2f, 0, 0)));
            Assert.True(Intersections.ModelOOBB_ModelOOOB(a, Matrix.CreateScale(3), b, Matrix.CreateTranslation(3.5f, 0, 0)));
            // Turned 45 degrees, b's corner reaches 1.41 toward a.
            Assert.True(Intersections.ModelOOBB_ModelOOOB(a, Matrix.Identity, b, Matrix.CreateRotationY(MathHelper.PiOver4) * Matrix.CreateTranslation(2.3f, 0, 0)));
        }

        [Fact]
        public void ModelTagProperties_ComesFromTheTag()
        {
            ModelTagProperties tag = Tag(2);
            // The extension returns the tag object itself, null for a null tag, and throws
            // InvalidCastException for a tag of another type, also when reached through
            // ModelSphere_Plane.
            Assert.Same(tag, MakeModel(tag).ModelTagProperties());
            Assert.Null(MakeModel(null).ModelTagProperties());
            Assert.Throws<InvalidCastException>(() => MakeModel("ship").ModelTagProperties());
            Assert.Throws<InvalidCastException>(() => Intersections.ModelSphere_Plane(MakeModel("ship"), Matrix.Identity, new Plane(Vector3.Up, 0)));
        }
    }
}
