/*
 * Builds the game's developer windows: a Lua command console, a keypad for toggling numbered debug
 * flags, a campaign level picker, and small helpers that add other windows or alerts to the GUI
 * screen. The console points LuaHelp.LuaDebugOutput at a StreamWriter over the private
 * LabelStream, so Lua debug output lands in the console's scrolling label until the label's panel
 * is destroyed and the hook is set back to null. Commands typed in the console run through
 * Global.Lua, and any exception text is written back through the same output path. The windows are
 * built fresh on each call; only CreateWindow guards against opening a second copy.
 */
namespace Yargis.GUI {
    using System;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;
    using XEL;
    using XEL.GUI;
    using XEL.GUI.Controls;

    public static class CheatConsole {

        /// <summary>
        /// Matches the first run of digits in a level's display name; for example, "Level 12"
        /// yields "12", which is later parsed to 12.
        /// </summary>
        const string LEVEL_NUMBER_PATTERN = @"\d+";

        /// <summary>
        /// Returns null without building anything if a control matching "#CheatConsole" already
        /// exists under parent, so callers must handle a null result.
        /// </summary>
        public static Window CreateWindow(Control parent) {
            // The window below is named "CheatConsole"; that name and this selector must stay in
            // step, or the guard will not find an open console.
            if (ControlSelector.Parse("#CheatConsole").Get(parent) != null)
                return null;

            // These locals are assigned inside the object initializer and then captured by the
            // event handlers wired up after it.
            Label resultsLabel;
            TextBox TEXTBOX;
            Button GO_BUTTON;
            var window = new Window {
                Title = "Yargis Console",
                Name = "CheatConsole",
                Style = new Style{
                    Width = 550,
                    Height = 400,
                    X = 100,
                    Y = 100,
                },
                Children = {
                    new Panel {
                        // A scrolling panel that holds the output label below the input row, which
                        // starts at y 50; the label starts with zero height and is resized as text
                        // arrives.
                        Name = "ShrinkPanel",
                        Group = "DialogWindowChild",
                        Style = new Style{
                            Size = new Scalar2(new Scalar(0.95f, 10f), new Scalar(1f, -60f)),
                            Location = new Scalar2(10f, 50f),
                            OverflowY = OverflowMode.Scroll
                        },
                        Children = {
                            (resultsLabel = new Label {
                                Name = "Output",
                                Text = string.Empty,
                                Style = new Style{
                                    Height = Scalar.Zero,
                                    Width = new Scalar(1f,-20f),
                                    Location = Scalar2.Zero,
                                    TextWrap = true,
                                    TextAlignVert = VerticalAlign.Below,
                                }
                            }),
                        },
                        Events = { OnDestroy = a =>
                            LuaHelp.LuaDebugOutput = null //Give the debug output back to the console when we close this window.
                        }
                    },
                    (TEXTBOX = new TextBox {
                        Style = new Style{
                            Width = new Scalar(0.8f, 0f),
                            Height = 30f,
                            X = 10f,
                            Y = 10f,
                        }
                    }),
                    (GO_BUTTON = new Button {
                        Style = new Style{
                            Width = new Scalar(0.15f, 0f),
                            Height = 30f,
                            X = new Scalar(0.8f, 20f),
                            Y = 10f
                        },
                        Text = "Go"
                    })
                }
            };

            // AutoFlush makes every write call LabelStream.Flush, which is the only place buffered
            // text reaches the label; without it, output would sit in the writer's buffer.
            LuaHelp.LuaDebugOutput = new StreamWriter(new LabelStream(resultsLabel)) { AutoFlush = true };

            // Reads the command text and clears the box before running it, so the box is empty
            // even when the command throws. The handler sets ErrorHandler.TamperBit on every run
            // and never resets it here.
            GO_BUTTON.Events.OnLeftClick += a_ => {
                string cmd = TEXTBOX.Text;
                TEXTBOX.ClearText();
                ErrorHandler.TamperBit = true;
                try {
                    Global.Lua.DoString(cmd, "Cheat console");
                } catch (NLua.Exceptions.LuaScriptException ex) {
                    System.Console.WriteLine(ex);
                    LuaHelp.WriteLine("< " + ex.Message);
                    if (ex.InnerException != null)
                        LuaHelp.WriteLine("Inner exception: " + ex.InnerException.ToString());
                } catch (System.Exception ex) {
                    System.Console.WriteLine(ex);
                    LuaHelp.WriteLine("< " + ex.ToString());
                }
            };
            // Checks the live keyboard state instead of the event argument, and reuses the Go
            // handler by raising "onLeftClick", so Enter and the button run the same path.
            TEXTBOX.Events.OnKeyPress += a_ => {
                if (XEL.Xel.Input.Keyboard.Current.IsDown(Keys.Enter)) {
                    GO_BUTTON.Events.Invoke("onLeftClick", a_);
                    UIInput.SkipUIInput = true;
                }
            };
            // The window is attached before the text box is focused, so typing can start at once.
            parent.Add(window);
            TEXTBOX.Focus();

            return window;
        }
        
