/*
 * Describes one randomised spray of sprite particles. A Plume struct holds an origin, a unit
 * direction, an emission rate, speed, acceleration and duration ranges, and a
 * CInitialPropertiesForSprite block of size, lifetime and rotation ranges. GetMin and GetMax
 * return two fixed presets meant as the bounds for Random, which draws every field from the
 * matching pair of min and max values and places the result at a given position.
 * InitializeParticle then uses one such plume to fill in each newly emitted particle. IsOver
 * compares Age, which callers set, with a drawn duration to tell when the plume should stop.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using DPSF;// or the namespace given to your particle system(s)
using DPSF.ParticleSystems;// the DPSF default particle system's namespace (i.e. we're using the DPSF library)

namespace DPSF.ParticleSystems
{
    /// <summary>
    /// In a default-constructed plume every numeric setting is zero and Direction is the zero
    /// vector, so the settings must be assigned before use, as the factory methods do.
    /// </summary>
    public struct Plume
    {
        //Explicitly defined
        public DPSFDefaultSpriteParticleSystem<DefaultSprite3DBillboardTextureCoordinatesParticle, DefaultSpriteParticleVertex>.CInitialPropertiesForSprite Props;
        /// <summary>
        /// Point at which InitializeParticle places every particle.
        /// </summary>
        Vector3 _position;
        public Vector3 Position { get { return _position; } set { _position = value; } }
        /// <summary>
        /// Expected to be unit length: InitializeParticle multiplies it by scalar speeds and
        /// accelerations, so any other length would scale both.
        /// </summary>
        Vector3 _direction;
        public Vector3 Direction { get { return _direction; } set { _direction = value; } }
        /// <summary>
        /// Elapsed time of the plume, set from outside; IsOver compares it with Life.
        /// </summary>
        float _age;
        public float Age { get { return _age; } set { _age = value; } }
        /// <summary>
        /// Emission rate carried for whatever emits the plume's particles; Random draws it between
        /// the two presets' values, 70 and 200.
        /// </summary>
        float _ppS;
        public float ParticlesPerSecond { get { return _ppS; } set { _ppS = value; } }
        /// <summary>
        /// Speed range along Direction; InitializeParticle draws one value per particle and then
        /// scales it by the particle's width.
        /// </summary>
        float _minSpeed;
        public float MinSpeed { get { return _minSpeed; } set { _minSpeed = value; } }
        float _maxSpeed;
        public float MaxSpeed { get { return _maxSpeed; } set { _maxSpeed = value; } }
        /// <summary>
        /// Acceleration range along Direction; negative values, as low as -20 in GetMin, pull
        /// particles back against the direction they were fired.
        /// </summary>
        float _minAcceleration;
        public float MinAcceleration { get { return _minAcceleration; } set { _minAcceleration = value; } }
        float _maxAcceleration;
        public float MaxAcceleration { get { return _maxAcceleration; } set { _maxAcceleration = value; } }
        /// <summary>
        /// Range from which IsOver draws Life, the plume's total duration in the same units as Age.
        /// </summary>
        float _minDuration;
        public float MinDuration { get { return _minDuration; } set { _minDuration = value; } }
        float _maxDuration;
        public float MaxDuration { get { return _maxDuration; } set { _maxDuration = value; } }

        //Calculated
        bool _isDone;
        /// <summary>
        /// Read by IsOver; while it returns false, every read of IsOver draws Life again.
        /// </summary>
        bool Init() { return _isDone; }
        void Init(bool value) { _isDone = value; }
        /// <summary>
        /// Plume duration drawn between MinDuration and MaxDuration.
        /// </summary>
        float _life;
        float Life { get { return _life; } set { _life = value; } }

        //Calculated Extra
        public bool IsOver
        {
            get
            {
                if (!Init())
                {
                    // The draw happens inside the getter, so the comparison below uses a value
                    // between MinDuration and MaxDuration; with 0.2 and 1.2, an Age of 0.7 reports
                    // over only when the draw is at most 0.7.
                    Life = XEL.Rand.Float(MinDuration, MaxDuration);
                }
                return Age >= Life;
            }
        }


        /// <summary>
        /// Upper-bound preset for Random: denser, faster and longer-lived than GetMin, aimed along
        /// the normalized (5, 10, 2).
        /// </summary>
        public static Plume GetMax()
        {
            Plume plume = new Plume();
            plume.Direction = Vector3.Normalize(new Vector3(5, 10, 2));
            plume.ParticlesPerSecond = 200;
            plume.MinSpeed = 25;
            plume.MaxSpeed = 60;
            plume.MinAcceleration = -8;
            plume.MaxAcceleration = 20;
            plume.MinDuration = 0.2f;
            plume.MaxDuration = 1.2f;
            // The height values here are ratios to width, not absolute sizes, because
            // InitializeParticle multiplies them by the drawn width.
            plume.Props = new DPSFDefaultSpriteParticleSystem<DefaultSprite3DBillboardTextureCoordinatesParticle, DefaultSpriteParticleVertex>.CInitialPropertiesForSprite()
            {
                // Add particle life
                LifetimeMin = 0.4f,
                LifetimeMax = 1f,
                // Particles start/end width and height
                StartWidthMin = 6,
                StartWidthMax = 50,
                StartHeightMin = 0.5f,
                StartHeightMax = 1f,
                EndWidthMin = 2,
                EndWidthMax = 10,
                EndHeightMin = 0.5f,
                EndHeightMax = 1.2f,
                // Particle rotation stuff
                RotationalVelocityMin = -0.2f,
                RotationalVelocityMax = 0.2f,
                RotationalAccelerationMin = -0.6f,
                RotationalAccelerationMax = 0.6f,
            };
            
            return plume;
        }
        /// <summary>
        /// Lower-bound preset for Random; MinDuration and MaxDuration are both 0.02, so a plume
        /// built from this preset alone ends almost at once.
        /// </summary>
        public static Plume GetMin()
        {
            Plume plume = new Plume();
            // Random's direction is drawn from this vector and GetMax's direction and then
            // normalized.
            plume.Direction = Vector3.Normalize(new Vector3(-5, -5, -2));
            plume.ParticlesPerSecond = 70;
            plume.MinSpeed = 2;
            plume.MaxSpeed = 15;
            plume.MinAcceleration = -20;
            plume.MaxAcceleration = 8;
            plume.MinDuration = 0.02f;
            plume.MaxDuration = 0.02f;
            plume.Props = new DPSFDefaultSpriteParticleSystem<DefaultSprite3DBillboardTextureCoordinatesParticle, DefaultSpriteParticleVertex>.CInitialPropertiesForSprite()
            {
                // Add particle life
                LifetimeMin = 0.05f,
                LifetimeMax = 0.8f,
                // Particles start/end width and height
                StartWidthMin = 6,
                StartWidthMax = 15,
                StartHeightMin = 0.4f,
                StartHeightMax = 1f,
                EndWidthMin = 2,
                EndWidthMax = 2,
                EndHeightMin = 0.5f,
                EndHeightMax = 1f,
                // Particle rotation stuff
                RotationalVelocityMin = -0.2f,
                RotationalVelocityMax = 0.2f,
                RotationalAccelerationMin = -0.6f,
                RotationalAccelerationMax = 0.6f,
            };
            return plume;
        }

        /// <summary>
        /// Each field is drawn independently from the corresponding values of min and max. Age is
        /// left at zero and the Life flag unset, so a fresh plume starts from the beginning.
        /// </summary>
        public static Plume Random(Plume min, Plume max, Vector3 position)
        {
            Plume plume = new Plume();
            // Normalized so Direction has unit length, whatever vector Float3 returns from the two
            // preset directions.
            plume.Direction = Vector3.Normalize(XEL.Rand.Float3(min.Direction, max.Direction));
            plume.ParticlesPerSecond = XEL.Rand.Float(min.ParticlesPerSecond, max.ParticlesPerSecond);
            plume.MinSpeed = XEL.Rand.Float(min.MinSpeed, max.MinSpeed);
            plume.MaxSpeed = XEL.Rand.Float(min.MaxSpeed, max.MaxSpeed);
            plume.MinAcceleration = XEL.Rand.Float(min.MinAcceleration, max.MinAcceleration);
            plume.MaxAcceleration = XEL.Rand.Float(min.MaxAcceleration, max.MaxAcceleration);
            plume.MinDuration = XEL.Rand.Float(min.MinDuration, max.MinDuration);
            plume.MaxDuration = XEL.Rand.Float(min.MaxDuration, max.MaxDuration);
            plume.Props = new DPSFDefaultSpriteParticleSystem<DefaultSprite3DBillboardTextureCoordinatesParticle, DefaultSpriteParticleVertex>.CInitialPropertiesForSprite()
            {
                // Add particle life
                LifetimeMin = XEL.Rand.Float(min.Props.LifetimeMin, max.Props.LifetimeMin),
                LifetimeMax = XEL.Rand.Float(min.Props.LifetimeMax, max.Props.LifetimeMax),
                // Particles start/end width and height
                StartWidthMin = XEL.Rand.Float(min.Props.StartWidthMin, max.Props.StartWidthMin),
                StartWidthMax = XEL.Rand.Float(min.Props.StartWidthMax, max.Props.StartWidthMax),
                StartHeightMin = XEL.Rand.Float(min.Props.StartHeightMin, max.Props.StartHeightMin),
                StartHeightMax = XEL.Rand.Float(min.Props.StartHeightMax, max.Props.StartHeightMax),
                EndWidthMin = XEL.Rand.Float(min.Props.EndWidthMin, max.Props.EndWidthMin),
                EndWidthMax = XEL.Rand.Float(min.Props.EndWidthMax, max.Props.EndWidthMax),
                EndHeightMin = XEL.Rand.Float(min.Props.EndHeightMin, max.Props.EndHeightMin),
                EndHeightMax = XEL.Rand.Float(min.Props.EndHeightMax, max.Props.EndHeightMax),
                // Particle rotation stuff
                RotationalVelocityMin = XEL.Rand.Float(min.Props.RotationalVelocityMin, max.Props.RotationalVelocityMin),
                RotationalVelocityMax = XEL.Rand.Float(min.Props.RotationalVelocityMax, max.Props.RotationalVelocityMax),
                RotationalAccelerationMin = XEL.Rand.Float(min.Props.RotationalAccelerationMin, max.Props.RotationalAccelerationMin),
                RotationalAccelerationMax = XEL.Rand.Float(min.Props.RotationalAccelerationMax, max.Props.RotationalAccelerationMax),
            };
            // Position comes from the argument rather than from a draw, because the presets carry
            // no position.
            plume.Position = position;
            return plume;
        }

        /// <summary>
        /// Fills the particle's lifetime, size, motion and spin from this plume, drawing each value
        /// afresh on every call. Velocity is Direction times a drawn speed times Lerp(0.75, 1.5,
        /// StartWidth / StartWidthMax), so wider particles fly faster. With StartWidthMax 50 and
        /// StartWidth 25 the factor is 1.125, and a drawn speed of 40 gives a velocity of length
        /// 45.
        /// </summary>
        public void InitializeParticle(SpriteTexCoordsParticle cParticle)
        {
            // Initialize the particle using the passed in settings
            cParticle.Position = Position;
            
            cParticle.Lifetime = XEL.Rand.Float(Props.LifetimeMin, Props.LifetimeMax);
            // Particles start/end width and height
            cParticle.StartWidth = XEL.Rand.Float(Props.StartWidthMin, Props.StartWidthMax);
            // Height is width times a drawn ratio; for example, width 20 and a ratio of 0.75 give
            // a start height of 15.
            cParticle.StartHeight = cParticle.StartWidth * XEL.Rand.Float(Props.StartHeightMin, Props.StartHeightMax);
            cParticle.EndWidth = XEL.Rand.Float(Props.EndWidthMin, Props.EndWidthMax);
            cParticle.EndHeight = cParticle.EndWidth * XEL.Rand.Float(Props.EndHeightMin, Props.EndHeightMax);
            // Particle motion related properties
            cParticle.Velocity = Direction * XEL.Rand.Float(MinSpeed, MaxSpeed) * MathHelper.Lerp(0.75f, 1.5f, cParticle.StartWidth / Props.StartWidthMax);
            // Uses the same axis as velocity, so a negative draw slows particles and can reverse
            // them.
            cParticle.Acceleration = Direction * XEL.Rand.Float(MinAcceleration, MaxAcceleration);
            // Rotation related stuff
            cParticle.Rotation = XEL.Rand.Angle();
            // The initial rotation is any random angle, while spin and its change are drawn from
            // the Props ranges.
            cParticle.RotationalVelocity = XEL.Rand.Angle(Props.RotationalVelocityMin, Props.RotationalVelocityMax);
            cParticle.RotationalAcceleration = XEL.Rand.Angle(Props.RotationalAccelerationMin, Props.RotationalAccelerationMax);
        }
    }
}
