using System.Linq;
using XEL;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
    /// <summary>
    /// 2D or 3D view of the world including 2-D objects.
    /// </summary>
    public class WorldView
    {
        #region Constructors

        public WorldView()
        {
        }
        public WorldView(Camera camera, Viewport viewport)
        {
            this.Camera = camera;
            this.Viewport = viewport;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Camera cliping.
        /// </summary>
        public Camera Camera;
        /// <summary>
        /// Screen view.
        /// </summary>
        public Viewport Viewport;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets where the camera is.
        /// </summary>
        public Vector3 Position
        {
            get { return Camera.Position; }
            set { Camera.Position = value; }
        }
        /// <summary>
        /// Gets/sets where the camera is looking.
        /// </summary>
        public Vector3 Target
        {
            get { return Camera.Target; }
            set { Camera.Target = value; }
        }
        /// <summary>
        /// Gets/sets the 3D -> 2D matrix.
        /// </summary>
        public Matrix Projection
        {
            get { return Camera.Projection; }
            set { Camera.Projection = value; }
        }
        /// <summary>
        /// Gets/sets normal matrix to view from.
        /// </summary>
        public Matrix View
        {
            get { return Camera.View; }
            set { Camera.View = value; }
        }

        /// <summary>
        /// Gets/sets width of the 2D viewport.
        /// </summary>
        public float Width
        {
            get { return Viewport.Width; }
            // Width and height are cut to whole pixels; 10.9 becomes 10.
            set { Viewport.Width = (int)value; }
        }
        /// <summary>
        /// Gets/sets height of the 2D viewport.
        /// </summary>
        public float Height
        {
            get { return Viewport.Height; }
            set { Viewport.Height = (int)value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A viewport covering the whole back buffer, starting at 0,0.
        /// </summary>
        public static Viewport FullWindow(GraphicsDevice device)
        {
            return new Viewport(0, 0,
                device.PresentationParameters.BackBufferWidth,
                device.PresentationParameters.BackBufferHeight);
        }

        /// <summary>
        /// The result's X and Y are screen pixels, and Z is depth between the viewport's MinDepth
        /// and MaxDepth.
        /// </summary>
        public Vector3 Project(Vector3 source, Matrix world)
        {
            return Viewport.Project(source, Projection, View, world);
        }
        public Vector3 Project(Vector3 source)
        {
            return Viewport.Project(source, Projection, View, Matrix.Identity);
        }

        /// <summary>
        /// Source Z picks the depth: MinDepth gives a point on the near plane and MaxDepth one on
        /// the far plane, so two calls give a picking ray.
        /// </summary>
        public Vector3 Unproject(Vector3 source, Matrix world)
        {
            return Viewport.Unproject(source, Projection, View, world);
        }
        public Vector3 Unproject(Vector3 source)
        {
            return Viewport.Unproject(source, Projection, View, Matrix.Identity);
        }

        #endregion
    }
}
