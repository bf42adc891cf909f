/*
 * Menu screen on the base screen. Every constructor except the parameterless one sets the screen's
 * title text. The three-argument form also calls AddYargisBack and AddHelpButton, and adds a
 * main-menu button unless backButton is true. Update only passes through to the base.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DPSF;

namespace Yargis.GUI.Screens
{
    public class MenuScreen : BaseScreen
    {
        #region Constructors
        public MenuScreen()
            : base()
        { }

        public MenuScreen(string name)
            : this(name, string.Empty)
        { }

        public MenuScreen(string name, string helpFile)
            : this(name, helpFile, false)
        {
            Style.TextValue = name;
        }

        public MenuScreen(string name, string helpFile, bool backButton)
            : base(name, helpFile)
        {
            Style.TextValue = name;
            AddYargisBack();
            AddHelpButton();

            // Hangar passes true, so it gets no main-menu button here and adds its own return
            // button instead.
            if (!backButton)
            {
                AddMainMenuButton();
            }
        }
        #endregion

        #region Methods
        public override void Update(float timeInSec)
        {
            base.Update(timeInSec);
        }
        #endregion
    }
}
