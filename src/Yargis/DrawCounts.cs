using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
    /// <summary>
    /// Info regarding the counts of draws used.
    /// </summary>
    public static class DrawCounts
    {
        /// <summary>
        /// Total amount of polygons drawn
        /// </summary>
        public static long PolygonCount;
        /// <summary>
        /// Total amount of primitives drawn
        /// </summary>
        public static long PrimitiveCount;
        /// <summary>
        /// Total amount of sprites drawn
        /// </summary>
        public static long SpriteCount;
        /// <summary>
        /// Count of culled draws (VisibleComp)
        /// </summary>
        public static long CullCount;

        static DrawCounts()
        {
        }

        /// <summary>
        /// Inits the vars to 0.
        /// </summary>
        public static void Init()
        {
            PolygonCount = 0;
            PrimitiveCount = 0;
            SpriteCount = 0;
            CullCount = 0;
        }
    }
}
