using Microsoft.Xna.Framework;
using Xunit;

namespace Yargis.Tests
{
    // Ray/triangle hits rest on the XNA plane and ray math (collision of shots with model faces).
    public class GeometryTests
    {
        [Fact]
        public void RayHitsTriangleAtItsPlaneAndMissesBesideIt()
        {
            var triangle = new Triangle(new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(0, 10, 0));
            var hitRay = new Ray(new Vector3(2, 2, 5), new Vector3(0, 0, -1));
            var hit = triangle.Intersects(ref hitRay);
            Assert.NotNull(hit);
            // The ray starts 5 units above the plane z = 0 and points straight down with unit
            // length, so the hit is 5 away, at (2, 2, 0).
            Assert.Equal(5f, hit.Distance, 3);
            Assert.Equal(new Vector3(2, 2, 0), hit.Point);

            // (8, 8) lies on the triangle's plane but past its long edge, since 8 + 8 > 10.
            var missRay = new Ray(new Vector3(8, 8, 5), new Vector3(0, 0, -1));
            Assert.Null(triangle.Intersects(ref missRay));
            // A ray pointing away from the plane gives no hit, not a negative distance.
            var awayRay = new Ray(new Vector3(2, 2, 5), new Vector3(0, 0, 1));
            Assert.Null(triangle.Intersects(ref awayRay));
        }
    }
}
