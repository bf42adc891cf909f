using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
	/// <summary>Provides information regarding the intersection of a line and a triangle.</summary>
	public class RayIntersectInfo
	{
		/// <summary>How far along the ray did the intersection occur?</summary>
		public float Distance;
		/// <summary>The exact x,y,z coordinate of the intersection.</summary>
		public Vector3 Point;
		/// <summary>The intersected Triangle.</summary>
		public Triangle Face;
		/// <summary>The intersecting ray.</summary>
		public Ray Ray;

		/// <summary>Constructs a new intersect info.</summary>
		/// <param name="r">The ray that intersected.</param>
		/// <param name="tri">The triangle that the ray intersected.</param>
		/// <param name="p">The point of intersection</param>
		/// <param name="d">Distance along the ray</param>
		public RayIntersectInfo(Ray r, Triangle tri, Vector3 p, float d)
		{
			Distance = d;
			Ray = r;
			Point = p;
			Face = tri;
		}
	}

	/// <summary>A helper class for loading and operating on rays.</summary>
	public static class RayRenderer
	{
		/// <summary>
		/// One buffer is shared by every call and overwritten on each Render.
		/// </summary>
		static VertexPositionColor[] lineVertices = new VertexPositionColor[2];
		/// <summary>
		/// The cone's apex is at the origin and four base points sit at z = -0.5, half a unit off
		/// each axis.
		/// </summary>
		static VertexPositionColor[] coneVertices = new VertexPositionColor[] {
			new VertexPositionColor(Vector3.Zero, Color.White),
			new VertexPositionColor(new Vector3(.5f, 0, -.5f), Color.White),
			new VertexPositionColor(new Vector3(-.5f, 0, -.5f), Color.White),
			new VertexPositionColor(new Vector3(0, .5f, -.5f), Color.White),
			new VertexPositionColor(new Vector3(0, -.5f, -.5f), Color.White)
		};
		/// <summary>
		/// Four line segments, each joining the apex (index 0) to one base point.
		/// </summary>
		static short[] coneIndices = new short[] {
			0, 1,
			0, 2,
			0, 3,
			0, 4
		};

		/// <summary>
		/// Created on the first Render with the device passed to that call, then reused for later
		/// calls.
		/// </summary>
		static BasicEffect rayEffect;

		/// <summary>Renders a ray using its properties.</summary>
		/// <param name="ray">The ray to use.</param>
		/// <param name="length">The length of the ray.</param>
		/// <param name="graphicsDevice">The device to render to.</param>
		/// <param name="view">The view matrix.</param>
		/// <param name="projection">The projection matrix.</param>
		/// <param name="color">The color of the ray when rendered.</param>
		public static void Render(Ray ray, float length, GraphicsDevice graphicsDevice, Matrix view, Matrix projection, Color color)
		{
			// make sure we have initialized the effect
			if (rayEffect == null)
			{
				// With vertex color off, DiffuseColor and Alpha set the line's color and the White
				// vertex colors are not used.
				rayEffect = new BasicEffect(graphicsDevice);
				rayEffect.VertexColorEnabled = false;
				rayEffect.LightingEnabled = false;
			}

			// setup the vertices
			lineVertices[0] = new VertexPositionColor(ray.Position, Color.White);
			// The end point scales with the direction's magnitude. A direction of (0,0,2) with
			// length 5 ends 10 units away.
			lineVertices[1] = new VertexPositionColor(ray.Position + ray.Direction * length, Color.White);

			// set the line effect's properties
			rayEffect.DiffuseColor = color.ToVector3();
			// Maps the byte 0..255 onto 0..1, so 128 gives about 0.502.
			rayEffect.Alpha = color.A / 255.0f;
			rayEffect.World = Matrix.Identity;
			rayEffect.View = view;
			rayEffect.Projection = projection;

			// Saved here and restored after drawing, so the caller's culling state is left
			// unchanged.
			RasterizerState originalRasterizerState = graphicsDevice.RasterizerState;
			graphicsDevice.RasterizerState = RasterizerState.CullNone;

			// draw the collection
			foreach (EffectPass pass in rayEffect.CurrentTechnique.Passes)
			{
				pass.Apply();

				// draw the line
				graphicsDevice.DrawUserPrimitives(PrimitiveType.LineList, lineVertices, 0, 1);

				// draw the cone
				rayEffect.World = Matrix.Invert(
				                  Matrix.CreateLookAt(
				                      lineVertices[1].Position,
				                      lineVertices[0].Position,
				                      ray.Direction != Vector3.Up ? Vector3.Up : Vector3.Left));

				pass.Apply();

				// Five vertices and four line primitives, taken from coneIndices.
				graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, coneVertices, 0, 5, coneIndices, 0, 4);
			}

			graphicsDevice.RasterizerState = originalRasterizerState;
		}
	}
}
