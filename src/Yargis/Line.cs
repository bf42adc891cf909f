using Microsoft.Xna.Framework;

namespace Yargis
{
    /// <summary>
    /// A value type, so assigning a Line copies both endpoints; changing start or end on a copy
    /// leaves the original unchanged.
    /// </summary>
    public struct Line
    {
        public Vector2 start;
        public Vector2 end;

        public Line(float x1, float y1, float x2, float y2)
        {
            start = new Vector2(x1, y1);
            end = new Vector2(x2, y2);
        }

        public Line(Vector2 _start, Vector2 _end)
        {
            start = _start;
            end = _end;
        }


        /// <summary>
        /// Vector4 (as a Line) constructor - Vector2:start, Vector2:end
        /// </summary>
        /// <param name="line">Vector4 with X:Y start and Z:W end</param>
        public Line(Vector4 line)
        {
            start = new Vector2(line.X, line.Y);
            end = new Vector2(line.Z, line.W);
        }
    }
}
