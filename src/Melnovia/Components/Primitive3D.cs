/*
 * Draws a list of 3D points with XNA in one of three looks: a dissolve shader over a noise
 * texture, an animated water shader, or plain vertex colors through the engine's BasicEffect.
 * Points holds local positions. The UpdateVertices overloads copy those positions, with a color,
 * into a VertexPositionColor array. Draw sends that array, and Indices when set, to the device
 * under the chosen PrimitiveType. The Color and BuiltInName setters rebuild the vertices, and
 * after Points changes an UpdateVertices overload must run before Draw. Shaders and textures load
 * lazily, and Update advances a time value that scrolls the water.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using System.Runtime.Serialization;
using Yargis;
using Yargis.Components;

namespace Melnovia.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "3D Primitive", Description = "Renders custom 3D geometry.")]
    [EditorForceUpdate]
    public class Primitive3D : DrawableEntityComponent, IScalableComponent
    {
        #region Fields

        /// <summary>
        /// Positions in local space, one per vertex. Draw reads Vertices, not this list, and skips
        /// everything while the list is empty.
        /// </summary>
        public List<Vector3> Points;

        [IgnoreDataMember]
        private Color color;
        /// <summary>
        /// The last color given through Color; OnDeserialize rebuilds the vertices with it.
        /// </summary>
        private Primitive3DBuiltIn builtInName;

        /// <summary>
        /// Built from Points by the UpdateVertices overloads; its length follows Points.Count.
        /// </summary>
        private VertexPositionColor[] verts;

        protected Effect DissolveEffect;
        protected Effect WaterEffect;
        protected Texture2D WaterTex;
        /// <summary>
        /// Grows by the frame time in both X and Y on each Update; Draw hands it to the water
        /// shader divided by 48.
        /// </summary>
        protected Vector2 WaterAdjust;
        protected Texture2D Noise;
        protected float TexOffset;
        protected float DissolveAmount = 0.5f;
        /// <summary>
        /// Optional. When null, Draw draws the vertices in order; otherwise it draws through these
        /// indices over the whole vertex array.
        /// </summary>
        private short[] indices;

        private PrimitiveType primitveType;
        private Primitive3DStyle style;
        #endregion

        #region Constructor

        /// <summary>
        /// Points is created empty before Color is set, so the Color setter builds a zero-length
        /// vertex array, or does nothing when Global.NoGraphics is set.
        /// </summary>
        public Primitive3D()
            : base("Prim")
        {
            Points = new List<Vector3>();
            this.Color = (Color)new RGB();
            Style = Primitive3DStyle.Water;
            this.PrimitiveType = Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList;
        }

        public Primitive3D(string name, IColor color, List<Vector3> points)
            : this()
        {
            this.Name = name;
            // Points is assigned before Color so that the Color setter colors the given points;
            // the explicit UpdateVertices call repeats that work.
            this.Points = points;
            this.Color = color.ToXNA();
            this.UpdateVertices(this.Color);
        }

        /// <summary>
        /// The copy shares the source's Points list and Indices array instead of cloning them, so
        /// editing either in place changes both components.
        /// </summary>
        public Primitive3D(Primitive3D toCopy)
            : base(toCopy)
        {
            this.builtInName = toCopy.builtInName;
            this.Points = toCopy.Points;
            this.Indices = toCopy.Indices;
            this.PrimitiveType = toCopy.PrimitiveType;
            this.Color = toCopy.Color;
            this.UpdateVertices(this.Color);
            this.Style = toCopy.Style;
        }
        #endregion

        #region Properties

        [IgnoreDataMember]
        public VertexPositionColor[] Vertices
        {
            get { return this.verts; }
            set { this.verts = value; }
        }

        public short[] Indices
        {
            get { return this.indices; }
            set { this.indices = value; }
        }

        [DefaultValue(PrimitiveType.TriangleList)]
        public PrimitiveType PrimitiveType
        {
            get { return primitveType; }
            set { primitveType = value; }
        }

        public Color Color
        {
            get { return this.color; }
            // Setting the color repaints every vertex and also refreshes each vertex's position
            // from Points.
            set
            {
                this.color = value;
                UpdateVertices(color);
            }
        }

        [DefaultValue(Primitive3DStyle.Water)]
        public Primitive3DStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        /// <summary>
        /// Gets/Sets the name of the built in primitive type.
        /// </summary>
        public Primitive3DBuiltIn BuiltInName
        {
            get { return this.builtInName; }
            // Only Cube, CubeFrame and Square replace Points; any other value keeps the current
            // points. PrimitiveType is not changed here, so the 24-point CubeFrame needs LineList
            // to draw as 12 edges, while Cube and Square suit the default TriangleList.
            set
            {
                this.builtInName = value;
                switch (this.builtInName)
                {
                    case Primitive3DBuiltIn.Cube:
                        this.Points = getCube();
                        break;
                    case Primitive3DBuiltIn.CubeFrame:
                        this.Points = getCubeFrame();
                        break;
                    case Primitive3DBuiltIn.Square:
                        this.Points = getSquare();
                        break;
                }
                // This overload keeps each vertex's color. If the point count changed,
                // CreateVertices allocates a fresh array, and those vertices keep the array's
                // default value rather than Color.
                this.UpdateVertices();
            }
        }

        /// <summary>
        /// Six points forming two triangles that cover the z = 0.5 face of the unit cube, from -0.5
        /// to 0.5 in X and Y.
        /// </summary>
        public static List<Vector3> getSquare()
        {
            List<Vector3> points = new List<Vector3>();

            float adjust = 0.5f;
            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(-adjust, -adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));

            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(adjust, adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));
            return points;
        }

        /// <summary>
        /// Returns a cube of size 1 for use with this component.
        /// </summary>
        public static List<Vector3> getCube()
        {
            List<Vector3> points = new List<Vector3>();

            float adjust = 0.5f;

            // Thirty-six points, two triangles per face, in the order z = +0.5, z = -0.5, x =
            // -0.5, x = +0.5, y = +0.5, y = -0.5, giving 12 triangles under TriangleList.
            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(-adjust, -adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));

            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(adjust, adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));


            points.Add(new Vector3(-adjust, adjust, -adjust));
            points.Add(new Vector3(-adjust, -adjust, -adjust));
            points.Add(new Vector3(adjust, -adjust, -adjust));

            points.Add(new Vector3(-adjust, adjust, -adjust));
            points.Add(new Vector3(adjust, adjust, -adjust));
            points.Add(new Vector3(adjust, -adjust, -adjust));


            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(-adjust, adjust, -adjust));
            points.Add(new Vector3(-adjust, -adjust, -adjust));

            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(-adjust, -adjust, adjust));
            points.Add(new Vector3(-adjust, -adjust, -adjust));

            points.Add(new Vector3(adjust, adjust, adjust));
            points.Add(new Vector3(adjust, adjust, -adjust));
            points.Add(new Vector3(adjust, -adjust, -adjust));

            points.Add(new Vector3(adjust, adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, -adjust));

            points.Add(new Vector3(-adjust, adjust, -adjust));
            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(adjust, adjust, adjust));

            points.Add(new Vector3(-adjust, adjust, -adjust));
            points.Add(new Vector3(adjust, adjust, -adjust));
            points.Add(new Vector3(adjust, adjust, adjust));


            points.Add(new Vector3(-adjust, -adjust, -adjust));
            points.Add(new Vector3(-adjust, -adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));

            points.Add(new Vector3(-adjust, -adjust, -adjust));
            points.Add(new Vector3(adjust, -adjust, -adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));

            return points;
        }

        /// <summary>
        /// Twenty-four points taken in pairs as the 12 cube edges: four on the z = 0.5 face, four
        /// on the z = -0.5 face, then the four edges parallel to Z that join them.
        /// </summary>
        public static List<Vector3> getCubeFrame()
        {
            List<Vector3> points = new List<Vector3>();

            float adjust = 0.5f;

            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(adjust, adjust, adjust));

            points.Add(new Vector3(adjust, adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, adjust));

            points.Add(new Vector3(adjust, -adjust, adjust));
            points.Add(new Vector3(-adjust, -adjust, adjust));

            points.Add(new Vector3(-adjust, -adjust, adjust));
            points.Add(new Vector3(-adjust, adjust, adjust));


            points.Add(new Vector3(-adjust, adjust, -adjust));
            points.Add(new Vector3(adjust, adjust, -adjust));

            points.Add(new Vector3(adjust, adjust, -adjust));
            points.Add(new Vector3(adjust, -adjust, -adjust));

            points.Add(new Vector3(adjust, -adjust, -adjust));
            points.Add(new Vector3(-adjust, -adjust, -adjust));

            points.Add(new Vector3(-adjust, -adjust, -adjust));
            points.Add(new Vector3(-adjust, adjust, -adjust));


            points.Add(new Vector3(-adjust, adjust, adjust));
            points.Add(new Vector3(-adjust, adjust, -adjust));

            points.Add(new Vector3(adjust, adjust, adjust));
            points.Add(new Vector3(adjust, adjust, -adjust));

            points.Add(new Vector3(adjust, -adjust, adjust));
            points.Add(new Vector3(adjust, -adjust, -adjust));

            points.Add(new Vector3(-adjust, -adjust, adjust));
            points.Add(new Vector3(-adjust, -adjust, -adjust));
            return points;
        }

        #endregion

        #region Vertices

        /// <summary>
        /// Reallocates only when the array is missing or its length differs from Points.Count. With
        /// an equal count, the existing array and its colors are kept and overwritten in place.
        /// </summary>
        private void CreateVertices()
        {
            if (Vertices == null || Vertices.Length != Points.Count)
                Vertices = new VertexPositionColor[Points.Count];
        }

        private void UpdateVertex(int idx, Color color)
        {
            UpdateVertex(idx, ref color);
        }

        /// <summary>
        /// Reads the struct element, sets its color and its position from the matching point, and
        /// stores it back. Points needs at least idx + 1 entries.
        /// </summary>
        private void UpdateVertex(int idx, ref Color color)
        {
            var vertex = Vertices[idx];
            vertex.Color = color;
            vertex.Position = Points[idx];
            Vertices[idx] = vertex;
        }

        /// <summary>
        /// Gives vertex i the color color[i], so the list needs at least Points.Count entries.
        /// Unlike the single-color overload, this one neither checks Global.NoGraphics nor loads
        /// the shader assets.
        /// </summary>
        public void UpdateVertices(List<Color> color)
        {
            CreateVertices();

            for (int i = 0; i < Vertices.Length; i++)
                this.UpdateVertex(i, color[i]);
        }

        /// <summary>
        /// Loads each shader and texture on first use, and again whenever the loaded one has been
        /// disposed.
        /// </summary>
        private void checkWater()
        {
            if (DissolveEffect == null || DissolveEffect.IsDisposed)
                DissolveEffect = Xel.Assets.Load<Effect>("Primitive3D.dissolveFX");
            if (WaterEffect == null || WaterEffect.IsDisposed)
                WaterEffect = Xel.Assets.Load<Effect>("Primitive3D.waterfx");

            if (Noise == null || Noise.IsDisposed)
                Noise = Xel.Assets.Load<Texture2D>("Primitive3D.waterCircle");
            if (WaterTex == null || WaterTex.IsDisposed)
                WaterTex = Xel.Assets.Load<Texture2D>("Primitive3D.waterTex");
        }

        public void UpdateVertices(Color color)
        {
            // Without graphics nothing is built, so Vertices stays as it was, which is null on a
            // new component.
            if (Global.NoGraphics)
                return;
            checkWater();
            CreateVertices();

            for (int i = 0; i < Vertices.Length; i++)
                this.UpdateVertex(i, color);
        }

        /// <summary>
        /// Passing each element's own Color by reference rewrites positions from Points while
        /// keeping the current colors.
        /// </summary>
        public void UpdateVertices()
        {
            CreateVertices();
            for (int i = 0; i < Vertices.Length; i++)
                this.UpdateVertex(i, ref Vertices[i].Color);
        }

        #endregion

        public override void Update()
        {
            base.Update();
            // new Vector2(x) fills both components, so X and Y grow together; after 2 seconds both
            // are 2, which Draw sends as 2 / 48, about 0.042.
            WaterAdjust += new Vector2(Xel.DeltaTime);
        }

        public override void Draw(Info3D w, Matrix v, Matrix p)
        {
            if (Points.Count > 0)
            {
                this.Settings.Update(Xel.Graphics.Device);
                // The component's own Adjust offsets the world info passed in, and the owner's
                // ZFighterAdjust is added on top when there is an owner.
                Info3D adjusted = w.Adjust(this.Adjust);
                if (Owner != null)
                    adjusted += Owner.ZFighterAdjust;

                Matrix m = adjusted.Matrix;
                checkWater();
                Effect e;
                switch (Style)
                {
                    // Static uses the dissolve shader with the noise texture and the caller's view
                    // and projection.
                    case Primitive3DStyle.Static:
                        e = DissolveEffect;
                        e.Parameters["Texture"].SetValue(Noise);
                        e.Parameters["Alpha"].SetValue(this.Alpha);
                        e.Parameters["World"].SetValue(m);
                        e.Parameters["View"].SetValue(v);
                        e.Parameters["Proj"].SetValue(p);
                        e.ApplyDefaultPass();
                        break;
                    case Primitive3DStyle.Water:
                        e = WaterEffect;
                        e.Parameters["Texture"].SetValue(WaterTex);
                        e.Parameters["Alpha"].SetValue(this.Alpha);
                        e.Parameters["World"].SetValue(m);
                        e.Parameters["View"].SetValue(v);
                        e.Parameters["Proj"].SetValue(p);
                        // Each axis gets texture size times 8 divided by scale, staying 1 for a
                        // zero scale. For example, a 256-pixel-wide texture at X scale 4 gives 256
                        // * 8 / 4 = 512.
                        Vector2 texOffset = new Vector2(1, 1);
                        if (adjusted.Scale.X != 0)
                            texOffset.X = WaterTex.Width * 8f / adjusted.Scale.X;
                        if (adjusted.Scale.Y != 0)
                            texOffset.Y = WaterTex.Height * 8f / adjusted.Scale.Y;
                        e.Parameters["texOffset"].SetValue(texOffset);
                        e.Parameters["waterAdjust"].SetValue(WaterAdjust / 48.0f);
                        e.ApplyDefaultPass();
                        break;
                    case Primitive3DStyle.Solid:
                        // Solid draws plain vertex colors through the shared BasicEffect, taking
                        // view and projection from the session camera rather than from v and p.
                        var ef = Xel.Graphics.BasicEffect;
                        ef.World = m;
                        ef.SetViewProjection(Global.Session.Camera);
                        ef.Alpha = Alpha;
                        ef.VertexColorEnabled = true;
                        ef.TextureEnabled = false;
                        ef.ApplyDefaultPass();
                        break;
                    default:
                        throw new NotImplementedException("Style not implemented.");
                }
                // The primitive count comes from the indices when Indices is set, else from the
                // vertices. For example, 36 TriangleList points give 12 triangles, 24 LineList
                // points give 12 lines, a 4-point triangle strip gives 2 and a 4-point line strip 3.
                int points = Indices != null ? Indices.Length : Vertices.Length;
                int count = points;
                if (PrimitiveType == Microsoft.Xna.Framework.Graphics.PrimitiveType.LineList)
                    count = points / 2;
                else if (PrimitiveType == Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList)
                    count = points / 3;
                else if (PrimitiveType == Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleStrip)
                    count = points - 2;
                else if (PrimitiveType == Microsoft.Xna.Framework.Graphics.PrimitiveType.LineStrip)
                    count = points - 1;

                // Indexed drawing passes the whole vertex array as the range the indices may refer
                // to.
                if (Indices != null)
                    Xel.Graphics.Device.DrawUserIndexedPrimitives(PrimitiveType, Vertices, 0, Vertices.Length, Indices, 0, count);
                else
                    Xel.Graphics.Device.DrawUserPrimitives(PrimitiveType, Vertices, 0, count);
                DrawCounts.PrimitiveCount += count;
            }
        }

        public override RenderSettings SettingsforType
        {
            get { return RenderSettings.Primitive; }
        }

        public override IEntityComponent Copy()
        {
            return new Primitive3D(this);
        }

        /// <summary>
        /// Rebuilds the vertex array from the loaded Points with the current color field, since
        /// Vertices is not serialized.
        /// </summary>
        public override void OnDeserialize()
        {
            base.OnDeserialize();
            UpdateVertices(color);
        }

        public virtual void ApplyScale(float scaleFactor)
        {
            // The world transform is scaled only when the owner is a Zone; for other owners
            // nothing happens, and Owner must not be null.
            if (Owner.Category == CategoryEnum.Zone)
                World.Value.Scale *= scaleFactor;
        }

        public virtual int GetScaleOrdering()
        {
            return 10;
        }
    }
}
