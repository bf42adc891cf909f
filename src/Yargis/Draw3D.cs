using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace Yargis
{
    public static class Draw3D
    {
        /// <summary>
        /// Gets the bounding points for an object, based on a radius.
        /// </summary>
        /// <param name="viewport">Current viewport</param>
        /// <param name="camera">Camera that you are basing the points for</param>
        /// <param name="obj">Object to get the points for</param>
        /// <param name="radius">Radius of the object</param>
        /// <returns>ref Vector2[3]</returns>
        public static Vector2[] ObjectLocationOnScreen(Viewport viewport, Camera camera,
            Vector3 obj, float radius)
        {
            // One radius is used on both axes, so the screen box is square in world space around
            // the point.
            Matrix p = camera.Projection;
            Matrix v = camera.View;
            // Returns three projected points in order: top-left corner, centre, bottom-right
            // corner; the Z screen depth is dropped.
            Vector3 projected = viewport.Project(
                obj, p, v, Matrix.Identity);
            Vector2 center = new Vector2(projected.X, projected.Y);
            projected = viewport.Project(
                new Vector3(obj.X - radius, obj.Y + radius, obj.Z), p, v, Matrix.Identity);
            Vector2 tL = new Vector2(projected.X, projected.Y);
            projected = viewport.Project(
                new Vector3(obj.X + radius, obj.Y - radius, obj.Z), p, v, Matrix.Identity);
            Vector2 bR = new Vector2(projected.X, projected.Y);
            return new Vector2[] { tL, center, bR };
        }

        /// <summary>
        /// Returns a rectangle of the objects screen location
        /// based on the camera, graphics, and x/y/z of the object.
        /// </summary>
        /// <returns></returns>
        public static Rectangle ObjectScreenBox(Viewport viewport, Camera camera,
            Vector3 obj, float radius)
        {            
            Vector2[] points = ObjectLocationOnScreen(viewport, camera, obj, radius);
            // Uses points 0 and 2; width and height are truncated to int, e.g. corners (10.7,
            // 20.2) and (30.9, 45.8) give x 10, y 20, width 20, height 25.
            Rectangle rect = new Rectangle((int)points[0].X, (int)points[0].Y, (int)(points[2].X - points[0].X),
                (int)(points[2].Y - points[0].Y));
            return rect;
        }

        /// <summary>
        /// Draws the color selected, in a rectangle based on x/y/z. It will draw based on a camera, and graphics interface.
        /// </summary>
        /// <param name="camera">Camera that you are basing the drawing for.</param>
        /// <param name="gd">Current graphics interface</param>
        /// <param name="c">Color you want drawn.</param>
        /// <param name="tL">Top left point</param>
        /// <param name="bR">Bottom right point</param>
        public static void DrawRectangle3D(Camera camera, GraphicsDevice gd, Color c, Vector3 tL, Vector3 bR)
        { 
            // The corners are built at tL.Z, so the rectangle lies in the plane of the top-left
            // point; bR.Z only affects the lengths from bR.
            Vector3 tL_ToTR = new Vector3(bR.X, tL.Y, tL.Z) - tL;
            tL_ToTR.Normalize();
            Vector3 tL_ToBL = new Vector3(tL.X, bR.Y, tL.Z) - tL;
            tL_ToBL.Normalize();

            // The other two edges start at the bottom-right point and run back toward the shared
            // corners, closing the outline.
            Vector3 bR_ToTR = new Vector3(bR.X, tL.Y, tL.Z) - bR;
            bR_ToTR.Normalize();
            Vector3 bR_ToBL = new Vector3(tL.X, bR.Y, tL.Z) - bR;
            bR_ToBL.Normalize();

            Ray tlTR = new Ray(tL, tL_ToTR);
            Ray tlBL = new Ray(tL, tL_ToBL);
            Ray brTR = new Ray(bR, bR_ToTR);
            Ray brBL = new Ray(bR, bR_ToBL);
            RayRenderer.Render(tlTR, Vector3.Distance(tL, new Vector3(bR.X, tL.Y, tL.Z)),
                        gd, camera.View, camera.Projection, c);
            RayRenderer.Render(tlBL, Vector3.Distance(tL, new Vector3(tL.X, bR.Y, tL.Z)),
                        gd, camera.View, camera.Projection, c);
            RayRenderer.Render(brTR, Vector3.Distance(bR, new Vector3(bR.X, tL.Y, tL.Z)),
                        gd, camera.View, camera.Projection, c);
            RayRenderer.Render(brBL, Vector3.Distance(bR, new Vector3(tL.X, bR.Y, tL.Z)),
                        gd, camera.View, camera.Projection, c);
        }

        /// <summary>
        /// Draws the color selected going from the top left
        /// point to the bottom right.
        /// </summary>
        public static void DrawRectangle3DHalf(Camera camera, GraphicsDevice gd, Color c,
            Vector3 tL, Vector3 bR)
        {
            // Draws only the top and left edges that leave the top-left point.
            Vector3 tL_ToTR = new Vector3(bR.X, tL.Y, tL.Z) - tL;
            tL_ToTR.Normalize();
            Vector3 tL_ToBL = new Vector3(tL.X, bR.Y, tL.Z) - tL;
            tL_ToBL.Normalize();

            Ray tlTR = new Ray(tL, tL_ToTR);
            Ray tlBL = new Ray(tL, tL_ToBL);
            RayRenderer.Render(tlTR, Vector3.Distance(tL, new Vector3(bR.X, tL.Y, tL.Z)),
                        gd, camera.View, camera.Projection, c);
            RayRenderer.Render(tlBL, Vector3.Distance(tL, new Vector3(tL.X, bR.Y, tL.Z)),
                        gd, camera.View, camera.Projection, c);
        }

        /// <summary>
        /// Draws three axis-aligned lines of length 2r crossing at p1.
        /// </summary>
        public static void DrawCross3D(Camera camera, GraphicsDevice gd, Color c,
            Vector3 p1, float r)
        {
            DrawLine3D(camera, gd, c, new Vector3(p1.X - r, p1.Y, p1.Z), new Vector3(p1.X + r, p1.Y, p1.Z));
            DrawLine3D(camera, gd, c, new Vector3(p1.X, p1.Y - r, p1.Z), new Vector3(p1.X, p1.Y + r, p1.Z));
            DrawLine3D(camera, gd, c, new Vector3(p1.X, p1.Y, p1.Z - r), new Vector3(p1.X, p1.Y, p1.Z + r));
        }

        public static void DrawLine3D(Camera camera, GraphicsDevice gd, Color c,
            Vector3 p1, Vector3 p2)
        {
            // If p1 equals p2 the direction cannot be normalized, but the ray length is then zero.
            Vector3 toP2 = p2 - p1;
            toP2.Normalize();

            Ray ray = new Ray(p1, toP2);
            RayRenderer.Render(ray, Vector3.Distance(p1, p2),
                        gd, camera.View, camera.Projection, c);
        }

        public static void DrawLine2D(SpriteBatch batch, Texture2D blank, float width,
            Color color, Vector2 point1, Vector2 point2)
        {
            // A blank texture is stretched to length by width and rotated; e.g. (0,0) to (3,4)
            // gives length 5 and an angle of about 0.927 radians.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);
            batch.Draw(blank, point1, null, color, angle, Vector2.Zero,
                new Vector2(length, width), SpriteEffects.None, 0);
        } 

        /// <summary>A line from p1 to p2, drawn on the game's device.</summary>
        public static void Line(Color c, Vector3 p1, Vector3 p2, Matrix view, Matrix projection)
        {
            float length = Vector3.Distance(p1, p2);
            if (length == 0)
                return;
            RayRenderer.Render(new Ray(p1, (p2 - p1) / length), length, Xel.Game.GraphicsDevice, view, projection, c);
        }

        /// <summary>Three lines from -1 to 1 along the axes, placed by world.</summary>
        public static void Cross(Color c, Matrix world, Matrix view, Matrix projection)
        {
            Line(c, Vector3.Transform(-Vector3.UnitX, world), Vector3.Transform(Vector3.UnitX, world), view, projection);
            Line(c, Vector3.Transform(-Vector3.UnitY, world), Vector3.Transform(Vector3.UnitY, world), view, projection);
            Line(c, Vector3.Transform(-Vector3.UnitZ, world), Vector3.Transform(Vector3.UnitZ, world), view, projection);
        }

        /// <summary>
        /// A sphere of the radius around world's origin, drawn as its grid: slices meridians and
        /// stacks circles of latitude (the stand-in device draws lines whether wireframe or not).
        /// </summary>
        public static void Sphere(Color c, int slices, int stacks, float radius, Matrix world, Matrix view, Matrix projection, bool wireframe)
        {
            for (int i = 0; i < slices; i++)
            {
                float lon0 = MathHelper.TwoPi * i / slices;
                for (int j = 0; j < stacks; j++)
                {
                    float lat0 = MathHelper.Pi * j / stacks - MathHelper.PiOver2;
                    float lat1 = MathHelper.Pi * (j + 1) / stacks - MathHelper.PiOver2;
                    float lon1 = MathHelper.TwoPi * (i + 1) / slices;
                    Vector3 p = SpherePoint(lat0, lon0, radius, world);
                    Line(c, p, SpherePoint(lat1, lon0, radius, world), view, projection);
                    Line(c, p, SpherePoint(lat0, lon1, radius, world), view, projection);
                }
            }
        }

        private static Vector3 SpherePoint(float latitude, float longitude, float radius, Matrix world)
        {
            float r = (float)Math.Cos(latitude) * radius;
            var local = new Vector3(r * (float)Math.Cos(longitude), r * (float)Math.Sin(longitude), (float)Math.Sin(latitude) * radius);
            return Vector3.Transform(local, world);
        }
    }
}
