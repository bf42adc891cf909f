/*
 * Gives an entity a collision volume shaped like a cube that is scaled and placed by its own
 * Adjust transform combined with the entity's world transform. Changing the owner only sets a
 * flag, and the next Update rebuilds the volume before the base update runs, so the volume is not
 * rebuilt on every frame. In the editor it draws its triangles in white and exposes one draggable
 * point that moves the whole entity.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using XEL;
using Melnovia.Components;

#endregion

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Collision,
        FriendlyName = "Custom Collision Box",
        Description = "Defines an bounding box made from custom geometry.")]
    [EditorForceUpdate]
    public class BuiltInPrimitiveCollisionComponent : PrimitiveCollisionComponentBase, IEditorSelectable
    {
        #region Variables

        /// <summary>
        /// Set when the owner changes and cleared once Update has rebuilt the volume.
        /// </summary>
        bool needReprocess;

        #endregion

        #region Constructors

        /// <summary>
        /// Called only when the entity is instantiated. Useful for initializing defaults.
        /// </summary>
        public BuiltInPrimitiveCollisionComponent()
            : base(CompNames.BOX)
        {
            // A zero adjustment until a caller or the sized constructor sets one.
            Adjust = Info3D.Zero;
        }

        /// <summary>
        /// Sizes the cube by a per-axis scale, for example (2, 1, 1) gives a box twice as long in X
        /// as in Y or Z.
        /// </summary>
        public BuiltInPrimitiveCollisionComponent(float x, float y, float z)
            : this()
        {
            Adjust = Info3D.FromScale(x, y, z);
        }

        /// <summary>
        /// Called when the entity's Copy() method is invoked.
        /// </summary>
        /// <param name="toCopy"></param>
        public BuiltInPrimitiveCollisionComponent(BuiltInPrimitiveCollisionComponent toCopy)
            : base(toCopy)
        {
            // Builds a new Info3D from the source's Adjust instead of reusing the same object, so
            // editing one component's Adjust does not change the other's.
            Adjust = new Info3D(toCopy.Adjust);
        }

        #endregion

        #region Properties

        public Info3D Adjust
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a copy of this component that does not reference this component.
        /// </summary>
        /// <returns></returns>
        public override IEntityComponent Copy()
        {
            return new BuiltInPrimitiveCollisionComponent(this);
        }

        /// <summary>
        /// Called when the entity has changed.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            needReprocess = true;
        }

        public override void Update()
        {
            if (needReprocess)
            {
                GetVolumeFromSource();
                needReprocess = false;
            }

            base.Update();
        }

        /// <summary>
        /// Without a World component the cube is transformed by Adjust alone. Otherwise Adjust is
        /// combined with the entity's transform, so the volume follows the entity. The result is
        /// stored in Volume as well as returned.
        /// </summary>
        protected override BoundingPrimitive GetVolumeFromSource()
        {
            Info3D local = Adjust;
            if (World.HasValue)
                local = World.Value.World.Adjust(local);

            return Volume = new BoundingPrimitive(Primitive3D.getCube().TransformPoints(local.Matrix));
        }

        public void DrawDebug()
        {
            BasicEffect basic = Xel.Graphics.BasicEffect;
            basic.World = Matrix.Identity;
            basic.SetViewProjection(Global.Session.Camera);
            basic.Alpha = 1;
            basic.VertexColorEnabled = true;
            basic.TextureEnabled = false;
            basic.ApplyDefaultPass();

            // Vertices are read as a triangle list, three per triangle: 36 vertices give 12
            // triangles.
            int triangleCount = Vertices.Length;
            triangleCount = Vertices.Length / 3;

            VertexPositionColor[] coloredVertices = new VertexPositionColor[Vertices.Length];

            for (int i = 0; i < coloredVertices.Length; i++)
            {
                coloredVertices[i].Position = Vertices[i];
                coloredVertices[i].Color = Color.White;
            }

            Xel.Graphics.Device.DrawUserPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, coloredVertices, 0, triangleCount);
        }

        /// <summary>
        /// Returns an empty list when there is no World component; otherwise one point at the
        /// entity's location, sized by the adjusted X and Y scale.
        /// </summary>
        public List<SelectionPoint> GetSelectionPoints()
        {
            List<SelectionPoint> ret = new List<SelectionPoint>();
            if (World.HasValue)
            {
                Info3D adjust = World.Value.World.Adjust(Adjust);
                ret.Add(new SelectionPoint(World.Value.Location, new Vector2(adjust.Scale.X, adjust.Scale.Y), false, false));
            }
            return ret;
        }

        /// <summary>
        /// Only index 0 exists, matching the single point from GetSelectionPoints; dragging it
        /// moves the entity itself.
        /// </summary>
        public void SetSelectionPoint(ref int which, Vector3 where)
        {
            if (which != 0)
                throw new System.ArgumentOutOfRangeException("which", "Expect 1 selectable point; something strange happened.");
            World.Value.Location = where;
        }

        #endregion
    }
}
