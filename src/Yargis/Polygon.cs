using System.Collections.Generic;
using Microsoft.Xna.Framework; 

namespace Yargis
{
    public struct Polygon
    {
        public List<Line> sides;
       
        /// <summary>
        /// Generates a Polygon from a list of lines
        /// </summary>
        /// <param name="_sides">The list of lines.</param>
        public Polygon(List<Line> _sides)
        {
            sides = _sides;
        }

        /// <summary>
        /// Generates a triangle polygon from 3 side lines
        /// </summary>
        /// <param name="l1">The first line.</param>
        /// <param name="l2">The second line.</param>
        /// <param name="l3">The third line.</param>
        public Polygon(Line l1, Line l2, Line l3)
        {
            this.sides = new List<Line>();
            this.sides.Add(l1);
            this.sides.Add(l2);
            this.sides.Add(l3);
        }

        /// <summary>
        /// Generate a polygon from any number of lines (at least 1! You can try to break a Polygon! :o)
        /// </summary>
        /// <param name="lines">The lines.</param>
        public Polygon(params Line[] lines)
        {
            this.sides = new List<Line>(lines);
        }

        /// <summary>
        /// Generate a polygon by connecting a list of points and joining the last to the first.
        /// </summary>
        /// <param name="points">The points.</param>
        public Polygon(List<Vector2> points)
        {
            // Closed outline: n points give n sides, the last joining the end back to the start;
            // an empty list throws on points[-1].
            sides = new List<Line>();

            for (int i = 0; i < points.Count - 1; i++)
            {
                sides.Add(new Line(points[i], points[i + 1]));
            }

            sides.Add(new Line(points[points.Count - 1], points[0]));

        }
        
        public void addSide(Line l)
        {
            sides.Add(l);
        }
    }
}
