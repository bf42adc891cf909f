/*
 * Turns incoming network messages, each an array of string fields, into changes to the game
 * session, its entities and the GUI. Each handler parses its fields on the calling thread and
 * queues the work that touches Global.Session, entities or screens through
 * Global.Game.Invoker.Invoke. Level setup runs as a chain: ReceiveLevelSelect picks a level from
 * the menu, the cache or a server request; ReceiveLevelSend passes the downloaded level to
 * LoadCachedLevel; ReceiveLevelOptions applies the rules once a level is set; ReceiveGameStarting
 * checks the level hash and starts the match. Several handlers block the calling thread on reset
 * events or timed polls while queued work runs. Entity update and teleport handlers drop stale
 * packets by comparing a per-entity sequence counter, and entity payloads go through
 * DecodeCompressed, which reads a flag field followed by a payload field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using PlazSharp.Serialization;
using PlazSharp.Network.Helpers;
using Yargis.Components;
using Yargis.GUI;
using Yargis.GUI.Screens;

namespace Yargis.Network
{
    /// <summary>
    /// Handlers read their fields from index 1 upward and never read index 0; the chat overload
    /// taking an array is the exception and passes the whole array on. Guid.Parse, long.Parse,
    /// int.Parse and Enum.Parse throw on malformed fields before any work is queued.
    /// </summary>
    public static class ReceiveNetworkGame
    {
        /// <summary>
        /// Reads two fields: msg[start] is a flag and msg[start + 1] is the payload. Flag "1" means
        /// the payload is base64 of compressed UTF-8 JSON, and flag "0" means plain JSON. Any other
        /// number throws InvalidOperationException, and a non-numeric flag makes int.Parse throw.
        /// For example, ReceiveLevelSend passes start 2, so msg[2] is the flag and msg[3] is the
        /// data.
        /// </summary>
        public static T DecodeCompressed<T>(string[] msg, int start)
        {
            int compressedFlag = int.Parse(msg[start]);

            T targetVariable = default(T);

            if (compressedFlag == 1)
            {
                // The order is fixed: undo base64, then decompress, then decode UTF-8, and only
                // then parse the JSON.
                byte[] compressedBinary = Convert.FromBase64String(msg[start + 1]);
                byte[] decompressedBytes = Compression.Decompress(compressedBinary);
                string decodedData = Encoding.UTF8.GetString(decompressedBytes);

                targetVariable = JSON.Deserialize<T>(decodedData);
            }
            else if (compressedFlag == 0)
            {
                targetVariable = JSON.Deserialize<T>(msg[start + 1]);
            }
            else
            {
                throw new InvalidOperationException("Invalid compressedFlag received");
            }

            return targetVariable;
        }

        /// <summary>
        /// The session is checked inside the queued action rather than here, because it can end
        /// between receipt and the moment the invoker runs the action; the message is dropped if
        /// there is no session by then.
        /// </summary>
        public static void ReceiveChatMessage(string msg)
        {
            Global.Game.Invoker.Invoke(() => {
                if (Global.Session != null)
                {
                    Global.Session.AddMessage(new ReceivedChatMessage(msg));
                }
            });
        }

        public static void ReceiveChatMessage(string[] msg)
        {
            Global.Game.Invoker.Invoke(() => {
                if (Global.Session != null)
                {
                    Global.Session.AddMessage(new ReceivedChatMessage(msg));
                }
            });
        }

        /// <summary>
        /// msg[1] is the text and msg[2] is the duration in ticks; for example, 30000000 ticks is 3
        /// seconds. An optional msg[3] names a CenterTextLocation member. Enum.Parse is
        /// case-sensitive here and throws on an unknown name.
        /// </summary>
        public static void ReceiveDrawTimedCenterText(string[] msg)
        {
            CenterTextLocation location = CenterTextLocation.Default;

            // A location is only parsed when the message has at least four fields; otherwise
            // Default is kept.
            if (msg.Length > 3)
            {
                location = (CenterTextLocation)Enum.Parse(typeof(CenterTextLocation), msg[3]);
            }

            string text = msg[1];
            TimeSpan length = TimeSpan.FromTicks(long.Parse(msg[2]));

            Global.Game.Invoker.Invoke(() => Global.Game.CenterText.SetText(text, length, location));
        }

        /// <summary>
        /// Runs only while the setup screen is shown. It tries three sources in order: an item
        /// already in the battle-type menu, then the local multiplayer level cache, then a download
        /// request to the server. Each later step runs only if the earlier ones did not succeed.
        /// </summary>
        public static void ReceiveLevelSelect(string[] msg)
        {
            // Set the level wanted, check for completion
            if (Global.GUI.Screen is GameSetupScreen)
            {
                // msg[1] holds a LoadableFile as JSON, and the result is held as a LoadableLevel
                // for matching against menu items.
                LoadableLevel level = JSON.Deserialize<LoadableFile>(msg[1]);
                bool levelSelectSuccess = false;
                // This event is set only by the queued action, and only when a matching menu item
                // is clicked. It carries that result back to this thread.
                AutoResetEvent levelSelectSuccessEvent = new AutoResetEvent(false);
                Global.Game.Invoker.Invoke(() =>
                {
                    // The screen is checked again because it may have changed before the invoker
                    // ran this action.
                    if (Global.GUI.Screen is GameSetupScreen)
                    {
                        DropDownMenu leveldd = ControlSelector.Parse(Language.GUIStyle.MNU_BATTLE_TYPE).Get(Global.GUI.Screen) as DropDownMenu;

                        leveldd.Menu.DeselectAll();
                        // The session level is cleared before matching, so a level from an earlier
                        // selection does not stay if no item matches.
                        Global.Session.Level = null;
                        foreach (Control control in leveldd.Items)
                        {
                            LoadableLevel lvl = control.Style.GetAs<LoadableLevel>(Language.GUIStyle.LOADABLE_LEVEL);
                            if (lvl.Equals(level))
                            {
                                // Raises the same left-click handlers a user click would, then
                                // selects the item.
                                control.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, control);
                                control.Select();
                                levelSelectSuccessEvent.Set();
                                break;
                            }
                        }
                    }
                });

                // If the invoker does not report completion within Wait(10000), the screen is
                // replaced with an error and no other source is tried.
                if (!Global.Game.Invoker.Wait(10000))
                {
                    Global.Game.GUI.Screen = new ErrorScreen("Unable to select level.");
                    return; // we could not select a level!
                }

                // Check for level update
                if (levelSelectSuccessEvent.WaitOne(100))
                {
                    WaitForMasterLevelOptions();
                    levelSelectSuccess = true;
                }

                // Find cached level
                {
                    // The cache is consulted only when the menu held no match. FindCachedLevel can
                    // replace level by ref, and the replaced instance is the one whose GetData
                    // feeds LoadCachedLevel.
                    if (!levelSelectSuccess && Global.Game.MultiplayerLevelList.FindCachedLevel(ref level))
                    {
                        LoadCachedLevel(level, level.GetData());
                        levelSelectSuccess = true;
                    }
                }

                // Request a level
                if (!levelSelectSuccess)
                {
                    // After the request is sent, the setup screen is locked while the level
                    // downloads. The ready toggle and start button are removed, and a wait dialog
                    // is shown that LoadCachedLevel later destroys by its name.
                    TransmitNetworkGame.SendLevelRequest(level);
                    Global.Game.Invoker.Invoke(() =>
                    {
                        if (Global.GUI.Screen is GameSetupScreen)
                        {
                            var box = ControlSelector.Parse("GameSetupScreen" + Control.Interchange + "ReadyToggle").Get(Global.GUI.Screen);
                            if (box != null)
                            {
                                box.Destroy();
                            } 
                            box = ControlSelector.Parse("GameSetupScreen" + Control.Interchange + "StartGameButton").Get(Global.GUI.Screen);
                            if (box != null)
                            {
                                box.Destroy();
                            }

                            // The name LevelDownloadWait is the key LoadCachedLevel uses to find
                            // and remove this dialog once the level arrives.
                            DialogWindow dw = DialogWindow.Alert(Global.GUI.Screen, "Downloading Level", "Downloading required level from server...", 400, 150);
                            dw.Name = "LevelDownloadWait";
                            // Removing the button area and clearing the exit button's default
                            // handler leaves no way to dismiss the dialog. Its exit button instead
                            // asks whether to leave the server, and a yes answer goes to the main
                            // menu.
                            dw.ButtonArea.Destroy();
                            dw.ExitButton.Events.Clear("ControlEvent_Left_Up");
                            dw.ExitButton.Events.OnLeftClick += new ControlEventHandler((Control c) =>
                            {
                                DialogWindow d = DialogWindow.YesNo(Global.GUI.Screen, "Really leave server?", "Are you sure you wish to disconnect from the server?", 400, 300);
                                d.Name = "LeaveServerWarning";
                                d.Events.OnDialogResponse += new ControlEventHandler((Control c2) =>
                                {
                                    if (d.ResponseBool)
                                    {
                                        Global.Game.GUI.Screen = new MainMenu();
                                    }
                                });
                            });
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Polls up to 100 times. Each pass queues a check of the current screen's LEVEL_LOADED
        /// style flag, waits up to 200 ms for that check to signal, and otherwise sleeps 100 ms.
        /// That makes about 100 × (200 + 100) ms, or 30 seconds, before the error screen is shown.
        /// It returns with no other effect as soon as the flag is seen.
        /// </summary>
        private static void WaitForMasterLevelOptions()
        {
            AutoResetEvent gotOpts = new AutoResetEvent(false);
            for (int i = 0; i < 100; i++)
            {
                Global.Game.Invoker.Invoke(() =>
                {
                    // The current screen is cast to Control to read its style, whatever screen it
                    // is at the moment the action runs.
                    if (((Control)Global.GUI.Screen).Style.GetAs<bool>(Language.GUIStyle.LEVEL_LOADED))
                    {
                        gotOpts.Set();
                    }
                });
                // An AutoResetEvent stays set until a wait consumes it, so a check that signals
                // after its own 200 ms window is still seen by the next pass.
                if (gotOpts.WaitOne(200))
                {
                    return;
                }
                else
                {
                    Thread.Sleep(100);
                }
            }

            Global.Game.GUI.Screen = new ErrorScreen("Timed out waiting for server response.");
        }

        /// <summary>
        /// Clients receive the rules as JSON in msg[1]; they are applied only while the setup
        /// screen is shown.
        /// </summary>
        public static void ReceiveLevelOptions(string[] msg)
        {
            // note: only applies to clients
            if (Global.GUI.Screen is GameSetupScreen)
            {
                GameRules rules = JSON.Deserialize<GameRules>(msg[1]);
                ReceiveLevelOptionsReal(rules);
            }
        }

        /// <summary>
        /// Cancels any pending "MaintainLevelOptions" task before adding a new one, so only the
        /// most recently received rules are applied. The task cancels itself once the session is
        /// gone, or once a level is set after the rules are handled. If the screen is no longer the
        /// setup screen at that point, the rules are dropped. ReceiveGoToMultiplayer also calls
        /// this directly.
        /// </summary>
        public static void ReceiveLevelOptionsReal(GameRules newRules)
        {
            Global.Game.Updater.Cancel("MaintainLevelOptions");
            Global.Game.Updater.Add("MaintainLevelOptions", () =>
            {
                if (Global.Session == null) {
                    Global.Game.Updater.Cancel("MaintainLevelOptions");
                }
                else {
                    if (Global.Session.Level != null)
                    {
                        GameSetupScreen setup = Global.GUI.Screen as GameSetupScreen;
                        if (setup != null)
                        {
                            // The received rules are pushed into the setup controls first, and
                            // then the controls are read back into the rules.
                            setup.SetControlsWithGameRules(newRules);
                            setup.SetGameRulesWithControls();
                        }

                        Global.Game.Updater.Cancel("MaintainLevelOptions");
                    }
                }
            });
        }

        /// <summary>
        /// msg[1] is the level descriptor as JSON, and msg[2] and msg[3] carry the level data
        /// through DecodeCompressed.
        /// </summary>
        public static void ReceiveLevelSend(string[] msg)
        {
            // Yes, ok, get level, select it, check for completion
            if (Global.GUI.Screen is GameSetupScreen)
            {
                LoadableLevel newLevel = JSON.Deserialize<LoadableFile>(msg[1]);
                string levelData = DecodeCompressed<string>(msg, 2);

                LoadCachedLevel(newLevel, levelData);
            }
        }
        
        /// <summary>
        /// Queues installation of the level data, then blocks the calling thread in
        /// WaitForMasterLevelOptions. ReceiveLevel checks the data, returns false on bad data, and
        /// can replace newLevel by ref. On success the menu is reset, the client menu, start button
        /// and download dialog are removed, and a new menu item is added and clicked. On failure an
        /// error screen is shown.
        /// </summary>
        public static void LoadCachedLevel(LoadableLevel newLevel, string levelData)
        {
            Global.Game.Invoker.Invoke(() =>
            {
                if (Global.Game.MultiplayerLevelList.ReceiveLevel(ref newLevel, levelData))
                {
                    DropDownMenu leveldd = ControlSelector.Parse(Language.GUIStyle.MNU_BATTLE_TYPE).Get(Global.GUI.Screen) as DropDownMenu;
                    leveldd.Menu.DeselectAll();

                    var gss = Global.GUI.Screen as GameSetupScreen;

                    var box = ControlSelector.Parse("GameSetupScreen" + Control.Interchange + "ClientMenu").Get(Global.GUI.Screen);
                    if (box != null)
                    {
                        box.Destroy();
                    }
                    box = ControlSelector.Parse("GameSetupScreen" + Control.Interchange + "StartGameButton").Get(Global.GUI.Screen);
                    if (box != null)
                    {
                        box.Destroy();
                    }
                    // The wait dialog exists only when the level had to be downloaded, so the
                    // null-conditional skips it on the cache path.
                    ControlSelector.Parse("GameSetupScreen" + Control.Interchange + "LevelDownloadWait").Get(Global.GUI.Screen)?.Destroy();

                    var newLevelControl = gss.AddLevelSelectItem(newLevel, leveldd);

                    newLevelControl.Events.Invoke(Language.GUIEvent.ON_LEFT_CLICK, newLevelControl);
                    newLevelControl.Select();
                }
                else
                {
                    Global.Game.GUI.Screen = new ErrorScreen("Selected multiplayer map data incorrect");
                }
            });
            WaitForMasterLevelOptions();
        }

        /// <summary>
        /// msg[1] is an optional level hash and msg[2] is optional override rules as JSON. While on
        /// the setup screen, it polls up to 100 times, waiting 100 ms each time, or about 10
        /// seconds, for a session level to appear. It then checks the level and the hash in a
        /// queued action before starting.
        /// </summary>
        public static void ReceiveGameStarting(string[] msg)
        {
            string hash = null;
            if (msg.Length > 1)
            {
                hash = msg[1];
            }
            GameRules overrideRules = null;
            if (msg.Length > 2)
            {
                overrideRules = JSON.Deserialize<GameRules>(msg[2]);
            }

            if (Global.GUI.Screen is GameSetupScreen)
            {
                ManualResetEvent isAvailable = new ManualResetEvent(false);
                for (int i = 100; i > 0; i--)
                {
                    Global.Game.Invoker.Invoke(() =>
                    {
                        if (Global.Session.Level != null)
                        {
                            isAvailable.Set();
                        }
                    });
                    if (isAvailable.WaitOne(100))
                    {
                        // Setting i to 0 lets the decrement take it to -1, which fails the i > 0
                        // test and ends the loop.
                        i = 0; // exit loop
                    }
                }
            }

            Global.Game.Invoker.Invoke(() => {
                if (Global.GUI.Screen is GameSetupScreen)
                {
                    // && binds tighter than ||, so the hash is compared only when one was sent.
                    // With no hash, only the two null checks decide. With a hash, the match is
                    // rejected if it differs from the loaded level's SHASum.
                    if (Global.Session.Level == null || Global.Session.LoadedLevel == null || hash != null && hash != Global.Session.LoadedLevel.SHASum)
                    {
                        Global.GUI.Screen = new ErrorScreen("Loaded multiplayer map not same as server's");
                        return; // bad level chosen. At this point, get lost.
                    }
                    else
                    {
                        // Re-add rules from the server
                        if (overrideRules != null)
                        {
                            // A new GameRules is built from the server's rules, which replace the
                            // level's own before the session starts.
                            Global.Session.Level.Rules = new GameRules(overrideRules);
                        }

                        // trigger game start
                        Global.Session.StartSession();
                        Global.GUI.Screen = new CombatScreen();
                    }
                }
            });
        }
        
        /// <summary>
        /// Returns everyone to the setup screen after a match. It remembers the current level and
        /// rules, deactivates the session and swaps the screen. It then replays the level selection
        /// and rules through the same handlers used for server messages.
        /// </summary>
        public static void ReceiveGoToMultiplayer(string[] msg)
        {
            GameRules rules = null;
            LoadableLevel level = null;
            if (Global.Session.Level != null)
            {
                // The level to reselect is taken from LoadedLevel, while the rules come from
                // Level.Rules.
                level = Global.Session.LoadedLevel;
                rules = Global.Session.Level.Rules;
            }
            Global.Session.IsActive = false;
            Global.Game.Invoker.Invoke(() => Global.Game.GUI.Screen = new GameSetupScreen(false));
            // Wait for screen to load
            while (!(Global.Game.GUI.Screen is GameSetupScreen))
            {
                Thread.Sleep(10);
            }
            if (level != null)
            {
                // Select level and rules
                string[] levelmessage = new string[2];
                // ReceiveLevelSelect reads only msg[1], so a two-element array with index 0 left
                // null is enough to drive it.
                levelmessage[1] = JSON.Serialize(level, false);
                ReceiveLevelSelect(levelmessage);
                ReceiveLevelOptionsReal(rules);
            }
        }

        /// <summary>
        /// msg[1] is the player ID, msg[2] the team and msg[3] a PlayerType name matched ignoring
        /// case. If that name does not parse, the whole message is dropped, including the team
        /// change. An unknown player ID is ignored.
        /// </summary>
        public static void ReceivePlayerOptions(string[] msg)
        {
            Guid targetId = Guid.Parse(msg[1]);
            long targetTeam = Int64.Parse(msg[2]);
            PlayerType targetState;

            if (Enum.TryParse(msg[3], true, out targetState))
            {
                Global.Game.Invoker.Invoke(() => {
                    var target = Global.Session.Players.GetPlayerByID(targetId);
                    if (target != null)
                    {
                        target.Team = targetTeam;
                        target.PlayerType = targetState;
                    }
                });
            }
        }

        /// <summary>
        /// msg[2] is a sequence number, msg[3] the entity ID and msg[4] a JSON map from component
        /// key to that component's payload. An update is applied only when its sequence is strictly
        /// greater than the entity's IsolatedNetQueueCount. For example, with a count of 5,
        /// sequence 6 is applied and the count becomes 6, while a later 6 or 4 is counted as
        /// expired or dropped and discarded.
        /// </summary>
        public static void ReceiveEntityUpdate(string[] msg)
        {
            long sequence = long.Parse(msg[2]);
            Guid EntityID = Guid.Parse(msg[3]);
            Dictionary<string, string> componentPayloads = JSON.Deserialize<Dictionary<string, string>>(msg[4]);

            Global.Game.Invoker.Invoke(() => {
                if (Global.Session != null)
                {
                    Entity entity = Global.Session.Objects[EntityID];
                    if (entity != null)
                    {
                        if (entity.IsolatedNetQueueCount < sequence)
                        {
                            entity.IsolatedNetQueueCount = sequence;
                        }
                        else
                        {
                            // A client counts the stale packet as expired and stops here; a server
                            // counts it as dropped.
                            if (Global.Network.IsClient)
                            {
                                Global.Network.Client.UdpMessagesExpired++;
                                return;
                            }
                            if (Global.Network.IsServer)
                            {
                                Global.Network.Server.DroppedSerialPackets++;
                            }
                            // packet is out of order!!!!
                            return;
                        }
                        // Each payload goes to the component registered under its key. Keys with
                        // no matching INetworkAbsoluteComponent are skipped.
                        foreach (var kvp in componentPayloads)
                        {
                            INetworkAbsoluteComponent comp
                                = entity.GetComp<INetworkAbsoluteComponent>(kvp.Key);

                            if (comp != null)
                            {
                                comp.SetNetAbsolute(kvp.Value);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Uses the same sequence rule as entity updates, except that a sequence of 0 or less
        /// bypasses the staleness check. For example, with a count of 7, sequence 0 still teleports
        /// the entity and leaves the count at 7. msg[4] is the packed world location passed to the
        /// entity's WorldComponent.
        /// </summary>
        public static void ReceiveEntityTeleport(string[] msg)
        {
            long sequence = long.Parse(msg[2]);
            Guid EntityID = Guid.Parse(msg[3]);
            Info3D worldLocation = Info3D.FromNetworkPackedString(msg[4]);

            Global.Game.Invoker.Invoke(() => {
                if (Global.Session != null)
                {
                    Entity entity = Global.Session.Objects[EntityID];
                    if (entity != null)
                    {
                        if (entity.IsolatedNetQueueCount < sequence)
                        {
                            entity.IsolatedNetQueueCount = sequence;
                        }
                        else if (sequence > 0)
                        {
                            if (Global.Network.IsClient)
                            {
                                Global.Network.Client.UdpMessagesExpired++;
                                return;
                            }
                            if (Global.Network.IsServer)
                            {
                                Global.Network.Server.DroppedSerialPackets++;
                            }
                            // packet is out of order!!!!
                            return;
                        }

                        WorldComponent comp
                            = entity.GetComp<WorldComponent>();

                        if (comp != null)
                        {
                            comp.SetNetTeleport(worldLocation);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// msg[1] is the player ID, and msg[2] and msg[3] carry the ship entity. Only players whose
        /// Location is Network are handled, and the ship is decoded inside the queued action.
        /// </summary>
        public static void ReceivePlayerSpawn(string[] msg)
        {
            Guid playerID = Guid.Parse(msg[1]);
            Global.Game.Invoker.Invoke(() => {
                var targetPlayer = Global.Session.Players.GetPlayerByID(playerID);
                if (targetPlayer != null && targetPlayer.Location == NetLocation.Network)
                {
                    var ship = DecodeCompressed<Entity> (msg, 2);

                    // The same three steps run on every entity received from the network in this
                    // class: the OnDeserialize hook, instance preparation, and marking it as
                    // network-owned.
                    ship.OnDeserialize();
                    ship.PrepareInstanceAfterDeserialize();
                    ship.NetLocation = NetLocation.Network;

                    // The previous ship is destroyed only if it is still alive and still in the
                    // session's objects, so a ship that is already gone is not destroyed twice.
                    if (targetPlayer.CurrentShipInSession != null && targetPlayer.CurrentShipInSession.status == EntityStatus.alive && Global.Session.Objects.Contains(targetPlayer.CurrentShipInSession))
                    {
                        targetPlayer.CurrentShipInSession.Destroy();
                    }

                    targetPlayer.CurrentShipInSession = ship;
                    ship.Owner = targetPlayer;

                    LuaPlayerSpawn.Respawn(targetPlayer, ship);
                }
            });
        }

		/// <summary>
		/// msg[1] is the fire time in ticks, msg[2] the shooter ID, msg[3] the packed fire
		/// location, msg[4] and msg[5] the compressed weapon entity, and msg[6] an interpolation
		/// ratio. The weapon is decoded on the calling thread. It is added to the session even when
		/// the shooter is unknown, but the visual spawn adjustment needs a known shooter.
		/// </summary>
		public static void ReceiveWeaponFire(string[] msg)
		{
            DateTime fireTime = new DateTime(Int64.Parse(msg[1]));
            TimeSpan fireTimeSpan = Global.Now - fireTime;
            Guid shooterID = Guid.Parse(msg[2]);
            Info3D fireLocation = Info3D.FromNetworkPackedString(msg[3]);
            Entity weapon = DecodeCompressed<Entity>(msg, 4);
            // The invariant culture is used so that a value such as "0.5" parses the same on every
            // locale.
            float tRatio = float.Parse(msg[6], System.Globalization.NumberFormatInfo.InvariantInfo);

            Global.Game.Invoker.Invoke(() => {
                if (Global.Session == null)
                {
                    return;
                }
                Entity shooter = Global.Session.Objects[shooterID];
                weapon.OnDeserialize();
                weapon.PrepareInstanceAfterDeserialize();
                weapon.NetLocation = NetLocation.Network;

                if (shooter != null)
                {
                    weapon.Owner = shooter.Owner;
                }
                else
                {
                    // With no known shooter, the owner comes from the weapon's own OwnerID; an
                    // empty ID leaves the owner unset.
                    if (weapon.OwnerID != Guid.Empty)
                    {
                        weapon.Owner = Global.Session.Players.GetPlayerByID(weapon.OwnerID);
                    }
                }

                Info3D shooterLocation = fireLocation;

                if (shooter != null)
                {
                    // The shooter is first moved to the fire location using tRatio. Its resulting
                    // world position is then the starting point of the weapon's smoothing.
                    shooter.GetComp<WorldComponent>()
                        .SetNetAbsolute(fireLocation, tRatio);

                    shooterLocation = shooter.GetComp<WorldComponent>().World;

                    // adjust weapon spawn point
                    WorldComponent worldComp = weapon.GetComp<WorldComponent>();
                    // A weapon entity without a WorldComponent gets one, added and initialized, so
                    // that the smoother has a component to drive.
                    if (worldComp == null)
                    {
                        worldComp = new WorldComponent();
                        weapon.Components.Add(worldComp);
                        worldComp.Initialize(weapon);
                    }

                    WeaponFireSetupVisually(weapon, worldComp, shooterLocation, fireLocation);
                }

                Global.Session.Objects.Add(weapon);
            });
		}

        /// <summary>
        /// Unlike ReceiveWeaponFire, no entity is shipped. msg[4] names a weapon mounted on the
        /// shooter, found by a deep search of the shooter's objects, and msg[5] is the ID the fired
        /// entity must take. The local weapon's IWeaponFire2 component creates the fired entity.
        /// Nothing happens when the shooter, the weapon or that component is missing.
        /// </summary>
        public static void ReceiveWeaponFire2(string[] msg)
        {
            DateTime fireTime = new DateTime(Int64.Parse(msg[1]));
            TimeSpan fireTimeSpan = Global.Now - fireTime;
            Guid shooterID = Guid.Parse(msg[2]);
            Info3D fireLocation = Info3D.FromNetworkPackedString(msg[3]);
            Guid weaponID = Guid.Parse(msg[4]);
            Guid fireID = Guid.Parse(msg[5]);
            float tRatio = float.Parse(msg[6], System.Globalization.NumberFormatInfo.InvariantInfo);

            Global.Game.Invoker.Invoke(() => {
                if (Global.Session == null)
                {
                    return;
                }
                Entity shooter = Global.Session.Objects[shooterID];

                if (shooter != null)
                {
                    shooter.GetComp<WorldComponent>()
                        .SetNetAbsolute(fireLocation, tRatio);

                    Entity weaponInstance = shooter.Objects.DeepGet(weaponID);
                    if (weaponInstance != null)
                    {
                        Entity fired = null;

                        IWeaponFire2 fireComp = weaponInstance.GetComp<IWeaponFire2>();
                        if (fireComp != null)
                        {
                            fired = fireComp.NetWeaponFire2(shooter);
                        }

                        if (fired != null)
                        {
                            fired.Owner = shooter.Owner;
                            // The fired entity takes the sender's fireID, so later messages about
                            // it refer to the same ID on every machine.
                            fired.ID = fireID;
                            fired.NetLocation = NetLocation.Network;

                            Info3D shooterLocation = shooter.GetComp<WorldComponent>().World;

                            // adjust weapon spawn point
                            WorldComponent worldComp = fired.GetComp<WorldComponent>();
                            if (worldComp == null)
                            {
                                worldComp = new WorldComponent();
                                fired.Components.Add(worldComp);
                                worldComp.Initialize(fired);
                            }

                            WeaponFireSetupVisually(fired, worldComp, shooterLocation, fireLocation);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Starts the fired entity's smoother at the shooter's position and then gives the fire
        /// location as the target. The smoothing time is ShipSyncDelayMs times
        /// SmoothClientObjsCoeff; for example, 100 and 2 give 200. The smoother is installed first,
        /// so it is already in place when SetNetAbsolute receives the fire location.
        /// </summary>
        private static void WeaponFireSetupVisually(Entity weapon, WorldComponent worldComp, Info3D shooterLocation, Info3D fireLocation)
        {
            // adjust weapon spawn point
            NetSmoother smooth;
            smooth = new NetSmoother(shooterLocation);
            smooth.smoothTimeMs = Global.Network.ShipSyncDelayMs * Global.Network.SmoothClientObjsCoeff;
            smooth.preserveMode = true;
            smooth.preserveModeType = RateType.Radial_Deg;
            worldComp.smoother = smooth;
            worldComp.SetNetAbsolute(fireLocation, 0);
        }

        /// <summary>
        /// msg[1] is the player to award, msg[2] the sender's client ID and msg[3] the Reward as
        /// JSON. An award whose sender is this machine's own client is ignored.
        /// </summary>
        public static void ReceiveAwardPlayer(string[] msg)
        {
            Guid playerID = Guid.Parse(msg[1]);
            Guid senderID = Guid.Parse(msg[2]);
            Reward award = JSON.Deserialize<Reward>(msg[3]);

            // don't send to self if host?
            if (senderID == Global.Network.Client.ClientID) return;

            Global.Game.Invoker.Invoke(() => {
                Player player = Global.Session.Players.GetPlayerByID(playerID);
                if (player != null)
                {
                    player.Award(award, true);
                }
            });
        }

        /// <summary>
        /// Reads msg[1], msg[4] and msg[5]; fields 2 and 3 are not read here.
        /// </summary>
        public static void ReceiveScoreboardUpdate(string[] msg)
        {
            Guid playerID = Guid.Parse(msg[1]);
            Reward currentRewards = JSON.Deserialize<Reward>(msg[4]);
            float netPing = float.Parse(msg[5], System.Globalization.NumberFormatInfo.InvariantInfo);

            Global.Game.Invoker.Invoke(() => {
                var player = Global.Session.Players.GetPlayerByID(playerID);
                if (player != null)
                {
                    // Money and XP only ever rise from these updates. With local money at 50, a
                    // received 40 leaves 50, while a received 70 sets 70. The ping is always taken
                    // as received.
                    if (player.TempRewards.money < currentRewards.money)
                    {
                        player.TempRewards.money = currentRewards.money;
                    }
                    if (player.TempRewards.xp < currentRewards.xp)
                    {
                        player.TempRewards.xp = currentRewards.xp;
                    }

                    player.NetPing = netPing;
                }
            });
        }

        /// <summary>
        /// msg[1] is the sender ID, msg[2] a time in ticks, and msg[3] and msg[4] the entity. The
        /// entity is decoded before the sender check, so a malformed payload throws even when the
        /// message would be dropped.
        /// </summary>
        public static void ReceiveNewEntity(string[] msg)
        {
            Guid SenderID = Guid.Parse(msg[1]);
            DateTime dt = new DateTime(Int64.Parse(msg[2]));
            Entity spawned = DecodeCompressed<Entity>(msg, 3);
            
            if (SenderID == Guid.Empty && Global.Network.IsServer)
            {
                // drop entity from server superuser, because that's bad.
                return;
            }

            Global.Game.Invoker.Invoke(() => {
                if (Global.Session == null)
                {
                    return;
                }
                spawned.OnDeserialize();
                spawned.PrepareInstanceAfterDeserialize();
                spawned.NetLocation = NetLocation.Network;
                // The deserialized entity's owner is relinked against the session's player list
                // before the entity joins the session.
                spawned.RelinkOwner(Global.Session.Players);
                Global.Session.Objects.Add(spawned);
            });
        }

        /// <summary>
        /// msg[1] is the target entity, msg[2] the effector entity, msg[3] the effector's owning
        /// player, msg[4] the component key and msg[5] the new value. msg[3] is parsed only when no
        /// effector entity is found.
        /// </summary>
        public static void ReceiveComponentChange(string[] msg)
        {
            Guid EntityID = Guid.Parse(msg[1]);
            Guid EffectorID = Guid.Parse(msg[2]);

            Global.Game.Invoker.Invoke(() => {
                if (Global.Session == null)
                {
                    return;
                }
                Entity entity = Global.Session.Objects[EntityID];
                Entity effector = null;
                if (EffectorID != Guid.Empty)
                {
                    effector = Global.Session.Objects[EffectorID];
                }
                // When the effector entity is empty or unknown, the owner's current ship stands in
                // for it. If that also fails, the effector passed on is null.
                if (effector == null)
                {
                    Guid EffectorOwnerID = Guid.Parse(msg[3]);
                    var owner = Global.Session.Players.GetPlayerByID(EffectorOwnerID);
                    if (owner != null)
                    {
                        effector = owner.CurrentShipInSession;
                    }
                }
                string componentKey = msg[4];
                string componentValue = msg[5];
                if (entity != null)
                {
                    INetworkChangableComponent comp
                        = entity.GetComp<INetworkChangableComponent>(componentKey);

                    if (comp != null)
                    {
                        comp.NetChange(effector, componentValue);
                    }
                }
            });
        }

		/// <summary>
		/// msg[1] is the dying entity, msg[2] and msg[3] the effector and its owner, and an
		/// optional msg[4] a parent ID. With no parent, a top-level entity is only marked dead
		/// here. With a parent, the entity is treated as equipment of that parent.
		/// </summary>
		public static void ReceiveEntityDeath(string[] msg)
		{
            Guid EntityID = Guid.Parse(msg[1]);
            Guid EffectorID = Guid.Parse(msg[2]);
            Guid EffectorOwnerID = Guid.Parse(msg[3]);
            Guid ParentID = Guid.Empty;
            if (msg.Length > 4)
            {
                ParentID = Guid.Parse(msg[4]);
            }

			Global.Game.Invoker.Invoke(() => {
                if (Global.Session == null)
                {
                    return;
                }
                if (ParentID == Guid.Empty)
                {
                    Entity entity = Global.Session.Objects[EntityID];
                    if (entity != null)
                    {
                        entity.status = EntityStatus.dead;
                    }
                }
                else
                {
                    Entity parent = Global.Session.Objects[ParentID];
                    if (parent != null)
                    {
                        Entity equip = parent.Objects[EntityID];
                        if (equip != null)
                        {
                            // A parent with a SlotManager lets the manager delete the equipment;
                            // otherwise the equipment is marked dead and removed from the parent
                            // directly.
                            var slotManager = parent.GetComp<SlotManager>();
                            if (slotManager != null)
                            {
                                slotManager.Delete(equip);
                            }
                            else
                            {
                                equip.status = EntityStatus.dead;
                                parent.Objects.Remove(equip);
                            }
                        }
                    }
                }
            });
        }

		/// <summary>
		/// Adds msg[3] to the first objective whose name matches msg[2] ignoring case; for example,
		/// "kills" matches "Kills". Int32.Parse accepts a sign, so the amount can lower the score.
		/// Unknown names and unknown players are ignored.
		/// </summary>
		public static void ReceiveScoreChange(string[] msg)
		{
            Guid PlayerID = Guid.Parse(msg[1]);
            string ObjectiveName = msg[2];
            int ObjectiveAmount = Int32.Parse(msg[3]);

			Global.Game.Invoker.Invoke(() => {
                if (Global.Session == null)
                {
                    return;
                }
                Player player = Global.Session.Players.GetPlayerByID(PlayerID);
                if (player != null)
                {
                    for (int i = 0; i < player.currentRoundScores.Objectives.Count; i++)
                    {
                        Objective found = player.currentRoundScores.Objectives[i];
                        if (found.Name.Equals(ObjectiveName, StringComparison.OrdinalIgnoreCase))
                        {
                            found.CurrentValue += ObjectiveAmount;
                            break;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// msg[2] holds a limit in ticks; an empty field clears the limit to null.
        /// </summary>
        public static void ReceiveTimeLimit(string[] msg)
        {
            int round = Int32.Parse(msg[1]);
            TimeSpan? limit = null;
            if (!String.IsNullOrEmpty(msg[2]))
            {
                limit = TimeSpan.FromTicks(long.Parse(msg[2]));
            }
            Global.Game.Invoker.Invoke(() => {
                // Applied only when the session's round is not past msg[1]. For example, in round
                // 3 a message for round 2 is ignored, while one for round 3 or 4 is applied.
                if (Global.Session != null && Global.Session.Level != null && Global.Session.Round <= round)
                {
                    Global.Session.Level.Rules.TimeLimit = limit;
                }
            });
        }

        /// <summary>
        /// Uses the same round rule as ReceiveTimeLimit, and hands the name and value strings to
        /// the session logic.
        /// </summary>
        public static void ReceiveLogicValue(string[] msg)
        {
            int round = Int32.Parse(msg[1]);
            string name = msg[2];
            string value = msg[3];
            Global.Game.Invoker.Invoke(() => {
                if (Global.Session != null && Global.Session.Logic != null && Global.Session.Round <= round)
                {
                    Global.Session.Logic.Set(name, value);
                }
            });
        }

        /// <summary>
        /// msg[1] is the new parent, where empty means drop into the world. msg[2] is the entity,
        /// msg[3] and msg[4] the slot category and position, where -1 means no slot, and msg[5] the
        /// location. An optional msg[6] overrides the final status.
        /// </summary>
        public static void ReceivePickup(string[] msg)
        {
            Guid NewParentID = Guid.Parse(msg[1]);
            Guid EntityID = Guid.Parse(msg[2]);
            CategoryEnum category = (CategoryEnum)Enum.Parse(typeof(CategoryEnum), msg[3]);
            int position = Int32.Parse(msg[4]);
            Info3D entityLocation = Info3D.FromNetworkPackedString(msg[5]);
            bool changeOver = false;
            EntityStatus newStatus = EntityStatus.inventory;

            if (msg.Length > 6)
            {
                newStatus = (EntityStatus)Enum.Parse(typeof(EntityStatus), msg[6]);
                changeOver = true;
            }

            Global.Game.Invoker.Invoke(() => {
                // Find Parent
                Entity worldEnt;
                // A pickup expects the entity at the session's top level, while a drop searches
                // nested objects as well, because the entity is then held by a parent.
                if (NewParentID != Guid.Empty)
                {
                    worldEnt = Global.Session.Objects.Get(EntityID);
                }
                else
                {
                    worldEnt = Global.Session.Objects.DeepGet(EntityID);
                }

                if (worldEnt != null)
                {
                    WorldComponent worldPhys = null;

                    // put it there
                    if (NewParentID != Guid.Empty)
                    {
                        Entity newParent = Global.Session.Objects.Get(NewParentID);
                        if (newParent != null)
                        {
                            worldEnt.Parent = newParent;
                            newParent.Objects.Add(worldEnt);
                            // The entity is moved from the session's top level into the parent's
                            // objects, so it is tracked in only one of the two.
                            Global.Session.Objects.Remove(worldEnt);

                            if (position > -1)
                            {
                                // Only a non-negative position links the entity into the parent's
                                // slot manager.
                                newParent.GetComp<SlotManager>()[category, position].Link = worldEnt;
                            }

                            // Particle effects and HUD UI are torn down because the entity stops
                            // being a free-standing world object.
                            ParticleEffect pe = worldEnt.GetComp<ParticleEffect>();
                            if (pe != null)
                            {
                                pe.Destroy();
                            }

                            HUDComponent hud = worldEnt.GetComp<HUDComponent>();
                            if (hud != null)
                            {
                                hud.DestroyUI();
                            }

                            // A picked-up entity is positioned through its new parent's world
                            // component rather than its own.
                            worldPhys = newParent.GetComp<WorldComponent>();
                        }
                    }
                    else
                    {
                        if (worldEnt.Parent != null)
                        {
                            worldEnt.Parent.Objects.Remove(worldEnt);
                            SlotManager sm = worldEnt.Parent.GetComp<SlotManager>();
                            if (sm != null)
                            {
                                sm.Remove(worldEnt);
                            }
                            // The entity is returned to the session's top level only if it had a
                            // parent.
                            Global.Session.Objects.Add(worldEnt);
                        }

                        worldEnt.Parent = null;
                        worldEnt.status = EntityStatus.alive;

                        worldPhys = worldEnt.GetComp<WorldComponent>();
                    }

                    // The optional status from msg[6] is applied after either branch, so it
                    // overrides the alive status a drop sets. It is applied even when the new
                    // parent was not found.
                    if (changeOver)
                    {
                        worldEnt.status = newStatus;
                    }

                    if (worldPhys != null)
                    {
                        worldPhys.SetNetAbsolute(entityLocation, 0);
                    }
                }
            });
        }

		/// <summary>
		/// Like ReceivePickup, but the entity arrives serialized in msg[2] and msg[3] instead of
		/// being looked up, which shifts the category, position and location to msg[4], msg[5] and
		/// msg[6]. On the world-space path it is always added to the session's objects.
		/// </summary>
		public static void ReceivePickupCreate(string[] msg)
		{
            Guid NewParentID = Guid.Parse(msg[1]);
            Entity pickedUp = DecodeCompressed<Entity>(msg, 2);
            CategoryEnum category = (CategoryEnum)Enum.Parse(typeof(CategoryEnum), msg[4]);
            int position = Int32.Parse(msg[5]);
            Info3D entityLocation = Info3D.FromNetworkPackedString(msg[6]);

            Global.Game.Invoker.Invoke(() => {
                if (pickedUp != null)
                {
                    pickedUp.OnDeserialize();
                    pickedUp.PrepareInstanceAfterDeserialize();
                    pickedUp.NetLocation = NetLocation.Network;

                    // put it there
                    WorldComponent worldComp = null;

                    if (NewParentID != Guid.Empty) // The entity has a new parent, put it in place.
                    {
                        ParticleEffect pe = pickedUp.GetComp<ParticleEffect>();

                        if (pe != null)
                        {
                            pe.Destroy();
                        }

                        HUDComponent hud = pickedUp.GetComp<HUDComponent>();
                        if (hud != null)
                        {
                            hud.DestroyUI();
                        }

                        Entity newParent = Global.Session.Objects.Get(NewParentID);
                        if (newParent != null)
                        {
                            pickedUp.Parent = newParent;
                            newParent.Objects.Add(pickedUp);

                            if (position > -1)
                            {
                                newParent.GetComp<SlotManager>()[category, position].Link = pickedUp;
                            }

                            worldComp = newParent.GetComp<WorldComponent>();
                        }
                    }
                    else // The entity does not have a parent, put it in world space
                    {
                        // If the deserialized entity already references a parent, it is detached
                        // from that parent and its slot before being placed in the world.
                        if (pickedUp.Parent != null)
                        {
                            pickedUp.Parent.Objects.Remove(pickedUp);
                            SlotManager sm = pickedUp.Parent.GetComp<SlotManager>();
                            if (sm != null)
                            {
                                sm.Remove(pickedUp);
                            }
                        }
                        Global.Session.Objects.Add(pickedUp);

                        pickedUp.Parent = null;
                        pickedUp.status = EntityStatus.alive;

                        worldComp = pickedUp.GetComp<WorldComponent>();
                    }

                    if (worldComp != null)
                    {
                        worldComp.SetNetAbsolute(entityLocation, 0);
                    }
                }
            });
		}

        /// <summary>
        /// msg[1] is the owning entity, msg[2] and msg[3] the slot category and position, msg[4]
        /// the location, msg[5] the activation time in ticks, and msg[6] and msg[7] the slot's
        /// entity. The slot entity is decoded, and its OnDeserialize hook is run, on the calling
        /// thread.
        /// </summary>
        public static void ReceiveSlotActivate(string[] msg)
        {
            Guid EntityID = Guid.Parse(msg[1]);
            CategoryEnum category = (CategoryEnum)Enum.Parse(typeof(CategoryEnum), msg[2]);
            int position = Int32.Parse(msg[3]);
            Info3D entityLocation = Info3D.FromNetworkPackedString(msg[4]);
            DateTime activateTime = new DateTime(Int64.Parse(msg[5]));

            Entity slotEntity = DecodeCompressed<Entity>(msg, 6);

            slotEntity.OnDeserialize();


            Global.Game.Invoker.Invoke(() => {
                if (Global.Session == null)
                {
                    return;
                }
                Entity entity = Global.Session.Objects[EntityID];
                if (entity != null)
                {
                    WorldComponent entityWorld = entity.GetComp<WorldComponent>();

                    // While the slot activates, the entity's smoother is swapped for a
                    // NetSmoother2 set at the activation location. The original is put back at the
                    // end. This happens only when a smoother existed, so a null smoother is
                    // restored as null.
                    NetSmootherBase oldWorldPredictor = null;
                    if (entityWorld != null && entityWorld.smoother != null)
                    {
                        oldWorldPredictor = entityWorld.smoother;
                        entityWorld.smoother = new NetSmoother2(entityLocation);
                    }

                    SlotManager slotManager = entity.GetComp<SlotManager>();
                    Slot activatedSlot = slotManager[category, position];

                    // The received entity replaces the slot's contents only when the slot is empty
                    // or holds an entity with a different ID. Otherwise the local instance is kept
                    // and the received one is discarded.
                    if (activatedSlot.Link == null || activatedSlot.Link.ID != slotEntity.ID)
                    {
                        slotEntity.NetLocation = NetLocation.Network;
                        // Empty returns the entity that was in the slot, which is then taken out
                        // of the owner's objects as the received one is added.
                        Entity emptyEquip = activatedSlot.Empty();
                        activatedSlot.Link = slotEntity;
                        entity.Objects.Remove(emptyEquip);
                        entity.Objects.Add(slotEntity);
                    }

                    InputDirector weaponInput = activatedSlot.Link.GetComp<InputDirector>();
                    WorldComponent equipWorld = activatedSlot.Link.GetComp<WorldComponent>();
                    if (equipWorld != null && equipWorld.smoother != null)
                    {
                        // The equipment's smoother jumps straight to the activation location, so
                        // the activation starts from there rather than from a smoothed position.
                        equipWorld.smoother.JumpTo(entityLocation);
                    }

                    weaponInput.NetActivate();

                    if (entityWorld != null)
                    {
                        entityWorld.smoother = oldWorldPredictor;
                    }
                }
            });
        }
    }
}
