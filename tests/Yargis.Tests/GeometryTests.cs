/*
 * Rays are cast straight down at a right triangle lying in the z = 0 plane, and four corner points
 * are drawn as three primitive types while a shared draw counter is read before and after each
 * draw.
 */
using System.Collections.Generic;
using Melnovia.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using Xunit;

namespace Yargis.Tests
{
    // Ray/triangle hits rest on the XNA plane and ray math (collision of shots with model faces);
    // a level's 3D primitives draw as many shapes as their points or indices hold.
    public class GeometryTests
    {
        [Fact]
        public void RayHitsTriangleAtItsPlaneAndMissesBesideIt()
        {
            var triangle = new Triangle(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(0, 10, 0));
            var hitRay = new Ray(new Vector3(2, 2, 5), new Vector3(0, 0, -1));
            var hit = triangle.Intersects(ref hitRay);
            Assert.NotNull(hit);
            // The ray starts 5 above the plane and points along -z, so it meets z = 0 after 5
            // units at (2, 2, 0).
            Assert.Equal(5f, hit.Distance, 3);
            Assert.Equal(new Vector3(2, 2, 0), hit.Point);

            // (8, 8) lies on the triangle's plane but past its long edge, since 8 + 8 exceeds 10.
            var missRay = new Ray(new Vector3(8, 8, 5), new Vector3(0, 0, -1));
            Assert.Null(triangle.Intersects(ref missRay));
            // This ray points away from the plane, so the plane lies behind its origin and nothing
            // is hit.
            var awayRay = new Ray(new Vector3(2, 2, 5), new Vector3(0, 0, 1));
            Assert.Null(triangle.Intersects(ref awayRay));
        }

        [Fact]
        public void PrimitivesDrawTheShapesTheirStripsAndIndicesHold()
        {
            TestGame.Get().GDM.ApplyChanges(); // the device they draw on
            var square = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(0, 10, 0), new Vector3(10, 10, 0) };
            // Expected counts: a 4-point triangle strip gives 4 - 2 = 2 triangles, a line strip
            // gives 4 - 1 = 3 lines, and 6 indices give 6 / 3 = 2 triangles.
            var shapes = new[]
            {
                new { Type = PrimitiveType.TriangleStrip, Indices = (short[])null, Drawn = 2 },
                new { Type = PrimitiveType.LineStrip, Indices = (short[])null, Drawn = 3 },
                new { Type = PrimitiveType.TriangleList, Indices = new short[] { 0, 1, 2, 2, 1, 3 }, Drawn = 2 },
            };
            foreach (var shape in shapes)
            {
                var primitive = new Primitive3D("shape", (IColor)ColorHelp.ToRGB(Color.White), square) { PrimitiveType = shape.Type, Indices = shape.Indices };
                // The counter is cumulative, so only the difference across this one draw is
                // compared.
                long before = DrawCounts.PrimitiveCount;
                primitive.Draw(Info3D.FromLocation(Vector3.Zero), Matrix.Identity, Matrix.Identity);
                Assert.Equal(shape.Drawn, DrawCounts.PrimitiveCount - before);
            }
        }
    }
}
