// Stand-in for XEL's GUI screen (the engine library XEL can't be had): the top control of a tree,
// the size of the game's screen; the GUI manager shows one at a time.
using System.Linq;
using Microsoft.Xna.Framework;

namespace XEL.GUI
{
    public class Screen : Control
    {
        public Screen()
        {
            Theme = new XEL.GUI.Controls.Theme();
            Style.Location = Scalar2.Zero;
            Style.Size = new Scalar2(GUIManager.ScreenWidth, GUIManager.ScreenHeight);
        }

        /// <summary>The size the screen lays its controls out in: the game's screen, in pixels.</summary>
        public virtual Scalar2 EnforcedScreenSize
        {
            get { return new Scalar2(GUIManager.ScreenWidth, GUIManager.ScreenHeight); }
        }

        /// <summary>Style definitions for this screen's controls, cascaded after the GUI manager's theme.</summary>
        public XEL.GUI.Controls.Theme Theme { get; private set; }

        /// <summary>Whether the player may move the screen's controls (kept as a setting).</summary>
        public bool CustomizableUI { get; set; }

        /// <summary>The first control below the screen matching a selector, as T (or null).</summary>
        public T Find<T>(string selector) where T : Control
        {
            return ControlSelector.Parse(selector).Get(this) as T;
        }

        /// <summary>Draws the screen's controls (nothing is drawn: drawing is a stand-in).</summary>
        public virtual void Draw()
        {
            Draw(null);
        }
    }

    /// <summary>The window colours of the default theme.</summary>
    public static class GUIColors
    {
        public static HSL WindowBackground { get { return new HSL(220f, 0.4f, 0.3f, 0.8f); } }
        public static HSL TitleBarBackground { get { return new HSL(235f, 0.55f, 0.45f, 0.8f); } }
    }
}
