/*
 * Draws a plane as a two-triangle quad, rotated to face along the plane's normal and moved onto
 * the plane, using one shared BasicEffect and vertex buffer kept across calls. The device's
 * rasterizer state is swapped for the draw and then put back.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Yargis
{
    public static class PlaneRenderer
    {
        /// <summary>
        /// Six vertices, two triangles, rebuilt on every call.
        /// </summary>
        static VertexPositionColor[] verts = new VertexPositionColor[6];
        static BasicEffect basicEffect;

        public static void Render(Plane plane, Vector2 size, GraphicsDevice device, Matrix view, Matrix projection, Color color)
        {
            // Built once, with the device passed on the first call, then reused.
            if (basicEffect == null)
            {
                basicEffect = new BasicEffect(device);
                basicEffect.VertexColorEnabled = true;
                basicEffect.LightingEnabled = false;
            }

            // Moves the quad to the plane's point along its normal at distance -D.
            Vector3 translate = plane.Normal * -plane.D;
            Matrix mat = Matrix.CreateFromQuaternion(CalculationHelp.GenerateRotationFromDirectionVector(plane.Normal)) * Matrix.CreateTranslation(translate);
            // Corners sit at ±size.X and ±size.Y, so the quad is twice size in each direction.
            verts[0] = new VertexPositionColor(Vector3.Transform(Vector3.Left * size.X + Vector3.Up * size.Y, mat), Color.Red);
            verts[1] = new VertexPositionColor(Vector3.Transform(Vector3.Left * size.X + Vector3.Down * size.Y, mat), Color.Green);
            verts[2] = new VertexPositionColor(Vector3.Transform(Vector3.Right * size.X + Vector3.Down * size.Y, mat), Color.Blue);
            // Second triangle reuses corners 2 and 0, giving 2, 4, 0.
            verts[3] = verts[2];
            verts[4] = new VertexPositionColor(Vector3.Transform(Vector3.Right * size.X + Vector3.Up * size.Y, mat), Color.Green);
            verts[5] = verts[0];

            basicEffect.DiffuseColor = color.ToVector3();
            // Byte alpha scaled to 0–1, e.g. A=128 gives about 0.5.
            basicEffect.Alpha = color.A / 255.0f;
            basicEffect.World = Matrix.Identity;
            basicEffect.View = view;
            basicEffect.Projection = projection;
            var lastRS = device.RasterizerState;
            // No culling, so the quad shows from both sides.
            device.RasterizerState = RasterizerState.CullNone;
            foreach (var pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, verts, 0, 2); 
            }
            device.RasterizerState = lastRS;
        }
    }
}
