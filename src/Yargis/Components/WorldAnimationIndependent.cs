using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Provides for animation of an entity's world component with different times of animation for movement/rotation/scale.
    /// </summary>
    [ComponentDescriptor(FriendlyName = "World Animation Independent", 
        Description = "Animates an entities movement, rotation, and scale with independent timing.")]
    public class WorldAnimationIndependent : EntityComponent, ICopyable<IEntityComponent>, IAnimationComponent
    {
        Animation<Vector3> location;
        Animation<Vector3> rotation;
        Animation<Vector3> scale;

        /// <summary>
        /// A reference to the world component for this entity.
        /// </summary>
        protected ComponentReferencer<WorldComponent> World = new ComponentReferencer<WorldComponent>(CompNames.WORLD);

        /// <summary>
        /// Instantiates a new WorldAnimation with a default (empty) animation.
        /// </summary>
        public WorldAnimationIndependent()
            : base()
        {
            Location = new Animation<Vector3>();
            RotationDegrees = new Animation<Vector3>();
            Scale = new Animation<Vector3>();
        }

        /// <summary>
        /// Instantiates a copy of another animation.
        /// </summary>
        /// <param name="toCopy">The WorldAnimation to copy from.</param>
        public WorldAnimationIndependent(WorldAnimationIndependent toCopy)
            : base(toCopy)
        {
            // Each track is duplicated, so the copy's timing is independent of the original.
            this.Location = new Animation<Vector3>(toCopy.Location);
            this.RotationDegrees = new Animation<Vector3>(toCopy.RotationDegrees);
            this.Scale = new Animation<Vector3>(toCopy.Scale);
        }



        /// <summary>
        /// An animation of the location of this entity.
        /// </summary>
        public Animation<Vector3> Location
        {
            get { return location; }
            set { location = value; }
        }


        /// <summary>
        /// An animation of the rotation of this entity in degrees.
        /// </summary>
        public Animation<Vector3> RotationDegrees
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        /// Hidden from the property grid because it is rebuilt from RotationDegrees on every read.
        /// </summary>
        [Browsable(false)]
        /// <summary>
        /// Gets the orientation as a quaternion animation, converted from the RotationDegrees stored representation
        /// in Euler angles.
        /// </summary>
        public Animation<Quaternion> Orientation
        {
            get
            {
                // Don't cache this - if animations changed internally, they could become stale.
                var animation = new Animation<Quaternion>();
                animation.Looping = RotationDegrees.Looping;
                for (int i = 0; i < RotationDegrees.Count; i++)
                {
                    var toAdd = new KeyFrame<Quaternion>();
                    toAdd.Duration = RotationDegrees[i].Duration;
                    toAdd.Easing = RotationDegrees[i].Easing;
                    // Euler degrees are converted per keyframe, so interpolation happens between
                    // quaternions rather than between angles.
                    toAdd.Value = RotationDegrees[i].Value.ToQuaternionFromDegrees();
                    animation.Add(toAdd);
                }
                // Set after all frames are added, since the elapsed time is measured against the
                // full keyframe list.
                animation.ElapsedTime = RotationDegrees.ElapsedTime; // Synchronize timings after setup.
                return animation;
            }
        }


        /// <summary>
        /// An animation of the scale of this entity (on each axis).
        /// </summary>
        public Animation<Vector3> Scale
        {
            get { return scale; }
            set { scale = value; }
        }


        /// <summary>
        /// Obtain a reference to the world component of this owner.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }


        /// <summary>
        /// Updates all 3 animations if Enabled, and then applies values to world components if Enabled and 
        /// those are available.
        /// </summary>
        public override void Update()
        {
            // The three tracks advance separately and may have different total lengths.
            if (Enabled)
            {
                base.Update();
                Location.Update();
                RotationDegrees.Update();
                Scale.Update();
                if (World != null && World.HasValue)
                {
                    // Each empty track leaves its part of the world component unchanged.
                    if (Location.Count > 0)
                    {
                        World.Value.Location = Location.ElapsedValue;
                    }
                    if (RotationDegrees.Count > 0)
                    {
                        // Builds a whole quaternion animation each frame just to sample one value.
                        World.Value.Orientation = Orientation.ElapsedValue;
                    }
                    if (Scale.Count > 0)
                    {
                        World.Value.Scale = Scale.ElapsedValue;
                    }
                }
            }
        }


        /// <summary>
        /// Draws debug information for all animations.
        /// </summary>
        public void DrawDebug()
        {
            for (int i = 0; i < Location.Count; i++)
            {
                if (i < Location.Count - 1)
                {
                    Draw3D.Line(Color.Cyan, Location[i].Value, Location[Location.GetNextIndex(i)].Value, Global.Camera.View, Global.Camera.Projection);
                }
                Draw3D.Cross(Color.Blue, Matrix.CreateScale(10) * Matrix.CreateTranslation(Location[i].Value), Global.Camera.View, Global.Camera.Projection);
            }
            var startTime = TimeSpan.Zero;
            // Each rotation keyframe is drawn at the location sampled at that keyframe's start
            // time, since the tracks have separate timings.
            for (int i = 0; i < RotationDegrees.Count; i++)
            {
                var sampledLocation = Location.GetElapsedValue(startTime);
                var orientation = RotationDegrees[i].Value.ToQuaternionFromDegrees();
                Draw3D.Line(Color.White, sampledLocation, sampledLocation + Vector3.Transform(Vector3.Right * 8.75f, orientation), Global.Camera.View, Global.Camera.Projection);
                Draw3D.Line(Color.Red, sampledLocation, sampledLocation + Vector3.Transform(Vector3.Backward * 15, orientation), Global.Camera.View, Global.Camera.Projection);
                // Accumulates keyframe durations so startTime is the next rotation keyframe's start
                // time.
                startTime += RotationDegrees[i].Duration;
            }
        }


        /// <summary>
        /// Skips to the end of the animation. Useful for triggering animation playback on instantiation of
        /// an entity by deliberately setting values, and then using this method to get to the end.
        /// </summary>
        public void SkipToEnd()
        {
            Location.ElapsedTime = Location.TotalTime;
            RotationDegrees.ElapsedTime = RotationDegrees.TotalTime;
            Scale.ElapsedTime = Scale.TotalTime;
        }


        /// <summary>
        /// Copies this Animation.
        /// </summary>
        /// <returns>A new Animation with properties copied from this one.</returns>
        public override IEntityComponent Copy()
        {
            return new WorldAnimationIndependent(this);
        }
    }
}
