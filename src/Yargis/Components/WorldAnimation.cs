using System.Linq;
using Microsoft.Xna.Framework;
using XEL;
using Yargis;

namespace Yargis.Components
{
    /// <summary>
    /// Component which provides for animation of an entity's world component over a period of time defined in keyframes.
    /// </summary>
    [ComponentDescriptor(FriendlyName = "World Animation", 
        Description = "Animates an entities movement, rotation, and scale.")]
    public class WorldAnimation : EntityComponent, ICopyable<IEntityComponent>, IAnimationComponent
    {
        /// <summary>
        /// The animation itself.
        /// </summary>
        private Animation<AnimationFrame> animation;

        /// <summary>
        /// A reference to the world component.
        /// </summary>
        protected ComponentReferencer<WorldComponent> World = new ComponentReferencer<WorldComponent>(CompNames.WORLD);

        /// <summary>
        /// Instantiates a new WorldAnimation with a default (empty) animation.
        /// </summary>
        public WorldAnimation()
        {
            this.Animation = new Animation<AnimationFrame>();
        }

        /// <summary>
        /// Instantiates a new WorldAnimation as a copy of an existing one.
        /// </summary>
        /// <param name="toCopy">The WorldAnimation to copy from.</param>
        public WorldAnimation(WorldAnimation toCopy)
            : base(toCopy)
        {
            // A fresh Animation keeps the copy's playback independent of the source.
            this.Animation = new Animation<AnimationFrame>(toCopy.Animation);
        }

        /// <summary>
        /// The animation, consisting of an ordered sequence of keyframes defining movement over time.
        /// </summary>
        public Animation<AnimationFrame> Animation
        {
            get { return animation; }
            set { animation = value; }
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            // The reference is rebuilt for the new owner; the field initializer has no owner to
            // resolve against.
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
        }

        /// <summary>
        /// Updates this animation, as well as the world component via the animation.
        /// </summary>
        public override void Update()
        {
            // A disabled animation neither advances nor writes to the world component, so it
            // resumes where it left off.
            if (Enabled)
            {
                base.Update();
                Animation.Update();
                // An empty animation has no value to sample, so the world is left untouched.
                if (World != null && World.HasValue && Animation.Count > 0)
                {
                    // Location, orientation and scale are all overwritten each frame, replacing
                    // any motion applied elsewhere.
                    AnimationFrame toSet = Animation.ElapsedValue;
                    World.Value.Location = toSet.Location;
                    World.Value.Orientation = toSet.Orientation;
                    World.Value.Scale = toSet.Scale;
                }
            }
        }

        /// <summary>
        /// Draws debug information for the animation in 3D space.
        /// </summary>
        public void DrawDebug()
        {
            for (int i = 0; i < Animation.Count; i++)
            {
                var current = Animation[i];
                var val = current.Value;
                // The last keyframe gets no connecting line, even when GetNextIndex would wrap to
                // the first.
                if (i < Animation.Count - 1)
                {
                    Draw3D.Line(Color.Cyan, val.Location, Animation[Animation.GetNextIndex(i)].Value.Location, Global.Camera.View, Global.Camera.Projection);
                }
                Draw3D.Cross(Color.Blue, Matrix.CreateScale(10) * Matrix.CreateTranslation(val.Location), Global.Camera.View, Global.Camera.Projection);
                // White and red lines show each keyframe's right and backward axes.
                var orientation = val.RotationDegrees.ToQuaternionFromDegrees();
                Draw3D.Line(Color.White, val.Location, val.Location + Vector3.Transform(Vector3.Right * 8.75f, orientation), Global.Camera.View, Global.Camera.Projection);
                Draw3D.Line(Color.Red, val.Location, val.Location + Vector3.Transform(Vector3.Backward * 15, orientation), Global.Camera.View, Global.Camera.Projection);
            }
        }


        /// <summary>
        /// Skips to the end of the animation. Useful for triggering animation playback on instantiation of
        /// an entity by deliberately setting values, and then using this method to get to the end.
        /// </summary>
        public void SkipToEnd()
        {
            // The next Update samples and applies the final keyframe.
            this.Animation.ElapsedTime = this.Animation.TotalTime;
        }


        /// <summary>
        /// Copies this Animation.
        /// </summary>
        /// <returns>A new Animation with properties copied from this one.</returns>
        public override IEntityComponent Copy()
        {
            return new WorldAnimation(this);
        }
    }
}
