using XEL;
using System.ComponentModel;

namespace Yargis.Components
{
    /// <summary>
    /// A component that causes rendering.
    /// </summary>
    public abstract class DrawableEntityComponent : EntityComponent, ICopyable<IEntityComponent>, IDrawableEntityComponent
    {
        #region Instance Variables

        /// <summary>
        /// Reference to a transformation component.
        /// </summary>
        protected ComponentReferencer<WorldComponent> World;

        private Info3D _adjust;

        private bool _visible;

        private bool _part;

        private float _alpha;

        /// <summary>
        /// Options to base rendering off of.
        /// </summary>
        private RenderSettings _settings;

        #endregion Instance Variables

        #region Constructors

        protected DrawableEntityComponent()
        {
            Adjust = Info3D.Zero;
            Visible = true;
            Alpha = 1.0f;
            DrawAsPart = false;
        }

        /// <summary>
        /// Creates a new DrawableEntityComponent with the supplied Name. Useful for multiple drawables per entity.
        /// </summary>
        /// <param name="name">The Name of this component. Entities recognize components by Name.</param>
        protected DrawableEntityComponent(string name)
            : base(name)
        {
            Adjust = Info3D.Zero;
            Visible = true;
            Alpha = 1.0f;
            DrawAsPart = false;
        }

        /// <summary>
        /// Copy Cosntructor
        /// </summary>
        /// <param name="toCopy">The component to copy.</param>
        protected DrawableEntityComponent(DrawableEntityComponent toCopy)
            : base(toCopy)
        {
            // Adjust is copied into a new Info3D so the copy's transform animates independently.
            Adjust = new Info3D();
            Adjust.CopyFrom(toCopy.Adjust);
            Alpha = toCopy.Alpha;
            DrawAsPart = toCopy.DrawAsPart;
            Visible = toCopy.Visible;
            // Custom settings are shared with the source, not copied.
            this.SettingsCustom = toCopy.SettingsCustom;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the transform which alters this component before rendering.
        /// </summary>
        [Category("Graphics")]
        public Info3D Adjust
        {
            get
            {
                return _adjust;
            }
            set
            {
                _adjust = value;
            }
        }

        /// <summary>
        /// Gets or sets whether this component should actually be displayed on-screen.
        /// </summary>
        [DefaultValue(true)]
        [Category("Graphics")]
        public virtual bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        /// <summary>
        /// Whether this component is "drawn" by another drawable compoennt. Or, whether to
        /// draw automatically.
        /// </summary>
        [Description("If true, the component will draw when its owner is a part of another object.")]
        [DefaultValue(false)]
        [Category("Graphics")]
        public virtual bool DrawAsPart
        {
            get
            {
                return _part;
            }
            set
            {
                _part = value;
            }
        }

        [DefaultValue(1.0f)]
        [Category("Graphics")]
        public float Alpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                _alpha = value;
            }
        }

        /// <summary>
        /// Gets the final transformation used by the renderer.
        /// </summary>
        [Browsable(false)]
        public Info3D DrawingWorld
        {
            get
            {
                // With a world component, Adjust is applied on top of its transform, and the
                // owner's ZFighterAdjust is added when there is an owner. Without a world
                // component, Adjust alone is used.
                if (World.HasValue)
                    if (Owner != null)
                        return World.Value.World.Adjust(Adjust) + Owner.ZFighterAdjust;
                    else
                        return World.Value.World.Adjust(Adjust);
                else
                    return Adjust;
            }
        }

        /// <summary>
        /// Overrides render settings specified by the type.
        /// </summary>
        [Description("Custom render settings")]
        [Category("Graphics")]
        public RenderSettings SettingsCustom
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        /// <summary>
        /// Gets the default settings (by type) if there are no custom settings supplied.
        /// </summary>
        [Browsable(false)]
        public RenderSettings Settings
        {
            get
            {
                RenderSettings result = null;
                // Custom settings, when present, take precedence over the type defaults.
                if (SettingsCustom != null)
                    result = SettingsCustom;
                else
                    result = SettingsforType;
                return result;
            }
        }

        #endregion Properties

        #region Methods

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();

            // Part drawables take their transform from the parent entity's world component;
            // ordinary ones use their own owner's.
            if (this.DrawAsPart)
                World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner.Parent);
            else
                World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }

        #endregion Methods

        #region Methods

        public override void Update()
        {
            // Re-binds to the world component when the owner's parent changes while drawing as a
            // part.
            if (DrawAsPart)
                if (World.Owner != Owner.Parent)
                    World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner.Parent);

            // Adjust is animated by frame time every update, including while hidden or disabled.
            Adjust.UpdateAll(Xel.DeltaTime);
        }

        /// <summary>
        /// Calls the specialized Draw function using the default world transformation (no manual supplying).
        /// </summary>
        public virtual void Draw()
        {
            if (Visible && Enabled)
            {
                // Draws nothing until a world component resolves.
                if (World.HasValue)
                    Draw(World.Value.World, Global.Camera.View, Global.Camera.Projection);
            }
        }

        #endregion Methods

        /// <summary>
        /// Gets the default settings used by the server/client for this type.
        /// </summary>
        [Category("Graphics")]
        [Description("Default render settings")]
        public abstract RenderSettings SettingsforType
        {
            get;
        }

        public abstract void Draw(Info3D world, Microsoft.Xna.Framework.Matrix view, Microsoft.Xna.Framework.Matrix projection);
    }
}
