/*
 * A debug window records copies of the running game session and lets the user step the game
 * forward and jump back and forth between the recorded states. Each snapshot is a JSON round-trip
 * copy of Global.Session, kept in a static list with an integer cursor. The step button stores a
 * copy at the cursor, runs one Update with the delta time typed into the box, and advances the
 * cursor. The arrow buttons load a fresh copy of a stored snapshot, so running the game from it
 * leaves the list entry unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XEL;
using XEL.GUI.Controls;
using XEL.GUI;
using PlazSharp.Serialization;

namespace Yargis.GUI.Debug
{
    static class SessionTravelMenu
    {
        #region Fields Static Private
        /// <summary>
        /// Index i holds the session as copied when the step button ran with the cursor at i, that
        /// is, the state before that step.
        /// </summary>
        private static List<GameSession> Sessions;
        /// <summary>
        /// Ranges from 0 to Sessions.Count; it equals Count when the live session is newer than
        /// every snapshot.
        /// </summary>
        private static int CurrentSession;
        /// <summary>
        /// DeltaTime saved by the last step or dt press, shown in the dt label.
        /// </summary>
        private static float OldDT;
        #endregion

        #region Methods Static Public
        public static Window GetWindow()
        {
            // Only one menu can be open: if a control named travelMenu is already on the screen,
            // null is returned and the existing snapshots are kept.
            if (ControlSelector.Parse("travelMenu").Get(Global.GUI.Screen) != null)
            {
                return null;
            }

            // Opening the window discards all earlier snapshots and resets the cursor.
            Sessions = new List<GameSession>();
            CurrentSession = 0;
            OldDT = 0;

            Window Window = new Window()
            {
                Title = "Session Travel Menu",
                Name = "travelMenu",
                Style = new Style()
                {
                    Width = 430,
                    Height = 300,
                    X = Scalar._100 - 440,
                    Y = 10
                }
            };

            Label TimeScaleLabel = new Label()
            {
                Style = new Style()
                {
                    Width = 160,
                    Height = 30,
                    X = 10,
                    Y = 10,
                    TextAlign = XEL.GUI.HorizontalAlign.Center,
                    TextAlignVert = VerticalAlign.Center
                }
            };
            TimeScaleLabel.Text = "Session Time Scale: ";

            Window.Add(TimeScaleLabel);

            TextBox DeltaTimeBox = new TextBox()
            {
                Style = new Style()
                {
                    Width = 80,
                    Height = 30,
                    X = 170,
                    Y = 10
                }
            };

            Window.Add(DeltaTimeBox);

            Label FrameCountLabel = new Label()
            {
                Style = new Style()
                {
                    Width = 160,
                    Height = 30,
                    X = 260,
                    Y = 10,
                    TextAlign = XEL.GUI.HorizontalAlign.Center,
                    TextAlignVert = VerticalAlign.Center
                }
            };
            // Refreshed on every update, so it follows the clicks; e.g. three steps followed by
            // two presses of > show FrameCount: 1 / 3.
            FrameCountLabel.Events.OnUpdate += delegate(Control c)
            {
                FrameCountLabel.Text = "FrameCount: " + CurrentSession + " / " + Sessions.Count;
            };
            Window.Add(FrameCountLabel);

            Button PreviousButton = new Button()
            {
                Style = new Style()
                {
                    Width = 20,
                    Height = 30,
                    X = 10,
                    Y = 50
                }
            };
            PreviousButton.Text = ">";

            // Moves the cursor back one and loads a copy of that snapshot; at cursor 0 the live
            // session is put back unchanged.
            PreviousButton.Events.OnLeftClick += delegate(Control c)
            {
                if (Global.Session != null)
                {

                    var oldSes = Global.Session;
                    Global.Session = null;

                    if (CurrentSession != 0)
                    {
                        CurrentSession -= 1;
                        oldSes = Sessions[CurrentSession];

                        // OnSerialize on the stored snapshot and OnDeserialize on the new copy
                        // bracket the JSON round trip.
                        oldSes.OnSerialize();

                        var sessionCopy = JSON.Deserialize<GameSession>(
                            JSON.Serialize(oldSes,false));
                        sessionCopy.OnDeserialize();

                        oldSes = sessionCopy;
                    }

                    Global.Session = oldSes;
                }
            };

            Window.Add(PreviousButton);

            Button StepButton = new Button()
            {
                Style = new Style()
                {
                    Width = 20,
                    Height = 30,
                    X = 40,
                    Y = 50
                }
            };
            StepButton.Text = ">>";

            // Records the current state and advances the game one step.
            StepButton.Events.OnLeftClick += delegate(Control c)
            {
                TravelBackward(DeltaTimeBox);
            };

            Window.Add(StepButton);

            Button NextButton = new Button()
            {
                Style = new Style()
                {
                    Width = 20,
                    Height = 30,
                    X = 70,
                    Y = 50
                }
            };
            NextButton.Text = ">|";

            NextButton.Events.OnLeftClick += delegate(Control Control)
            {
                TravelForward(Control);
            };

            Window.Add(NextButton);

            Label DeltaTimeLabel = new Label()
            {
                Style = new Style()
                {
                    Width = 410,
                    Height = 30,
                    X = 10,
                    Y = 90,
                    TextAlign = XEL.GUI.HorizontalAlign.Center,
                    TextAlignVert = VerticalAlign.Center
                }
            };
            // Shows the delta time saved before the last step or dt press, which need not be the
            // current one.
            DeltaTimeLabel.Events.OnUpdate += delegate(Control c)
            {
                DeltaTimeLabel.Text = "dt = " + OldDT;
            };

            Window.Add(DeltaTimeLabel);

            Button RestoreTimeButton = new Button()
            {
                Style = new Style()
                {
                    Width = 40,
                    Height = 30,
                    X = 10,
                    Y = 130
                }
            };
            RestoreTimeButton.Text = "dt";

            // Saves the current DeltaTime, then clears NoSessionUpdates and hands
            // Global.Game.Invoker a delegate that sets it again, so normal session updates resume
            // only until that delegate runs.
            RestoreTimeButton.Events.OnLeftClick += delegate(Control c)
            {
                OldDT = Xel.DeltaTime;

                Global.Game.DebugFlags[DebugFlag.NoSessionUpdates] = false;
                Global.Game.Invoker.Invoke(
                    delegate()
                    {
                        Global.Game.DebugFlags[DebugFlag.NoSessionUpdates] = true;
                    });
            };

            Window.Add(RestoreTimeButton);

            return Window;
        }

        /// <summary>
        /// Moves the cursor to the next snapshot and loads a copy of it; at the newest snapshot
        /// the current session stays.
        /// </summary>
        static void TravelForward(Control Control)
        {
            if (Global.Session != null)
            {
                var oldSes = Global.Session;
                Global.Session = null;

                // E.g. with 3 snapshots the cursor stops at index 2; at cursor 3 nothing changes.
                if (CurrentSession + 1 < Sessions.Count)
                {
                    CurrentSession += 1;
                    oldSes = Sessions[CurrentSession];

                    oldSes.OnSerialize();

                    var sessionCopy = JSON.Deserialize<GameSession>(
                        JSON.Serialize(oldSes, false));
                    sessionCopy.OnDeserialize();

                    oldSes = sessionCopy;
                }

                Global.Session = oldSes;
            }
        }
        #endregion

        /// <summary>
        /// Stores a copy of the live session at the cursor, runs one update on the live session
        /// with the typed delta time, then advances the cursor.
        /// </summary>
        static void TravelBackward(TextBox DeltaTimeBox)
        {
            if (Global.Session != null)
            {
                var oldSes = Global.Session;
                Global.Session = null;

                // The stored snapshot is a copy, so later updates to the live session do not
                // change it.
                oldSes.OnSerialize();
                var sessionCopy = JSON.Deserialize<GameSession>(
                    JSON.Serialize(oldSes, false));
                sessionCopy.OnDeserialize();

                // At the end of the list the copy is appended; after stepping back it overwrites
                // the entry at the cursor and later entries stay. E.g. with count 3 and cursor 1,
                // Sessions[1] is replaced, the cursor becomes 2 and the count stays 3.
                if (CurrentSession == Sessions.Count)
                {
                    Sessions.Add(sessionCopy);
                }
                else
                {
                    Sessions[CurrentSession] = sessionCopy;
                }

                // The delta time from before this step is kept for the dt label; Xel.DeltaTime is
                // not set back here, so a typed value stays in effect after the step.
                OldDT = Xel.DeltaTime;
                // A blank box or text that is not a number keeps the current DeltaTime.
                float parsedDT;
                if (!string.IsNullOrWhiteSpace(DeltaTimeBox.Text) && float.TryParse(DeltaTimeBox.Text, out parsedDT))
                {
                    Xel.DeltaTime = parsedDT;
                }
                Global.Session = oldSes;

                // This single Update is the step that the snapshot just taken precedes.
                oldSes.Update();

                // The cursor moves past the entry just written, e.g. from 0 to 1 on the first
                // step.
                CurrentSession += 1;
            }
        }
    }
}
