/*
 * Acts as a parent particle system that draws nothing of its own and forwards work to a list of
 * child multiple-emitter systems. AutoInitialize must run first: it sets up the no-display base,
 * has InitSystems fill Systems, auto-initializes each child, then installs the trigger particle
 * initializer. After each base update and draw, the camera position, elapsed time, matrices and
 * draw call are passed to every child in list order. Options maps each of this system's emitter
 * IDs to its options, and on update any child options' emitters are moved to their parent
 * emitter's position.
 */
namespace DPSF
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Yargis;

    /// <summary>
    /// Simplifies creating See DPSF.IMultipleEmitterPS composite systems, by handling a bunch of boiler plate code. Exposes the IMultipleEmitterPS interface for easy inheritance.
    /// </summary>
    public abstract class BaseCompositePS<OptionType>
        : DefaultNoDisplayParticleSystem, IDPSFParticleSystem, IMultipleEmitterPS, IParentPS, IReinitializablePS
        where OptionType : IEmitterOptions, new()
    {
        /// <summary>
        /// Implementations add children to Systems here; AutoInitialize calls it before walking
        /// Systems, so children added here are the ones that get auto-initialized.
        /// </summary>
        public abstract void InitSystems();

        #region IParentPS implementation

        /// <summary>
        /// Every forwarded call walks this list by index, so children update, get matrices and draw
        /// in list order.
        /// </summary>
        public List<IMultipleEmitterPS> Systems = new List<IMultipleEmitterPS>();
        private Vector3 _cameraPosition;

        public IEnumerable<IDPSFParticleSystem> ChildSystems
        {
            get { return this.Systems; }
        }

        public Vector3 CameraPosition
        {
            get { return _cameraPosition; }
            set { SetCameraPosition(value); }
        }

        /// <summary>
        /// Stores the position and pushes it to every current child, so the CameraPosition setter
        /// and this method keep children in step.
        /// </summary>
        public override void SetCameraPosition(Vector3 cameraPosition)
        {
            _cameraPosition = cameraPosition;
            for (int i = 0; i < Systems.Count; i++)
            {
                Systems[i].SetCameraPosition(cameraPosition);
            }
        }

        #endregion

        protected BaseCompositePS(Game game)
            : base(game)
        {
        }

        protected override void AfterDestroy()
        {
            base.AfterDestroy();
            // Runs after the base teardown; children are destroyed and the list is left empty.
            DestroyAndRemoveSystems();
        }

        public void DestroyAndRemoveSystems()
        {
            // Takes the head each time, destroying it and then removing it, until the list is
            // empty.
            while (Systems.Count > 0)
            {
                Systems[0].Destroy();
                Systems.RemoveAt(0);
            }
        }

        protected override void AfterUpdate(float fElapsedTimeInSeconds)
        {
            base.AfterUpdate(fElapsedTimeInSeconds);
            // The self-assignment runs the setter, which re-sends the stored camera position to
            // every child each update, including children added since it was last set.
            this.CameraPosition = this.CameraPosition;
            for (int i = 0; i < Systems.Count; i++)
            {
                Systems[i].Update(fElapsedTimeInSeconds);
            }

            for (int o = 0; o < Emitters.Count; o++)
            {
                ParticleEmitter pe = Emitters.Get(o);
                // Every emitter in Emitters needs an entry in Options, since the dictionary
                // indexer throws on a missing key; only options implementing
                // IEmitterOptionsChildren have children to move.
                if (Options[pe.ID] is IEmitterOptionsChildren)
                {
                    IEmitterOptionsChildren children;
                    IEmitterOptions child;
                    IEmitterOptions options = Options[pe.ID];
                    children = options as IEmitterOptionsChildren;
                    for (int i = 0; i < children.Children.Count; i++)
                    {
                        child = children.Children[i];
                        // Children without an emitter are skipped; the others get only the parent
                        // emitter's position, not its orientation.
                        if (child.Emitter != null)
                            child.Emitter.PositionData.Position = pe.PositionData.Position;
                    }
                }
            }
        }

        protected override void AfterDraw()
        {
            base.AfterDraw();
            // All children get this system's world, view and projection before any child draws.
            for (int i = 0; i < Systems.Count; i++)
            {
                Systems[i].SetWorldViewProjectionMatrices(this.World, this.View, this.Projection);
            }

            for (int i = 0; i < Systems.Count; i++)
            {
                Systems[i].Draw();
            }
        }

        public void ForEachSystem(Action<IMultipleEmitterPS> itemAction)
        {
            for (int i = 0; i < Systems.Count; i++)
            {
                itemAction(Systems[i]);
            }
        }

        /// <summary>
        /// For each child, points it at this system's graphics device and content manager, resets
        /// its default effect, and then lets it rebuild further if it is itself reinitializable.
        /// </summary>
        public void Reinitialize()
        {
            for (int i = 0; i < Systems.Count; i++)
            {
                IMultipleEmitterPS system = Systems[i];
                // The property is looked up by name on the child's runtime type and set by
                // reflection.
                PropertyInfo gdProperty = system.GetType().GetProperty("GraphicsDevice");
                gdProperty.SetValue(system, this.GraphicsDevice, null);
                system.ContentManager = ContentManager;
                system.SetDefaultEffect();
                (system as IReinitializablePS)?.Reinitialize();
            }
        }

        private void AutoInitializeEmitters(GraphicsDevice graphicsDevice, ContentManager contentManager, SpriteBatch spriteBatch)
        {
            for (int i = 0; i < Systems.Count; i++)
            {
                Systems[i].AutoInitialize(graphicsDevice, contentManager, spriteBatch);
            }
        }

        public override void AutoInitialize(GraphicsDevice graphicsDevice, ContentManager contentManager, SpriteBatch spriteBatch)
        {
            this.InitializeNoDisplayParticleSystem(10, 100);
            // Systems must be filled before AutoInitializeEmitters walks it, and LoadEvents runs
            // last so its event setup replaces whatever came before.
            InitSystems();
            this.SetGraphicsDevice(graphicsDevice);
            this.ContentManager = contentManager;
            AutoInitializeEmitters(graphicsDevice, contentManager, spriteBatch);
            this.Name = "CompositePS";
            LoadEvents();
        }

        /// <summary>
        /// Override this to assign custom NoDisplayEvents.
        /// </summary>
        public virtual void LoadEvents()
        {
            this.ParticleInitializationFunction = InitializeTriggerParticle;
            this.ParticleEvents.RemoveAllEvents();
        }

        /// <summary>
        /// Gives a particle a 1 second lifetime that has already fully elapsed.
        /// </summary>
        public void InitializeTriggerParticle(DefaultNoDisplayParticle particle)
        {
            particle.Lifetime = 1f;
            particle.NormalizedElapsedTime = 1f;
        }

        /// <summary>
        /// Contains the options used when adding new emitters to the system. The key is the emitter's ID, and the value is the associated options.
        /// </summary>
        public Dictionary<int, IEmitterOptions> Options { get; set; } = new Dictionary<int, IEmitterOptions>();

        /// <summary>
        /// Create an emitter for this, with its relevant options.
        /// </summary>
        public virtual ParticleEmitter CreateEmitter(OptionType options)
        {
            return PHelp.DefaultSetUpEmitter(this, options);
        }

        /// <summary>
        /// Create a new effect for this system from type.
        /// </summary>
        public virtual ParticleEffect CreateEffect(OptionType options)
        {
            return new ParticleEffect(this, CreateEmitter(options));
        }

        /// <summary>
        /// The type of options this system uses.
        /// </summary>
        public static IEmitterOptions OptionsType
        {
            get
            {
                OptionType ret;
                // default(OptionType) is non-null only when OptionType is a value type, and then
                // that default is returned boxed; for a class a new instance is made through the
                // new() constraint, so each read gives a fresh object.
                if (default(OptionType) != null)
                {
                    ret = default(OptionType);
                }
                else
                {
                    ret = new OptionType();
                }
                return ret;
            }
        }

        /// <summary>
        /// Same rule as OptionsType, reachable through an instance.
        /// </summary>
        public IEmitterOptions GetNewOptions()
        {
            OptionType ret;
            if (default(OptionType) != null)
            {
                ret = default(OptionType);
            }
            else
            {
                ret = new OptionType();
            }
            return ret;
        }

        /// <summary>
        /// Create an emitter for this, with its relevant options.
        /// </summary>
        public virtual ParticleEmitter CreateEmitter(IEmitterOptions options)
        {
            // The cast throws when options is not an OptionType, so callers must pass options of
            // this system's own type.
            return CreateEmitter((OptionType)options);
        }

        public virtual ParticleEffect CreateEffect(IEmitterOptions options)
        {
            return CreateEffect((OptionType)options);
        }
    }

}
