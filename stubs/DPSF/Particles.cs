// Stand-in for DPSF's particle classes: real data, ageing and copying; nothing is drawn.
using Microsoft.Xna.Framework;

namespace DPSF
{
    /// <summary>Base of every particle: its age and visibility.</summary>
    public class DPSFParticle
    {
        private float _lifetime;
        private float _elapsedTime;
        private bool _visible;

        public DPSFParticle()
        {
            Reset();
        }

        /// <summary>How long the particle lives, in seconds.</summary>
        public float Lifetime
        {
            get { return _lifetime; }
            set { _lifetime = value; }
        }

        /// <summary>How long the particle has lived, in seconds.</summary>
        public float ElapsedTime
        {
            get { return _elapsedTime; }
            set { _elapsedTime = value; }
        }

        /// <summary>ElapsedTime / Lifetime (1 when Lifetime is 0); setting it sets ElapsedTime.</summary>
        public float NormalizedElapsedTime
        {
            get { return _lifetime > 0 ? _elapsedTime / _lifetime : 1f; }
            set { _elapsedTime = value * _lifetime; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>True while the particle has not outlived its Lifetime.</summary>
        internal bool IsActive
        {
            get { return _elapsedTime < _lifetime; }
        }

        public virtual void Reset()
        {
            _lifetime = 1f;
            _elapsedTime = 0f;
            _visible = true;
        }

        public virtual void CopyFrom(DPSFParticle ParticleToCopy)
        {
            _lifetime = ParticleToCopy._lifetime;
            _elapsedTime = ParticleToCopy._elapsedTime;
            _visible = ParticleToCopy._visible;
        }
    }

    /// <summary>Particle with position, motion and colours, used by all the default particle systems.</summary>
    public class DPSFDefaultBaseParticle : DPSFParticle
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        public Vector3 ExternalForce;
        public float Friction;
        public Color Color;
        public Color StartColor;
        public Color EndColor;

        /// <summary>Color with its RGB multiplied by its alpha.</summary>
        public Color ColorAsPremultiplied
        {
            get { return new Color(Color.R * Color.A / 255, Color.G * Color.A / 255, Color.B * Color.A / 255, (int)Color.A); }
        }

        public override void Reset()
        {
            base.Reset();
            Position = Vector3.Zero;
            Velocity = Vector3.Zero;
            Acceleration = Vector3.Zero;
            ExternalForce = Vector3.Zero;
            Friction = 0f;
            Color = StartColor = EndColor = Color.White;
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            base.CopyFrom(ParticleToCopy);
            DPSFDefaultBaseParticle p = (DPSFDefaultBaseParticle)ParticleToCopy;
            Position = p.Position;
            Velocity = p.Velocity;
            Acceleration = p.Acceleration;
            ExternalForce = p.ExternalForce;
            Friction = p.Friction;
            Color = p.Color;
            StartColor = p.StartColor;
            EndColor = p.EndColor;
        }
    }

    /// <summary>Particle of the no-display particle system.</summary>
    public class DefaultNoDisplayParticle : DPSFDefaultBaseParticle
    {
    }

    /// <summary>2D sprite particle: a rotation in radians and a width and height.</summary>
    public class DefaultSpriteParticle : DPSFDefaultBaseParticle
    {
        public float Rotation;
        public float RotationalVelocity;
        public float RotationalAcceleration;
        public float Width;
        public float Height;
        public float StartWidth;
        public float StartHeight;
        public float EndWidth;
        public float EndHeight;

        /// <summary>Width; setting it sets both Width and Height.</summary>
        public float Size
        {
            get { return Width; }
            set { Width = Height = value; }
        }

        public float StartSize
        {
            get { return StartWidth; }
            set { StartWidth = StartHeight = value; }
        }

        public float EndSize
        {
            get { return EndWidth; }
            set { EndWidth = EndHeight = value; }
        }

        public override void Reset()
        {
            base.Reset();
            Rotation = RotationalVelocity = RotationalAcceleration = 0f;
            Width = Height = StartWidth = StartHeight = EndWidth = EndHeight = 10f;
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            base.CopyFrom(ParticleToCopy);
            DefaultSpriteParticle p = (DefaultSpriteParticle)ParticleToCopy;
            Rotation = p.Rotation;
            RotationalVelocity = p.RotationalVelocity;
            RotationalAcceleration = p.RotationalAcceleration;
            Width = p.Width;
            Height = p.Height;
            StartWidth = p.StartWidth;
            StartHeight = p.StartHeight;
            EndWidth = p.EndWidth;
            EndHeight = p.EndHeight;
        }
    }

    /// <summary>Sprite particle drawn as a 3D billboard.</summary>
    public class DefaultSprite3DBillboardParticle : DefaultSpriteParticle
    {
    }

    /// <summary>Sprite particle showing one rectangle of its texture.</summary>
    public class DefaultSpriteTextureCoordinatesParticle : DefaultSpriteParticle
    {
        public Rectangle TextureCoordinates;

        public void SetTextureCoordinates(Rectangle textureCoordinates)
        {
            TextureCoordinates = textureCoordinates;
        }

        public override void Reset()
        {
            base.Reset();
            TextureCoordinates = new Rectangle(0, 0, 0, 0);
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            base.CopyFrom(ParticleToCopy);
            TextureCoordinates = ((DefaultSpriteTextureCoordinatesParticle)ParticleToCopy).TextureCoordinates;
        }
    }

