/*
 * Turns the configured keys and player-one gamepad buttons into clicks on the current screen's
 * cancel or accept button. CheckInput handles at most one action per call: cancel first, then
 * accept, then the second accept key. A handled action stamps InputGamePlay.timeLastPause.
 * AddOnAccept and AddCloseOnAccept put hidden accept-group buttons on a window so that accept
 * input reaches it.
 */
using Microsoft.Xna.Framework;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.GUI.Screens;
using Yargis.GUI;
using Microsoft.Xna.Framework.Input;
using XEL.Input;

namespace Yargis.GUI
{
    /// <summary>
    /// Methods for checking UI (non-gameplay) input
    /// </summary>
    public static class UIInput
    {
        /// <summary>
        /// These selectors match buttons in the cancel or accept group, and the methods below
        /// search the current screen with them.
        /// </summary>
        static ControlSelector cancelbutton = ControlSelector.Parse( "button:" + Button.CANCEL_BUTTON_GROUP );
        static ControlSelector acceptbutton = ControlSelector.Parse( "button:" + Button.ACCEPT_BUTTON_GROUP );

        public static bool SkipUIInput = false;
        /// <summary>
        /// Raises one cancel as if the key had been pressed; it is cleared after that cancel
        /// whether or not a button took it.
        /// </summary>
        public static bool FakeCancelInput = false;

        public static void CheckInput()
        {
            // SkipUIInput drops exactly one call, since the else branch resets it.
            if( SkipUIInput == false )
            {
                #region cancel
                // A binding set to None is ignored, and the gamepad checks need a current pad
                // state.
                if( ( Global.Settings.InputCancelKey != Keys.None && Xel.Input.Keyboard.WasPressed( Global.Settings.InputCancelKey ) )||
                    ( Global.Settings.InputCancelButton != ButtonsExtensions.None && Xel.Input.GamePad[PlayerIndex.One].Current != null && Xel.Input.GamePad[PlayerIndex.One].WasPressed( Global.Settings.InputCancelButton ) ) ||
                    FakeCancelInput )
                {
                    if( Cancel() ) InputGamePlay.timeLastPause = Global.Now;
                    FakeCancelInput = false;
                }
                #endregion
                #region accept
                else if( ( Global.Settings.InputAcceptKey != Keys.None && Xel.Input.Keyboard.WasPressed( Global.Settings.InputAcceptKey ) ) ||
                    ( Global.Settings.InputAcceptButton != ButtonsExtensions.None && Xel.Input.GamePad[PlayerIndex.One].Current != null && Xel.Input.GamePad[PlayerIndex.One].WasPressed( Global.Settings.InputAcceptButton ) ) )
                {
                    if( Accept() ) InputGamePlay.timeLastPause = Global.Now;
                }
                else if( Global.Settings.InputAcceptKey2 != Keys.None && Xel.Input.Keyboard.WasPressed( Global.Settings.InputAcceptKey2 ) )
                {
                    if( Accept2() ) InputGamePlay.timeLastPause = Global.Now;
                }
                #endregion
            }
            else
                SkipUIInput = false;
        }

        private static bool Cancel()
        {
            if( Global.GUI.Screen != null )
            {
                // If GetReverse finds no button or only a disabled one, the input stays unhandled
                // and false is returned.
                Control button = cancelbutton.GetReverse( Global.GUI.Screen );
                if( button != null && button.Enabled )
                {
                    button.Events.Invoke( "OnLeftClick", button );
                    return true;
                }
            }
            return false;
        }

        private static bool Accept()
        {
            if( Global.GUI.Screen != null )
            {
                Control button = acceptbutton.GetReverse( Global.GUI.Screen );
                if( button != null && button.Enabled )
                {
                    button.Events.Invoke( "OnLeftClick", button );
                    return true;
                }
            }
            return false;
        }

        private static bool Accept2()
        {
            // While a TextBox has focus, the second accept key doesn't click the accept button.
            if( Global.GUI.FocusHolder is TextBox )
                return false;
            if( Global.GUI.Screen != null )
            {
                Control button = acceptbutton.GetReverse( Global.GUI.Screen );
                if( button != null && button.Enabled )
                {
                    button.Events.Invoke( "OnLeftClick", button );
                    return true;
                }
            }
            return false;
        }

        public static Button AddOnAccept( Window w, ControlEventHandler evt )
        {
            var button = new Button { Group = Button.ACCEPT_BUTTON_GROUP };
            w.Add( button );
            // Invisible: it exists only so acceptbutton finds it and accept input runs evt.
            button.Visible = false;
            button.Events.OnLeftClick += evt;
            return button;
        }
        public static Button AddCloseOnAccept( Window w )
        {
            // Accept clicks the window's exit button, with the hidden button as sender.
            return AddOnAccept( w, c => w.ExitButton.Events.Invoke( "OnLeftClick", c ) );
        }
    }
}
