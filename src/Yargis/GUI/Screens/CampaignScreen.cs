/*
 * Lists campaign levels as numbered buttons laid out in columns of five. A level appears only if
 * it exists and every earlier level is complete, and clicking a button enters that single-player
 * level.
 */
using XelScreen = XEL.GUI.Screen;

using XelPanel = XEL.GUI.Controls.Panel;
using XelButton = XEL.GUI.Controls.Button;
using XelLabel = XEL.GUI.Controls.Label;

using XEL.GUI;
using XEL;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis.GUI.Screens {
    public class CampaignScreen : MenuScreen {
        public XelPanel pnlPlayers;

        public CampaignScreen() :
            base("campaign", "campaign") {
            // Buttons reflect the player's completion state when the screen is built, not any
            // later changes.
            Create();
        }

        public void Create() {
            int column = 0;
            int row = 0;

            // Stops at the first level that does not exist or whose previous level isn't complete.
            // Level 1 always shows if it exists.
            for (int i = 1; SinglePlayer.SinglePlayerLevelExists(i); i++) {
                if (i != 1 && !Global.ActivePlayer.CampaignData.IsLevelComplete(i - 1))
                    break;

                Control menu = CreateCampaignLevelButton(i);
                this.Add(menu);
                // Position grows by column and row: column 1, row 2 uses 0.155 and 20 for x, and
                // 0.35 and 60 for y.
                menu.Style.Location = new Scalar2(
                    new Scalar(0.155f * column, (10 + column * 10)), new Scalar(0.175f * row, 40+(row * 10)));
                row++;
                if (row == 5) {
                    column++;
                    row = 0;
                }
            }
        }

        private Control CreateCampaignLevelButton(int level) {
            int n = level;
            XelButton bt = new XelButton() {
                Name = "campaign-" + n,
            };
            bt.Style.Size = new Scalar2(new Scalar(0.155f, 0f), new Scalar(0.175f, 0f));
            bt.Text = n.ToString();
            // The handler captures n, so each button enters its own level.
            bt.Events.OnLeftClick += (Control e) => SinglePlayer.EnterSinglePlayerLevel(n);
            return bt;
        }
    }
}
