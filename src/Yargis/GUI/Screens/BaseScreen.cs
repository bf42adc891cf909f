/*
 * Serves as a base screen for the game's menus, providing shared helpers for a fitted background,
 * main-menu, back and help buttons, and a help file that defaults to "index". When Graphics3Screen
 * is on, the enforced width is cut to a third. Update then shifts the screen right by its own
 * width and moves the back image left to match, and every mouse point counts as inside.
 */
using System;

using XelScreen = XEL.GUI.Screen;
using XelButton = XEL.GUI.Controls.Button;
using XelPanel = XEL.GUI.Controls.Panel;

using Microsoft.Xna.Framework;
using XEL.GUI;
using XEL;
using XEL.GUI.Controls;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis.GUI.Screens {
    public class BaseScreen : XelScreen {
        string helpFile;

        public BaseScreen() { }
        public BaseScreen(string name) : this(name, "index"){ }
        public BaseScreen(string name, string helpFile) : this() {
            this.HelpFile = helpFile;
            // Gives an id such as "main-menu" for "Main Menu".
            Name = name.ToLowerInvariant().Replace(' ', '-');
        }

        public override Scalar2 EnforcedScreenSize {
            get {
                Scalar2 scale = base.EnforcedScreenSize;
                if (Global.Settings.Graphics3Screen) {
                    // A 3840-wide enforced size becomes 1280.
                    scale.X /= 3;
                }
                return scale;
            }
        }

        public string HelpFile
        {
            get { return helpFile; }
            set { helpFile = value; }
        }
        public static XelPanel CreatePanel(string text, string idName, 
            Scalar x, Scalar y, Scalar w, Scalar h) {
            XelPanel panel = new XelPanel() {
                Name = idName,
                Style = new Style() {
                    Location = new Scalar2(x, y),
                    Size = new Scalar2(w, h),
                    TextValue = text,
                },
            };
            return panel;
        }
        public void AddYargisBack() {
            AddFitBackground("bg");
        }
        // Addes a background image that is scaled to fit the screen.
        public void AddFitBackground(string asset) {
            Texture2D image;
            // If the asset is missing or null, the style is left unchanged, padding included.
            if(Xel.Assets.Sprites.TryGetValue(asset, out image) && image != null) {
                Vector2 imageScale = GUIHelp.SizeToFit(
                    new Vector2(image.Width, image.Height), GUIManager.ScreenSize);
                // Centres the scaled image: a 1280x800 result on a 1280x720 screen is placed at
                // (0, -40).
                Scalar2 imagePos = new Scalar2(
                    (GUIManager.ScreenWidth - imageScale.X) / 2f,
                    (GUIManager.ScreenHeight - imageScale.Y) / 2f);
                Style.BackImage = new ImageStyle(asset, imagePos, imageScale, new HSL(0, 0, 1f));
                Style.Padding = new Scalar4(10);
            }
        }
        public XelButton AddMainMenuButton() {
            XelButton button = new XelButton() {
                Name = "main-menu",
                Group = XelButton.CANCEL_BUTTON_GROUP,
            };
            // This replaces the current screen with a new MainMenu instead of returning through
            // the history the way the back button does.
            button.Events.OnLeftClick += (Control a) => Control.GUI.Screen = new MainMenu();
            return this.Add(button) as XelButton;
        }
        public XelButton AddBackButton() {
            XelButton button;
            button = new XelButton() {
                Name = "back",
                Group = XelButton.CANCEL_BUTTON_GROUP,
            };
            button.Events.OnLeftClick += (Control a) => Control.GUI.Back();
            return this.Add(button) as XelButton;
        }
        public XelButton AddHelpButton() {
            // Returns null on Android, so callers must check for null before using the button.
            if (Global.Settings.UIAndroid)
                return null;
            XelButton button = new XelButton() {
                Name = "help",
            };
            button.Events.OnLeftClick += (Control a) => OpenHelp();
            return this.Add(button) as XelButton;
        }
        public void OpenHelp() {
            GUIHelp.OpenWinHelp(helpFile);
        }
        //hacky fix for exclusion of partial screen view screen because APPARENTLY I'VE GONE INSANE
        public override void Update(float timeInSec) {
            base.Update(timeInSec);
            // X != Width stops the shift from being applied again on later frames once it is done.
            // Moving X right by Width while moving the back image left by the same amount keeps
            // the image fixed on screen. Hidden overflow clips anything that now reaches past the
            // screen's edge.
            if (Global.Settings.Graphics3Screen) {
                if (Style.X != Style.Width && Style.Width != GUIManager.ScreenWidth) {
                    Style.X = Style.Width;
                    Style.OverflowX = OverflowMode.Hidden;
                    Scalar2 p = Style.BackImagePosition;
                    // An explicit backimage-position rule takes priority over the current property
                    // value.
                    if (Style.HasRule("backimage-position"))
                        p = Style.GetAs<Scalar2>("backimage-position");
                    Style.BackImagePosition = p + new Scalar2(-Style.X, 0);
                    FlagNeedsAttachmentOnAllBelow();
                }
            }
        }
        protected override bool IsMouseInside(Point p) {
            // In this mode every point counts as inside, whatever the shifted bounds are.
            if(Global.Settings.Graphics3Screen)
                return true;
            return base.IsMouseInside(p);
        }
    }
}