    /// <summary>3D billboard particle showing one rectangle of its texture.</summary>
    public class DefaultSprite3DBillboardTextureCoordinatesParticle : DefaultSprite3DBillboardParticle
    {
        public Rectangle TextureCoordinates;

        public void SetTextureCoordinates(Rectangle textureCoordinates)
        {
            TextureCoordinates = textureCoordinates;
        }

        public override void Reset()
        {
            base.Reset();
            TextureCoordinates = new Rectangle(0, 0, 0, 0);
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            base.CopyFrom(ParticleToCopy);
            TextureCoordinates = ((DefaultSprite3DBillboardTextureCoordinatesParticle)ParticleToCopy).TextureCoordinates;
        }
    }

    /// <summary>Quad particle: a 3D orientation and a width and height.</summary>
    public class DefaultQuadParticle : DPSFDefaultBaseParticle
    {
        public Quaternion Orientation;
        public Vector3 RotationalVelocity;
        public Vector3 RotationalAcceleration;
        public float Width;
        public float Height;
        public float StartWidth;
        public float StartHeight;
        public float EndWidth;
        public float EndHeight;

        public DefaultQuadParticle()
        {
        }

        /// <summary>Width; setting it sets both Width and Height.</summary>
        public float Size
        {
            get { return Width; }
            set { Width = Height = value; }
        }

        public float StartSize
        {
            get { return StartWidth; }
            set { StartWidth = StartHeight = value; }
        }

        public float EndSize
        {
            get { return EndWidth; }
            set { EndWidth = EndHeight = value; }
        }

        /// <summary>The direction the quad's face points to; setting it turns the quad.</summary>
        public Vector3 Normal
        {
            get { return Vector3.Transform(Vector3.Backward, Orientation); }
            set { Orientation = DPSFHelper.NormalizeOrientation(DPSFHelper.RotationBetween(Normal, value) * Orientation); }
        }

        /// <summary>The quad's right direction; setting it turns the quad.</summary>
        public Vector3 Right
        {
            get { return Vector3.Transform(Vector3.Right, Orientation); }
            set { Orientation = DPSFHelper.NormalizeOrientation(DPSFHelper.RotationBetween(Right, value) * Orientation); }
        }

        /// <summary>Sets Width to the given value and scales Height to keep the quad's proportions.</summary>
        public void ScaleToWidth(float width)
        {
            if (Width != 0f)
                Height *= width / Width;
            else
                Height = width;
            Width = width;
        }

        public override void Reset()
        {
            base.Reset();
            Orientation = Quaternion.Identity;
            RotationalVelocity = RotationalAcceleration = Vector3.Zero;
            Width = Height = StartWidth = StartHeight = EndWidth = EndHeight = 10f;
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            base.CopyFrom(ParticleToCopy);
            DefaultQuadParticle p = (DefaultQuadParticle)ParticleToCopy;
            Orientation = p.Orientation;
            RotationalVelocity = p.RotationalVelocity;
            RotationalAcceleration = p.RotationalAcceleration;
            Width = p.Width;
            Height = p.Height;
            StartWidth = p.StartWidth;
            StartHeight = p.StartHeight;
            EndWidth = p.EndWidth;
            EndHeight = p.EndHeight;
        }
    }

    /// <summary>Quad particle drawn with a texture.</summary>
    public class DefaultTexturedQuadParticle : DefaultQuadParticle
    {
    }

    /// <summary>Textured quad particle showing one rectangle of its texture.</summary>
    public class DefaultTextureQuadTextureCoordinatesParticle : DefaultTexturedQuadParticle
    {
        /// <summary>Top-left and bottom-right texture coordinates, from 0 to 1.</summary>
        public Vector2 NormalizedTextureCoordinateLeftTop;
        public Vector2 NormalizedTextureCoordinateRightBottom;

        /// <summary>Takes a rectangle in pixels of a texture of the given size.</summary>
        public void SetTextureCoordinates(Rectangle textureCoordinates, int textureWidth, int textureHeight)
        {
            NormalizedTextureCoordinateLeftTop = new Vector2((float)textureCoordinates.Left / textureWidth, (float)textureCoordinates.Top / textureHeight);
            NormalizedTextureCoordinateRightBottom = new Vector2((float)textureCoordinates.Right / textureWidth, (float)textureCoordinates.Bottom / textureHeight);
        }

        public override void Reset()
        {
            base.Reset();
            NormalizedTextureCoordinateLeftTop = Vector2.Zero;
            NormalizedTextureCoordinateRightBottom = Vector2.One;
        }

        public override void CopyFrom(DPSFParticle ParticleToCopy)
        {
            base.CopyFrom(ParticleToCopy);
            DefaultTextureQuadTextureCoordinatesParticle p = (DefaultTextureQuadTextureCoordinatesParticle)ParticleToCopy;
            NormalizedTextureCoordinateLeftTop = p.NormalizedTextureCoordinateLeftTop;
            NormalizedTextureCoordinateRightBottom = p.NormalizedTextureCoordinateRightBottom;
        }
    }

    /// <summary>Textured quad particle whose picture is a frame of an animation.</summary>
    public class DefaultAnimatedTexturedQuadParticle : DefaultTextureQuadTextureCoordinatesParticle
    {
    }
}
