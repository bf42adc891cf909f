/*
 * Confines the Windows Forms cursor to a screen rectangle while fullscreen and releases it
 * afterwards. _valid starts true through the static constructor and becomes false for good once
 * any Cursor.Clip assignment throws, which disables all further clipping and releasing. _confined
 * records whether this class currently holds a clip, so UnFullscreen resets Cursor.Clip only when
 * Fullscreen set it.
 */
#region

using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Yargis
{
    /// <summary>
    ///     Handles the confinment of the mouse for fullscreen.
    /// </summary>

    #region Reworked
internal static class mechanFixes
    {
        private static bool _valid;
        private static bool _confined;

        static mechanFixes()
        {
            valid(true);
        }

        private static bool valid()
        {
            return _valid;
        }

        private static void valid(bool v)
        {
            _valid = v;
        }

        private static bool confined()
        {
            return _confined;
        }

        private static void confined(bool v)
        {
            _confined = v;
        }

        internal static void Fullscreen(bool active, int x, int y, int Width, int Height)
        {
            if (active)
            {
// Change to fullscreen
                if (valid())
                {
                    var bounds = new Rectangle(x, y, Width, Height);
                    try
                    {
                        // If the assignment throws, _confined stays false and _valid turns false,
                        // so later calls do nothing.
                        Cursor.Clip = bounds;
                        confined(true);
                    }
                    catch
                    {
                        valid(false);
                    }
                }
            }
            else
            {
// Or not. Depends on the data you pass
                UnFullscreen();
            }
        }

        internal static void UnFullscreen()
        {
// Release hold on mouse position if we hold it exclusively
            if (confined() && valid())
            {
                try
                {
                    // An empty rectangle lifts the restriction. _confined is cleared only after
                    // the assignment succeeds.
                    Cursor.Clip = Rectangle.Empty;
                    confined(false);
                }
                catch { valid(false); }
            }
        }
    }

    #endregion
}