        /// <summary>
        /// Each Show helper builds a new window and adds it to the screen, with no duplicate check
        /// like the one in CreateWindow.
        /// </summary>
        public static void ShowDevWindow() {
            Global.GUI.Screen.Add(Screens.MainMenu.DevWindow());
        }

        public static void ShowCampaignWindow() {
            Global.GUI.Screen.Add(CampaignWindow());
        }

        public static void ShowDebugFlagsWindow() {
            Global.GUI.Screen.Add(DebugFlagsWindow());
        }

        public static void ShowFrameAdvance() {
            Global.GUI.Screen.Add(Debug.SessionTravelMenu.GetWindow());
        }
        public static void ShowMusicWindow() {
            Global.GUI.Screen.Add(Screens.OptionsGame.Create_UI_OPTIONS_GAME());
        }

        public static void DiagWindow() {
            // Converts Environment.NewLine to "\n" and trims the ends before showing the alert; on
            // Windows, each "\r\n" becomes "\n".
            string text = ErrorHandler.GenerateErrorMessage("Diagnostics", "Game Information", "Version History: ", null);
            text = text.Replace(Environment.NewLine, "\n").Trim();
            DialogWindow.Alert(Global.GUI.Screen, "Diagnostics", text, new Scalar(0.66f, 0f), new Scalar(1f, 0f));
        }
        /// <summary>
        /// Builds a keypad for entering a flag number, with Delete, Help and Toggle on the top row,
        /// digits 1 to 9 in a 3 by 3 grid, and 0, On and Off on the bottom row. Every flag action
        /// uses int.TryParse, so empty or non-numeric entry does nothing.
        /// </summary>
        public static Window DebugFlagsWindow() {
            Label flagDescription;
            TextBox entryBox;
            //We don't cache the debug flags window, since it doesn't need nor usually has a lot of text inside it.
            Scalar2 buttonSz = new Scalar2(new Scalar(0.3f, 0f), 30f);
            var wind = new Window {
                Name = "FlagWindow",
                Title = "Debug Flags",
                Style = new Style{
                    Location = new Scalar2(10, 10),
                    Size = new Scalar2(Scalar._50, Scalar._50),
                },
                Children = {
                    (flagDescription = new Label { 
                        Style = new Style { 
                            Location = new Scalar2(10, 210),
                            Size = new Scalar2(new Scalar(1f, -10f), 40f),
                        } ,
                        Text = string.Empty
                    }),
                    (entryBox = new TextBox { 
                        Style = new Style { 
                            Location = new Scalar2(5, 10),
                            Size = new Scalar2(new Scalar(1f, -10f), 40f),
                        }
                    }),
                    new Button { 
                        Name = "SetCompletion", 
                        Style = new Style {
                            Location = new Scalar2(10, 60),
                            Size = buttonSz,
                        },
                        Text = "Delete",
                        Events = { OnLeftClick = c_ => {
                            // Delete removes one character, like backspace, rather than clearing
                            // the whole entry.
                            entryBox.BackSpace();
                        }}
                    },
                    new Button { 
                        Name = "Help",
                        Style = new Style {
                            Location = new Scalar2(Scalar.Pct(0.3f) + 10, 60),
                            Size = buttonSz
                        },
                        Text = "Help",
                        Events = { OnLeftClick = c_ => {
                            ShowHelp();
                            // After the help alert opens, the label shows the whole flag set's
                            // string form.
                            flagDescription.Text = Global.Game.DebugFlags.ToString();
                        } }
                    },
                    new Button { 
                        Name = "Toggle",
                        Group = Button.ACCEPT_BUTTON_GROUP,
                        Style = new Style {
                            Location = new Scalar2(Scalar.Pct(0.6f) + 10, 60),
                            Size = buttonSz
                        },
                        Text = "Toggle",
                        Events = { OnLeftClick = c_ => {
                            int flag;
                            // Unlike On and Off, Toggle leaves the number in the box, so it can be
                            // toggled again right away.
                            if(int.TryParse(entryBox.Text, out flag)) {
                                Global.Game.DebugFlags.Toggle(flag);
                                flagDescription.Text = string.Format("Flag {0} is {1}.", flag, Global.Game.DebugFlags[flag]);
                            }
                        } }
                    }
                }
            };
            // x is the row and y is the column, and digit = x*3 + y + 1. For example, x=1, y=2
            // gives 6, placed at column offset Pct(0.6) and y = 90 + 30 = 120. The rows sit at y
            // 90, 120 and 150, and the 0 row at 180.
            for(int x = 0; x < 3; x++) {
                for(int y = 0; y < 3; y++) {
                    // The digit is declared inside the loop so each handler captures its own
                    // value; capturing x or y instead would give every button the values left
                    // after the loops end.
                    int digit = (x * 3 + y) + 1;
                    wind.Add(new Button {
                        Name = digit + "Button",
                        Style = new Style { 
                            Location = new Scalar2(Scalar.Pct(0.3f * y) + 10, 90f + x * 30f),
                            Size = buttonSz
                        },
                        Text = digit.ToString(),
                        Events = { OnLeftClick = c_ => {
                            entryBox.InsertAtCursor(digit.ToString());
                        } }
                    });
                }
            }

            // Zero sits in the first column of the bottom row, under 7, because the grid only
            // covers 1 to 9.
            wind.Add(new Button {
                Name = "0Button",
                Style = new Style {
                    Location = new Scalar2(10, 180),
                    Size = buttonSz
                },
                Text = "0",
                Events = { OnLeftClick = c_ => {
                    entryBox.InsertAtCursor("0");
                }},
            });

            wind.Add(new Button{
                Name = "Enable",
                Style = new Style {
                    Location = new Scalar2(Scalar.Pct(0.3f) + 10, 180),
                    Size = buttonSz
                },
                Text = "On",
                Events = { OnLeftClick = c_ => {
                    int flag;
                    if(int.TryParse(entryBox.Text, out flag)) {
                        Global.Game.DebugFlags.On(flag);
                        entryBox.ClearText();
                        flagDescription.Text = string.Format("Flag {0} is now ON", flag);
                    }
                }}
            });
            
            
            wind.Add(new Button{
                Name = "Disable",
                Style = new Style {
                    Location = new Scalar2(Scalar.Pct(0.6f) + 10, 180),
                    Size = buttonSz
                },
                Text = "Off",
                Events = { OnLeftClick = c_ => {
                    int flag;
                    if(int.TryParse(entryBox.Text, out flag)) {
                        Global.Game.DebugFlags.Off(flag);
                        entryBox.ClearText();
                        flagDescription.Text = string.Format("Flag {0} is now OFF", flag);
                    }
                }},
            });
            
            return wind;
        }

