// Stand-in for XEL's 3D canvas control (the engine library XEL can't be had): a control with its own
// camera whose paint runs the game's DrawAction with the view, projection and world matrices.
using System;
using Microsoft.Xna.Framework;

namespace XEL.GUI
{
    public class Canvas : Control
    {
        public Canvas()
        {
            ViewLayer = new ViewLayer();
            ViewLayer.Camera.Position = new Vector3(0, 0, 100);
        }

        /// <summary>Runs on paint with (view, projection, world).</summary>
        public event Action<Matrix, Matrix, Matrix> DrawAction;

        public ViewLayer ViewLayer { get; private set; }

        public Camera Camera { get { return ViewLayer.Camera; } }

        /// <summary>Set to paint again on the next paint.</summary>
        public bool NeedRePaint { get; set; }

        /// <summary>Turns the world by its rates, then updates as a control.</summary>
        public override void Update(float timeInSec)
        {
            Vector3 rate = ViewLayer.WorldRate * timeInSec;
            if (rate != Vector3.Zero)
            {
                ViewLayer.World *= Matrix.CreateRotationX(rate.X) * Matrix.CreateRotationY(rate.Y) * Matrix.CreateRotationZ(rate.Z);
                NeedRePaint = true;
            }
            base.Update(timeInSec);
        }

        public override void Paint()
        {
            if ((NeedRePaint || ViewLayer.RePaintConstantly) && Visible)
            {
                ScalarRectangle r = DisplayRectangle;
                if (r.Width > 0 && r.Height > 0) Camera.SetSize(r.Width, r.Height);
                if (DrawAction != null) DrawAction(Camera.View, Camera.Projection, ViewLayer.World);
                NeedRePaint = false;
            }
            base.Paint();
        }
    }

    /// <summary>A canvas's 3D view: its camera, the world matrix and how fast the world turns.</summary>
    public class ViewLayer
    {
        public ViewLayer()
        {
            Camera = new Camera();
            World = Matrix.Identity;
        }

        public Camera Camera { get; private set; }
        public Matrix World { get; set; }

        /// <summary>Radians per second about X, Y and Z.</summary>
        public Vector3 WorldRate { get; set; }

        public bool RePaintConstantly { get; set; }
    }
}
