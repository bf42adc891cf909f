// Stand-in for XEL's 3D ribbon trail (the engine library XEL can't be had): keeps the trail's recent
// points and its colours and heights; drawing draws nothing.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XEL.Graphics
{
    public class Trail
    {
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly List<Vector3> ups = new List<Vector3>();
        private Vector3 headLocation;
        private Vector3 headUp = Vector3.Up;

        public Trail()
        {
            StartColor = HSL.White;
            EndColor = HSL.Transparent;
            StartHeight = 1f;
            EndHeight = 1f;
            Length = 20;
        }

        /// <summary>A trail with the other's colours, heights and length, and no points yet.</summary>
        public Trail(Trail toCopy)
        {
            StartColor = toCopy.StartColor;
            EndColor = toCopy.EndColor;
            StartHeight = toCopy.StartHeight;
            EndHeight = toCopy.EndHeight;
            Length = toCopy.Length;
        }

        public IColor StartColor { get; set; }
        public IColor EndColor { get; set; }
        public float StartHeight { get; set; }
        public float EndHeight { get; set; }

        /// <summary>How many points the trail keeps.</summary>
        public int Length { get; set; }

        /// <summary>Moves the head of the trail; up is the direction the ribbon spreads in.</summary>
        public void Move(Vector3 location, Vector3 up)
        {
            headLocation = location;
            headUp = up;
        }

        /// <summary>Puts the head and every kept point at location.</summary>
        public void SetLocation(Vector3 location)
        {
            headLocation = location;
            for (int i = 0; i < points.Count; i++)
            {
                points[i] = location;
            }
        }

        /// <summary>Adds the head as the newest point and drops points beyond Length.</summary>
        public void Update()
        {
            points.Insert(0, headLocation);
            ups.Insert(0, headUp);
            while (points.Count > Length && points.Count > 0)
            {
                points.RemoveAt(points.Count - 1);
                ups.RemoveAt(ups.Count - 1);
            }
        }

        public void Draw(Matrix world, Matrix view, Matrix projection) { }
    }
}
