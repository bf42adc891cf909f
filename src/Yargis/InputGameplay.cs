/*
 * Turns device input into ship control during gameplay and handles rebinding of keys and buttons.
 * Watch is the per-frame entry point. It records mouse movement, then visits each player at
 * Location 0 whose type processes input. For that player it removes thumbstick events that clash
 * with tilt steering from the combined map, calls Activate on the map, and then applies mouse
 * aiming and firing and thumbstick steering. Mouse aiming and the rotate handlers share
 * timeLastMove. Rebinding runs as an updater task that reads keyMappingResponse and
 * buttonMappingResponse, which UpdateKeyAssignment fills while assigningKey is set.
 */
using br=Yargis.ByteReplace;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using XEL.Input;

namespace Yargis
{
    public static class InputGamePlay
    {
        /// <summary>
        /// Preset input maps built once when the class is first used, with slots 0 to 8 filled by
        /// DefaultInputMaps.
        /// </summary>
        public static InputMap[] keyMapPreset = DefaultInputMaps();

        /// <summary>
        /// Handlers keyed by gameplay action. Each one receives the triggering InputAction, the
        /// player and an intensity that scales turn, move, strafe and zoom amounts.
        /// </summary>
        public static Dictionary<GameplayAction, Action<InputAction, Player, float>> ActionMap = DefaultActionMap();

        /// <summary>
        /// Code of the first key seen while assigning, or -1 for none yet. The rebinding task
        /// treats any value above -1 as an answer and casts it back to Keys.
        /// </summary>
        public static int keyMappingResponse = -1;
        /// <summary>
        /// Same as keyMappingResponse but for gamepad buttons. The rebinding task reads it only
        /// when no key answer is waiting.
        /// </summary>
        public static int buttonMappingResponse = -1;

        /// <summary>
        /// Set while a rebinding wait is active. UpdateKeyAssignment records input only while it is
        /// true.
        /// </summary>
        public static bool assigningKey = false;

        private static MouseManager dmouse
        {
            get
            {
                return Xel.Input.Mouse;
            }
        }

        private static Dictionary<PlayerIndex, GamePadManager> dpad
        {
            get
            {
                return Xel.Input.GamePad;
            }
        }

        /// <summary>
        /// UpdateMouseLastMoved must run before UpdateInput so that mouse aiming in the same frame
        /// sees the newest movement time.
        /// </summary>
        public static void Watch(PlayerList players)
        {
            UpdateMouseLastMoved();
            UpdateInput(players);
        }

        #region Input Watching
        /// <summary>
        /// Last cursor position counted as a real move, and when it happened.
        /// PerformActionWithMouse turns the ship toward the cursor only within
        /// MOUSE_MOVE_FOR_TURN_TIME of timeLastMove.
        /// </summary>
        public static Point pointLastMove = Point.Zero;
        public static DateTime timeLastMove = DateTime.MinValue;

        public static void UpdateMouseLastMoved()
        {
            // Only moves of more than MOUSE_MOVE_FOR_TURN_THRESHOLD (5) pixels from the last
            // recorded point count, so small jitter does not keep mouse aiming awake. The point is
            // compared to the last recorded position, not the previous frame, so slow drift adds
            // up until it passes 5.
            if (dmouse.Current.Point.Distance(pointLastMove) > MOUSE_MOVE_FOR_TURN_THRESHOLD)
            {
                pointLastMove = dmouse.Current.Point;
                timeLastMove = Global.Now;
            }
        }

        /// <summary>
        /// The pause and chat actions only act when more than their interval has passed since their
        /// previous call. The stamp is updated on every call, even ignored ones, so calls closer
        /// together than 175 ms or 100 ms keep pushing the window forward.
        /// </summary>
        public static DateTime timeLastPause = DateTime.MinValue;
        public static readonly TimeSpan PAUSE_TIME_DIFFERENCE = new TimeSpan(0, 0, 0, 0, 175);

        public static DateTime timeLastChat = DateTime.MinValue;
        public static readonly TimeSpan CHAT_TIME_DIFFERENCE = new TimeSpan(0, 0, 0, 0, 100);

