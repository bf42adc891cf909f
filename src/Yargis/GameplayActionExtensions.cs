using System;
using XEL.Input;

namespace Yargis
{
    /// <summary>
    /// Defines all possible actions on a ship in the game
    /// </summary>
    public static class GameplayActionExtensions
    {
        /// <summary>
        /// Filled once in the static constructor and handed out as the same array on every call, so
        /// a caller that writes into it changes what every later caller sees.
        /// </summary>
        private static readonly GameplayAction[] cachedValues;
        /// <summary>
        /// Initializes the <see cref="GameplayActionExtensions"/> class.
        /// </summary>
        static GameplayActionExtensions()
        {
            cachedValues = Enum.GetValues(typeof(GameplayAction)) as GameplayAction[];
        }

        /// <summary>
        /// Caches the values.
        /// </summary>
        /// <remarks>Enum.GetValues allocates an Array every call. This method instead caches the result.</remarks>
        /// <returns>the values of <see cref="GameplayAction"/> as an array.</returns>
        public static GameplayAction[] GetValuesCached()
        {
            return cachedValues;
        }

        /// <summary>
        /// The friendly version of the gameplay action string
        /// </summary>
        /// <param name="act">the gameplay action</param>
        /// <returns>text to display in UI</returns>
        public static string ToFriendlyString(this GameplayAction act)
        {
            // Every action with a case gets a display label; any other action falls back to its
            // enum name.
            switch(act)
            {
                case GameplayAction.fireWeapon1:
                    return "Fire Weapon 1";
                case GameplayAction.fireWeapon2:
                    return "Fire Weapon 2";
                case GameplayAction.fireWeapon3:
                    return "Fire Weapon 3";
                case GameplayAction.fireWeapon4:
                    return "Fire Weapon 4";
                case GameplayAction.boost:
                    return "Boost";
                case GameplayAction.brake:
                    return "Brake";
                case GameplayAction.moveForward:
                    return "Forward";
                case GameplayAction.moveBackward:
                    return "Backward";
                case GameplayAction.rotateLeft:
                    return "Rotate Left";
                case GameplayAction.rotateRight:
                    return "Rotate Right";
                case GameplayAction.moveLeft:
                    return "Strafe Left";
                case GameplayAction.moveRight:
                    return "Strafe Right";
                case GameplayAction.pause:
                    return "Pause";
                case GameplayAction.showScores:
                    return "Show Scores";
                case GameplayAction.chat:
                    return "Chat";
                case GameplayAction.zoomIn:
                    return "Zoom In";
                case GameplayAction.zoomOut:
                    return "Zoom Out";
                default:
                    return act.ToString();
            }
        }

        /// <summary>
        /// Defines whether an action should be tracked only when pressed, when released, or tracked constantly.
        /// </summary>
        public static InputChange DefaultTriggerState(this GameplayAction act)
        {
            // Weapons fire once per press. Movement, boost, brake and zoom act on every frame the
            // input is held. Anything not listed, such as pause, scores and chat, triggers on both
            // press and release.
            switch (act)
            {
                case GameplayAction.fireWeapon1:
                case GameplayAction.fireWeapon2:
                case GameplayAction.fireWeapon3:
                case GameplayAction.fireWeapon4:
                    return InputChange.OnPress; 
                case GameplayAction.rotateLeft:
                case GameplayAction.rotateRight:
                case GameplayAction.moveForward:
                case GameplayAction.moveBackward:
                case GameplayAction.moveLeft:
                case GameplayAction.moveRight:
                case GameplayAction.boost:
                case GameplayAction.brake:
                case GameplayAction.zoomOut:
                case GameplayAction.zoomIn:
                    return InputChange.Constant;
                default:
                    return InputChange.PressOrRelease;
            }
        }

        /// <summary>
        /// Determines whether the specified game action can also occur while the game is paused.
        /// </summary>
        public static bool FiresWhenPaused(this GameplayAction act)
        {
            // Only these menu-like actions still fire while paused; all ship controls are
            // suppressed.
            switch (act)
            {
                case GameplayAction.pause:
                case GameplayAction.showScores:
                case GameplayAction.chat:
                    return true;
                default:
                    return false;
            }
        }
    }
}
