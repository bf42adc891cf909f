// Stand-in for XEL's camera (the engine library XEL can't be had): a perspective camera that computes its
// view and projection matrices and frustum from position, target or forward, up, field of view and size.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace XEL
{
    public class Camera
    {
        private Vector3 position = Vector3.Zero;
        private Vector3 target = Vector3.Forward;
        private Vector3 forward = Vector3.Forward;
        private bool looksAtTarget;
        private Vector3 up = Vector3.Up;
        private float fieldOfView = MathHelper.PiOver4;
        private float near = 1f;
        private float far = 10000f;
        private int width = 800;
        private int height = 600;
        private Matrix view;
        private Matrix projection;

        public Camera()
        {
            this.Listener = new AudioListener();
            this.AutoUpdateListener = true;
            Recompute();
        }

        public Vector3 Position { get { return position; } set { position = value; Recompute(); } }

        /// <summary>The point looked at. Setting it makes the camera keep looking at that point.</summary>
        public Vector3 Target
        {
            get { return looksAtTarget ? target : position + forward; }
            set { target = value; looksAtTarget = true; Recompute(); }
        }

        /// <summary>The direction looked in. Setting it makes the camera keep looking in that direction.</summary>
        public Vector3 Forward
        {
            get { return looksAtTarget ? Vector3.Normalize(target - position) : forward; }
            set { forward = value; looksAtTarget = false; Recompute(); }
        }

        public Vector3 Up { get { return up; } set { up = value; Recompute(); } }

        /// <summary>Vertical field of view in radians.</summary>
        public float FieldOfView { get { return fieldOfView; } set { fieldOfView = value; Recompute(); } }

        public float Near { get { return near; } set { near = value; Recompute(); } }

        public float Far { get { return far; } set { far = value; Recompute(); } }

        public int Width { get { return width; } set { width = value; Recompute(); } }

        public int Height { get { return height; } set { height = value; Recompute(); } }

        public void SetSize(int width, int height)
        {
            this.width = width;
            this.height = height;
            Recompute();
        }

        public void SetSize(float width, float height)
        {
            SetSize((int)width, (int)height);
        }

        public void SetSize(Viewport viewport)
        {
            SetSize(viewport.Width, viewport.Height);
        }

        /// <summary>The look-at matrix; a value set here holds until a camera setting changes.</summary>
        public Matrix View { get { return view; } set { view = value; } }

        /// <summary>The perspective matrix; a value set here holds until a camera setting changes.</summary>
        public Matrix Projection { get { return projection; } set { projection = value; } }

        public BoundingFrustum Frustum { get { return new BoundingFrustum(view * projection); } }

        /// <summary>The listener for positional sound.</summary>
        public AudioListener Listener { get; private set; }

        /// <summary>Whether the listener follows the camera's position and direction.</summary>
        public bool AutoUpdateListener { get; set; }

        private void Recompute()
        {
            Vector3 look = Target;
            view = Matrix.CreateLookAt(position, look, up);
            float aspect = height > 0 ? (float)width / height : 1f;
            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspect, near, far);
            if (this.AutoUpdateListener)
            {
                this.Listener.Position = position;
                this.Listener.Forward = Forward;
                this.Listener.Up = up;
            }
        }
    }
}