        public static readonly float MOUSE_TURN_THRESHOLD = 0f;
        public static readonly float MOUSE_MOVE_FOR_TURN_THRESHOLD = 5f;

        public static TimeSpan MOUSE_MOVE_FOR_TURN_TIME = TimeSpan.FromSeconds(5f);

        public static TimeSpan MOUSE_AUTO_HIDE_TIME = TimeSpan.FromSeconds(5f);

        public static readonly float THUMBSTICK_TILT_THRESHOLD = 0.01f;

        public static bool AcceptMouseInput = true;

        public static bool AcceptMouseTurn = true;

        static void UpdateInput(PlayerList players)
        {
            // A visible focused TextBox swallows all gameplay input, so typing chat text does not
            // also steer or fire.
            if (Global.GUI.FocusHolder != null && Global.GUI.FocusHolder is TextBox && Global.GUI.FocusHolder.Visible)
            {
                return;
            }

            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].Location == 0 && players[i].PlayerType.ShouldProcessInput())
                {
                    InputMap actual = players[i].CombinedInputMap;

                    // Events are removed before Activate, so the removed thumbstick events cannot
                    // fire this frame.
                    PreprocessPlayerInput(players[i], actual);

                    actual.Activate(players[i]);

                    if (players[i].InputByMouse)
                    {
                        PerformActionWithMouse(players[i]);
                    }

                    TiltThumbstickControl(players[i]);
                }
            }


        }

        private static void PreprocessPlayerInput(Player player, InputMap map)
        {
            // When tilt steering uses a stick and the filter setting is on, this drops every event
            // conditioned on that stick's four direction buttons. Without it, the stick would both
            // aim the ship and trigger whatever actions are bound to those directions. Mode 1
            // filters the left stick and mode 2 the right.
            if (Global.Settings.InputFilterTiltThumbstick && player.InputTiltToThumbstick != 0)
            {
                // Matches are collected first and removed afterwards, because removing from
                // map.Events while indexing through it would shift later entries and skip some.
                List<InputAction> removelist = new List<InputAction>();

                if (player.InputTiltToThumbstick == 1)
                {
                    for (int x = 0; x < map.Events.Count; x++)
                    {
                        if (map.Events[x].Conditions.Contains((ButtonCondition)Buttons.LeftThumbstickDown) || map.Events[x].Conditions.Contains((ButtonCondition)Buttons.LeftThumbstickLeft) || map.Events[x].Conditions.Contains((ButtonCondition)Buttons.LeftThumbstickUp) || map.Events[x].Conditions.Contains((ButtonCondition)Buttons.LeftThumbstickRight))
                        {
                            removelist.Add(map.Events[x]);
                        }
                    }
                }
                else if (player.InputTiltToThumbstick == 2)
                {
                    for (int x = 0; x < map.Events.Count; x++)
                    {
                        if (map.Events[x].Conditions.Contains((ButtonCondition)Buttons.RightThumbstickDown) || map.Events[x].Conditions.Contains((ButtonCondition)Buttons.RightThumbstickLeft) || map.Events[x].Conditions.Contains((ButtonCondition)Buttons.RightThumbstickUp) || map.Events[x].Conditions.Contains((ButtonCondition)Buttons.RightThumbstickRight))
                        {
                            removelist.Add(map.Events[x]);
                        }
                    }
                }

                for (int i = 0; i < removelist.Count; i++)
                {
                    map.Remove(removelist[i]);
                }
            }
        }

        private static void TiltThumbstickControl(Player player)
        {
            // Steering applies only in a running, unpaused session with a live ship and a gamepad
            // assigned to the player.
            if (Global.Session == null || Global.Session.Paused || player.CurrentShipInSession == null)
            {
                return;
            }

            Ship ship = (Ship) player.CurrentShipInSession;

            if (ship.status != EntityStatus.alive)
            {
                return;
            }

            if (player.InputTiltToThumbstick == 0 || !player.InputPlayerIndex.HasValue)
            {
                return;
            }

            
            GamePadManager thumbsticks = dpad[player.InputPlayerIndex.Value];

            Vector2 current;

            float x, y;
            float angle;
            float intensity;

            if (player.InputTiltToThumbstick == 1)
            {
                current = thumbsticks.Current.LeftThumbStick;
            }
            else
            {
                current = thumbsticks.Current.RightThumbStick;
            }

            // With InputTiltReverse off, the two negations leave x = stick X and y = -stick Y.
            // Then atan2(x, y) - π/2 equals the stick's own angle. Stick right (1,0) gives
            // atan2(1,0) - π/2 = 0, and stick up (0,1) gives atan2(0,-1) - π/2 = π/2. Reverse mode
            // flips the direction, so stick right gives -π.
            x = -current.X;
            y = current.Y;

            if (!player.InputTiltReverse)
            {
                x = -x;
                y = -y;
            }

            angle = (float)(Math.Atan2(x, y) - MathHelper.PiOver2);

            intensity = current.Length();

            // The angle uses only direction. Length is used for the dead zone, and below 0.01 no
            // steering happens.
            if (intensity < THUMBSTICK_TILT_THRESHOLD)
            {
                return;
            }

            Components.WorldComponent wc = ship.World;

            // before and after are wrapped angular gaps between the ship's heading and the target.
            // The turn step scales with 2π·DeltaTime·intensity, so a half-tilted stick turns half
            // as fast.
            float before = MathHelper.WrapAngle(wc.World.Rotation.Z - MathHelper.WrapAngle(angle));

            GameplayHelp.ShipTurn(ship, !CalculationHelp.FindShortestDirection(angle, wc.World.Rotation.Z, (MathHelper.Pi * 2f) * Xel.DeltaTime * intensity), 4f);

            float after = MathHelper.WrapAngle(wc.World.Rotation.Z - MathHelper.WrapAngle(angle));

            // If the turn moved the heading further from the target, it stepped past it. The
            // rotation is snapped straight to the target to stop the ship swinging back and forth.
            if (Math.Abs(after) > Math.Abs(before))
            {
                wc.World.Rotation = new Vector3(0, 0, angle);
            }
        }

        private static void PerformActionWithMouse(Player player)
        {
            if (Global.Session == null || Global.Session.Paused || player.CurrentShipInSession == null)
            {
                return;
            }

            Ship ship = (Ship) player.CurrentShipInSession;

            if (ship.status != EntityStatus.alive)
            {
                return;
            }
            
            Vector2 point = new Vector2(dmouse.Current.X, dmouse.Current.Y);

            float thrust_intensity = 1f;

            if (AcceptMouseTurn)
            {
                // Scroll wheel zoom: each unit of delta changes zoom by -125, so a positive delta
                // zooms in, the same sign the zoomIn action uses.
                int scrollDelta = dmouse.Current.Scroll - dmouse.Previous.Scroll;

                if (scrollDelta != 0)
                {
                    Zoom.ManualZoomChange(scrollDelta * -125f, Global.Session);
                }

                // Mouse aiming sleeps once the cursor has been still for MOUSE_MOVE_FOR_TURN_TIME,
                // unless CombatMouseDisableSleep is set. The rotate actions can also put it to
                // sleep at once by resetting timeLastMove.
                if ((Global.Now - timeLastMove <= MOUSE_MOVE_FOR_TURN_TIME || Global.Settings.CombatMouseDisableSleep))
                {
                    
                    // Depth 0 unprojects the cursor onto the near plane, which sits 1 unit in
                    // front of a camera looking down from height CurrentCameraLocation.Z. Scaling
                    // by that height carries the point out to the z = 0 plane. Adding the camera's
                    // X and Y then gives world coordinates.
                    Vector3 vector_unproject = Global.Game.GraphicsDevice.Viewport.Unproject(new Vector3(point.X, point.Y, 0f), Matrix.CreatePerspectiveFieldOfView(Global.Camera.FieldOfView, Global.Game.GraphicsDevice.Viewport.AspectRatio, 1.0f, 10000.0f), Matrix.CreateLookAt(new Vector3(0, 0, Global.Session.CurrentCameraLocation.Z), Vector3.Zero, Vector3.Up), Matrix.Identity) * Global.Session.CurrentCameraLocation.Z;

                    float screen_x = vector_unproject.X + Global.Session.CurrentCameraLocation.X;
                    float screen_y = vector_unproject.Y + Global.Session.CurrentCameraLocation.Y;

                    if (ship.World != null)
                    {
                        Vector2 shipLocation = ship.World.Location.ToVector2();
                        // Y is negated relative to X so that atan2(X, Y) - π/2 below equals the
                        // ordinary angle from the ship to the cursor. This matches the thumbstick
                        // mapping: a cursor directly to the right gives 0.
                        double Y = shipLocation.Y - screen_y;
                        double X = screen_x - shipLocation.X;

                        // Touch layout: thrust depends on the squared distance of the touch from
                        // the viewport centre. For 800x480, min_edge = 240² = 57600 and the
                        // full-thrust limit is 0.8 × 57600 = 46080, about 215 px. Under 1000
                        // (about 32 px) gives 0, which means brake. At 100 px, 10000 / 46080 ≈
                        // 0.22. The ramp is linear in squared distance, not in pixels.
                        if (Global.Settings.UIAndroid)
                        {
                            int min_edge = Math.Min(Global.Game.GraphicsDevice.Viewport.Width, Global.Game.GraphicsDevice.Viewport.Height);

                            min_edge /= 2;

                            min_edge *= min_edge;

                            float dist = Vector2.DistanceSquared(point, new Vector2(Global.Game.GraphicsDevice.Viewport.Width / 2f, Global.Game.GraphicsDevice.Viewport.Height / 2f));

                            if (dist < 1000)
                            {
                                thrust_intensity = 0;
                            }
                            else if (dist > min_edge * 0.8f)
                            {
                                thrust_intensity = 1;
                            }
                            else
                            {
                                thrust_intensity = dist / (min_edge * 0.8f);
                            }
                        }

                        float angle = (float)(Math.Atan2(X, Y) - MathHelper.PiOver2);

                        float before = ship.World.World.Rotation.Z - MathHelper.WrapAngle(angle);

                        // With MOUSE_TURN_THRESHOLD at 0, any nonzero gap starts a turn. before is
                        // wrapped only after the turn, for the overshoot check.
                        if (Math.Abs(before) > MOUSE_TURN_THRESHOLD)
                        {
                            GameplayHelp.ShipTurn(ship, !CalculationHelp.FindShortestDirection(angle, ship.World.World.Rotation.Z, (MathHelper.Pi * 2f) * Xel.DeltaTime), 6f);
                        }

                        float after = ship.World.World.Rotation.Z - MathHelper.WrapAngle(angle);

                        after = MathHelper.WrapAngle(after);
                        before = MathHelper.WrapAngle(before);

                        // Overshoot guard as in TiltThumbstickControl, except here the snap goes
                        // through Orientation as a roll of angle.
                        if (Math.Abs(after) > Math.Abs(before))
                        {
                            ship.World.Orientation = Quaternion.CreateFromYawPitchRoll(0, 0, angle);
                        }
                    }
                }
            }

            // This runs even when AcceptMouseTurn is false. In that case thrust_intensity stays 1,
            // so a touch on the touch layout moves and boosts.
            if (AcceptMouseInput)
            {
                if (Global.Settings.UIAndroid)
                {
                    if (dmouse.Current.AnyPressed)
                    {
                        if (thrust_intensity == 0)
                        {
                            GameplayHelp.ShipBrake((Ship)player.CurrentShipInSession);
                        }
                        else if (thrust_intensity == 1)
                        {
                            GameplayHelp.ShipMove((Ship)player.CurrentShipInSession, true, thrust_intensity);
                            GameplayHelp.ShipBoost((Ship)player.CurrentShipInSession);
                        }
                        else
                        {
                            GameplayHelp.ShipMove((Ship)player.CurrentShipInSession, true, thrust_intensity);
                        }
                    }
                }
                else
                {
                    // Both buttons held is tested first so that it wins over the single-button
                    // cases and fires slot 3. Left, right and middle fire slots 0, 1 and 2, the
                    // same slot numbers as the fireWeapon1–4 actions.
                    if (dmouse.Current.Left && dmouse.Current.Right)
                    {
                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 3);
                    }
                    else if (dmouse.Current.Left)
                    {
                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 0);
                    }
                    else if (dmouse.Current.Right)
                    {
                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 1);
                    }
                    else if (dmouse.Current.Middle)
                    {
                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 2);
                    }
                }
            }
        }
        #endregion

        #region ActionMap
        static Dictionary<GameplayAction, Action<InputAction, Player, float>> DefaultActionMap()
        {
            // Assigns the static field as well as returning it. The ActionMap initializer then
            // stores the same dictionary again.
            ActionMap = new Dictionary<GameplayAction, Action<InputAction, Player, float>>();

            ActionMap.Add(GameplayAction.fireWeapon1, delegate(InputAction act, Player player, float intensity)
            {
                GameplayHelp.ActivateSlot((Ship) player.CurrentShipInSession, 0, act);
            });

            ActionMap.Add(GameplayAction.fireWeapon2, Action_FireWeapon2);

            ActionMap.Add(GameplayAction.fireWeapon3, delegate(InputAction act, Player player, float intensity)
            {
                GameplayHelp.ActivateSlot((Ship) player.CurrentShipInSession, 2, act);
            });

            ActionMap.Add(GameplayAction.fireWeapon4, Action_FirePower);

            ActionMap.Add(GameplayAction.rotateLeft, delegate(InputAction act, Player player, float intensity)
            {
                // When CombatHideMouseOnTurn is on for a mouse player, keyboard turning resets
                // timeLastMove so that mouse aiming sleeps and does not pull the ship back toward
                // the cursor. Left passes false to ShipTurn and right passes true, both at rate 3.
                if (Global.Settings.CombatHideMouseOnTurn && player.InputByMouse)
                {
                    timeLastMove = DateTime.MinValue;
                }
                
                GameplayHelp.ShipTurn((Ship) player.CurrentShipInSession, false, 3f, intensity);
            });

            ActionMap.Add(GameplayAction.rotateRight, Action_RotateRight);

            ActionMap.Add(GameplayAction.moveForward, Action_MoveForward);
            ActionMap.Add(GameplayAction.moveBackward, Action_MoveBackward);
            ActionMap.Add(GameplayAction.moveLeft, Action_StrafeLeft);
            ActionMap.Add(GameplayAction.moveRight, Action_StrafeRight);
            ActionMap.Add(GameplayAction.boost, Action_Boost);
            ActionMap.Add(GameplayAction.brake, Action_Brake);
            ActionMap.Add(GameplayAction.pause, PauseAction);
            ActionMap.Add(GameplayAction.showScores, ShowScoresAction);
            ActionMap.Add(GameplayAction.chat, ChatAction);
            ActionMap.Add(GameplayAction.zoomOut, Action_ZoomOut);
            ActionMap.Add(GameplayAction.zoomIn, delegate(InputAction act, Player player, float intensity)
            {
                // The negative of Action_ZoomOut. At 60 fps and intensity 1, each frame changes
                // zoom by (1/60) × 125 × 18 = 37.5.
                Zoom.ManualZoomChange((-Xel.DeltaTime * 125f) * 18f * intensity, Global.Session);
            });

            return ActionMap;
        }

        public static void ShowScoresAction(InputAction act, Player player, float intensity)
        {
            // Opens the results window only if a control matching the br.vc selector is not
            // already on the screen, so a repeated trigger does not stack windows.
            if (ControlSelector.Parse(br.vc(1083404812)).Get(Global.GUI.Screen) == null)
            {
                GUI.Screens.CombatScreen.CreateResultsWindow(Global.GUI.Screen, player);
                GUI.UIInput.SkipUIInput = true;
            }
        }

        public static void PauseAction(InputAction act, Player player, float intensity)
        {
            // One action toggles pause. If the pause window exists it is destroyed and the session
            // resumes. Otherwise, if not yet paused and the screen is a CombatScreen, the game
            // pauses and the menu is shown. If the session is paused but no window is found,
            // nothing happens.
            if (Global.Now - PAUSE_TIME_DIFFERENCE > timeLastPause)
            {
                Window win = ControlSelector.Parse(br.vc(1083404846)).Get(Global.GUI.Screen) as Window;

                if (win != null)
                {
                    win.Destroy();
                    Global.Session.Paused = false;

                    GUI.UIInput.SkipUIInput = true;
                }
                else if (!Global.Session.Paused)
                {
                    GUI.Screens.CombatScreen cs = Global.GUI.Screen as GUI.Screens.CombatScreen;

                    if (cs != null)
                    {
                        cs.PauseAndShowMenu();

                        GUI.UIInput.SkipUIInput = true;
                    }
                }
            }

            timeLastPause = Global.Now;
        }

        public static void ChatAction(InputAction act, Player player, float intensity)
        {
            if (Global.Now - CHAT_TIME_DIFFERENCE > timeLastChat)
            {
                TextBox text = ControlSelector.Parse(br.vc(1083405010)).Get(Global.GUI.Screen) as TextBox;

                Control container = ControlSelector.Parse(br.vc(1083404998)).Get(Global.GUI.Screen);

                // Chat opens only when both the text box and its container exist and the box is
                // still hidden. Focus, visibility and clearing the text happen in one delegate
                // passed to Global.Game.Invoker.
                if (text != null && container != null && !text.Visible)
                {
                    Global.Game.Invoker.Invoke(delegate ()
                    {
                        text.Focus();
                        text.Visible = true;
                        container.Visible = true;
                        text.Text = string.Empty;
                    });

                    GUI.UIInput.SkipUIInput = true;
                }
            }

            timeLastChat = Global.Now;
        }
        #endregion
        #region Default Inputs
        static InputMap[] DefaultInputMaps()
        {
            InputMap[] maps = new InputMap[11];
            maps[0] = InputMap.DefaultMapKey5();
            maps[1] = InputMap.DefaultMapKey();
            maps[2] = InputMap.DefaultMapKey2();
            maps[3] = InputMap.DefaultMapKey3();
            maps[4] = InputMap.DefaultMapKey4();
            maps[5] = InputMap.DefaultMapPad();
            maps[6] = InputMap.DefaultMapPad2();
            maps[7] = InputMap.DefaultMapPad3();
            maps[8] = new InputMap();
            return maps;
        }
        #endregion
        #region Assigning Keys
        public static void UpdateKeyAssignment()
        {
            // While assigning, the first key held this frame and the first button held on the
            // player-one pad are stored. Later frames overwrite them until the rebinding task
            // consumes and resets them. Pads other than player one are never read here.
            KeyManager key_mgr = Xel.Input.Keyboard;

            if (assigningKey)
            {
                Keys[] keys = key_mgr.Current.Keys;

                if (keys.Length > 0)
                {
                    keyMappingResponse = (int) keys[0];
                }

                Buttons[] buttons = dpad[PlayerIndex.One].Current.Buttons;

                if (buttons.Length > 0)
                {
                    buttonMappingResponse = (int) buttons[0];
                }
            }
        }

        public static void WaitForThenAssignKeyMappingAnswer(GameplayAction action, Player player, InputMap map, ToggleButton btn, Action<bool> onChange)
        {
            // Runs each update under a fixed updater key. A key answer takes priority over a
            // button answer.
            Action whiledo = delegate()
            {
                InputAction key_action = null;

                int response = keyMappingResponse;

                if (response > -1)
                {
                    key_action = InputAction.FromKeys(action, (Keys) response);
                }
                else
                {
                    response = buttonMappingResponse;
                    if (response > -1)
                    {
                        key_action = InputAction.FromButtons(action, (Buttons) response);
                    }
                }

                // The wait ends when an answer arrives or the toggle button is unchecked, which
                // acts as a cancel. The task removes itself and clears all three shared fields so
                // the next wait starts empty.
                if (key_action != null || !btn.IsChecked)
                {
                    Global.Game.Updater.Cancel(br.vc(1083404891));
                    keyMappingResponse = -1;
                    buttonMappingResponse = -1;
                    assigningKey = false;
                    btn.IsChecked = false;

                    if (key_action != null)
                    {

                        // Rebinding removes ac from all three of the player's maps, then removes
                        // every existing binding for action from the target map, so the action
                        // ends up with exactly this one input. onChange receives true only when
                        // the binding was taken from another action.
                        Action<InputAction, bool> assign = delegate(InputAction ac, bool removeToggle)
                        {
                            player.InputMap.Remove(ac);
                            player.InputMap2.Remove(ac);
                            player.InputMap3.Remove(ac);
                            map.RemoveAction(action);
                            map.Add(ac);

                            if (onChange != null)
                            {
                                onChange(removeToggle);
                            }
                        };

                        InputMap combined = player.CombinedInputMap;
                        // The yes/no dialog appears only when the input is already bound to a
                        // different action. If it is bound to this same action, or unbound, it is
                        // assigned straight away. Declining the dialog leaves every map unchanged.
                        if (combined.Contains(key_action) && !combined.GetEventsByAction(action).Contains(key_action))
                        {
                            DialogWindow d = DialogWindow.YesNo(Global.GUI.Screen, br.vc(1083404871), string.Format(br.vc(1083404907), key_action, action.ToFriendlyString()), 500, 500);

                            d.Events.OnDialogResponse += delegate (Control win)
                            {
                                if (d.ResponseBool)
                                {
                                    assign(key_action, true);
                                }
                            };
                        }
                        else
                        {
                            assign(key_action, false);
                        }
                    }
                }
            };

            // State is reset and any previous wait under the same key is cancelled before the new
            // task is added. Without this, an answer left over from an earlier wait would complete
            // this one at once, or two waits would compete for the same answer.
            assigningKey = true;
            keyMappingResponse = -1;
            buttonMappingResponse = -1;
            Global.Game.Updater.Cancel(br.vc(1083404891));
            Global.Game.Updater.Add(br.vc(1083404891), whiledo);
        }
        #endregion
        static void Action_FireWeapon2(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ActivateSlot((Ship) player.CurrentShipInSession, 1, act);
        }

        /// <summary>
        /// fireWeapon4 fires slot 3, the same slot that holding both mouse buttons fires.
        /// </summary>
        static void Action_FirePower(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ActivateSlot((Ship) player.CurrentShipInSession, 3, act);
        }

        static void Action_RotateRight(InputAction act, Player player, float intensity)
        {
            if (Global.Settings.CombatHideMouseOnTurn && player.InputByMouse)
            {
                timeLastMove = DateTime.MinValue;
            }
            
            GameplayHelp.ShipTurn((Ship) player.CurrentShipInSession, true, 3f, intensity);
        }

        static void Action_MoveForward(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ShipMove((Ship) player.CurrentShipInSession, true, intensity);
        }

        static void Action_MoveBackward(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ShipMove((Ship) player.CurrentShipInSession, false, intensity);
        }

        static void Action_StrafeLeft(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ShipStrafe((Ship) player.CurrentShipInSession, true, intensity);
        }

        static void Action_StrafeRight(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ShipStrafe((Ship) player.CurrentShipInSession, false, intensity);
        }

        static void Action_Boost(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ShipBoost((Ship) player.CurrentShipInSession);
        }

        static void Action_Brake(InputAction act, Player player, float intensity)
        {
            GameplayHelp.ShipBrake((Ship) player.CurrentShipInSession);
        }

        static void Action_ZoomOut(InputAction act, Player player, float intensity)
        {
            // Positive per-frame zoom change scaled by DeltaTime and intensity. For example, at 60
            // fps and half intensity, (1/60) × 125 × 18 × 0.5 = 18.75.
            Zoom.ManualZoomChange(Xel.DeltaTime * 125f * 18f * intensity, Global.Session);
        }
    }
}
