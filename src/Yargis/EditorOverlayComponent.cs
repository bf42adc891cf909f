/*
 * Draws a flat rectangle around the owning entity's collision shape whenever the current GUI
 * screen's style turns on editor overlays. The box takes its size and center from the owner's
 * sphere or rectangle collision component, and its color from Color, or Wheat when Color is unset.
 * An owner with neither collision type gets no box. Update removes the component from its manager
 * and destroys it.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using XEL;
using XEL.GUI;

namespace Yargis
{
	namespace Components
	{
		/// <summary>
		/// Adds a box around the entity in the editor.
		/// </summary>
		[ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Editor Overlay", Description = "Adds a box around the entity in the editor.")]
		public class EditorOverlayComponent : DrawableEntityComponent
		{
			/// <summary>
			/// Default ctor.
			/// </summary>
			public EditorOverlayComponent() : base(CompNames.EDITOROVERLAY) { Color = null; }
			
			/// <summary>
			/// Copy ctor.
			/// </summary>
			public EditorOverlayComponent(EditorOverlayComponent toCopy) : base(toCopy)
			{
				Color = toCopy.Color;
			}
			
			/// <summary>
			/// Null means no custom color, and Draw then falls back to Wheat.
			/// </summary>
			Color? _color;

			[Description("The color of the overlay, or blank for default.")]
			[DefaultValue((string)null)]
			public Color? Color { get { return _color; } set { _color = value; } }
			
			// Component methods
			public override void Draw(Info3D info, Matrix view, Matrix projection)
			{
				if (Global.GUI.Screen != null && Global.GUI.Screen.Style.GetAs<bool>(StyleNames.DRAW_EDITOR_OVERLAYS))
				{
					float width, height;
					
					width = height = 0f;
					
					float cX = 0f, cY = 0f, cZ = 0f;

					CollisionComponent colComp = Owner.GetComp<CollisionComponent>();
					// A sphere uses its diameter as both sides of the square, so a radius of 10
					// draws a 20 by 20 box.
					if (colComp is SphereCollisionComponent)
					{
						var scomp = colComp as SphereCollisionComponent;
						width = height = scomp.Radius * 2f;
						cX = scomp.Center.X;
						cY = scomp.Center.Y;
						cZ = scomp.Center.Z;
					}
					else if (colComp is RectangleCollisionComponent)
					{
						var rcomp = colComp as RectangleCollisionComponent;
						width = rcomp.Width;
						height = rcomp.Height;
						cX = rcomp.Center.X;
						cY = rcomp.Center.Y;
						cZ = rcomp.Center.Z;
					}
					
					// A zero width or height skips drawing, which includes owners with no sphere
					// or rectangle collision. Otherwise the corners sit at the center minus and
					// plus half of each side, in the center's Z plane: width 20 at cX 5 spans X
					// from -5 to 15.
					if (width != 0 && height != 0)
						Draw3D.DrawRectangle3D(Global.Camera, Global.Game.GraphicsDevice, Color ?? Microsoft.Xna.Framework.Color.Wheat, new Vector3(cX - width / 2f, cY - height / 2f, cZ), new Vector3(cX + width / 2f, cY + height / 2f, cZ));
				}
			}
			
			public override void Update()
			{
				Manager.Remove(this);
				Destroy();
			}
			
			public override IEntityComponent Copy()
			{
				return new EditorOverlayComponent(this);
			}
			
			[Browsable(false)]
			[System.Runtime.Serialization.IgnoreDataMember]
			public override RenderSettings SettingsforType
			{
				get { return new RenderSettings(); }
			}
		} // class EditorOverlayComponent
	} // namespace Components
} // namespace Yargis
