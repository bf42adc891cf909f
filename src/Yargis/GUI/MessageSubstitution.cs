/*
 * Replaces placeholders in message text with a player's input bindings, name, level and current
 * ship name. The string overload wraps the text in a StringBuilder and calls the builder overload.
 * That overload edits the builder in place and returns the same builder. With a null player
 * nothing is replaced.
 */
using System;
using System.Linq;
using System.Text;

namespace Yargis.GUI
{
    public static class MessageSubstitution
    {
        /// <summary>
        /// Takes a player, and substitutes placeholders like ${action}_key, ${action}_gp, ${action}_raw, $pilotname, $level and $currentship
        /// with the player's key bindings and details.
        /// </summary>
        /// <param name="format">The message that may contain values to substitute.</param>
        public static string SubstituteMessages(Player player, string format)
        {
            return (SubstituteMessages(player, new StringBuilder(format))).ToString();
        }
        public static StringBuilder SubstituteMessages(Player player, StringBuilder format)
        {
            if (player != null)
            {
                InputMap p_inputEventMap = player.CombinedInputMap;
                // Each gameplay action uses its first keyboard binding and first gamepad binding,
                // falling back to UNSET_EVENT_TEXT. For an action named Fire, the code replaces
                // "$Fire_key", "$Fire_gp" and "$Fire_raw", with no braces around the name.
                foreach (GameplayAction gameAction in GameplayActionExtensions.GetValuesCached())
                {
                    var @event = p_inputEventMap.EventsByAction(gameAction);
                    InputAction keys = @event.Where(a => a.UsesKeys).FirstOrDefault();
                    InputAction gp = @event.Where(a => a.UsesGamePad).FirstOrDefault();
                    string tkey = KeyMapping.UNSET_EVENT_TEXT;
                    string tgp = KeyMapping.UNSET_EVENT_TEXT;
                    string raw = KeyMapping.UNSET_EVENT_TEXT;
                    if (keys != null)
                    {
                        tkey = keys.ToString();
                    }
                    if (gp != null)
                    {
                        tgp = gp.ToString();
                    }
                    if (@event != null)
                    {
                        raw = @event.ToString();
                    }

                    var action = string.Format("{0}", gameAction);

                    format.Replace("$" + action + "_key", tkey);
                    format.Replace("$" + action + "_gp", tgp);
                    format.Replace("$" + action + "_raw", raw);
                }
                // Replacement is plain substring matching, so "$levelup" in the text would become
                // the level followed by "up".
                format.Replace("$pilotname", player.Name);
                format.Replace("$level", player.Level.ToString());
                format.Replace("$currentship", player.CurrentShip.Name);
            }
            return format;
        }
    }
}
