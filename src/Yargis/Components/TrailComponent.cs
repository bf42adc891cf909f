/*
 * Renders a fading ribbon of triangles that follows the entity and is drawn with the Primitive
 * render settings. The constructor and copy constructor each give the component its own Trail, and
 * the editor-facing properties read and write that Trail's fields. Each Update pushes the entity's
 * current location and an up direction into the Trail, sets the team start color if enabled, and
 * then advances the Trail. OnInstance defers placing the Trail at the entity's location, and Draw
 * renders nothing until that deferred step has run.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using XEL;
using XEL.Graphics;
using System.Runtime.Serialization;
using CoreClasses;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis.Components
{
	/// <summary>
	/// Draws a trail of 3D triangles
	/// </summary>
    [ComponentDescriptor(ComponentCategory.Graphics, "Geometric Trail",
    "Renders a trail made of 3D triangles.")]
	[EditorForceUpdate]
	public class TrailComponent : DrawableEntityComponent
	{
        public TrailComponent()
			: base(CompNames.TRAIL)
        {
            // These starting values match the DefaultValue attributes on SegmentLength (42),
            // StartHeight (52.5) and EndHeight (1) below, so the editor treats a fresh component
            // as holding its defaults.
            Trail = new Trail
            {
                StartColor = HSL.Blue.Lerp(HSL.Cyan, 0.5f).Fade(-0.5f),
                EndColor = XEL.HSL.Transparent,
                StartHeight = 52.5f,
                EndHeight = 1.0f,
                Length = 42,
            };
			UseVelocityAsUpVector = false;
            // Because this is true, the StartColor assigned above is replaced on the first Update
            // where Owner is set.
            UseTeamStartColor = true;
        }

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="toCopy">the component to copy</param>
		public TrailComponent(TrailComponent toCopy)
			: base(toCopy) 
		{
			// The copy gets a new Trail built from the source's Trail rather than a shared
			// reference, so each component moves and updates its own trail object.
			Trail = new Trail(toCopy.Trail);
			UseVelocityAsUpVector = toCopy.UseVelocityAsUpVector;
            UseTeamStartColor = toCopy.UseTeamStartColor;
		}
        [Browsable(false)]
		public Trail Trail { get; set; }

		/// <summary>
		/// Whether to use this entity's velocity vector as the direction each trail segment is drawn relative.
		/// </summary>
		[DefaultValue(false)]
		[Category("Trail")]
		public bool UseVelocityAsUpVector { get; set; }

		/// <summary>
		/// This and the other wrapper properties are marked IgnoreDataMember because the values are
		/// stored in Trail. When Trail is null, reads return 0 or null and writes are ignored.
		/// </summary>
		[DefaultValue(42)]
		[Category("Trail")]
        [IgnoreDataMember]
        public int SegmentLength
        {
            get { if (Trail != null) { return Trail.Length; } else { return 0; } }
            set { if (Trail != null) { Trail.Length = value; } }
        }

        [Category("Trail")]
        [IgnoreDataMember]
        public XEL.IColor StartColor
        {
            get { if (Trail != null) { return Trail.StartColor; } return null; }
            set { if (Trail != null) { Trail.StartColor = value; } }
        }

        [Category("Trail")]
        [IgnoreDataMember]
        public XEL.IColor EndColor
        {
            get { if (Trail != null) { return Trail.EndColor; } return null; }
            set { if (Trail != null) { Trail.EndColor = value; } }
        }

        [DefaultValue(1f)]
        [Category("Trail")]
        [IgnoreDataMember]
        public float EndHeight
        {
            get { if (Trail != null) { return Trail.EndHeight; } else { return 0; } }
            set { if (Trail != null) { Trail.EndHeight = value; } }
        }
        [DefaultValue(52.5f)]
        [Category("Trail")]
        [IgnoreDataMember]
        public float StartHeight
        {
            get { if (Trail != null) { return Trail.StartHeight; } else { return 0; } }
            set { if (Trail != null) { Trail.StartHeight = value; } }
        }

        [DefaultValue(true)]
        [Category("Trail")]
        [Description("If true, uses the team color of the owner entity as the start color for the trail.")]
        public bool UseTeamStartColor { get; set; }

		public override void Update()
		{
			base.Update();
			if (World != null)
			{
				// Normalizing a zero vector yields NaN components, so a stationary entity falls
				// back to its own up axis even when velocity mode is on.
				if (UseVelocityAsUpVector && World.Value.Velocity != Vector3.Zero)
				{
					Trail.Move(World.Value.Location, Vector3.Normalize(World.Value.Velocity));
				}
				else
				{
					Trail.Move(World.Value.Location, World.Value.Matrix.Up);
				}
			}
            if (UseTeamStartColor && Owner != null)
            {
                // This is reassigned every frame while the flag is on, so any StartColor set
                // through the property is overwritten.
                Trail.StartColor = TeamColorHelp.ColorForTeam(Owner.Team).ToRGB().Fade(-0.33f);
            }
			// This runs after Move and the color change, so it works on this frame's new point and
			// start color.
			Trail.Update();
		}

        public override RenderSettings SettingsforType
        {
            get { return RenderSettings.Primitive.Copy; }
        }


        public override IEntityComponent Copy()
        {
            return new TrailComponent(this);
        }

        protected bool isSetup;
        public override void OnInstance()
        {
            base.OnInstance();
            isSetup = false;
            // Until the deferred action sets the trail's starting location, isSetup stays false
            // and Draw skips the trail. If World is still null when the action runs, isSetup never
            // becomes true and nothing is drawn.
            Global.Game.Deferrer.Defer(() =>
                                           {
                                               if (World != null)
                                               {
                                                   Trail.SetLocation(World.Value.Location);
                                                   isSetup = true;
                                               }
                                           }
                );
        }

		public override void Draw(Info3D world, Matrix view, Matrix projection)
		{
            if (isSetup)
            {
                Info3D local = Info3D.Zero;
                // Only the Adjust offset, rotated by the entity's orientation, becomes the
                // translation. The entity's location is not added, because the points passed to
                // Trail.Move already carry it.
                local.Location = Vector3.Transform(Adjust.Location, world.Orientation.ToMatrix());
                Settings.Update(Xel.Graphics.Device);
                Trail.Draw(local.Matrix, view, projection);
            }
		}
	}
}
