using System;
using System.Collections.Generic;
using XEL;
using Microsoft.Xna.Framework;

namespace Yargis
{
    /// <summary>
    /// Provides methods to over come problems with multiple colors assigned to the player
    /// </summary>
    public static class TeamColorHelp
    {
        /// <summary>
        /// The default team background color
        /// </summary>
        public static readonly Color TEAM_BACKGROUND_COLOR = new Color(76, 76, 76);
        /// <summary>
        /// Randomly generated team colors
        /// </summary>
        private static Dictionary<long, Color> teamColors = new Dictionary<long, Color>();

        /// <summary>
        /// UI tints for other teams: green marks a team with an active human player, red marks any
        /// other team.
        /// </summary>
        private static IColor FriendlyColorUI = HSL.Green.Lighten(0.2f);
        private static IColor EnemyColorUI = HSL.Red.Lighten(0.2f);

        /// <summary>
        /// Gets the color to be used for the player's ships given the player's team
        /// </summary>
        /// <param name="team">The team that the player is on</param>
        /// <returns>The color that should be assigned to the ship</returns>
        public static Color ColorForTeam(long team)
        {
            // Fixed colors exist for numbers 0 to 23; any other number, including NO_TEAM, gets a
            // random color generated from it.
            Color res = ColorForNumber(team);

            // When team background colors are off, dark colors are lifted until they are at least
            // as light as the background gray, so a ship never blends into it.
            if (!Global.Game.Settings.UseTeamBackgroundColors)
            {
                // There is a chance that we only have a color that is not supposed to be used as the background or UI color
                // So here we will find the closest team color that should be used
                while (res.Lightness() < TEAM_BACKGROUND_COLOR.Lightness()) //res is closest to black and not close enough to white
                    res = res.Add(TEAM_BACKGROUND_COLOR.Lightness() / Color.White.Lightness());
            }

            return res;
        }

        /// <summary>
        /// Gets a color that is used for the specified color number
        /// </summary>
        /// <param name="colorNumber">The color number to get a color for</param>
        /// <returns>The color that the specified color number maps to</returns>
        public static Color ColorForNumber(long colorNumber)
        {
            Color res;
            switch (colorNumber)
            {
                case 0:
                    res = Color.DarkGreen;
                    break;
                case 1:
                    res = new Color(0, 135, 255);
                    break;
                case 2:
                    res = new Color(240, 19, 19);
                    break;
                case 3:
                    res = Color.Yellow.Add(-0.15f);
                    break;
                case 4:
                    res = Color.Turquoise;
                    break;
                case 5:
                    res = new Color(237, 0, 237);
                    break;
                case 6:
                    res = Color.LimeGreen;
                    break;
                case 7:
                    res = Color.DarkOrange;
                    break;
                case 8:
                    res = Color.LightGray;
                    break;
                case 9:
                    res = Color.DarkViolet;
                    break;
                case 10:
                    res = Color.DarkOliveGreen;
                    break;
                case 11:
                    res = Color.Brown;
                    break;
                case 12:
                    res = Color.ForestGreen;
                    break;
                case 13:
                    res = Color.CornflowerBlue;
                    break;
                case 14:
                    res = Color.Khaki;
                    break;
                case 15:
                    res = Color.RosyBrown;
                    break;
                case 16:
                    res = Color.Pink;
                    break;
                case 17:
                    res = Color.LightSalmon;
                    break;
                case 18:
                    res = Color.PaleTurquoise;
                    break;
                case 19:
                    res = Color.Thistle;
                    break;
                case 20:
                    res = Color.Navy;
                    break;
                case 21:
                    res = Color.Maroon;
                    break;
                case 22:
                    res = Color.LightSteelBlue;
                    break;
                case 23:
                    res = Color.MediumPurple;
                    break;
                default:
                    // The color is cached per number so a team keeps the same color for the rest
                    // of the process.
                    if (!teamColors.ContainsKey(colorNumber))
                    {
                        // Seeding with the number gives the same color for the same number on
                        // every run and machine, as long as the seed fits in an int, since larger
                        // numbers are truncated by the cast.
                        Random r = new Random((int)colorNumber);
                        // Random.Next's upper bound is exclusive, so each channel ranges from 0 to
                        // 254.
                        teamColors.Add(colorNumber, new Color(r.Next(0, 255), r.Next(0, 255), r.Next(0, 255)));
                    }

                    res = teamColors[colorNumber];
                    break;
            }
            
            return res;
        }

        /// <summary>
        /// Returns the friendly color if any active human player is on the given team, otherwise
        /// the enemy color, and also the enemy color when there is no session.
        /// </summary>
        public static IColor GetFriendlyColor(long otherTeam)
        {
            if (Global.Session == null) return EnemyColorUI;
            for (int i = 0; i < Global.Session.Players.Count; i++)
            {
                Player p = Global.Session.Players[i];
                if (p.PlayerType.IsHuman() && p.Location == NetLocation.Local && p.Team == otherTeam)
                    return FriendlyColorUI;
            }
            return EnemyColorUI;
        }
    }
}
