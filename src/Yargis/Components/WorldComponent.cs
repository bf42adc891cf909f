using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Defines an entity's location, orientation, scale and velocity in the game world, with network smoothing.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "World", Description = "Defines an entity's location, velocity, etc in the game world.")]
    public class WorldComponent : EntityComponent, ICopyable<IEntityComponent>, INetworkAbsoluteComponent, INetworkChangableComponent, IScalableComponent
    {
        /// <summary>
        /// Reset to zero each time GetNetAbsolute is sent, so the receiver gets the interval
        /// between states.
        /// </summary>
        internal float netTime;             // Time elapsed since the last absolute network state was produced.
        internal NetSmootherBase smoother;
        internal Info3D world = new Info3D();
        bool updateDirectionToVelocity;

        /// <summary>
        /// The location of this entity before the last update.
        /// </summary>
        [Category("World Values")]
        [IgnoreDataMember]
        public Vector3 LastLoc;

        /// <summary>
        /// Instantiates a new WorldComponent at the origin.
        /// </summary>
        public WorldComponent()
        {
            Name = CompNames.WORLD;
            // Goes through the setter, which passes the frame to the smoother when one exists.
            World = Info3D.Zero;
        }

        /// <summary>
        /// Instantiates a new WorldComponent as a copy of an existing one.
        /// </summary>
        /// <param name="w">The WorldComponent to copy from.</param>
        public WorldComponent(WorldComponent w)
            : base(w)
        {
            // Copies the world data but not the smoother or netTime, so a copy starts with no
            // smoothing.
            World = new Info3D(w.World);
            UpdateDirectionToVelocity = w.UpdateDirectionToVelocity;
        }

        /// <summary>
        /// Instantiates a new WorldComponent with the given world information.
        /// </summary>
        /// <param name="w">The world information to use.</param>
        public WorldComponent(Info3D w)
            : this()
        {
            World = w;
        }

        [DefaultValue(false)]
        [Description("If true, the object will be updated each frame to face the direction it is moving in.")]
        [Category("World")]
        public bool UpdateDirectionToVelocity
        {
            get { return updateDirectionToVelocity; }
            set { updateDirectionToVelocity = value; }
        }

        /// <summary>
        /// The world information of this entity. While network smoothing is in progress, the smoothed frame is returned.
        /// </summary>
        [Category("World")]
        public Info3D World
        {
            get
            {
                // While smoothing is unfinished, readers see the interpolated frame, not the
                // stored one.
                if (smoother != null && !smoother.Done)
                    return smoother.CurrentFrame;
                return world;
            }
            set
            {
                // Local writes are fed to the smoother too, so it interpolates from the new value
                // rather than overwriting it later.
                if (smoother != null)
                    smoother.RecieveFrame(value, Xel.DeltaTime);
                world = value;
            }
        }

        [IgnoreDataMember]
        [Category("World Values")]
        public Matrix Matrix
        {
            get { return World.Matrix; }
        }

        [IgnoreDataMember]
        [Category("World Values")]
        public Vector3 Location
        {
            get { return World.Location; }
            // Writes to the smoothed frame while smoothing runs, not to the stored world.
            set { World.Location = value; }
        }

        [Category("World Values")]
        [Browsable(false)]
        [IgnoreDataMember]
        public Quaternion Orientation
        {
            get { return World.Orientation; }
            set { World.Orientation = value; }
        }

        [IgnoreDataMember]
        [Category("World Values")]
        public Vector3 Scale
        {
            get { return World.Scale; }
            set { World.Scale = value; }
        }

        [DefaultValue(0f)]
        [IgnoreDataMember]
        [Category("World Values")]
        public float Speed
        {
            get { return World.Speed; }
            set { World.Speed = value; }
        }

        [Category("World Values")]
        [IgnoreDataMember]
        public Vector3 Velocity
        {
            get { return World.Velocity; }
            set { World.Velocity = value; }
        }

        /// <summary>
        /// The velocity to use for bullets fired from this entity, taking network smoothing into account.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public Vector3 BulletVelocity
        {
            // During smoothing bullets take the smoothed velocity, matching where the entity
            // appears.
            get
            {
                if (smoother != null && !smoother.Done)
                    return smoother.CurrentVelocity;
                return World.Velocity;
            }
        }

        [Category("World Values")]
        [IgnoreDataMember]
        public Vector3 RotationalVelocity
        {
            get { return World.RotationSpeed; }
            set { World.RotationSpeed = value; }
        }

        /// <summary>
        /// Moves the entity according to its velocities and advances network smoothing.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (Enabled)
            {
                // Recorded before moving, so LastLoc is the previous frame's location.
                LastLoc = Location;
                World.UpdateAll(Xel.DeltaTime);
                if (UpdateDirectionToVelocity)
                    World.Orientation = Quaternion.CreateFromYawPitchRoll(0, 0, (float)Math.Atan2(Velocity.Y, Velocity.X));
            }
            // Smoothing advances even while disabled, so remote updates still converge.
            if (smoother != null && !smoother.Done)
            {
                smoother.Update();
                // In preserveMode the stored world is left alone and the smoothed frame is only
                // what readers see.
                if (!(smoother is NetSmoother) || !(smoother as NetSmoother).preserveMode)
                    world = smoother.CurrentFrame;
            }
            netTime += Xel.DeltaTime;
        }

        /// <summary>
        /// Copies this WorldComponent.
        /// </summary>
        public override IEntityComponent Copy()
        {
            return new WorldComponent(this);
        }

        /// <summary>
        /// Gets the absolute network state: the time elapsed since the last call and the packed world information.
        /// </summary>
        public string GetNetAbsolute()
        {
            // Invariant culture keeps the decimal separator '.', so ';' can split the message
            // safely.
            string result = string.Format("{0};{1}", netTime.ToString(NumberFormatInfo.InvariantInfo), World.ToNetworkPackedString());
            netTime = 0;
            return result;
        }

        /// <summary>
        /// Applies an absolute network state produced by GetNetAbsolute.
        /// </summary>
        public void SetNetAbsolute(string serialized)
        {
            // Expects exactly the "elapsed;packed" layout from GetNetAbsolute; missing parts or a
            // bad number throw.
            string[] parts = serialized.Split(';');
            float elapsed = float.Parse(parts[0], NumberFormatInfo.InvariantInfo);
            Info3D recv = Info3D.FromNetworkPackedString(parts[1]);
            SetNetAbsolute(recv, elapsed);
        }

        /// <summary>
        /// Passes a received world frame to the network smoother, creating it if needed.
        /// </summary>
        public void SetNetAbsolute(Info3D recv, float elapsedTimeSeconds)
        {
            // The smoother is created lazily and starts from the current world value.
            if (smoother == null)
                smoother = new NetSmoother2(World);
            smoother.RecieveFrame(recv, elapsedTimeSeconds);
        }

        /// <summary>
        /// Jumps immediately to the received world information.
        /// </summary>
        public void SetNetTeleport(Info3D recv)
        {
            if (smoother == null)
            {
                World = recv;
                return;
            }
            smoother.JumpTo(recv);
        }

        public void NetChange(Entity effector, string dx)
        {
            Info3D recv = Info3D.FromNetworkPackedString(dx);
            // A change jumps the smoother first so the next setter call does not blend from a
            // stale frame.
            if (smoother != null)
                smoother.JumpTo(recv);
            World = recv;
        }

        /// <summary>
        /// Scales the location on the X and Y axes.
        /// </summary>
        public void ApplyScale(float scaleFactor)
        {
            // Z is left unscaled; a factor of 2 turns (3,4,5) into (6,8,5).
            World.Location = new Vector3(World.Location.X * scaleFactor, World.Location.Y * scaleFactor, World.Location.Z);
        }

        public int GetScaleOrdering()
        {
            return 0;
        }
    }
}
