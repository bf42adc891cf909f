/*
 * Builds the settings menu screen: three side-by-side panels for gameplay, video and audio
 * options, a version label along the bottom, and a button that restores default settings. Each
 * control takes its starting value from Global.Settings and writes changes back. Sliders and
 * percentage labels poll on every OnUpdate, while check boxes and list items react to their own
 * events. After a write the handlers call ApplyGraphicsSettings, ApplyXELSettings or
 * Sound.ApplySoundVolumes. Choices that reshape the whole graphics setup (a preset, a resolution,
 * the reset button) rebuild the screen by switching to a new Settings instance without history,
 * passing the inGame flag along. A single graphics option marks the preset as custom through
 * SetCustomGraphicsLevel, and a resolution change opens a timed confirmation dialog that can
 * restore the previous mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XEL;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI.Screens
{
    /// <summary>
    /// Settings menu screen built on MenuScreen. All of its controls are created once, in the
    /// constructor, by Create and the three panel builders it calls.
    /// </summary>
    public class Settings : MenuScreen
    {
        /// <summary>
        /// The four volume sliders are kept as fields so that SoundVolumeChanged can push volumes
        /// changed elsewhere back into them. They are assigned inside AudioOptions, so they are
        /// null until Create has run.
        /// </summary>
        private SliderX sliderMasterVol;
        private SliderX sliderMusicVol;
        private SliderX sliderSoundVol;
        private SliderX sliderMessageVol;
        /// <summary>
        /// Kept as a field so SetCustomGraphicsLevel can clear its selection when any single
        /// graphics option changes. It is only created when UIAndroid is false, so it stays null on
        /// that layout.
        /// </summary>
        private DropDownMenu DropDownSettingLevel; //Graphics
        /// <summary>
        /// Carried into every rebuilt Settings instance (presets, resolution changes, Reset) so the
        /// screen keeps the same mode across rebuilds.
        /// </summary>
        private bool inGame = false;
        /// <summary>
        /// The order matters here. Create builds every panel first, then the back button is added,
        /// and the back image is replaced only when a session exists and the screen was opened with
        /// the in-game flag.
        /// </summary>
        public Settings(bool _inGame = false)
            : base(Defines.MENU_SETTINGS, Defines.MENU_SETTINGS_DESC, true)
        {
            inGame = _inGame;

            Create();

            AddBackButton();

            if (Global.Session != null && inGame)
            {
                // Only swaps in a fresh ImageStyle; both conditions must hold, so a session alone
                // or the flag alone leaves the style from the base constructor in place.
                this.Style.BackImage = new ImageStyle();
            }
        }

        /// <summary>
        /// Length of the countdown in the resolution confirmation dialog. The remaining seconds
        /// shown there are this value minus the time since the dialog opened.
        /// </summary>
        static readonly TimeSpan resetPromptTime = TimeSpan.FromSeconds(15.0);

        /// <summary>
        /// 设置界面控件
        /// </summary>
        public void Create()
        {
            // Holds the panel added just before, so the next panel's X can be taken from its right
            // edge.
            Control panel;
            //------ panels
            Panel panelGameplay = new Panel() { Text = Defines.MENU_OPTION_GAMEPLAY, Name = "panelGameplay" };
            // Panels start 60 pixels down and take the full height minus 110 (60 above, 50 below
            // for the bottom button and version label). The outer two are a third of the width
            // minus 5 and the middle one a third minus 10. With a 960-pixel-wide screen the widths
            // come to 315, 310 and 315, and the two 10-pixel gaps make 960 in total.
            panelGameplay.Style.X = 0;
            panelGameplay.Style.Y = 60;
            panelGameplay.Style.Width = new Scalar(1f / 3f, -5);
            panelGameplay.Style.Height = new Scalar(1f, -60 -50);
            // Add returns the control it added, and the panel must already be added before its
            // Rectangle is read for the next panel's position.
            panel = Add(panelGameplay);
            GameplayOptions(panelGameplay);

            Panel panelVideo = new Panel() { Text = Defines.MENU_OPTION_VIDEO, Name = "panelVideo" };
            // Placed 10 pixels right of the gameplay panel's right edge, which is why the panels
            // have to be added in this left-to-right order.
            panelVideo.Style.X = panel.Style.Rectangle.Right + 10;
            panelVideo.Style.Y = 60;
            panelVideo.Style.Width = new Scalar(1f / 3f, -10);
            panelVideo.Style.Height = new Scalar(1f, -60 - 50);
            panel = Add(panelVideo);
            VideoOptions(panelVideo);

            Panel panelAudio = new Panel() { Text = Defines.MENU_OPTION_AUDIO, Name = "panelAudio" };
            // Same rule again: 10 pixels right of the video panel, read from the panel variable
            // that now holds the video panel.
            panelAudio.Style.X = panel.Style.Rectangle.Right + 10;
            panelAudio.Style.Y = 60;
            panelAudio.Style.Width = new Scalar(1f / 3f, -5);
            panelAudio.Style.Height = new Scalar(1f, -60 - 50);// offset from top, offset from bottom 
            panel = Add(panelAudio);
            AudioOptions(panelAudio);
            // When audio is not available, the mic-denied message is appended to the audio panel's
            // title; the sliders are still built and shown.
            if (!Sound.IsAudioEnabled())
                panelAudio.Style.TextValue += Defines.MSG_MIC_DENIED;

            Label versionLabel = CreateGameVersionLabel();
            // Double-clicking the version label opens the cheat console window on this screen.
            versionLabel.Events.OnDoubleLeftClick += delegate(Control control) { CheatConsole.CreateWindow(this); };
            Add(versionLabel);

            // back button
            Button done = new Button() { Name = "button_done" };
            // Centred horizontally: half the width minus 100, which is half of the 200-pixel
            // button width. Its top sits 40 pixels above the bottom edge.
            done.Style.Location = new Scalar2(new Scalar(.5f, -100), new Scalar(1f, -40));
            done.Style.Size = new Scalar2(200, 30);
            // Despite the variable name, this button is labelled as a settings reset and restores
            // defaults.
            done.Text = Defines.MENU_SETTINGS_RESET;
            done.Events.OnLeftClick += delegate(Control a)
            {
                // A brand-new GameSettings replaces the current one before anything is applied, so
                // the calls below act on default values. The version number and the highest
                // resolution the device offers are filled in, then graphics, XEL and PlazSharp
                // settings are applied. Both level lists are reset, and the screen is rebuilt so
                // every control rereads the new values.
                Global.Game.Settings = new GameSettings();
                Global.Game.Settings.SetVersionNumber();
                Global.Game.Settings.SetHighestResolution(Global.Game.GraphicsDevice);
                Global.Game.Settings.ApplyGraphicsSettings(false);
                Global.Game.Settings.ApplyXELSettings();
                Global.Game.Settings.ApplyPlazSharpSettings();
                Global.Game.MultiplayerLevelList.Reset();
                Global.Game.SinglePlayerLevelList.Reset();
                // Rebuilding is needed because the controls only read settings when they are
                // created; without it they would keep showing the old values.
                Reset();
            };
            Add(done);

            // Called once, after every child and panel has been added.
            FlagStylesOnAllBelow();
        }
        /// <summary>
        /// Fills the gameplay panel. Each control's Y is taken from the control added before it
        /// through the running last variable, so reordering blocks moves everything below them.
        /// </summary>
        public void GameplayOptions(Panel pnl)//填上游戏相关内容
        {
            pnl.Group = Defines.GENERAL;
            //------ control settings
            Control last;
            {
                // Key-binding button at the top of the panel, 50 pixels down, 200 by 30.
                Button configure = new Button()
                {
                    Group = Defines.GROUP_ACTIONS,
                    Style = { 
                        Location = new Scalar2(0,50),
                        Size = new Scalar2(200, 30),
                        TextValue = Defines.CONFIGURE_KEY_BINDING
                    }
                };
                configure.Events.OnLeftClick += delegate(Control a)
                {
                    // Collects the names of session players whose keys may be remapped. With no
                    // session the list stays empty.
                    List<string> remapable = new List<string>();
                    if (Global.Session != null)
                    {
                        for (int i = 0; i < Global.Session.Players.Count; i++)
                        {
                            if (KeyMapping.CanRemapPlayerKeys(Global.Session.Players[i]))
                                remapable.Add(Global.Session.Players[i].Name);
                        }
                    }

                    // With two or more remappable players the user picks one from a dialog. With
                    // zero or one (including the no-session case) the key map dialog opens
                    // straight away for the active player.
                    if (remapable.Count > 1)
                    {
                        Player player = Global.ActivePlayer;
                        DialogWindow dialog = DialogWindow.Alert(this, Defines.CONFIGURE_KEY_BINDING, Defines.CONFIGURE_KEY_BINDING_TEXT, 500, 200);
                        // The alert's own buttons are removed and replaced by one button per
                        // player name, so the dialog's Response is the chosen player's name.
                        dialog.ButtonArea.DestroyChildren();
                        foreach (string player_name in remapable)
                        {
                            dialog.AddButton(player_name);
                        }
                        dialog.Events.OnDialogResponse += delegate(Control control)
                        {
                            // A null Response means no player button was picked, and then no key
                            // map dialog is opened.
                            if (dialog.Response != null)
                            {
                                // The response text is turned back into a player by name, and the
                                // key map dialog for that player is added to this screen.
                                player = Global.Session.Players.GetPlayerByName(dialog.Response);
                                Add(KeyMapping.CreateKeyMapDialog(player));
                            }
                        };

                    }
                    else
                        Add(KeyMapping.CreateKeyMapDialog(Global.ActivePlayer));
                };
                // The button becomes the anchor for the next row.
                last = pnl.Add(configure);
            }

            //------ other settings

            if (!Global.Settings.UIAndroid)
            {
                // Desktop layout only: a check box for pausing combat when the window loses focus.
                // It writes the setting directly, with no apply call.
                CheckBox ci = new CheckBox() { Group = Defines.GROUP_GAMEPLAY_OPT };
                // Rows in this panel are placed 40 pixels below the previous control's top, not
                // below its bottom.
                ci.Style.Location = new Scalar2(0, last.Style.Y + 40);
                ci.IsChecked = Global.Settings.CombatPauseOnFocusLost;
                ci.Events.OnCheckChanged += delegate(Control a)
                {
                    Global.Settings.CombatPauseOnFocusLost = ((CheckBox)a).IsChecked;
                };
                last = pnl.Add(ci);

                // The caption is placed 10 pixels right of the check box, using CascadedStyle for
                // the resolved rectangle; it shares the check box's Y.
                Label il = new Label
                {
                    Group = Defines.GROUP_GAMEPLAY_OPT_TEXT,
                    Style = {
                        Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y),
                        Size = new Scalar2(500, 30),
                        TextValue = Defines.PAUSE_WHEN_NOT_IN_FOCUSED,
                    }
                };
                last = pnl.Add(il);

                //--------- mouse sensitivity

                Label ml = new  Label
                {
                    Group = Defines.GROUP_GAMEPLAY_OPT_TEXT,
                    Style = { 
                        Location = new Scalar2(0, last.Style.Rectangle.Bottom + 20),
                        Size = new Scalar2(190, 30),
                        TextValue = Defines.MSG_MOUSE_SENSITIVITY,
                    }
                };
                // The caption label becomes last, and the slider below is positioned from it.
                last = pnl.Add(ml);

                // Percentage readout placed right of the sensitivity caption. It is not assigned
                // to last, so the slider is still placed under the caption.
                Label lm = new Label //display percentage
                {
                    Group = Defines.GROUP_GAMEPLAY_OPT_TEXT,
                    Style = { 
                        Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y),
                        Size = new Scalar2(80, 30),
                    }
                };
                lm.Events.OnUpdate += delegate(Control a)
                {
                    // Shows the sensitivity times 200, truncated to an integer. A stored 0.5 reads
                    // 100%, 1.0 reads 200%, and 0.333 reads 66%.
                    string text = string.Format("{0}%", (int)(Global.Settings.InputMouseSensitivity * 200f));
                    // Text is only assigned when it differs, so the label is not touched on every
                    // update.
                    if (a.Style.TextValue != text)
                        a.Style.TextValue = text;
                };
                pnl.Add(lm);

                // Slider inset 10 pixels with the panel width minus 20, placed 5 below the
                // caption, with 20 steps.
                SliderX si = new  SliderX {
                    Style = { 
                        Location = new Scalar2(10, last.Style.Rectangle.Bottom + 5),
                        Size = new Scalar2(new Scalar(1f, -20), 30),
            },
                    Steps = 20
                };
                // Polled on every update. The setting is written and ApplyXELSettings runs only
                // when the slider value differs from the stored one, so an idle slider costs one
                // comparison per frame.
                si.Events.OnUpdate += delegate(Control a)
                {
                    float value = si.NormalizedValue;
                    if (Global.Settings.InputMouseSensitivity != value)
                    {
                        Global.Settings.InputMouseSensitivity = value;
                        Global.Settings.ApplyXELSettings();
                    }
                };
                last = pnl.Add(si);
                // The starting value is set after the handler is attached and the slider added.
                // Because the handler compares against the stored value, the first update does not
                // reapply settings unless the slider reports a different value.
                si.NormalizedValue = Global.Settings.InputMouseSensitivity;
            }
            else
            {
                // Touch layout: a touch-controls caption, the controller-location dropdown and the
                // booster check box replace the focus and mouse rows.
                Label touchLabel = new Label
                {
                    Group = Defines.GROUP_GAMEPLAY_OPT_TEXT,
                    Style = { 
                        Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10),
                        Size = new Scalar2(180, 30),
                        TextValue = Defines.TOUCH_CONTROLS,
                    }
                };
                last = pnl.Add(touchLabel);

                // Dropdown spans the panel width minus 20 and is filled by AddPlayerItems, which
                // also selects the item matching the stored touch location.
                DropDownMenu dd = new DropDownMenu();
                dd.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                dd.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                dd.InitialText = Defines.TOUCH_CONTROLLER_LOCATION;
                dd.SetItemHeight(30);
                AddPlayerItems(dd);
                dd.ArrangeItems();
                last = pnl.Add(dd);

                //Booster/

                CheckBox ci = new CheckBox() {
                    Group = Defines.GROUP_GAMEPLAY_OPT,
                    Style = { Location = new Scalar2(0, last.Style.Y + 40),}
                };
                // Booster check box starts from UITouchMulti and writes it back on change, with no
                // apply call.
                ci.IsChecked = Global.Settings.UITouchMulti;
                ci.Events.OnCheckChanged += delegate(Control a)
                {
                    Global.Settings.UITouchMulti = ((CheckBox)a).IsChecked;
                };
                last = pnl.Add(ci);

                // Caption for the booster check box, placed to its right on the same row.
                Label il = new Label {
                    Group = Defines.GROUP_GAMEPLAY_OPT_TEXT,
                    Style = {
                        Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y),
                        Size = new Scalar2(500, 30),
                        TextValue = Defines.TOUCH_BOOSTER
                    }
                };
                last = pnl.Add(il);
            }

            // mod list

            if (Global.Game.Mods.Count > 0)
            {
                // Mod list label, shown only when at least one mod is present. Its height is the
                // panel height minus the previous control's bottom minus 20, so it fills the rest
                // of the panel, wraps, and is aligned to the top.
                Label ml = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                ml.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 20);
                ml.Style.Size = new Scalar2(Scalar._100, pnl.Style.Height - last.Style.Rectangle.Bottom - 20);
                ml.Style.TextAlignVert = VerticalAlign.Top;
                ml.Style.TextWrap = true;

                // The names are joined with a space before the first name and a comma and space
                // before each later one. Mods A and B give the server-mods text followed by " A,
                // B".
                string mods = Defines.SERVER_MODS;
                for (int i = 0; i < Global.Game.Mods.Count; i++)
                {
                    if (i != 0)
                        mods += ", ";
                    else
                        mods += " ";

                    mods += Global.Game.Mods[i].Name;
                }

                ml.Style.TextValue = mods;

                last = pnl.Add(ml);
            }
        }
        /// <summary>
        /// Fills the audio panel with four rows: music, game sound, interface and message volume.
        /// Each row has a caption, a slider below it and a percentage label to the caption's right,
        /// and each slider is stored in its field for SoundVolumeChanged.
        /// </summary>
        public void AudioOptions(Panel pnl)
        {
            pnl.Group = Defines.GENERAL;
            Control last;

            //------ sound settings
            {
                //music_vol
                {
                    // First caption at a fixed 50 pixels down, matching the first control in the
                    // other panels.
                    Label l = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    l.Style.Location = new Scalar2(0, 50);
                    l.Style.Size = new Scalar2(170, 30);
                    l.Style.TextValue = Defines.MUSIC_VOLUME;
                    last = pnl.Add(l);
                    sliderMusicVol = new SliderX { Name = "sliderMusicVol" };
                    sliderMusicVol.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                    sliderMusicVol.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                    // Polled per update. The volume is written and Sound.ApplySoundVolumes runs
                    // only when the slider value differs from the stored music volume.
                    sliderMusicVol.Events.OnUpdate += delegate(Control a)
                    {
                        float value = sliderMusicVol.NormalizedValue;
                        if (Global.Settings.SoundMusicVolume != value)
                        {
                            Global.Settings.SoundMusicVolume = value;
                            Sound.ApplySoundVolumes();
                        }
                    };

                    last = pnl.Add(sliderMusicVol);
                    // Set after the slider is added, so the polling handler finds the values equal
                    // and does not reapply.
                    sliderMusicVol.NormalizedValue = Global.Settings.SoundMusicVolume;

                    Label lm = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    // Positioned from the caption l, not from last, which now holds the slider.
                    lm.Style.Location = new Scalar2(l.CascadedStyle.Rectangle.Right + 10, l.Style.Y);
                    lm.Style.Size = new Scalar2(80, 30);
                    lm.Events.OnUpdate += delegate(Control a)
                    {
                        string text;
                        // Zero or below reads as muted. Otherwise the value is shown as a rounded
                        // percentage: 0.456 gives 46%. Math.Round rounds half to even, so 0.125
                        // gives 12%.
                        if (sliderMusicVol.NormalizedValue <= 0)
                        {
                            text = Defines.MUTED;
                        }
                        else
                            text = string.Format("{0}%", System.Math.Round(sliderMusicVol.NormalizedValue * 100));
                        if (a.Style.TextValue != text)
                            a.Style.TextValue = text;
                    };
                    pnl.Add(lm);
                }

                //sound_vol
                                # region 2
                {
                    Label l = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    // This caption is placed 40 pixels below the top of the music slider (last),
                    // while the later rows go 10 pixels below the previous slider's bottom.
                    l.Style.Location = new Scalar2(0, last.Style.Y + 40);
                    l.Style.Size = new Scalar2(170, 30);
                    l.Style.TextValue = Defines.SFX_VOLUME;
                    last = pnl.Add(l);
                    sliderSoundVol = new SliderX { Name = "sliderSoundVol" };
                    sliderSoundVol.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                    sliderSoundVol.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                    // Writes the game sound volume and reapplies volumes only when the slider
                    // value has changed.
                    sliderSoundVol.Events.OnUpdate += delegate(Control a)
                    {
                        float value = sliderSoundVol.NormalizedValue;
                        if (Global.Settings.SoundGameVolume != value)
                        {
                            Global.Settings.SoundGameVolume = value;
                            Sound.ApplySoundVolumes();
                        }
                    };
                    // One shared handler plays a test sound both when the grip is dropped and when
                    // the slider jumps, so the user hears the new level without playing.
                    ControlEventHandler playTestSound = delegate(Control a)
                    {
                        Sound.PlayGameTestSound();
                    };
                    sliderSoundVol.Grip.Events.OnDrop += playTestSound;
                    sliderSoundVol.Events.Add(Slider.EVENT_SLIDER_JUMP, playTestSound);
                    last = pnl.Add(sliderSoundVol);
                    // The starting value is set after the slider is added, as with the music
                    // slider.
                    sliderSoundVol.NormalizedValue = Global.Settings.SoundGameVolume;


                    Label lp = new Label();
                    lp.Style.Location = new Scalar2(l.CascadedStyle.Rectangle.Right + 10, l.Style.Y);
                    lp.Style.Size = new Scalar2(80, 30);
                    // Same muted-or-percent readout as the music row, reading the game sound
                    // slider.
                    lp.Events.OnUpdate += delegate(Control a)
                    {
                        string text;
                        if (sliderSoundVol.NormalizedValue <= 0)
                        {
                            text = Defines.MUTED;
                        }
                        else
                            text = string.Format("{0}%", Math.Round(sliderSoundVol.NormalizedValue * 100));
                        if (a.Style.TextValue != text)
                            a.Style.TextValue = text;
                    };
                    pnl.Add(lp);
                }

                //interface_vol
                {
                    Label l = new Label();
                    // From here rows start 10 pixels below the bottom of the previous slider.
                    l.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    l.Style.Size = new Scalar2(170, 30);
                    l.Style.TextValue = Defines.INTERFACE_VOLUME;
                    last = pnl.Add(l);
                    // Despite its name, this slider drives SoundInterfaceVolume. Its slider sits
                    // 10 pixels under the caption, where the first two sit 5 under.
                    sliderMasterVol = new SliderX { Name = "sliderMasterVol" };
                    sliderMasterVol.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 10);
                    sliderMasterVol.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                    // Interface volume is written back and applied only on change, like the other
                    // rows.
                    sliderMasterVol.Events.OnUpdate += delegate(Control a)
                    {
                        float value = sliderMasterVol.NormalizedValue;
                        if (Global.Settings.SoundInterfaceVolume != value)
                        {
                            Global.Settings.SoundInterfaceVolume = value;
                            Sound.ApplySoundVolumes();
                        }
                    };
                    // Plays the interface test sound on grip drop or slider jump.
                    ControlEventHandler playTestSound = delegate(Control a)
                    {
                        Sound.PlayInterfaceTestSound();
                    };
                    sliderMasterVol.Grip.Events.OnDrop += playTestSound;
                    sliderMasterVol.Events.Add(Slider.EVENT_SLIDER_JUMP, playTestSound);
                    last = pnl.Add(sliderMasterVol);
                    sliderMasterVol.NormalizedValue = Global.Settings.SoundInterfaceVolume;

                    Label lm = new Label();
                    lm.Style.Location = new Scalar2(l.CascadedStyle.Rectangle.Right + 10, l.Style.Y);
                    lm.Style.Size = new Scalar2(80, 30);
                    // Muted below or at zero, otherwise a rounded percentage of the interface
                    // slider.
                    lm.Events.OnUpdate += delegate(Control a)
                    {
                        string text;
                        if (sliderMasterVol.NormalizedValue <= 0)
                        {
                            text = Defines.MUTED;
                        }
                        else
                            text = string.Format("{0}%", Math.Round(sliderMasterVol.NormalizedValue * 100));
                        if (a.Style.TextValue != text)
                            a.Style.TextValue = text;
                    };
                    pnl.Add(lm);
                }

                //message_vol
                {
                    Label l = new Label();
                    l.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    l.Style.Size = new Scalar2(170, 30);
                    l.Style.TextValue = Defines.MESSAGE_VOLUME;
                    last = pnl.Add(l);
                    // Message volume row, built in the same pattern as the interface row.
                    sliderMessageVol = new SliderX() { Name = "sliderMessageVol" };
                    sliderMessageVol.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 10);
                    sliderMessageVol.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                    // Message volume is written and applied only when the slider value changes.
                    sliderMessageVol.Events.OnUpdate += delegate(Control a)
                    {
                        float value = sliderMessageVol.NormalizedValue;
                        if (Global.Settings.SoundMessagesVolume != value)
                        {
                            Global.Settings.SoundMessagesVolume = value;
                            Sound.ApplySoundVolumes();
                        }
                    };
                    // Plays the message test sound on grip drop or slider jump.
                    ControlEventHandler playTestSound = delegate(Control a)
                    {
                        Sound.PlayMessageTestSound();
                    };
                    sliderMessageVol.Grip.Events.OnDrop += playTestSound;
                    sliderMessageVol.Events.Add(Slider.EVENT_SLIDER_JUMP, playTestSound);
                    last = pnl.Add(sliderMessageVol);
                    sliderMessageVol.NormalizedValue = Global.Settings.SoundMessagesVolume;


                    Label lm = new Label();
                    lm.Style.Location = new Scalar2(l.CascadedStyle.Rectangle.Right + 10, l.Style.Y);
                    lm.Style.Size = new Scalar2(80, 30);
                    // Muted at zero, otherwise a rounded percentage of the message slider.
                    lm.Events.OnUpdate += delegate(Control a)
                    {
                        string text;
                        if (sliderMessageVol.NormalizedValue <= 0)
                        {
                            text = Defines.MUTED;
                        }
                        else
                            text = string.Format("{0}%", Math.Round(sliderMessageVol.NormalizedValue * 100));
                        if (a.Style.TextValue != text)
                            a.Style.TextValue = text;
                    };
                    pnl.Add(lm);
                }
            }
            # endregion
        }
        /// <summary>
        /// Copies the four stored volumes into the sliders, for when volumes change outside this
        /// screen. It needs AudioOptions to have run first, which the constructor ensures through
        /// Create. Afterwards each slider's polling handler finds the value equal to the setting
        /// and does not reapply.
        /// </summary>
        public void SoundVolumeChanged()
        {
            sliderMusicVol.NormalizedValue = Global.Settings.SoundMusicVolume;
            sliderSoundVol.NormalizedValue = Global.Settings.SoundGameVolume;
            sliderMasterVol.NormalizedValue = Global.Settings.SoundInterfaceVolume;
            sliderMessageVol.NormalizedValue = Global.Settings.SoundMessagesVolume;
        }

        /// <summary>
        /// Adds a check box at the given position and a 180-wide caption 10 pixels to its right on
        /// the same Y. No handler or checked state is attached here.
        /// </summary>
        private static void AddCheckBox(Panel pnl, string text, Scalar x, Scalar y)
        {
            CheckBox cb = new CheckBox { Group = Defines.GROUP_GAMEPLAY_OPT };
            cb.Style.Location = new Scalar2(x, y);
            pnl.Add(cb);

            Label l = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
            l.Style.Location = new Scalar2(cb.CascadedStyle.Rectangle.Right + 10, y);
            l.Style.Size = new Scalar2(180, 30);
            l.Style.TextValue = text;

            pnl.Add(l);
        }
        /// <summary>
        /// 显卡Graphics
        /// </summary>
        /// <param name="pnl"></param>
        public void VideoOptions(Panel pnl)
        {
            // last starts as null. On the touch layout the preset block is skipped, so the
            // resolution caption uses a fixed Y there instead of reading last.
            pnl.Group = Defines.GENERAL;
            Control last = null;

            //------ video settings
            {
                // Desktop layout only: the effects-level preset dropdown heads the panel.
                if (!Global.Settings.UIAndroid)
                {
                    //presets
                    {
                        Label l = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                        l.Style.Location = new Scalar2(0, 50);
                        l.Style.Size = new Scalar2(190, 30);
                        l.Style.TextValue = "Effects Level:";
                        last = pnl.Add(l);

                        // Stored in the field so SetCustomGraphicsLevel can clear its selection
                        // later. Its initial text is the custom-level text.
                        DropDownSettingLevel = new DropDownMenu();
                        DropDownSettingLevel.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                        DropDownSettingLevel.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                        DropDownSettingLevel.InitialText = Defines.GRAPHICS_SETTINGS_CUSTOM;
                        DropDownSettingLevel.SetItemHeight(30);
                        // Adds one item per preset and selects the one matching the stored
                        // GraphicsPreset. With preset 0 (custom) no item is selected.
                        List_Effects_Level(DropDownSettingLevel);
                        DropDownSettingLevel.ArrangeItems();

                        last = pnl.Add(DropDownSettingLevel);
                    }
                }

                //resolution
                {
                    Label res = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    // With the preset dropdown present, the caption goes 10 below it. On the touch
                    // layout it takes the fixed top position of 50.
                    if (!Global.Settings.UIAndroid)
                        res.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    else
                        res.Style.Location = new Scalar2(0, 50);
                    res.Style.Size = new Scalar2(190, 30);
                    res.Style.TextValue = Defines.GRAPHICS_SETTINGS_RESOLUTION;
                    last = pnl.Add(res);

                    DropDownMenu resItems = new DropDownMenu();
                    resItems.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                    resItems.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                    resItems.InitialText = Defines.GRAPHICS_RESOLUTION_INIT;
                    resItems.SetItemHeight(30);
                    // Fills the dropdown with sorted display modes and always selects the current
                    // mode, adding it if the device list lacks it.
                    List_Resolution(resItems);
                    resItems.ArrangeItems();
                    last = pnl.Add(resItems);
                }

                // Full-screen and vsync check boxes exist only on the desktop layout.
                if (!Global.Settings.UIAndroid)
                {
                    CheckBox fullscreen = new CheckBox();
                    fullscreen.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    fullscreen.IsChecked = Global.Settings.GraphicsFullScreen;
                    // Toggling full screen applies graphics with false, leaves the preset
                    // untouched and does not rebuild the screen.
                    fullscreen.Events.OnCheckChanged += delegate(Control a)
                    {
                        Global.Settings.GraphicsFullScreen = ((CheckBox)a).IsChecked;
                        Global.Settings.ApplyGraphicsSettings(false);
                    };
                    last = pnl.Add(fullscreen);

                    Label l_ = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    l_.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y);
                    l_.Style.Size = new Scalar2(120, 30);
                    l_.Style.TextValue = Defines.GRAPHICS_SETTINGS_FULLSCREEN;
                    last = pnl.Add(l_);

                    CheckBox vsync = new CheckBox();
                    vsync.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    vsync.IsChecked = Global.Settings.GraphicsVSync;
                    // Vsync is applied with true and also turns the preset into custom, since
                    // presets set vsync themselves.
                    vsync.Events.OnCheckChanged += delegate(Control a)
                    {
                        Global.Settings.GraphicsVSync = ((CheckBox)a).IsChecked;
                        Global.Settings.ApplyGraphicsSettings(true);
                        SetCustomGraphicsLevel();
                    };
                    last = pnl.Add(vsync);

                    Label l_2 = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    l_2.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y);
                    l_2.Style.Size = new Scalar2(120, 30);
                    l_2.Style.TextValue = Defines.GRAPHICS_SETTINGS_VSYNC;
                    last = pnl.Add(l_2);
                }
                // The frame-cap box is checked when a maximum frame rate is stored. Checking it
                // stores the default cap and unchecking stores null; no apply call follows.
                CheckBox fps = new CheckBox();
                fps.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                fps.IsChecked = Global.Settings.GraphicsMaxFrameRate.HasValue;
                fps.Events.OnCheckChanged += delegate(Control a)
                {
                    Global.Settings.GraphicsMaxFrameRate = ((CheckBox)a).IsChecked ? GameSettings.GraphicsMaxFrameRateDefault : null;
                };
                last = pnl.Add(fps);

                Label l_3 = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                l_3.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y);
                l_3.Style.Size = new Scalar2(240, 30);
                l_3.Style.TextValue = Defines.GRAPHICS_SETTINGS_FRAMERATE;
                last = pnl.Add(l_3);

                //anti-aliasing
                {
                    Label aa = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    aa.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    aa.Style.Size = new Scalar2(180, 30);
                    aa.Style.TextValue = Defines.GRAPHICS_SETTINGS_ANTIALIASING;
                    last = pnl.Add(aa);

                    {
                        // Anti-aliasing dropdown; AddAntiAliasingItems decides which entries exist
                        // for this device and which one starts selected.
                        DropDownMenu aaItems = new DropDownMenu();
                        aaItems.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                        aaItems.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                        aaItems.InitialText = Defines.GRAPHICS_ANTIALIASING_INIT;
                        aaItems.SetItemHeight(30);
                        AddAntiAliasingItems(aaItems);
                        aaItems.ArrangeItems();
                        last = pnl.Add(aaItems);
                    }
                }

                // When every resolution is listed, post-processing gets a full dropdown of bloom
                // presets. Otherwise it is a single on/off check box.
                if (Global.Game.Settings.GraphicsShowAllResolutions)
                {
                    {
                        // The dropdown is created before its caption so the three-screen check
                        // below can disable it.
                        DropDownMenu qualItems = new DropDownMenu();

                        Label qual = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                        qual.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                        qual.Style.Size = new Scalar2(260, 30);
                        qual.Style.TextValue = Defines.GRAPHICS_AMOUNT_COLORS;
                        // In three-screen mode, the caption gets a not-supported note and the
                        // dropdown is disabled.
                        if (Global.Settings.Graphics3Screen)
                        {
                            qual.Style.TextValue += Defines.GRAPHICS_SETTINGS_NOT_SUPPORTED;
                            qualItems.Enabled = false;
                        }
                        last = pnl.Add(qual);

                        qualItems.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                        qualItems.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                        qualItems.InitialText = Defines.GRAPHICS_COLORS_INIT;
                        qualItems.SetItemHeight(30);
                        AddPostProcessItems(qualItems);
                        qualItems.ArrangeItems();
                        last = pnl.Add(qualItems);
                    }
                }
                else
                {
                    // Any stored post-process level above zero shows as checked. Checking stores 1
                    // for the scene and 2 for the GUI, unchecking stores 0 for both; then graphics
                    // are applied and the preset becomes custom.
                    CheckBox ipp = new CheckBox();
                    ipp.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    ipp.IsChecked = Global.Settings.GraphicsPostProcess > 0;
                    ipp.Events.OnCheckChanged += delegate(Control a)
                    {
                        Global.Settings.GraphicsPostProcess = ((CheckBox)a).IsChecked ? 1 : 0;
                        Global.Settings.GraphicsPostProcessGUI = ((CheckBox)a).IsChecked ? 2 : 0;
                        Global.Settings.ApplyGraphicsSettings(false);
                        SetCustomGraphicsLevel();
                    };
                    last = pnl.Add(ipp);

                    Label ipl = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    ipl.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y);
                    ipl.Style.Size = new Scalar2(260, 30);
                    ipl.Style.TextValue = Defines.GRAPHICS_AMOUNT_COLORS;
                    // Three-screen mode adds the not-supported note and disables the check box, as
                    // in the dropdown branch.
                    if (Global.Settings.Graphics3Screen)
                    {
                        ipl.Style.TextValue += Defines.GRAPHICS_SETTINGS_NOT_SUPPORTED;
                        ipp.Enabled = false;
                    }
                    last = pnl.Add(ipl);
                }

                //particles
                {
                    Label qual = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    qual.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    qual.Style.Size = new Scalar2(180, 30);
                    qual.Style.TextValue = "Particle Quality:";
                    last = pnl.Add(qual);

                    {
                        // Particle dropdown; AddParticleItems selects the entry matching the
                        // stored particle level.
                        DropDownMenu qualItems = new DropDownMenu();
                        qualItems.Style.Location = new Scalar2(10, last.CascadedStyle.Rectangle.Bottom + 5);
                        qualItems.Style.Size = new Scalar2(new Scalar(1f, -20), 30);
                        qualItems.InitialText = Defines.GRAPHICS_AMOUNT_SE_PARTICLES_STUFF;
                        qualItems.SetItemHeight(30);
                        AddParticleItems(qualItems);
                        qualItems.ArrangeItems();
                        last = pnl.Add(qualItems);
                    }
                }

                //ui_glow
                {
                    Label l = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    l.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 10);
                    l.Style.Size = new Scalar2(190, 30);
                    l.Style.TextValue = Defines.GRAPHICS_SCORE_OVERLAY;
                    last = pnl.Add(l);
                    // Score-overlay opacity slider with 100 steps, started from the stored alpha.
                    var slider = new SliderX { Steps = 100 };
                    slider.Style.Location = new Scalar2(10, last.Style.Rectangle.Bottom + 5);
                    slider.Style.Size = new Scalar2(280, 30);
                    slider.NormalizedValue = Global.Settings.CombatScoreOverlayAlpha;
                    last = pnl.Add(slider);

                    // A 30-pixel colour swatch: white with the current alpha. Its own update
                    // handler polls the slider, so the swatch is what writes
                    // CombatScoreOverlayAlpha back and recolours itself when the value changes.
                    Control lbl = new Control { };
                    lbl.Style.Location = new Scalar2(l.Style.Rectangle.Right + 10, l.Style.Y);
                    lbl.Style.Size = new Scalar2(30, 30);
                    lbl.Style.BackColor = new HSL(0, 0, 1, Global.Settings.CombatScoreOverlayAlpha);
                    lbl.Events.OnUpdate += delegate(Control c)
                    {
                        float alpha = slider.NormalizedValue;
                        if (Global.Settings.CombatScoreOverlayAlpha != alpha)
                        {
                            Global.Settings.CombatScoreOverlayAlpha = alpha;
                            lbl.Style.BackColor = new HSL(0, 0, 1, alpha);
                        }
                    };
                    last = pnl.Add(lbl);

                    Label m = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    m.Style.Location = new Scalar2(lbl.CascadedStyle.Rectangle.Right + 10, lbl.Style.Y);
                    m.Style.Size = new Scalar2(80, 30);
                    m.Events.OnUpdate += delegate(Control a)
                    {
                        // Shows the stored alpha as a truncated percentage: 0.257 reads 25%.
                        string text = string.Format("{0}%", (int)(Global.Settings.CombatScoreOverlayAlpha * 100));
                        if (a.Style.TextValue != text)
                            a.Style.TextValue = text;
                    };
                    pnl.Add(m);
                }

                // Touch layout only: a HUD check box 50 pixels below the previous control, writing
                // CombatHUD directly.
                if (Global.Settings.UIAndroid)
                {
                    CheckBox hud = new CheckBox() { Group = Defines.GROUP_GAMEPLAY_OPT };
                    hud.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 50);
                    hud.IsChecked = Global.Settings.CombatHUD;
                    hud.Events.OnCheckChanged += delegate(Control a)
                    {
                        Global.Settings.CombatHUD = ((CheckBox)a).IsChecked;
                    };
                    last = pnl.Add(hud);

                    Label hudl = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                    hudl.Style.Location = new Scalar2(last.CascadedStyle.Rectangle.Right + 10, last.Style.Y);
                    hudl.Style.Size = new Scalar2(500, 30);
                    hudl.Style.TextValue = Defines.GRAPHICS_HUD;
                    last = pnl.Add(hudl);
                }

                // The closing label shows the graphics device's profile after the profile caption,
                // 50 pixels below the last control.
                Label il = new Label { Group = Defines.GROUP_GAMEPLAY_OPT_TEXT };
                il.Style.Location = new Scalar2(0, last.Style.Rectangle.Bottom + 50);
                il.Style.Size = new Scalar2(190, 30);
                il.Style.TextValue = Defines.GRAPHICS_PROFILE + Global.Game.GraphicsDevice.GraphicsProfile;
                last = pnl.Add(il);
            }
            
        }

        /// <summary>
        /// Adds the automatic and multisampling entries, plus four SMAA presets when the device
        /// profile is HiDef and three-screen mode is off. Each entry first marks the preset as
        /// custom, then sets multisampling and SMAA so that at most one of them is on, and applies
        /// graphics.
        /// </summary>
        private void AddAntiAliasingItems(DropDownMenu items)
        {
            ListItem li = new ListItem();
            li.Text = Defines.THEME_AUTOMATIC;
            li.Events.OnLeftClick += delegate(Control a)
            {
                SetCustomGraphicsLevel();
                Global.Settings.GraphicsMultiSampling = false;
                Global.Settings.GraphicsSMAA = 0;

                Global.Settings.ApplyGraphicsSettings(false);
            };
            items.AddItem(li);

            // Automatic shows as selected when multisampling is off and either SMAA is off or the
            // device is not HiDef. On a non-HiDef device a stored SMAA value still shows as
            // automatic, since no SMAA entries are listed there.
            if (!Global.Settings.GraphicsMultiSampling && (Global.Settings.GraphicsSMAA == 0 || Global.Game.GraphicsDevice.GraphicsProfile != GraphicsProfile.HiDef))
                li.Select();

            li = new ListItem();
            li.Text = Defines.GRAPHICS_SETTINGS_MULTISAMPLING;
            li.Events.OnLeftClick += delegate(Control a)
            {
                SetCustomGraphicsLevel();
                Global.Settings.GraphicsMultiSampling = true;
                Global.Settings.GraphicsSMAA = 0;

                Global.Settings.ApplyGraphicsSettings(false);
            };
            items.AddItem(li);

            // Multisampling is selected whenever it is stored as on; automatic requires it off, so
            // the two are never both selected.
            if (Global.Settings.GraphicsMultiSampling)
                li.Select();

            if (Global.Game.GraphicsDevice.GraphicsProfile == GraphicsProfile.HiDef && !Global.Settings.Graphics3Screen)
            {
                li = new ListItem();
                li.Text = Defines.GRAPHICS_SETTINGS_SMAA_LOW;
                li.Events.OnLeftClick += delegate(Control a)
                {
                    SetCustomGraphicsLevel();
                    Global.Settings.GraphicsMultiSampling = false;
                    Global.Settings.GraphicsSMAA = 1;
                    // Each SMAA entry turns SMAA on with its own preset; the low, medium, high and
                    // ultra entries differ only in this value.
                    Global.Settings.GraphicsSMAAPreset = SMAA.Preset.LOW;

                    Global.Settings.ApplyGraphicsSettings(false);
                };
                items.AddItem(li);

                // An SMAA entry is selected only when SMAA is on and the stored preset matches it.
                if (Global.Settings.GraphicsSMAA != 0 && Global.Settings.GraphicsSMAAPreset == SMAA.Preset.LOW)
                    li.Select();

                li = new ListItem();
                li.Text = Defines.GRAPHICS_SETTINGS_SMAA_MEDIUM;
                li.Events.OnLeftClick += delegate(Control a)
                {
                    SetCustomGraphicsLevel();
                    Global.Settings.GraphicsMultiSampling = false;
                    Global.Settings.GraphicsSMAA = 1;
                    Global.Settings.GraphicsSMAAPreset = SMAA.Preset.MEDIUM;

                    Global.Settings.ApplyGraphicsSettings(false);
                };
                items.AddItem(li);

                if (Global.Settings.GraphicsSMAA != 0 && Global.Settings.GraphicsSMAAPreset == SMAA.Preset.MEDIUM)
                    li.Select();

                li = new ListItem();
                li.Text = Defines.GRAPHICS_SETTINGS_SMAA_HIGH;
                li.Events.OnLeftClick += delegate(Control a)
                {
                    SetCustomGraphicsLevel();
                    Global.Settings.GraphicsMultiSampling = false;
                    Global.Settings.GraphicsSMAA = 1;
                    Global.Settings.GraphicsSMAAPreset = SMAA.Preset.HIGH;

                    Global.Settings.ApplyGraphicsSettings(false);
                };
                items.AddItem(li);

                if (Global.Settings.GraphicsSMAA != 0 && Global.Settings.GraphicsSMAAPreset == SMAA.Preset.HIGH)
                    li.Select();

                li = new ListItem();
                li.Text = Defines.GRAPHICS_SETTINGS_SMAA_ULTRA;
                li.Events.OnLeftClick += delegate(Control a)
                {
                    SetCustomGraphicsLevel();
                    Global.Settings.GraphicsMultiSampling = false;
                    Global.Settings.GraphicsSMAA = 1;
                    Global.Settings.GraphicsSMAAPreset = SMAA.Preset.ULTRA;

                    Global.Settings.ApplyGraphicsSettings(false);
                };
                items.AddItem(li);

                if (Global.Settings.GraphicsSMAA != 0 && Global.Settings.GraphicsSMAAPreset == SMAA.Preset.ULTRA)
                    li.Select();
            }
        }

        /// <summary>
        /// The first entry (automatic) stores post-process 0 for scene and GUI. Then comes one
        /// entry per bloom preset, numbered from 1, so the preset at index 0 stores 1 and the one
        /// at index 2 stores 3.
        /// </summary>
        private void AddPostProcessItems(DropDownMenu items)
        {
            ListItem li = new ListItem();
            li.Text = Defines.THEME_AUTOMATIC;
            li.Events.OnLeftClick += delegate(Control a)
            {
                SetCustomGraphicsLevel();
                Global.Settings.GraphicsPostProcess = 0;
                Global.Settings.GraphicsPostProcessGUI = 0;

                Global.Settings.ApplyGraphicsSettings(false);
            };
            items.AddItem(li);

            // Automatic is selected when the stored post-process level is 0.
            if (Global.Settings.GraphicsPostProcess == 0)
                li.Select();

            for (int i = 0; i < BloomSettings.PresetSettings.Length; i++)
            {
                // Copied into a loop-local so each click handler keeps its own number; the for
                // variable is shared across iterations, so a closure over i would see its final
                // value.
                int postProcess = i + 1;
                BloomSettings settings = BloomSettings.PresetSettings[i];

                li = new ListItem();
                li.Text = settings.Name;
                li.Events.OnLeftClick += delegate(Control a)
                {
                    SetCustomGraphicsLevel();
                    Global.Settings.GraphicsPostProcess = postProcess;
                    Global.Settings.GraphicsPostProcessGUI = postProcess;

                    Global.Settings.ApplyGraphicsSettings(false);
                };
                items.AddItem(li);

                // The entry whose number equals the stored level is selected; an out-of-range
                // stored level selects nothing.
                if (Global.Settings.GraphicsPostProcess == postProcess)
                    li.Select();
            }
        }

        /// <summary>
        /// Particle entries: automatic stores null, then low, medium and high store 0, 0.5 and 1.
        /// Each marks the preset custom and applies XEL settings rather than graphics settings.
        /// </summary>
        private void AddParticleItems(DropDownMenu items)
        {
            ListItem li = new ListItem();
            li.Text = Defines.GRAPHICS_SETTINGS_PARTICLES_AUTO;
            li.Events.OnLeftClick += delegate(Control a)
            {
                SetCustomGraphicsLevel();
                Global.Settings.GraphicsParticles = null;
                Global.Settings.ApplyXELSettings();
            };
            items.AddItem(li);

            // Null selects automatic. A null nullable float is not equal to 0, so it never selects
            // the low entry as well.
            if (Global.Settings.GraphicsParticles == null)
                li.Select();

            li = new ListItem();
            li.Text = Defines.GRAPHICS_LEVEL_LOW;
            li.Events.OnLeftClick += delegate(Control a)
            {
                SetCustomGraphicsLevel();
                Global.Settings.GraphicsParticles = 0.0f;
                Global.Settings.ApplyXELSettings();
            };
            items.AddItem(li);

            if (Global.Settings.GraphicsParticles == 0.0f)
                li.Select();

            li = new ListItem();
            li.Text = Defines.GRAPHICS_LEVEL_MEDIUM;
            li.Events.OnLeftClick += delegate(Control a)
            {
                SetCustomGraphicsLevel();
                Global.Settings.GraphicsParticles = 0.5f;
                Global.Settings.ApplyXELSettings();
            };
            items.AddItem(li);

            if (Global.Settings.GraphicsParticles == 0.5f)
                li.Select();

            li = new ListItem();
            li.Text = Defines.GRAPHICS_LEVEL_HIGH;
            li.Events.OnLeftClick += delegate(Control a)
            {
                SetCustomGraphicsLevel();
                Global.Settings.GraphicsParticles = 1f;
                Global.Settings.ApplyXELSettings();
            };
            items.AddItem(li);

            if (Global.Settings.GraphicsParticles == 1.0f)
                li.Select();
        }

        /// <summary>
        /// Touch-control location entries: none stores null, then Default and Right. They write the
        /// setting only, with no apply call and no preset change.
        /// </summary>
        private void AddPlayerItems(DropDownMenu items)//触摸
        {
            ListItem li = new ListItem();
            li.Text = Defines.THEME_NONE;
            li.Events.OnLeftClick += delegate(Control a)
            {
                Global.Settings.UITouchLocation = null;
            };
            items.AddItem(li);

            if (Global.Settings.UITouchLocation == null)
                li.Select();

            li = new ListItem();
            li.Text = Defines.GRAPHICS_SETTINGS_TCP_DEFAULT;
            li.Events.OnLeftClick += delegate(Control a)
            {
                Global.Settings.UITouchLocation = TouchControlLocation.Default;
            };
            items.AddItem(li);

            if (Global.Settings.UITouchLocation == TouchControlLocation.Default)
                li.Select();

            li = new ListItem();
            li.Text = Defines.GRAPHICS_SETTINGS_TCP_RIGHT;
            li.Events.OnLeftClick += delegate(Control a)
            {
                Global.Settings.UITouchLocation = TouchControlLocation.Right;
            };
            items.AddItem(li);

            if (Global.Settings.UITouchLocation == TouchControlLocation.Right)
                li.Select();

        }

        /// <summary>
        /// Preset entries 1 to 4: low and medium always, high and ultra only on a HiDef device
        /// outside three-screen mode. Each click writes a whole bundle of graphics values, applies
        /// graphics and XEL settings, and rebuilds the screen so every other control shows the new
        /// values.
        /// </summary>
        private void  List_Effects_Level(DropDownMenu eff_level) 
        {
        	ListItem efx = new ListItem();
            efx.Text = Defines.GRAPHICS_LEVEL_LOW;
            // Low: post-processing, SMAA, multisampling and vsync all off, particles at 0.
            efx.Events.OnLeftClick += delegate(Control s) {
                Global.Settings.GraphicsPreset = 1;
                Global.Settings.GraphicsPostProcess = 0;
                Global.Settings.GraphicsPostProcessGUI = 0;
                Global.Settings.GraphicsSMAA = 0;
                Global.Settings.GraphicsMultiSampling = false;
                Global.Settings.GraphicsVSync = false;
                Global.Settings.GraphicsParticles = 0.0f;
                Global.Settings.ApplyGraphicsSettings(false);
                Global.Settings.ApplyXELSettings();
                XEL.GUI.Control.GUI.SwitchToScreenNoHistory(new Settings(inGame));
	        	};

            eff_level.AddItem(efx);
            if (Global.Settings.GraphicsPreset == 1)
                efx.Select();

            efx = new ListItem();
            efx.Text = Defines.GRAPHICS_LEVEL_MEDIUM;
            // Medium: multisampling on, SMAA and post-processing off, vsync off, particles
            // automatic (null).
            efx.Events.OnLeftClick += delegate(Control s) {
                Global.Settings.GraphicsPreset = 2;
                Global.Settings.GraphicsPostProcess = 0;
                Global.Settings.GraphicsPostProcessGUI = 0;
                Global.Settings.GraphicsSMAA = 0;
                Global.Settings.GraphicsMultiSampling = true;
                Global.Settings.GraphicsVSync = false;
                Global.Settings.GraphicsParticles = null;
                Global.Settings.ApplyGraphicsSettings(false);
                Global.Settings.ApplyXELSettings();
                XEL.GUI.Control.GUI.SwitchToScreenNoHistory(new Settings(inGame));
	        	};
            eff_level.AddItem(efx);

            if (Global.Settings.GraphicsPreset == 2)
                efx.Select();

            if (Global.Game.GraphicsDevice.GraphicsProfile == GraphicsProfile.HiDef && !Global.Settings.Graphics3Screen) {
                     efx = new ListItem();
            efx.Text = Defines.GRAPHICS_LEVEL_HIGH;
            // High: post-process 1 with GUI 2, SMAA on, multisampling off, vsync off, particles
            // automatic. GraphicsSMAAPreset is left as it was.
            efx.Events.OnLeftClick += delegate(Control s) {
                Global.Settings.GraphicsPreset = 3;
                Global.Settings.GraphicsPostProcess = 1;
                Global.Settings.GraphicsPostProcessGUI = 2;
                Global.Settings.GraphicsSMAA = 1;
                Global.Settings.GraphicsMultiSampling = false;
                Global.Settings.GraphicsVSync = false;
                Global.Settings.GraphicsParticles = null;
                Global.Settings.ApplyGraphicsSettings(false);
                Global.Settings.ApplyXELSettings();
                XEL.GUI.Control.GUI.SwitchToScreenNoHistory(new Settings(inGame));
	        	};
            eff_level.AddItem(efx);

            if (Global.Settings.GraphicsPreset == 3)
                efx.Select();

            efx = new ListItem();
            efx.Text = Defines.GRAPHICS_LEVEL_ULTRA;
            // Ultra: same as high but with vsync on and particles at 1.
            efx.Events.OnLeftClick += delegate(Control s) {
                Global.Settings.GraphicsPreset = 4;
                Global.Settings.GraphicsPostProcess = 1;
                Global.Settings.GraphicsPostProcessGUI = 2;
                Global.Settings.GraphicsSMAA = 1;
                Global.Settings.GraphicsMultiSampling = false;
                Global.Settings.GraphicsVSync = true;
                Global.Settings.GraphicsParticles = 1.0f;
                Global.Settings.ApplyGraphicsSettings(false);
                Global.Settings.ApplyXELSettings();

                XEL.GUI.Control.GUI.SwitchToScreenNoHistory(new Settings(inGame));
	        	};
            eff_level.AddItem(efx);
            if (Global.Settings.GraphicsPreset == 4)
                efx.Select();
                }
        }
        /// <summary>
        /// Preset 0 stands for a custom mix. The dropdown's selection is cleared only when the
        /// dropdown and its menu exist, which is never the case on the touch layout.
        /// </summary>
        private void SetCustomGraphicsLevel() {
            Global.Settings.GraphicsPreset = 0;
            if (DropDownSettingLevel != null && DropDownSettingLevel.Menu != null)
                DropDownSettingLevel.Menu.DeselectAll();
        }
        private void List_Resolution(DropDownMenu items)
        {
            // Display modes come from the settings for the current device and are sorted by
            // format, then width, then height.
            List<DisplayMode> modes = Global.Settings.GetDisplayResolutions(Global.Game.GraphicsDevice);
            modes.Sort(DisplayModeSort);

            bool added = false;
            for (int i = 0; i < modes.Count; i++)
            {
                DisplayMode mode = modes[i];

                ListItem li = CreateResolutionItem(mode);
                items.AddItem(li);

                // An item is selected only when width, height and surface format all match the
                // stored settings.
                if (mode.Width == Global.Settings.GraphicsWidth && mode.Height == Global.Settings.GraphicsHeight && mode.Format == Global.Settings.GraphicsFormat)
                {
                    li.Select();
                    added = true;
                }
            }

            // If no listed mode matches, an item for the stored mode is appended and selected, so
            // the current resolution is always present in the list.
            if (!added)
            {
                ListItem li = CreateResolutionItem(Global.Settings.GraphicsWidth, Global.Settings.GraphicsHeight, Global.Settings.GraphicsFormat);
                items.AddItem(li);
                li.Select();
            }
        }

        private ListItem CreateResolutionItem(DisplayMode mode)
        {
            return CreateResolutionItem(mode.Width, mode.Height, mode.Format);
        }

        /// <summary>
        /// The item Name always includes the surface format, and the visible text includes it only
        /// when every resolution is listed. 1280 by 720 in Color format shows "1280x720", or
        /// "1280x720xColor" when all are listed.
        /// </summary>
        private ListItem CreateResolutionItem(int width, int height, SurfaceFormat surfaceFormat)
        {
            ListItem li = new ListItem()
            {
                Name = "Resolution:" + width + "x" + height + "x" + surfaceFormat,
                Text = (width + "x" + height) + (Global.Settings.GraphicsShowAllResolutions ? ("x" + surfaceFormat) : string.Empty)
            };

            li.Events.OnLeftClick += delegate(Control s)
            {
                // The previous mode is saved before it is overwritten, so the confirmation dialog
                // can restore it.
                int oldWidth = Global.Settings.GraphicsWidth;
                int oldHeight = Global.Settings.GraphicsHeight;
                SurfaceFormat oldFormat = Global.Settings.GraphicsFormat;

                Global.Settings.GraphicsWidth = width;
                Global.Settings.GraphicsHeight = height;
                Global.Settings.GraphicsFormat = surfaceFormat;

                Global.Settings.ApplyGraphicsSettings(false);
                // The screen is rebuilt for the new mode before the confirmation dialog is
                // requested.
                XEL.GUI.Control.GUI.SwitchToScreenNoHistory(new  Settings(inGame));
                ShowResolutionOkDialog(oldWidth, oldHeight, oldFormat);
            };

            return li;
        }

        /// <summary>
        /// The dialog is built inside the delegate handed to Global.Game.Invoker, on whatever
        /// Control.GUI.Screen is when that delegate runs. Its message counts down from
        /// resetPromptTime; a response that reads as false restores the saved mode and rebuilds the
        /// screen.
        /// </summary>
        public static void ShowResolutionOkDialog(int oldWidth, int oldHeight, SurfaceFormat oldFormat)
        {
            Global.Game.Invoker.Invoke(delegate()
            {
                // The start time is captured once; every update measures elapsed time from it.
                DateTime start = DateTime.Now;
                DialogWindow dialog = DialogWindow.YesNo(Control.GUI.Screen, Defines.DONEToConfirm, string.Empty, 450f, 200f);

                dialog.Events.OnUpdate += delegate(Control control)
                {
                    // The dialog's message label is found through the message group on each
                    // update.
                    ControlSelector s = new ControlSelector() { Group = DialogWindow.MESSAGE_GROUP };
                    var messageControl = s.Get(dialog) as Label;

                    var diff = DateTime.Now - start;
                    // Remaining time is resetPromptTime minus elapsed time, read through its
                    // Seconds component. After 3.4 s that is 11.6 s, shown as 11; after 14.2 s it
                    // is 0.8 s, shown as 0, and the timeout below fires.
                    var time = resetPromptTime - diff;

                    var text = Defines.MSG_CANCEL_IN_N_SECONDS;
                    // While seconds remain, the text is a new line, the return-to-default text,
                    // the count, a connector, and the plural suffix unless the count is exactly 1.
                    // Otherwise the cancel message stays.
                    if (time.Seconds > 0)
                        text = "\n" + Defines.GRAPHICS_SETTINGS_RETURN_TO_DEFAULT + time.Seconds +
                               Defines.CONGENERAL + (time.Seconds != 1 ? Defines.SUBMESSAGE_PLURAL : string.Empty) + Defines.MGENERAL;

                    if (messageControl.Text != text)
                        messageControl.Text = text;

                    // When the count reaches zero the response is set to OK and the dialog is
                    // destroyed.
                    if (time.Seconds <= 0)
                    {
                        dialog.Response = Defines.OK;
                        dialog.Destroy();
                    }
                };

                dialog.Events.OnDialogResponse += delegate(Control control)
                {
                    // A false response restores the saved width, height and format, applies
                    // graphics, and rebuilds through the current screen's Reset.
                    if (!dialog.ResponseBool)
                    {
                        Global.Settings.GraphicsWidth = oldWidth;
                        Global.Settings.GraphicsHeight = oldHeight;
                        Global.Settings.GraphicsFormat = oldFormat;
                        Global.Settings.ApplyGraphicsSettings(false);
                        (XEL.GUI.Control.GUI.Screen as Settings).Reset();
                    }
                };
            });
        }

        /// <summary>
        /// Rebuilds by switching to a fresh Settings with the same inGame flag, without adding a
        /// history entry, so every control rereads the settings.
        /// </summary>
        public void Reset()
        {
            XEL.GUI.Control.GUI.SwitchToScreenNoHistory(new Settings(inGame));
        }

        /// <summary>
        /// Replaces the panel's whole Style with a new one, with X 10, Y equal to the current Y
        /// plus the offset, and the given text as its title.
        /// </summary>
        public Panel CreatePanel(string text, string idName, Scalar currentY, Scalar offsetY)
        {
            Panel panel = new Panel() { Name = idName };
            panel.Style = new Style() { Location = new Scalar2(10, currentY + offsetY), TextValue = text };

            return panel;
        }

        /// <summary>
        /// The version text is the product version caption, the stored game version, and a device
        /// suffix only when a platform other than None is set.
        /// </summary>
        public static Label CreateGameVersionLabel()
        {
            string platform = string.Empty;
            string version = string.Empty;

            if (Global.Game.CurrentPlatform != GamePlatform.None)
                platform = Defines.GENERAL_GAME_VERSION_FOR_DEVICE;

            version = Defines.PRODUCT_VERSION + Global.Settings.GameVersion + platform;
                

            Label l = new Label { Text = version };
            l.Style.FontSize = 14;
            l.Style.Width = Scalar._100;
            l.Style.Height = 30;
            l.Style.TextAlign = HorizontalAlign.Right;
            // Spans the full width at 30 pixels high with right-aligned text, its top 30 pixels
            // above the bottom edge.
            l.Style.Location = new Scalar2(0, new Scalar(1f, -30));
            return l;
        }

        /// <summary>
        /// Orders modes by surface format first, then width, then height; 0 means all three match.
        /// </summary>
        private static int DisplayModeSort(DisplayMode a, DisplayMode b)
        {
            if (a.Format != b.Format)
                return a.Format.CompareTo(b.Format);
            if (a.Width != b.Width)
                return a.Width.CompareTo(b.Width);
            if (a.Height != b.Height)
                return a.Height.CompareTo(b.Height);
            return 0;
        }
    }
}