        /// <summary>
        /// Lists the single-player levels in a drop-down; picking one enters that level, using the
        /// number taken from its display name. Two buttons reset completion data on the active
        /// player.
        /// </summary>
        public static Window CampaignWindow() {
            Scalar2 buttonSz = new Scalar2(new Scalar(1f, 0f), 30f);
            DropDownMenu dd;
            var wind = new Window {
                Name = "CampaignWindow",
                Title = "Campaign Simulator",
                Style = new Style {
                    Location = new Scalar2(10, 10),
                    Size = new Scalar2(Scalar._50, Scalar._50),
                },
                Children = {
                    (dd = new DropDownMenu {
                        Style = new Style {
                            Location = new Scalar2(5, 10),
                            Size = new Scalar2(new Scalar(1f, -10f), 40f)
                        },
                        InitialText = "Level ...",
                        OverrideMenuWidth = true
                    }).SetItemHeight(40f),
                    new Button { 
                        Name = "SetCompletion", 
                        Style = new Style {
                            Location = new Scalar2(0, 60f),
                            Size = buttonSz,
                        },
                        Text = "Clear Campaign Completion",
                        Events = { OnLeftClick = c_ => {
                            // Empties the CompletedLevels collection directly.
                            Global.ActivePlayer.CampaignData.CompletedLevels.Clear();
                        }}
                    },
                    new Button { 
                        Name = "ClearCompletion",
                        Style = new Style {
                            Location = new Scalar2(0, 100f),
                            Size = buttonSz
                        },
                        Text = "Clear All Completion",
                        Events = { OnLeftClick = a_ => {
                            // Calls SetLevelCompletion with TimeSpan.Zero for each level index
                            // from 0 to 99; indexes outside that range are untouched.
                            for(int level = 0; level < 100; level++)
                                Global.ActivePlayer.CampaignData.SetLevelCompletion(level, System.TimeSpan.Zero);
                        }}
                    }
                }
            };
            foreach(CachedLoadableFile luaFile in Global.Game.SinglePlayerLevelList.Levels) {
                var displayName = luaFile.DisplayName;
                
                var item = dd.AddItem(displayName);
                item.Events.OnLeftClick += c_ => {
                    // Only the first digit run counts, so "Level 3-2" enters level 3. A name with
                    // no digits gives an empty Match.Value, and int.Parse then throws
                    // FormatException when that item is clicked.
                    SinglePlayer.EnterSinglePlayerLevel(int.Parse(Regex.Match(displayName, LEVEL_NUMBER_PATTERN).Value));
                };
                
            }


            return wind;
        }
        
