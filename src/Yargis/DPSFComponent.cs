/*
 * Base for entity components that drive a DPSF particle system through an emitter. The component
 * holds the system, emitter and emitter options. On each Update, after the base update, it copies
 * the owning object's drawing location and orientation into the emitter when the lock flags allow.
 * Hiding the component also disables the emitter. Position and Orientation pass straight through
 * to the emitter, so Emitter must be set before they are used. ParticleNames lists particle system
 * types found by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;
using Newtonsoft.Json;
using Yargis.Components;
using DPSF;
using DPSF.ParticleSystems;

namespace Yargis
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Particles", Description = "A component relating to DPSF particles.")]
    [EditorForceUpdate]
    public abstract class DPSFComponent<ParticleSystemType> : DrawableEntityComponent where ParticleSystemType: IDPSFParticleSystem
    {
        /// <summary>
        /// Backing fields for System, Emitter and Options; those properties are virtual, so a
        /// derived type can replace how they are stored or reached.
        /// </summary>
        private ParticleSystemType system;
        private ParticleEmitter emitter;
        private IEmitterOptions emitOps;

        /// <summary>
        /// The constructors set these flags to match the DefaultValue attributes on their
        /// properties.
        /// </summary>
        private bool drawComp;
        private bool updateComp;
        private bool lockLoc;
        private bool lockRot;

        /// <summary>
        /// Creates a new CustomParticle2D/3D component
        /// </summary>
        protected DPSFComponent()
        {
            // These start values equal the DefaultValue attributes, so editors and serializers
            // that honour DefaultValue see a new component as holding only defaults.
            LockEmitterToObjectLocation = true;
            LockEmitterToObjectRotation = true;
            UpdateAsComponent = false;
            DrawAsComponent = false;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="toCopy"></param>
        protected DPSFComponent(DPSFComponent<ParticleSystemType> toCopy)
            : base(toCopy)
        {
            LockEmitterToObjectLocation = toCopy.LockEmitterToObjectLocation;
            LockEmitterToObjectRotation = toCopy.LockEmitterToObjectRotation;
            UpdateAsComponent = toCopy.UpdateAsComponent;
            DrawAsComponent = toCopy.DrawAsComponent;

            // Emitter, Options and System are taken from the source as they are, through the
            // virtual setters, so a derived override of those setters runs here before the derived
            // constructor body.
            Emitter = toCopy.Emitter;
            Options = toCopy.Options;
            System = toCopy.System;
        }

        [DefaultValue(false)]
        public bool DrawAsComponent
        {
            get { return drawComp; }
            set { drawComp = value; }
        }

        [DefaultValue(false)]
        public bool UpdateAsComponent
        {
            get { return updateComp; }
            set { updateComp = value; }
        }

        [DefaultValue(true)]
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;

                // Showing or hiding the component turns emission on or off with it; with no
                // emitter yet, only the base visibility changes.
                if(Emitter != null)
                    Emitter.Enabled = value;
            }
        }

        [DefaultValue(true)]
        public bool LockEmitterToObjectLocation
        {
            get { return lockLoc; }
            set { lockLoc = value; }
        }

        [DefaultValue(true)]
        public bool LockEmitterToObjectRotation
        {
            get { return lockRot; }
            set { lockRot = value; }
        }

        /// <summary>
        /// System and Emitter are left out of data-contract serialization and hidden from the
        /// property grid; Options has no such marks, so it is kept.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public virtual ParticleSystemType System
        {
            get { return system; }
            set { system = value; }
        }

        [IgnoreDataMember] [Browsable(false)]
        public virtual ParticleEmitter Emitter
        {
            get { return emitter; }
            set { emitter = value; }
        }

        public virtual IEmitterOptions Options
        {
            get { return emitOps; }
            set { emitOps = value; }
        }

        /// <summary>
        /// Position and Orientation read and write the emitter's own data directly, so Emitter must
        /// be set before either is used.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public Vector3 Position
        {
            get { return Emitter.PositionData.Position; }
            set { Emitter.PositionData.Position = value; }
        }

        [IgnoreDataMember] [Browsable(false)]
        public Quaternion Orientation
        {
            get { return Emitter.OrientationData.Orientation; }
            set { Emitter.OrientationData.Orientation = value; }
        }

        public override void Draw(Info3D w, Matrix v, Matrix p)
        {            
        }

        public override void Update()
        {
            base.Update();

            // Runs after base.Update, so the emitter is placed from DrawingWorld as it stands once
            // the base update has finished.
            UpdatePosition();
        }

        /// <summary>
        /// Location and orientation are copied under separate flags; for example, with
        /// LockEmitterToObjectRotation false the emitter follows the object's position but keeps
        /// its own orientation. Nothing happens while Emitter is null.
        /// </summary>
        protected void UpdatePosition()
        {
            if (Emitter != null)
            {
                // DrawingWorld is read once, so both copies come from the same value.
                Info3D loc = DrawingWorld;

                if (LockEmitterToObjectLocation)
                {
                    Position = loc.Location;
                }

                if (LockEmitterToObjectRotation)
                {
                    Orientation = loc.Orientation;
                }
            }
        }

        public override RenderSettings SettingsforType
        {
            get { return RenderSettings.Quad; }
        }

        /// <summary>
        /// Fixes the <see cref="World.Owner"/> property when deserialized 
        /// </summary>
        public override void OnDeserialize()
        {
            // Base deserialization runs first, then World's Owner is pointed back at this
            // component's Owner.
            base.OnDeserialize();

            World.Owner = Owner;
        }

        /// <summary>
        /// Built anew on each get. It scans the assembly holding ParticleTemplate plus every
        /// assembly in ModLoader.SearchAssemblies for non-abstract types that implement
        /// IMultipleEmitterPS, directly or through inheritance. It returns their full names,
        /// sorted. An assembly listed twice yields its names twice, since nothing removes
        /// duplicates.
        /// </summary>
        public static List<string> ParticleNames
        {
            get
            {
                List < string> compNames = new List<string>();
                List<Assembly> searchAssemblies;
                Type refType;
                int i;

                refType = typeof(ParticleTemplate);
                searchAssemblies = new List<Assembly>();
                searchAssemblies.Add(refType.Assembly);
                for (i = 0; i < ModLoader.SearchAssemblies.Count; i++)
                {
                    searchAssemblies.Add(ModLoader.SearchAssemblies[i]);
                }
                foreach (Assembly a in searchAssemblies)
                {
                    foreach (Type t in a.GetTypes())
                    {
                        if (t.GetInterfaces().Contains(typeof(IMultipleEmitterPS)) && !t.IsAbstract)
                        {
                            compNames.Add(t.FullName);
                        }
                    }
                }

                compNames.Sort();

                return compNames;
            }
        }
    }
}
