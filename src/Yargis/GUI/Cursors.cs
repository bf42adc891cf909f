/*
 * Holds the five mouse cursors as static properties that only ApplyState sets, loading each from a
 * texture path with an offset. Before ApplyState runs, all five are null.
 */
namespace Yargis.GUI {
    using XEL;
    using Microsoft.Xna.Framework;

    public static class Cursors {
        public static MouseCursor NormalCursor { get; private set; }
        public static MouseCursor CombatCursor { get; private set; }
        public static MouseCursor ResizeCursor { get; private set; }
        public static MouseCursor MoveCursor { get; private set; }
        public static MouseCursor TextCursor { get; private set; }

        /// <summary>
        /// Applies any extra state to the Cursor class.
        /// </summary>
        static internal void ApplyState() {
            // The arrow uses a (-2,-2) offset; the other four cursors share (-16,-16).
            NormalCursor = new MouseCursor(new Vector2(-2f, -2f), "Textures/Cursors/Cursor");
            CombatCursor = new MouseCursor(new Vector2(-16f, -16f), "Textures/Cursors/Crosshair");
            ResizeCursor = new MouseCursor(new Vector2(-16f, -16f), "Textures/Cursors/Resize");
            MoveCursor = new MouseCursor(new Vector2(-16f, -16f), "Textures/Cursors/Move");
            TextCursor = new MouseCursor(new Vector2(-16f, -16f), "Textures/Cursors/Text");
        }
    }
}