        public static void ShowHelp() {
            // Removes every occurrence of FlagDescription from FlagDescriptionLog and converts
            // newlines to "\n" before showing the alert.
            string text = GameInformation.FlagDescriptionLog;
            text = text.Replace(GameInformation.FlagDescription, string.Empty).Replace(Environment.NewLine, "\n");
            DialogWindow.Alert(Global.GUI.Screen, "Help", text, new Scalar(0.66f, 0f), new Scalar(1f, 0f));
        }

        /// <summary>
        /// A write-only, non-seekable stream: Write only adds decoded text to a StringBuilder, and
        /// Flush moves it into the label. Length reports buffered characters, not bytes.
        /// </summary>
        private sealed class LabelStream : Stream {
            private Label label;
            private StringBuilder buffer;

            public LabelStream(Label label) {
                this.label = label;
                buffer = new StringBuilder();
            }

            public override bool CanRead {
                get { return false; }
            }

            public override bool CanWrite {
                get { return true; }
            }

            public override bool CanSeek {
                get { return false; }
            }

            public override long Length {
                get { return buffer.Length; }
            }

            public override long Position {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }

            public override void Write(byte[] data, int offset, int count) {
                // Each Write call decodes its own bytes with Encoding.Default before appending
                // them.
                string text = Encoding.Default.GetString(data, offset, count);
                buffer.Append(text);
            }

            public override void Flush() {
                string text = buffer.ToString();
                buffer.Clear();
                // An empty flush returns early, so the label is not re-measured or scrolled when
                // nothing was written.
                if (string.IsNullOrEmpty(text))
                    return;
                text = text.Replace(Environment.NewLine, "\n");
                label.Text += text;
                TextScrolling.SetHeight(label);
                // While the measured height is above the maximum texture size, this removes the
                // first character and measures again, so the oldest output is dropped first, one
                // character per pass. Height is reset to 0 before each new measure.
                while ((int)label.Style.Height > GameSettings.GetMaxTextureSize()) {
                    label.Style.Height = 0;
                    label.Text = label.Text.Substring(1);
                    TextScrolling.SetHeight(label);
                }
                // Scrolls the panel that holds the label, using ScrollY(1f); a label with no
                // parent is left as it is.
                if (label.Parent != null)
                    label.Parent.ScrollY(1f);
            }

            public override long Seek(long offset, SeekOrigin origin) {
                throw new NotSupportedException();
            }

            public override int Read(byte[] data, int offset, int count) {
                throw new NotSupportedException();
            }

            public override void SetLength(long value) {
                // StringBuilder.Length is an int, so lengths of int.MaxValue or more are rejected
                // here; negative values are rejected by StringBuilder itself.
                if (value >= int.MaxValue)
                    throw new ArgumentException("Length is too large.", "value");
                buffer.Length = (int)value;
            }
        }
    }
}
