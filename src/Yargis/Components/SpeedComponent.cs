/*
 * Ties a current/max value to the owner's world speed. Current reads and writes the world
 * component's Speed, and Update pulls it down to ABSMAXSPD. The three acceleration methods add
 * thrust to the world velocity at Max/1.25 per second times intensity. Once the speed already
 * exceeds Max, further thrust can turn the velocity but cannot increase its magnitude.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Component that limits an object's velocity.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Speed", Description = "Limits an object's velocity.")]
    public class SpeedComponent : CurrentMaxComponent
    {
        public SpeedComponent()
            : base(CompNames.SPEED)
        {

        }

        public SpeedComponent(SpeedComponent toCopy)
            : base(toCopy)
        {

        }

        public SpeedComponent(float max)
            : this()
        {
            // Sets the backing field directly rather than through the Max property.
            _max = max;
        }

        public static readonly float ABSMAXSPD = 100000;

        [IgnoreDataMember, Browsable(false)]
        public ComponentReferencer<WorldComponent> World { get; protected set; }

        public override IEntityComponent Copy()
        {
            return new SpeedComponent(this);
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }

        [IgnoreDataMember]
        public override float Current
        {
            get
            {
                // The backing value is refreshed from the world speed before the base getter runs,
                // so Current reflects the world velocity.
                _value = World.Value.Speed;
                return base.Current;
            }
            set
            {
                base.Current = value;
                // Reads back base.Current so any adjustment made by the base setter is what
                // reaches the world.
                World.Value.Speed = base.Current;
            }
        }

        public override void Update()
        {
            // Only speeds above ABSMAXSPD are changed, and they are brought down to exactly
            // ABSMAXSPD.
            if (Current > ABSMAXSPD)
                Current = MathHelper.Clamp(Current, 0, ABSMAXSPD);
        }

        public void AccelerateInDirection(Vector3 direction, float intensity)
        {
            // E.g. Max 100 gives an acceleration of 80; at DeltaTime 0.016 and intensity 1 the
            // velocity changes by 1.28 along direction.
            float acceleration = Max / 1.25f;
            float move = Xel.DeltaTime * acceleration * intensity;
            Vector3 final = World.Value.Velocity + (direction * move);
            float currentSpeed = Current;
            float newSpeed = final.Length();
            // Above Max, a push that raises the speed is scaled back to the current speed. Below
            // Max nothing limits the result, so a single step can go past Max.
            if (newSpeed > currentSpeed && currentSpeed > Max)
                final = Vector3.Normalize(final) * currentSpeed;
            World.Value.Velocity = final;
        }

        public void Accelerate(bool forward, float intensity)
        {
            float acceleration = Max / 1.25f;
            float move = Xel.DeltaTime * acceleration * intensity;
            // Forward thrust follows Matrix.Right and reverse thrust follows Matrix.Left, with the
            // same cap as AccelerateInDirection.
            Vector3 final = World.Value.Velocity + ((forward ? World.Value.Matrix.Right : World.Value.Matrix.Left) * move);
            float currentSpeed = Current;
            float newSpeed = final.Length();
            if (newSpeed > currentSpeed && currentSpeed > Max)
                final = Vector3.Normalize(final) * currentSpeed;
            World.Value.Velocity = final;
        }

        public void Strafe(bool left, float intensity)
        {
            float acceleration = Max / 1.25f;
            float move = Xel.DeltaTime * acceleration * intensity;
            // Left strafe follows Matrix.Up and right strafe follows Matrix.Down, with the same
            // cap.
            Vector3 final = World.Value.Velocity + ((left ? World.Value.Matrix.Up : World.Value.Matrix.Down) * move);
            float currentSpeed = Current;
            float newSpeed = final.Length();
            if (newSpeed > currentSpeed && currentSpeed > Max)
                final = Vector3.Normalize(final) * currentSpeed;
            World.Value.Velocity = final;
        }
    }
}
