/*
 * Builds and runs the in-combat HUD. The constructor calls Create, which adds the minimap, the
 * pause, hangar, briefing and help buttons, the countdown timer, the objectives list, the chat
 * box, the touch override buttons and, if the session is already paused, the pause menu; it then
 * asks every object component implementing IGUICreateable to add its own GUI. Per-frame behaviour
 * lives in OnUpdate delegates on the controls, which poll Global.Session and Global.Settings on
 * each tick. Update runs the base update and then recomputes the InputGamePlay mouse flags from
 * which controls are being clicked, while an updater started by StartMouseCursorUpdater picks the
 * cursor until the screen stops being a CombatScreen. CreateTimerPanel, CreateObjectivesList and
 * CreateResultsWindow are public static and need no CombatScreen instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using XEL.GUI;
using XEL.GUI.Controls;
using XEL.GUI.Layers;
using XEL.Input;
using XEL;

namespace Yargis.GUI.Screens
{
    public class CombatScreen : BaseScreen
    {
        /// <summary>
        /// Style keys read by ProcessMouseCursorOverride. A clicked control carrying
        /// COMBAT_MOUSE_OVERRIDE_STYLE leaves mouse gameplay input on, and one carrying
        /// COMBAT_MOUSE_OVERRIDE_TURN_STYLE leaves mouse turning on. A clicked opaque control that
        /// lacks a key turns the matching input off.
        /// </summary>
        public const string COMBAT_MOUSE_OVERRIDE_STYLE = "combat-mouse-override";
        public const string COMBAT_MOUSE_OVERRIDE_TURN_STYLE = "combat-mouse-override-turn";
        public const string COMBAT_MOUSE_NOSET_STYLE = "combat-mouse-noset";
        public const string RESULTS_OVERLAY_WINDOW_NAME = "results-overlay-window";

        bool overrideControlsShown = false;

        public CombatScreen()
            : base("screen", "combat")
        {
            // Without graphics no controls are built at all, so code must not rely on Create
            // having run when Global.NoGraphics is set.
            if (!Global.NoGraphics)
            {
                Style.Set("gui-dim", true);
                Create();
            }
        }

        /// <summary>
        /// Create reads Global.Session.Level throughout, so it needs a live session.
        /// Global.Settings.UIAndroid chooses between the desktop layout (minimap, pause button,
        /// objectives list, mouse cursor updater) and the touch layout (override buttons when a
        /// touch side is configured).
        /// </summary>
        public void Create()
        {
            if (!Global.Settings.UIAndroid)
            {
                // The updater keeps running after Create returns and removes itself once
                // GUI.Screen is no longer a CombatScreen.
                StartMouseCursorUpdater();
            }

            // The mission button is offered only when the level has briefing text. On Android it
            // sits 80 from the bottom instead of 220; the minimap and pause button that fill the
            // lower slots on desktop are not created there.
            if (!String.IsNullOrEmpty(Global.Session.Level.Briefing))
            {
                Add(new Button
                {
                    Name = "briefing-button",
                    Style =
                    {
                        Location = new Scalar2(1f, -200f, 1f, Global.Settings.UIAndroid ? -80 : -220),
                        Size = new Scalar2(190, 30),
                        TextValue = "menu_mission"
                    },
                    Events = { OnLeftClick = (c) => { LuaGUI.ShowBriefing(); } }
                });
            }

            if (!Global.Settings.UIAndroid)
            {
                // Desktop bottom-right column, 190 wide and 200 in from the right edge: the
                // minimap starts 140 above the bottom and is 130 tall, the pause button sits at
                // 180 and the briefing button at 220, each step 40 apart.
                Add(new MiniMap()
                    {
                        Name = "minimap",
                        Style =
                        {
                            Location = new Scalar2(1f, -200f, 1f, -140f),
                            Size = new Scalar2(190, 130),
                            BackColor = HSL.Gray25.Lighten(-0.15f),
                            Border = new Border(2, HSL.Gray25)
                        }
                    });

                Button button;
                Add(button = new Button
                    {
                        Name = "pause-button",
                        Style =
                        {
                            Location = new Scalar2(1f, -200f, 1f, Global.Settings.UIAndroid ? -40 : -180),
                            Size = new Scalar2(190, 30),
                            TextValue = "general_scalar_pause"
                        },
                        Events = { OnLeftClick = PauseMenuButtonPressed }
                    });
                if (Global.Session.Level._isOverworld) // Make room for the "Hangar" button
                {
                    // The pause button shrinks from 190 to 90. The back button, placed 100 in from
                    // the right with width 90, takes the freed space and leaves a 10-unit gap
                    // between the two.
                    button.Style.Width -= 100;
                    Add(button = new Button
                    {
                        Name = "back-button",
                        Style =
                        {
                            Location = new Scalar2(1f, -100f, 1f, Global.Settings.UIAndroid ? -40 : -180),
                            Size = new Scalar2(90, 30),
                            TextValue = "combat_hangar"
                        },
                        Events = { OnLeftClick = (c) => {
                            // The level number is read before the session is disposed and cleared,
                            // because Global.Session is null by the time the Hangar screen is
                            // constructed.
                            int level = Global.Session.Level._singlePlayerLevel;
                            Global.Session.Dispose();
                            Global.Session = null;
                            GUI.Screen = new Hangar(level);
                        } }
                    });
                }
            }

            if (Global.Session.Level.SinglePlayer)
            {
                // AddHelpButton can return null, in which case nothing is moved. Otherwise the
                // help button is pinned 240 from the right and 40 from the bottom, left of the
                // pause button.
                Control helpButton = AddHelpButton();
                if (helpButton != null)
                {
                    helpButton.Style.Location = new Scalar2(1f, -240f, 1f, -40f);
                }
            }

            // The timer panel is always added; it hides itself while the level has no time limit.
            Add(CreateTimerPanel());

            if (!Global.Settings.UIAndroid)
            {
                Add(CreateObjectivesList());
            }

            Add(Chat.CreateChatBox((Scalar)10, (Scalar)0, new Scalar(0.5f, 0), new Scalar(1, 0), true));

            // Override buttons appear only when a touch side is configured. CreateOverrideButtons
            // reads UITouchLocation.Value, which throws if there is no value, so this HasValue
            // check must stay in front of the call.
            if (Global.Settings.UIAndroid)
            {
                if (Global.Settings.UITouchLocation.HasValue)
                {
                    Add(CreateOverrideButtons());
                }
            }

            // When the screen is built while the session is already paused, the pause menu is
            // restored here. Adding it directly, rather than through PauseAndShowMenu, leaves
            // Paused unchanged.
            if (Global.Session.Paused)
            {
                Add(CreatePauseWindow());
            }

            // Every component of every object in Global.Objects that implements IGUICreateable
            // adds its own HUD pieces. The delegate checks Global.Session itself, so it does
            // nothing if the session has been cleared by the time it runs.
            Global.Game.Invoker.Invoke(() =>
            {
                if (Global.Session != null)
                {
                    for (int i = 0; i < Global.Objects.Count; i++)
                    {
                        for (int j = 0; j < Global.Objects[i].Components.Count; j++)
                        {
                            Yargis.Components.IGUICreateable c = Global.Objects[i].Components[j] as Yargis.Components.IGUICreateable;
                            if (c != null)
                            {
                                c.CreateGUI();
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Builds four touch override buttons, one for each slot 0 to 3, stacked 110 apart (100
        /// tall with a 10 gap) inside a panel on the configured side. Each button acts in OnUpdate
        /// rather than on click, so the slot override is activated again on every update while the
        /// button is held. Nothing happens while the session is paused or gone.
        /// </summary>
        Control CreateOverrideButtons()
        {
            Panel overrideControlsPanel = new Panel
            {
                Name = "override-controls-panel"
            };

            // Left puts the panel at the left edge; Right puts it 160 in from the right edge, one
            // button width. Both start 80 above the vertical centre. Any other value leaves the
            // location unset.
            if (Global.Settings.UITouchLocation.Value == TouchControlLocation.Left)
            {
                overrideControlsPanel.Style.Location = new Scalar2(0, new Scalar(0.5f, -80));
            }
            else if (Global.Settings.UITouchLocation.Value == TouchControlLocation.Right)
            {
                overrideControlsPanel.Style.Location = new Scalar2(new Scalar(1f, -160), new Scalar(0.5f, -80));
            }
            overrideControlsPanel.Style.Size = new Scalar2(0.5f, 0, 0.5f, 0);
            // Visible overflow lets the lower buttons draw past the panel's half-screen size.
            overrideControlsPanel.Style.Overflow = new Pair<OverflowMode>(OverflowMode.Visible);

            // The turn key lets mouse turning continue while this button is held. The button has
            // no COMBAT_MOUSE_OVERRIDE_STYLE key, so holding it still clears
            // InputGamePlay.AcceptMouseInput in ProcessMouseCursorOverride.
            overrideControlsPanel.Add(new Button
                {
                    Style =
                    {
                        Location = new Scalar2(0, new Scalar(0, 0)),
                        Size = new Scalar2(new Scalar(0, 160), 100),
                        [COMBAT_MOUSE_OVERRIDE_TURN_STYLE] = true,
                        [GUIHelp.STYLE_MUTE_BUTTON] = true

                    },
                    Text = "button.primary.override",
                    Events = { OnUpdate = (a) => 
                        { 
                            // Only local players whose type processes input are affected.
                            // CurrentShipInSession is cast to Ship, so it must be a Ship when the
                            // override fires. This button uses slot 0; the other three differ only
                            // in position, text and slot index.
                            if (a.State == ClickState.MouseDown && Global.Session != null && !Global.Session.Paused) 
                            { 
                                for (int i = 0; i < Global.Session.Players.Count; i++) 
                                {
                                    Player player = Global.Session.Players[i];
                                    if (player.Location == NetLocation.Local && player.PlayerType.ShouldProcessInput())
                                    {
                                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 0);
                                        overrideControlsShown = true;
                                    }
                                } 
                            } 
                        } 
                    }
                });
            
            overrideControlsPanel.Add(new Button
                {
                    Style =
                    {
                        Location = new Scalar2(0, new Scalar(0, 110)),
                        Size = new Scalar2(new Scalar(0, 160), 100),
                        [COMBAT_MOUSE_OVERRIDE_TURN_STYLE] = true,
                        [GUIHelp.STYLE_MUTE_BUTTON] = true
                    },
                    Text = "button.secondary.override",
                    Events = { OnUpdate = (a) => 
                        { 
                            // Same as the primary button, for slot 1.
                            if (a.State == ClickState.MouseDown && Global.Session != null && !Global.Session.Paused) 
                            { 
                                for (int i = 0; i < Global.Session.Players.Count; i++) 
                                {
                                    Player player = Global.Session.Players[i];
                                    if (player.Location == NetLocation.Local && player.PlayerType.ShouldProcessInput())
                                    {
                                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 1);
                                        overrideControlsShown = true;
                                    }
                                } 
                            } 
                        } 
                    }
                });
            
            overrideControlsPanel.Add(new Button
                {
                    Style =
                    {
                        Location = new Scalar2(0, new Scalar(0, 220)),
                        Size = new Scalar2(new Scalar(0, 160), 100),
                        [COMBAT_MOUSE_OVERRIDE_TURN_STYLE] = true,
                        [GUIHelp.STYLE_MUTE_BUTTON] = true
                    },
                    Text = "button.tertiary.override",
                    Events = { OnUpdate = (a) => 
                        { 
                            // Same as the primary button, for slot 2.
                            if (a.State == ClickState.MouseDown && Global.Session != null && !Global.Session.Paused) 
                            { 
                                for (int i = 0; i < Global.Session.Players.Count; i++) 
                                {
                                    Player player = Global.Session.Players[i];
                                    if (player.Location == NetLocation.Local && player.PlayerType.ShouldProcessInput())
                                    {
                                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 2);
                                        overrideControlsShown = true;
                                    }
                                } 
                            } 
                        } 
                    }
                });

            overrideControlsPanel.Add(new Button
                {
                    Style =
                    {
                        Location = new Scalar2(0, new Scalar(330)),
                        Size = new Scalar2(new Scalar(0, 160), 100),
                        [COMBAT_MOUSE_OVERRIDE_TURN_STYLE] = true,
                        [GUIHelp.STYLE_MUTE_BUTTON] = true
                    },
                    Text = "button.fire.override",
                    Events = { OnUpdate = (a) => 
                        { 
                            // Same as the primary button, for slot 3.
                            if (a.State == ClickState.MouseDown && Global.Session != null && !Global.Session.Paused) 
                            { 
                                for (int i = 0; i < Global.Session.Players.Count; i++) 
                                {
                                    Player player = Global.Session.Players[i];
                                    if (player.Location == NetLocation.Local && player.PlayerType.ShouldProcessInput())
                                    {
                                        GameplayHelp.ActivateSlotOverride((Ship)player.CurrentShipInSession, 3);
                                        overrideControlsShown = true;
                                    }
                                } 
                            } 
                        } 
                    }
                });

            return overrideControlsPanel;
        }

        /// <summary>
        /// Builds the countdown at the top centre: a 300-wide panel offset by -150 from the
        /// horizontal middle, holding a minutes:seconds label with a smaller hundredths label
        /// beside it. Every piece polls Global.Session on each update, so a session must exist for
        /// as long as the panel updates.
        /// </summary>
        public static Panel CreateTimerPanel()
        {
            Panel timerPanel = new Panel
                {
                    Name = "timer-panel",
                    Style =
                    {
                        Size = new Scalar2(300, 40),
                        Location = new Scalar2(0.5f, -150, (Scalar)0),
                        Overflow = new Pair<OverflowMode>(OverflowMode.Visible)
                    },
                    AcceptsInput = false
                };
            // Visibility follows Level.Rules.TimeLimit on each update and is written only when it
            // changes.
            timerPanel.Events.OnUpdate += (a) =>
                {
                    bool shouldBeVisible = Global.Session.Level.Rules.TimeLimit != null;
                    if (timerPanel.Visible != shouldBeVisible)
                    {
                        timerPanel.Visible = shouldBeVisible;
                    }
                };

            // The two labels meet at x 200. The main label spans 100 to 200, right-aligned; the
            // hundredths label starts at 200, left-aligned, and is placed 3 lower with the smaller
            // font.
            Style timerLabelStyle = new Style
            {
                Size = new Scalar2(100, 40),
                Location = new Scalar2(100, 5),
                TextAlign = HorizontalAlign.Right,
                TextAlignVert = VerticalAlign.Top,
                TextColor = ColorHelp.ToRGB(Color.White),
                TextShadowColor = ColorHelp.ToRGB(Color.Black),
                FontSize = 22
            };

            Label timerLabel = new Label
                {
                    Name = "timer-label",
                    Style = timerLabelStyle,
                };
            timerLabel.Events.OnUpdate += (a) =>
                {
                    if (Global.Session.Level.Rules.TimeLimit != null)
                    {
                        // Remaining time is TimeLimit minus TimeInGame. Example: a 5:00 limit with
                        // 4:52.653 played leaves 0:07.347, shown as "0:07" with the seconds padded
                        // to two digits. Once the time runs over, for example by 3.25 s, the label
                        // shows "-0:03" if CombatShowNegativeTimes is on and "0:00" otherwise.
                        TimeSpan timeRemaining = Global.Session.Level.Rules.TimeLimit.Value.Subtract(Global.Session.TimeInGame);
                        // The Minutes and Seconds components are negative for a negative span, so
                        // their absolute values are used and the sign comes from Ticks instead.
                        int minutes = Math.Abs(timeRemaining.Minutes);
                        int seconds = timeRemaining.Seconds;
                        seconds = Math.Abs(seconds);
                        bool isNegative = timeRemaining.Ticks < 0L;
                        if (Global.Settings.CombatShowNegativeTimes || !isNegative)
                        {
                            timerLabel.Text = (isNegative ? "-" : string.Empty) + minutes + ":" + (seconds < 10 ? "0" : string.Empty) + seconds;
                        }
                        else
                        {
                            timerLabel.Text = "0:00";
                        }
                    }
                };

            timerPanel.Add(timerLabel);

            Style timerInTensSecondsLabelStyle = new Style
            {
                Size = new Scalar2(100, 40),
                Location = new Scalar2(200, 8),
                TextAlign = HorizontalAlign.Left,
                TextAlignVert = VerticalAlign.Top,
                TextColor = ColorHelp.ToRGB(Color.White),
                TextShadowColor = ColorHelp.ToRGB(Color.Black),
                FontSize = 12
            };

            Label timerInTensSecondsLabel = new Label
                {
                    Name = "timer-in-10th-seconds-label",
                    Style = timerInTensSecondsLabelStyle
                };
            timerInTensSecondsLabel.Events.OnUpdate += (a) =>
                {
                    if (Global.Session.Level.Rules.TimeLimit != null)
                    {
                        // Milliseconds divided by 10 and floored gives hundredths, so 347 ms shows
                        // as ".34" and -250 ms as ".25" when negatives are shown. At zero, or
                        // below zero without CombatShowNegativeTimes, it reads ".00", matching the
                        // main label's "0:00".
                        TimeSpan timeRemaining = Global.Session.Level.Rules.TimeLimit.Value.Subtract(Global.Session.TimeInGame);
                        int hundredths = timeRemaining.Milliseconds;
                        hundredths = (int)Math.Abs(Math.Floor(hundredths / 10.0f));
                        if (timeRemaining.Ticks > 0L || Global.Settings.CombatShowNegativeTimes)
                        {
                            timerInTensSecondsLabel.Text = "." + (hundredths < 10 ? "0" : string.Empty) + hundredths;
                        }
                        else
                        {
                            timerInTensSecondsLabel.Text = ".00";
                        }
                    }
                };

            timerPanel.Add(timerInTensSecondsLabel);

            return timerPanel;
        }

        /// <summary>
        /// Builds the top-left objectives box: a translucent panel 30% of the width holding a
        /// wrapping label. updateText rebuilds the text from the active player's team objectives.
        /// The label's OnUpdate refreshes it unless the session is paused, and when the text
        /// changes it plays a grow-and-shrink animation over CombatFlashObjectivesTimeMs, scaling
        /// the text and resizing the panel to match. lastText, endChangeTime and lastTextHeight are
        /// shared through the closure, so this state belongs to each objectives box separately.
        /// </summary>
        public static Label CreateObjectivesList()
        {
            // Cyan is desaturated and lightened, then given alpha 0.22 so the game shows through.
            HSL objectivesBackColor = HSL.Cyan.Saturate(-0.2f).Lighten(0.2f).ToHSL();
            objectivesBackColor.A = 0.22f;
            Panel objectivesPanel = new Panel
                {
                    Name = "objectives-panel",
                    Style =
                        {
                            Location = new Scalar2(5, 5),
                            Size = new Scalar2(0.3f, 0, Scalar.Zero),
                            BackColor = objectivesBackColor,
                            Overflow = new Pair<OverflowMode>(OverflowMode.Visible)
                        },
                    AcceptsInput = false
                };
            // The label fills the panel minus an 8-unit margin on each side (offset 8, size parent
            // minus 16), which matches the +16 added when the panel is resized.
            Label objectivesLabel = new Label
                {
                    Name = "objectives-label",
                    Style =
                        {
                            TextColor = ColorHelp.ToRGB(Color.White),
                            TextShadowColor = ColorHelp.ToRGB(Color.Black),
                            FontSize = 12, 
                            Location = new Scalar2(8, 8),
                            Size = new Scalar2(1,-16,1,-16),
                            TextAlign = HorizontalAlign.Left,
                            TextAlignVert = VerticalAlign.Top,
                            TextWrap = true
                        }
                };

            // The text stays empty when there are no players or no active player.
            Action updateText = new Action(delegate()
                {
                    StringBuilder statusText = new System.Text.StringBuilder();
                    if (Global.Session.Players.Count > 0 && Global.ActivePlayer != null)
                    {
                        // Team scores carry the round's objective states when they are available;
                        // otherwise the level's own objective list is used.
                        Scores teamScores = Teams.TotalRoundTeamScores(
                            Global.Session.Players, 
                            Global.ActivePlayer.Team);

                        ObjectiveList objectives;
                        if (teamScores != null)
                        {
                            objectives = teamScores.Objectives;
                        }
                        else
                        {
                            objectives = Global.Session.Level.Objectives;
                        }

                        // The counter starts at -1, so after counting shown, prefixed objectives
                        // it is positive only when there are at least two; it is then reset to 1
                        // and used as the running number. Example: three such objectives give 2,
                        // reset to 1, and lines are numbered "1.", "2.", "3."; a single one gives
                        // 0 and no numbering. Once numbering is on, every shown objective gets a
                        // number, prefixed or not.
                        int numStatusedObjectiveds = -1;

                        for (int i = 0; i < objectives.Count; i++)
                        {
                            if (objectives[i].ShowInObjectivesList() && objectives[i].HasPrefix)
                            {
                                numStatusedObjectiveds++;
                            }
                        }

                        if (numStatusedObjectiveds > 0)
                        {
                            numStatusedObjectiveds = 1;
                        }

                        for (int i = 0; i < objectives.Count; i++)
                        {
                            Objective o = objectives[i];

                            if (o.ShowInObjectivesList())
                            {
                                // Numbering is also suppressed when the whole list holds exactly
                                // one objective.
                                if (numStatusedObjectiveds > 0 && objectives.Count != 1)
                                {
                                    statusText.Append(numStatusedObjectiveds).Append(".");
                                    numStatusedObjectiveds++;
                                }

                                // A scoring objective shows "[x] " when complete and negative,
                                // "(!) " when complete otherwise, and nothing while incomplete. A
                                // non-scoring objective shows "[·] ".
                                if (o.HasPrefix)
                                {
                                    if (o.IsScoring)
                                    {
                                        if (o.IsComplete())
                                        {
                                            if (o.IsNegative)
                                            {
                                                statusText.Append("[x] ");
                                            }
                                            else
                                            {
                                                statusText.Append("(!) ");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        statusText.Append("[·] ");
                                    }
                                }

                                statusText.Append(o.ObjectiveDisplayName).Append('\n');
                            }
                        }

                        // Substitution edits the builder in place, with the active player as
                        // context, before the text is compared with the label.
                        MessageSubstitution.SubstituteMessages(Global.ActivePlayer, statusText);
                    }

                    string text = statusText.ToString();
                    // Assigning only on change keeps identical text from being set again on every
                    // frame.
                    if (objectivesLabel.Text != text)
                    {
                        objectivesLabel.Text = text;
                    }
                });

            // Filling the text once up front means the first update sees it differ from the empty
            // lastText, so a non-empty list flashes when the screen appears.
            updateText.Invoke();
            string lastText = String.Empty;
            // Flash state for the OnUpdate closure. An endChangeTime of MinValue means no
            // animation is running; lastTextHeight is the wrapped height of the current text at
            // scale 1.
            TimeSpan changePeriod = TimeSpan.FromMilliseconds(Global.Settings.CombatFlashObjectivesTimeMs);
            DateTime endChangeTime = DateTime.MinValue;
            float lastTextHeight = 0;

            objectivesLabel.Events.OnUpdate += delegate(Control sender)
            {
                bool visible = true;

                // The HideObjectives debug flag hides the label and skips the rest of the update,
                // which freezes both text and animation.
                if (Global.Game.DebugFlags[DebugFlag.HideObjectives])
                {
                    visible = false;
                }

                if (objectivesLabel.Visible != visible)
                {
                    objectivesLabel.Visible = visible;
                }

                if (!visible)
                {
                    return;
                }

                // While the session is paused the text is not rebuilt, but an animation already
                // running still plays out.
                if (!Global.Session.Paused)
                {
                    updateText.Invoke();
                }

                float textScale;
                bool textChanged = objectivesLabel.Text != lastText;

                if (textChanged)
                {
                    endChangeTime = DateTime.Now + changePeriod;
                    lastText = objectivesLabel.Text;
                    // Height is measured wrapped at 30% of the screen width, the panel's unscaled
                    // width, and is reused for every frame of the animation.
                    lastTextHeight = TextLayer.Measure(
                        sender.Style.Text.SFont,
                        lastText,
                        true,
                        Xel.Graphics.ScreenWidth * 0.3f).Y;

                    // Cached layers are turned off for the animation so the label is redrawn at
                    // each new scale; they are turned back on when the animation ends.
                    foreach (RenderLayer l in sender.Painting.Layers)
                    {
                        CachedLayer cachedLayer = l as CachedLayer;
                        if (cachedLayer != null)
                        {
                            cachedLayer.Cache.Active = false;
                        }
                    }
                }

                DateTime now = DateTime.Now;
                if (now < endChangeTime)
                {
                    TimeSpan remainingGrowthTime = endChangeTime - now;

                    // fractionLeft runs from 1 down to 0. Above 0.5 the scale is 1/fractionLeft,
                    // rising from 1 to 2; at or below 0.5 it is 1 + 2*fractionLeft, falling from 2
                    // back to 1. With a 1000 ms period, after 250 ms fractionLeft is 0.75 and the
                    // scale is 1.33; after 750 ms it is 0.25 and the scale is 1.5.
                    float fractionLeft = (float)remainingGrowthTime.Ticks / changePeriod.Ticks;
                    if (fractionLeft > 0.5)
                    {
                        textScale = 1.0f / fractionLeft;
                    }
                    else
                    {
                        textScale = 1.0f + 2.0f * fractionLeft;
                    }
                }
                else if (endChangeTime != DateTime.MinValue)
                {
                    // On the first update after the period ends, the scale returns to 1,
                    // endChangeTime is reset to mark no animation, and caching is re-enabled.
                    textScale = 1.0f;
                    endChangeTime = DateTime.MinValue;

                    foreach (RenderLayer l in sender.Painting.Layers)
                    {
                        CachedLayer cachedLayer = l as CachedLayer;
                        if (cachedLayer != null)
                        {
                            cachedLayer.Cache.Active = true;
                        }
                    }
                }
                else
                {
                    textScale = 1.0f;
                }

                // The panel is resized only when the scale changes. Width becomes 0.3*scale of the
                // parent plus 16, and height becomes the measured text height times scale plus 16,
                // or zero when the text measured zero height. Example: scale 1.5 with 60-high text
                // gives width 0.45 plus 16 and height 106.
                if (sender.Style.TextScale != textScale)
                {
                    sender.Style.TextScale = textScale;
                    objectivesPanel.Style.Width = new Scalar(0.3f * textScale, 16);
                    if (lastTextHeight == 0)
                    {
                        objectivesPanel.Style.Height = new Scalar(0, 0);
                    }
                    else
                    {
                        objectivesPanel.Style.Height = new Scalar(0, lastTextHeight * textScale + 16);
                    }
                }
            };
            objectivesPanel.Add(objectivesLabel);
            return objectivesPanel;
        }

        /// <summary>
        /// Click handler for the desktop pause button.
        /// </summary>
        void PauseMenuButtonPressed(Control c)
        {
            PauseAndShowMenu();
        }

        public void PauseAndShowMenu()
        {
            // The name check stops a second click or call from stacking another pause window; the
            // session is paused only when a window is actually added.
            if (Children.FirstOrDefault(a => a.Name == "pause-game-window") == null)
            {
                Add(CreatePauseWindow());
                Global.Session.Paused = true;
            }
        }

        /// <summary>
        /// Buttons are 250 wide, centred, and stacked from y 10 in steps of 40. The window starts
        /// at 300 by 230, grows by 40 for the restart button and by another 40 when the game is
        /// both client and server. Which buttons appear depends on single-player level and network
        /// role.
        /// </summary>
        private Window CreatePauseWindow()
        {
            const float windowWidth = 300;
            const float windowHeight = 230;
            const float buttonWidth = windowWidth - 50;

            float currentY = 10;
            Window window = new Window
            {
                Name = "pause-game-window",
                Title = "menu_paused",
                Style =
                    {
                        Size = new Scalar2(windowWidth, windowHeight),
                        Location = new Scalar2(0.5f, -windowWidth / 2, 0.5f, -windowHeight / 2)
                    }
            };
            
            // Closing with the window's exit button also unpauses. The resume button destroys the
            // window itself before unpausing.
            window.ExitButton.Events.OnLeftClick += delegate(Control sender)
            {
                Global.Session.Paused = false;
            };

            window.Add(new Button
                {
                    Name = "resume-button",
                    Style = { Location = new Scalar2(0.5f, -buttonWidth / 2, currentY), Size = new Scalar2(buttonWidth, 30), TextValue = "combat_resume" },
                    Events = { OnLeftClick = (sender) => { window.Destroy(); Global.Session.Paused = false; } }
                });
            currentY += 40;

            // Opening settings replaces GUI.Screen with a new Settings screen, so this
            // CombatScreen is no longer the active screen.
            window.Add(new Button
                {
                    Name = "settings-button",
                    Style = { Location = new Scalar2(0.5f, -buttonWidth / 2, currentY), Size = new Scalar2(buttonWidth, 30), TextValue = "menu_options" },
                    Events = { OnLeftClick = (sender) => { GUI.Screen = new Settings(true); } }
                });
            currentY += 40;

            // End-game is offered unless this is a client only. In single player it returns to
            // level select; otherwise it deactivates the session, opens GameSetupScreen and sends
            // the multiplayer state.
            if (!Global.Network.IsClient || Global.Network.IsServer)
            {
                Button button;
                window.Add(button = new Button
                    {
                        Name = "end-game-button",
                        Style = { Location = new Scalar2(0.5f, -buttonWidth / 2, currentY), Size = new Scalar2(buttonWidth, 30), TextValue = "combat_endgame" },
                        Events = { OnLeftClick = (a) =>
                    {
                        if (Global.Session.Level.SinglePlayer)
                        {
                            SinglePlayer.GoToLevelSelect();
                        }
                        else
                        {
                            Global.Session.IsActive = false;
                            GUI.Screen = new GameSetupScreen(false);
                            Network.TransmitNetworkGame.SendMultiplayer();
                        }
                    } }
                    });
                // In single player the button is relabelled to match its level-select action.
                if (Global.Session.Level.SinglePlayer)
                {
                    button.Text = "button.return_to_level_select";
                }
                currentY += 40;
            }

            
            // Restart re-enters the same numbered level. Level numbers of 0 or below get no
            // restart button.
            if (Global.Session.Level.SinglePlayer &&  Global.Session.Level._singlePlayerLevel > 0)
            {
                window.Add(new Button
                {
                    Name = "current-button",
                    Style =
                        {
                            Location = new Scalar2(0.5f, -buttonWidth / 2, currentY),
                            Size = new Scalar2(buttonWidth, 30),
                            TextValue = "combat_restart"
                        },
                    Events =
                        {
                            OnLeftClick = delegate(Control sender)
                                {
                                    SinglePlayer.EnterSinglePlayerLevel(Global.Session.Level._singlePlayerLevel);
                                }
                        }
                });
                currentY += 40;
                window.Style.Height += 40;
            }

            // Clients get a button that adds a second chat box to this screen.
            if (Global.Network.IsClient)
            {
                window.Add(new Button
                {
                    Name = "talk-button",
                    Style = { Location = new Scalar2(0.5f, -buttonWidth / 2, currentY), Size = new Scalar2(buttonWidth, 30), TextValue = "pause_talk" },
                    Events = { OnLeftClick = (sender) => { Add(Chat.CreateChatBox(new Scalar(0.25f, 0f), new Scalar(0.6f, 0f), new Scalar(0.5f, 0f), new Scalar(0.3f, 0f), false)); } }
                });
                currentY += 40;
            }

            if (Global.Network.IsClient && Global.Network.IsServer)
            {
                window.Style.Height += 40;
            }

            // Main menu disposes and clears the session before switching screens, the same
            // teardown the hangar button performs.
            window.Add(new Button
                {
                    Name = "main-menu-button",
                    Style = { Location = new Scalar2(0.5f, -buttonWidth / 2, currentY), Size = new Scalar2(buttonWidth, 30), TextValue = "menu_mainMenu" },
                    Events = { OnLeftClick = (sender) => { Global.Session.Dispose(); Global.Session = null; GUI.Screen = new MainMenu(); } }
                });
            currentY += 40;

            return window;
        }

        /// <summary>
        /// Builds a score overlay that lasts only while the owner holds the showScores action. On
        /// each update it retitles the window, applies CombatScoreOverlayAlpha, and destroys the
        /// window on the first update where no matching input reports Pressed. With a parent the
        /// window is added and centred; without one the caller must add it.
        /// </summary>
        public static Window CreateResultsWindow(Control parent, Player owner)
        {
            Window window = new Window
            {
                Name = RESULTS_OVERLAY_WINDOW_NAME,
                Title = "combat_results",
            };
            // The window is 75% of the parent's width and 50% of its height. Container padding and
            // margin are zeroed so the results panel fills it.
            window.Style.Size = new Scalar2(0.75f, 0, new Scalar(0.5f, 0));
            window.Container.Style.Padding = Scalar4.Zero;
            window.Container.Style.Margin = Scalar4.Zero;
            // These initial titles are replaced on the first update, since OnUpdate's title always
            // starts with the "combat_results" key.
            if (Global.Session.Level.SinglePlayer && Global.Session.Level._singlePlayerLevel != -1)
            {
                window.Title = string.Format("menu_game_level", Global.Session.Level._singlePlayerLevel);
            }
            else if (Global.Session.LoadedLevel != null)
            {
                window.Title = string.Format("menu_level_basic", Global.Session.LoadedLevel.DisplayName);
            }
            Panel resultsPanel = ResultsScreen.CreateResultsPanel(false, 1);
            window.Add(resultsPanel);
            window.Events.OnUpdate += delegate(Control sender)
            {
                string newTitle = "combat_results";
                // Multi-round games get a round counter: round 2 of 3 puts "2/3" between the two
                // round keys. The level number or the loaded level's name follows the "combat_of"
                // key.
                if (Global.Session.Level.Rules.RoundsPerGame != 1)
                {
                    newTitle = "combat_results_round" + Global.Session.Round + "/" + Global.Session.Level.Rules.RoundsPerGame + "combat_results_round_end";
                }
                if (Global.Session.Level.SinglePlayer && Global.Session.Level._singlePlayerLevel != -1)
                {
                    newTitle += "combat_of" + Global.Session.Level._singlePlayerLevel;
                }
                else if (Global.Session.LoadedLevel != null)
                {
                    newTitle += "combat_of" + Global.Session.LoadedLevel.DisplayName;
                }
                if (window.Title != newTitle)
                {
                    window.Title = newTitle;
                }

                HSL bgColor = GUIColors.WindowBackground;
                bgColor.A = Global.Settings.CombatScoreOverlayAlpha;
                HSL titleColor = GUIColors.TitleBarBackground;
                titleColor.A = Global.Settings.CombatScoreOverlayAlpha;
                
                window.Style.BackColor = bgColor;
                window.TitleBar.Style.BackColor = titleColor;

                // The results panel, and a nested panel found by the selector, are made
                // transparent on every update so only the window's own alpha background shows.
                resultsPanel.Style.BackColor = HSL.Transparent;

                int i;
                ControlSelector.Parse("panel.container.panel.panel.results").Get(resultsPanel).Style.BackColor = HSL.Transparent;

                // Every input binding for showScores is checked. Any one reporting Pressed keeps
                // the overlay, so releasing all of them closes it on the next update.
                List<InputAction> actions = owner.CombinedInputMap.GetEventsByAction(GameplayAction.showScores);
                bool wasPressed = false;
                for (i = 0; i < actions.Count; i++)
                {
                    if (actions[i].Matches(owner, InputChange.Pressed))
                    {
                        wasPressed = true;
                        break;
                    }
                }

                if (!wasPressed)
                {
                    window.Destroy();
                }
            };
            
            // Centring needs window.Parent, so the window is added first and then positioned from
            // the parent's display rectangle. Styles are then flagged down the tree so the new
            // position is picked up.
            if (parent != null)
            {
                parent.Add(window);
                window.Style.X = (window.Parent.DisplayRectangle.Width - window.Style.Width) / 2;
                window.Style.Y = (window.Parent.DisplayRectangle.Height - window.Style.Height) / 2;
                window.FlagStylesOnAllBelow();
            }

            return window;
        }

        /// <summary>
        /// Registers an updater named "cursor-hide" that sets cursor visibility and shape each time
        /// it runs, checking in order. While any Window without a "hide-with-overlay" style is
        /// present, the normal cursor shows. After MOUSE_AUTO_HIDE_TIME without mouse movement,
        /// with auto-hide on, the cursor is hidden for a mouse-driven local player. Otherwise that
        /// player gets the combat cursor when mouse input is accepted; without such a player, a
        /// gamepad hides the cursor, and the normal cursor is the fallback.
        /// </summary>
        static void StartMouseCursorUpdater()
        {
            Global.Game.Updater.Add("cursor-hide", delegate()
                {
                    // ShowGameMouse is reset to true on every run, so the cursor stays hidden only
                    // when one of the branches below hides it.
                    Xel.Graphics.ShowGameMouse = true;

                    if (GUI.Screen is CombatScreen)
                    {
                        List<Control> all = GUI.Screen.GetAllControls();
                        bool overlayShown = false;
                        for (int i = 0; i < all.Count; i++)
                        {
                            if (all[i] is Window && !all[i].Style.GetAs<bool>("hide-with-overlay"))
                            {
                                overlayShown = true;
                                break;
                            }
                        }

                        // inGame means some local player who processes input is steered by the
                        // mouse. It is only computed when no overlay window is up.
                        bool inGame = false;
                        if (!overlayShown)
                        {
                            for (int i = 0; i < Global.Session.Players.Count; i++)
                            {
                                if (Global.Session.Players[i].PlayerType.ShouldProcessInput() &&
                                    Global.Session.Players[i].Location == NetLocation.Local &&
                                    Global.Session.Players[i].InputByMouse)
                                {
                                    inGame = true;
                                    break;
                                }
                            }
                        }

                        if (overlayShown)
                        {
                            if (Xel.Graphics.Cursor == Cursors.CombatCursor)
                            {
                                Xel.Graphics.Cursor = Cursors.NormalCursor;
                            }

                            return;
                        }

                        // Auto-hide applies only to a mouse-driven local player; for anyone else
                        // the checks below still run.
                        if (Global.Now - InputGamePlay.timeLastMove >= InputGamePlay.MOUSE_AUTO_HIDE_TIME
                            && Global.Settings.CombatAutoHideMouse)
                        {
                            if (inGame)
                            {
                                Xel.Graphics.ShowGameMouse = false; return;
                            }
                        }

                        if (inGame && InputGamePlay.AcceptMouseInput)
                        {
                            Xel.Graphics.Cursor = Cursors.CombatCursor; return;
                        }
                        else
                        {
                            // With no mouse-driven local player, a connected gamepad hides the
                            // cursor as long as mouse input is accepted.
                            if (GameSettings.HasGamePad && InputGamePlay.AcceptMouseInput)
                            {
                                Xel.Graphics.ShowGameMouse = false; return;
                            }
                            else if (Xel.Graphics.Cursor == Cursors.CombatCursor)
                            {
                                Xel.Graphics.Cursor = Cursors.NormalCursor;
                            }
                        }
                    }
                    else
                    {
                        // Leaving combat restores the normal cursor and cancels the updater by its
                        // own name, so it stops once the screen has changed.
                        if (Xel.Graphics.Cursor == Cursors.CombatCursor)
                        {
                            Xel.Graphics.Cursor = Cursors.NormalCursor;
                        }
                        Global.Game.Updater.Cancel("cursor-hide");
                    }
                });
        }


        /// <summary>
        /// Sets the input override flag if a combat screen style where mouse input should apply is active.
        /// </summary>
        void ProcessMouseCursorOverride()
        {
            // Both flags start true on every update and are only ever cleared, so one qualifying
            // clicked control is enough to turn an input off.
            InputGamePlay.AcceptMouseInput = true;
            InputGamePlay.AcceptMouseTurn = true;

            List<Control> all = GetAllControls();
            // Here "active" means any click state other than NotClicked, such as a held button.
            List<Control> active = all.Where(c => c.State != ClickState.NotClicked).ToList();

            for (int i = 0; i < active.Count; i++)
            {
                // Skipped are hidden controls, controls whose exact type is Label, and controls
                // whose exact type is Panel with a transparent or null background; derived types
                // do not match these checks. Holding the pause button clears both flags, while
                // holding a touch override button clears only AcceptMouseInput, since it carries
                // only the turn key.
                if (active[i].Visible && active[i].GetType() != typeof(Label) &&
                    !(active[i].GetType() == typeof(Panel) && 
                    (HSL.Transparent.Equals(active[i].Style.BackColor) || 
                    active[i].Style.BackColor == null)))
                {
                    if (active[i].Style.Get(COMBAT_MOUSE_OVERRIDE_STYLE) == null)
                    {
                        InputGamePlay.AcceptMouseInput = false;
                    }
                    if (active[i].Style.Get(COMBAT_MOUSE_OVERRIDE_TURN_STYLE) == null)
                    {
                        InputGamePlay.AcceptMouseTurn = false;
                    }
                }
            }
        }

        public override void Update(float timeInSec)
        {
            // The mouse flags are recomputed after the base update, so they reflect this frame's
            // click states.
            base.Update(timeInSec);
            ProcessMouseCursorOverride();
        }
    }
}
