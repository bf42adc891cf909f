/*
 * Builds a per-player key-mapping dialog. The dialog is a window with a preset list, a
 * gamepad-index list, a D-pad rotation list, a mouse-only checkbox, and a scrolling grid with one
 * row per gameplay action and three binding columns. Every control writes its choice straight into
 * the Player object from its click or check handler, so the OK button only has to destroy the
 * window. Per-frame OnUpdate handlers poll live state: gamepad connection enables or disables
 * items, and each binding button re-reads its map to refresh its caption and its clear button. The
 * static activeToggleButton is shared by all rows so that only one binding button stays checked
 * while InputGamePlay.WaitForThenAssignKeyMappingAnswer waits for input.
 */
using System.Collections.Generic;
using System.Linq;
namespace Yargis.GUI
{
	#region --- KeyMapping ---
	public static partial class KeyMapping
	{
		#region --- Constants ---
		/// <summary>
		/// Caption shown on a binding button whose map has no event for its action. The update
		/// handlers compare against it before assigning, so the caption is not rewritten every
		/// frame.
		/// </summary>
		public static readonly string UNSET_EVENT_TEXT = UnsetEventText();
		#endregion
		/// <summary>
		/// The binding button currently waiting for a key. It is static, so it is shared by every
		/// row, column and dialog. Starting a new wait unchecks the old button. A clear button
		/// unchecks it and sets this back to null.
		/// </summary>
		static XEL.GUI.Controls.ToggleButton activeToggleButton = null;
		#region --- Methods ---
		/// <summary>
		/// The text a column shows when no event is bound to its action.
		/// </summary>
		static string UnsetEventText()
		{
			// Returned once to initialise UNSET_EVENT_TEXT.
			return "Not set";
		}
		public static bool CanRemapPlayerKeys(Player p)
		{
			// True only for a player on the local machine who is not AI. Remote and AI players
			// both give false.
			return p.Location == NetLocation.Local && p.PlayerType != PlayerType.AI;
		}
		/// <summary>
		/// Lays out the dialog from top to bottom: a wrapping title label, the input panel from
		/// InputPanel, and an OK button near the bottom edge. The window is returned without being
		/// attached anywhere, so the caller decides where it goes.
		/// </summary>
		public static XEL.GUI.Controls.Window CreateKeyMapDialog(Player selPlayer)
		{
			XEL.GUI.Controls.Window window = new XEL.GUI.Controls.Window();
			window.Name = "YargisKeyMapDialog";
			// The height is capped at 660. Screens of 660 px or shorter get ScreenHeight - 40
			// instead, e.g. 800 → 660, 660 → 620, 600 → 560.
			window.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(906, XEL.GUI.GUIManager.ScreenHeight > 660 ? 660 : XEL.GUI.GUIManager.ScreenHeight - 40)
			};
			window.Title = "Key Map Window";
			var label = new XEL.GUI.Controls.Label();
			label.Style = new XEL.GUI.Style
			{
				TextValue = string.Format(@"Key Mapping for {0} (NOTE: All Applicable [Non-MouseOnly] Actions Require Time Threshold (>= 140 ms) Between Key-Presses)", selPlayer.Name),
				Location = new XEL.GUI.Scalar2(10, 10),
				Size = new XEL.GUI.Scalar2(new XEL.GUI.Scalar(1f, -20), 60),
				TextAlign = XEL.GUI.HorizontalAlign.Left,
				TextAlignVert = XEL.GUI.VerticalAlign.Top,
				TextWrap = true
			};
			label.AcceptsInput = false;
			window.Add(label);
			// The panel starts at y=70 and is 120 px shorter than the window, so it ends 50 px
			// above the bottom. That leaves room for the OK button at bottom - 40.
			window.Add(InputPanel(selPlayer));
			var btnOK = new XEL.GUI.Controls.Button();
			btnOK.Style = new XEL.GUI.Style
			{
				TextValue = "OK",
				Location = new XEL.GUI.Scalar2(new XEL.GUI.Scalar(0.5f, -15), new XEL.GUI.Scalar(1f, -40)),
				Size = new XEL.GUI.Scalar2(60, 30)
			};
			// Only closes the window. Every setting has already been written to the player by the
			// controls' own handlers, so nothing is applied or rolled back here.
			btnOK.Events.OnLeftClick += (control) =>
			{
				window.Destroy();
			};
			window.Add(btnOK);
			return window;
		}
		static XEL.GUI.Controls.Label Label(XEL.GUI.Controls.Panel panel, string text, XEL.GUI.Scalar2 location)
		{
			// Default label size is 250×30. Callers place the next control at the label's X +
			// Width, i.e. x = 10 + 250 = 260.
			return Label(panel, text, location, new XEL.GUI.Scalar2(250, 30));
		}
		static XEL.GUI.Controls.Label Label(XEL.GUI.Controls.Panel panel, string text, XEL.GUI.Scalar2 location, XEL.GUI.Scalar2 size)
		{
			// Adds the label to the panel and returns it, so callers can read its Style to
			// position the neighbouring control.
			var label = new XEL.GUI.Controls.Label();
			label.Style = new XEL.GUI.Style
			{
				Location = location,
				Size = size,
				TextValue = text
			};
			label.AcceptsInput = false;
			panel.Add(label);
			return label;
		}
		static XEL.GUI.Controls.Panel InputPanel(Player player)
		{
			// Rows sit at y=10 (preset list), 60 (gamepad index), 110 (D-pad rotation) and 160
			// (mouse-only checkbox and directions note). The key grid starts at 250, below the 210
			// heading.
			var panel = new XEL.GUI.Controls.Panel();
			panel.Style = new XEL.GUI.Style
			{
				Location = new XEL.GUI.Scalar2(10f, 70f),
				Size = new XEL.GUI.Scalar2(new XEL.GUI.Scalar(1, -20f), new XEL.GUI.Scalar(1, -120f))
			};
			var lblInput = Label(
			panel,
			"Input Device: ",
			new XEL.GUI.Scalar2(10, 10)
			);
			var ddInput = new XEL.GUI.Controls.DropDownMenu();
			ddInput.Name = "InputDevice";
			ddInput.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(280, 30),
				Location = new XEL.GUI.Scalar2(lblInput.Style.X + lblInput.Style.Width, lblInput.Style.Y)
			};
			ddInput.SetItemHeight(40);
			// Fills this dropdown with the preset items and preselects player.InputPreset.
			CreateDropDown_Preset(player, ddInput);
			panel.Add(ddInput);
			var lblPreset = Label(
			panel,
			"Input Preset: ",
			new XEL.GUI.Scalar2(10, 60)
			);
			var ddMap = new XEL.GUI.Controls.DropDownMenu();
			ddMap.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(280, 30),
				Location = lblPreset.Style.Location + new XEL.GUI.Scalar2(lblPreset.Style.Width, 0f)
			};
			ddMap.SetItemHeight(40);
			panel.Add(ddMap);
			// Every PlayerIndex enum value, giving one dropdown item per possible gamepad slot.
			var pis = System.Enum.GetValues(typeof(Microsoft.Xna.Framework.PlayerIndex)) as Microsoft.Xna.Framework.PlayerIndex[];
			// NO Input Device
			var ctrlDDItem = ddMap.AddItem("N/A");
			ctrlDDItem.Events.OnLeftClick += (control) =>
			{
				player.InputPlayerIndex = null;
			};
			// Preselected only when no index is set. Otherwise the loop selects the item whose
			// index matches.
			if (player.InputPlayerIndex == null)
				ddMap.SelectChild(ctrlDDItem);
			// GamePad Devices
			for (int i = 0; i < pis.Length; i++)
			{
				// Copied into a per-iteration local so each lambda captures its own PlayerIndex
				// rather than the shared loop counter.
				var index = pis[i];
				ctrlDDItem = ddMap.AddItem(index.ToString());
				ctrlDDItem.Events.OnLeftClick += (control) =>
				{
					player.InputPlayerIndex = index;
				};
				// Each gamepad item is enabled only while its pad reports IsConnected. The state
				// is re-polled on every update.
				ctrlDDItem.Events.OnUpdate += (control) =>
				{
					bool enabled = Microsoft.Xna.Framework.Input.GamePad.GetState(index).IsConnected;
					if (control.Enabled != enabled)
						control.Enabled = enabled;
				};
				if (player.InputPlayerIndex == index)
					ddMap.SelectChild(ctrlDDItem);
			}
			// The whole dropdown is enabled when at least one gamepad item is enabled.
			ddMap.Events.OnUpdate += (control) =>
			{
				// iterate thru items, find any that have active gamepad
				bool enabled = false;
				for (int i = 1; i < ddMap.Items.Count; i++)
				{
					// Runs the item's own OnUpdate handler first, so its Enabled value reflects
					// the current connection before it is read. The loop stops at the first
					// connected pad, so later items are not refreshed in that pass.
					ddMap.Menu.Items[i].Events.Invoke(Strings.EVENT_ON_UPDATE, ddMap.Menu.Items[i]);
					if (ddMap.Menu.Items[i].Enabled)
					{
						enabled = true;
						break;
					}
				}
				// The value is compared before assigning, so the setter runs only when
				// connectivity actually changes.
				if (ddMap.Enabled != enabled)
					ddMap.Enabled = enabled;
			};
			var lblTilt = Label(
			panel,
			"Mouse Only: ",
			new XEL.GUI.Scalar2(10, 110)
			);
			// Dropdown for D-pad rotation. Each item sets a (InputTiltReverse,
			// InputTiltToThumbstick) pair: 0→(false,0), 1→(false,1), 2→(false,2), 3→(true,1),
			// 4→(true,2).
			var ctrlDD = new XEL.GUI.Controls.DropDownMenu();
			ctrlDD.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(280, 30),
				Location = lblTilt.Style.Location + new XEL.GUI.Scalar2(lblTilt.Style.Width, 0)
			};
			ctrlDD.SetItemHeight(40);
			ctrlDD.Events.OnUpdate += (control) =>
			{
				// Usable only while a gamepad index is chosen. Choosing "N/A" disables it on the
				// next update.
				ctrlDD.Enabled = player.InputPlayerIndex != null;
			};
			ctrlDD.AddItem("Follow D-PAD Direction").Events.OnLeftClick += (control) =>
			{
				player.InputTiltReverse = false;
				player.InputTiltToThumbstick = 0;
			};
			ctrlDD.AddItem("Rotate D-PAD Left x90 on Screen").Events.OnLeftClick += (control) =>
			{
				player.InputTiltReverse = false;
				player.InputTiltToThumbstick = 1;
			};
			ctrlDD.AddItem("Rotate D-PAD Right x90 on Screen").Events.OnLeftClick += (control) =>
			{
				player.InputTiltReverse = false;
				player.InputTiltToThumbstick = 2;
			};
			ctrlDD.AddItem("Reverse D-PAD Rotate Left x90 on Screen").Events.OnLeftClick += (control) =>
			{
				player.InputTiltReverse = true;
				player.InputTiltToThumbstick = 1;
			};
			ctrlDD.AddItem("Reverse D-PAD Rotate Right x90 on Screen").Events.OnLeftClick += (control) =>
			{
				player.InputTiltReverse = true;
				player.InputTiltToThumbstick = 2;
			};
			// Maps the stored pair back to an item. For mode 0 the reverse flag is ignored. Mode 2
			// with reverse true selects item 4. Any mode other than 0–2 leaves nothing selected.
			if (player.InputTiltToThumbstick == 0)
				ctrlDD.SelectChild(ctrlDD.Menu.Items[0]);
			else if (player.InputTiltToThumbstick == 1)
				ctrlDD.SelectChild(player.InputTiltReverse ? ctrlDD.Menu.Items[3] : ctrlDD.Menu.Items[1]);
			else if (player.InputTiltToThumbstick == 2)
				ctrlDD.SelectChild(player.InputTiltReverse ? ctrlDD.Menu.Items[4] : ctrlDD.Menu.Items[2]);
			panel.Add(ctrlDD);
			// Empty label used only as a position anchor: the checkbox lands at (260, 160).
			var lblMouse = Label(
			panel,
			"",
			new XEL.GUI.Scalar2(10, 160)
			);
			// mouse-only check-box
			var ctrlCB = new XEL.GUI.Controls.CheckBox();
			ctrlCB.Group = "MOUSE_ONLY";
			// Only Location is set on the checkbox's existing Style, not a replacement Style.
			ctrlCB.Style.Location = lblMouse.Style.Location + new XEL.GUI.Scalar2(lblMouse.Style.Width, 0);
			ctrlCB.IsChecked = player.InputByMouse;
			// The checkbox writes InputByMouse as soon as the check state changes.
			ctrlCB.Events.OnCheckChanged += (control) =>
			{
				player.InputByMouse = (control as XEL.GUI.Controls.CheckBox).IsChecked;
			};
			panel.Add(ctrlCB);
			var lblDirections = Label(
			panel,
			"Directions are in *Screen Space* ([Up], [Down] - North, South / [Left], [Right] - West, East - when Camera oriented: \'[Left] = CCW, [Right] = CW\')",
			new XEL.GUI.Scalar2(300, 160),
			new XEL.GUI.Scalar2(500, 60)
			);
			lblDirections.Style.TextAlign = XEL.GUI.HorizontalAlign.Left;
			var lblKeys = Label(
			panel,
			"D-PAD (Directions or Rotate):",
			new XEL.GUI.Scalar2(10, 210)
			);
			// The grid sits 10 px below the D-pad heading, at y = 210 + 30 + 10 = 250. It is 860
			// wide and 250 px shorter than the panel.
			var inputMapkeyboard = InputPanelKeyboard(0f, lblKeys.Style.Y + lblKeys.Style.Height + 10, 860, new XEL.GUI.Scalar(1, -250f), player);
			panel.Add(inputMapkeyboard);
			return panel;
		}
		/// <summary>
		/// Adds seven items whose positions 0–6 are the values stored in player.InputPreset. Each
		/// click replaces all three player maps from InputGamePlay.keyMapPreset. The five keyboard
		/// presets load entries 0–4 into InputMap. The gamepad preset loads 8. All six of these set
		/// InputMap2 and InputMap3 from entries 5 and 7. Custom loads 8, 6 and 8.
		/// </summary>
		private static void CreateDropDown_Preset(Player player, XEL.GUI.Controls.DropDownMenu ddMenu)
		{
			DefaultPresetDDItem(ddMenu.AddItem("All Preset #1 - WASD + LShift + LCtrl + Space"), player, 0, (control) =>
			{
				player.InputMap.ReplaceWith(InputGamePlay.keyMapPreset[0]);
				player.InputMap2.ReplaceWith(InputGamePlay.keyMapPreset[5]); player.InputMap3.ReplaceWith(InputGamePlay.keyMapPreset[7]);
			});
			DefaultPresetDDItem(ddMenu.AddItem("All Preset #2 - Arrows + RShift + RCtrl + Enter"), player, 1, (control) =>
			{
				player.InputMap.ReplaceWith(InputGamePlay.keyMapPreset[1]);
				player.InputMap2.ReplaceWith(InputGamePlay.keyMapPreset[5]); player.InputMap3.ReplaceWith(InputGamePlay.keyMapPreset[7]);
			});
			DefaultPresetDDItem(ddMenu.AddItem("All Preset #3 - IJKL + U + O + P"), player, 2, (control) =>
			{
				player.InputMap.ReplaceWith(InputGamePlay.keyMapPreset[2]);
				player.InputMap2.ReplaceWith(InputGamePlay.keyMapPreset[5]); player.InputMap3.ReplaceWith(InputGamePlay.keyMapPreset[7]);
			});
			DefaultPresetDDItem(ddMenu.AddItem("All Preset #4 - Numpad Direction + Numpad 7 + 1 + Numpad 2"), player, 3, (control) =>
			{
				player.InputMap.ReplaceWith(InputGamePlay.keyMapPreset[3]);
				player.InputMap2.ReplaceWith(InputGamePlay.keyMapPreset[5]); player.InputMap3.ReplaceWith(InputGamePlay.keyMapPreset[7]);
			});
			DefaultPresetDDItem(ddMenu.AddItem("All Preset #5 - Numpad Direction + .Del + Numpad + + Enter"), player, 4, (control) =>
			{
				player.InputMap.ReplaceWith(InputGamePlay.keyMapPreset[4]);
				player.InputMap2.ReplaceWith(InputGamePlay.keyMapPreset[5]); player.InputMap3.ReplaceWith(InputGamePlay.keyMapPreset[7]);
			});
			DefaultPresetDDItem(ddMenu.AddItem("GamePad Preset - DPad + ABXY + Xbx Start"), player, 5, (control) =>
			{
				player.InputMap.ReplaceWith(InputGamePlay.keyMapPreset[8]);
				player.InputMap2.ReplaceWith(InputGamePlay.keyMapPreset[5]); player.InputMap3.ReplaceWith(InputGamePlay.keyMapPreset[7]);
			});
			DefaultPresetDDItem(ddMenu.AddItem("Custom (Choose Your Own Keys)"), player, 6, (control) =>
			{
				player.InputMap.ReplaceWith(InputGamePlay.keyMapPreset[8]);
				player.InputMap2.ReplaceWith(InputGamePlay.keyMapPreset[6]); player.InputMap3.ReplaceWith(InputGamePlay.keyMapPreset[8]);
			});
			// A stored preset at or beyond the item count selects nothing, leaving the dropdown
			// without a selection.
			if (player.InputPreset < ddMenu.Menu.Items.Count)
				ddMenu.SelectChild(ddMenu.Menu.Items[player.InputPreset]);
		}
		/// <summary>
		/// Tags a preset item with the name "Preset" + index. It first subscribes a handler that
		/// records presetIndex in player.InputPreset, then subscribes the caller's map-replacing
		/// handler.
		/// </summary>
		private static XEL.GUI.Control DefaultPresetDDItem(XEL.GUI.Control ddItem, Player player, int presetIndex, XEL.GUI.ControlEventHandler onClick)
		{
			ddItem.Name = "Preset"+presetIndex;
			ddItem.Events.OnLeftClick += (control) =>
			{
				player.InputPreset = presetIndex;
			};
			ddItem.Events.OnLeftClick += onClick;
			return ddItem;
		}
		private static XEL.GUI.Controls.Panel InputPanelKeyboard(XEL.GUI.Scalar x, XEL.GUI.Scalar y, XEL.GUI.Scalar width, XEL.GUI.Scalar height, Player player)
		{
			// The scrolling, bordered container for the binding grid. It holds three column
			// headers, then for each action a label followed by the six controls from
			// CreateKeyMapPair.
			var panel = new XEL.GUI.Controls.Panel();
			panel.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(width, height),
				Location = new XEL.GUI.Scalar2(x, y),
				OverflowY = XEL.GUI.OverflowMode.Scroll,
				Border = new XEL.GUI.Border(1, XEL.ColorHelp.ToRGB(Microsoft.Xna.Framework.Color.CornflowerBlue))
			};
			var ctrlLabel = new XEL.GUI.Controls.Label();
			// Headers are at x=185, 410 (185+200+25) and 635 (410+225). These roughly line up with
			// the three binding columns, which start at 195, 415 and 635.
			ctrlLabel.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(200, 30),
				Location = new XEL.GUI.Scalar2(185, 10),
				TextValue = "EXAMPLE PRESET FOR GAME WITH ALL ACTIONS"
			};
			ctrlLabel.AcceptsInput = false;
			ctrlLabel.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel);
			var ctrlLabel1 = new XEL.GUI.Controls.Label();
			ctrlLabel1.Style = new XEL.GUI.Style
			{
				Size = ctrlLabel.Style.Size,
				Location = ctrlLabel.Style.Location + new XEL.GUI.Scalar2(ctrlLabel.Style.Width + 25, 0),
				TextValue = "USER INPUT #1"
			};
			ctrlLabel1.AcceptsInput = false;
			ctrlLabel1.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel1);
			var ctrlLabel2 = new XEL.GUI.Controls.Label();
			ctrlLabel2.Style = new XEL.GUI.Style
			{
				Size = ctrlLabel1.Style.Size,
				Location = ctrlLabel1.Style.Location + new XEL.GUI.Scalar2(ctrlLabel1.Style.Width + 25, 0),
				TextValue = "USER INPUT #2"
			};
			ctrlLabel2.AcceptsInput = false;
			ctrlLabel2.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel2);
			var ctrlLabel3 = new XEL.GUI.Controls.Label();
			// The same name is passed to CreateKeyMapPair, which builds button names from it, e.g.
			// "ActionFireWeapon1InputEvent0" and "ActionFireWeapon1InputClear2".
			ctrlLabel3.Name = "ActionFireWeapon1";
			ctrlLabel3.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(180, 30),
				Location = new XEL.GUI.Scalar2(10, 40),
				TextValue = GameplayAction.fireWeapon1.ToFriendlyString()
			};
			ctrlLabel3.AcceptsInput = false;
			ctrlLabel3.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel3);
			// The pair starts 5 px right of the 180-wide label, at x=195. Each binding button is
			// fixed at 160×30.
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel3.Style.X + ctrlLabel3.Style.Width + 5), (float)ctrlLabel3.Style.Y, 160, 30, "ActionFireWeapon1", GameplayAction.fireWeapon1, player))
				panel.Add(x_);
			var ctrlLabel4 = new XEL.GUI.Controls.Label();
			ctrlLabel4.Name = "ActionFireWeapon2";
			// Each later row copies the previous label's width and sits its height + 10 below it.
			// Row n is therefore at y = 40 + 40·n.
			ctrlLabel4.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel3.Style.Width, 30),
				Location = ctrlLabel3.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel3.Style.Height + 10),
				TextValue = GameplayAction.fireWeapon2.ToFriendlyString()
			};
			ctrlLabel4.AcceptsInput = false;
			ctrlLabel4.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel4);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel4.Style.X + ctrlLabel4.Style.Width + 5), (float)ctrlLabel4.Style.Y, 160, 30, "ActionFireWeapon2", GameplayAction.fireWeapon2, player))
				panel.Add(x_);
			var ctrlLabel5 = new XEL.GUI.Controls.Label();
			ctrlLabel5.Name = "ActionFireWeapon3";
			ctrlLabel5.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel4.Style.Width, 30),
				Location = ctrlLabel4.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel4.Style.Height + 10),
				TextValue = GameplayAction.fireWeapon3.ToFriendlyString()
			};
			ctrlLabel5.AcceptsInput = false;
			ctrlLabel5.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel5);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel5.Style.X + ctrlLabel5.Style.Width + 5), (float)ctrlLabel5.Style.Y, 160, 30, "ActionFireWeapon3", GameplayAction.fireWeapon3, player))
				panel.Add(x_);
			var ctrlLabel6 = new XEL.GUI.Controls.Label();
			ctrlLabel6.Name = "ActionFireWeapon4";
			ctrlLabel6.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel5.Style.Width, 30),
				Location = ctrlLabel5.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel5.Style.Height + 10),
				TextValue = GameplayAction.fireWeapon4.ToFriendlyString()
			};
			ctrlLabel6.AcceptsInput = false;
			ctrlLabel6.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel6);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel6.Style.X + ctrlLabel6.Style.Width + 5), (float)ctrlLabel6.Style.Y, 160, 30, "ActionFireWeapon4", GameplayAction.fireWeapon4, player))
				panel.Add(x_);
			// The pattern continues for boost through zoomOut, giving 17 action rows in all.
			var ctrlLabel7 = new XEL.GUI.Controls.Label();
			ctrlLabel7.Name = "ActionBoost";
			ctrlLabel7.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel6.Style.Width, 30),
				Location = ctrlLabel6.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel6.Style.Height + 10),
				TextValue = GameplayAction.boost.ToFriendlyString()
			};
			ctrlLabel7.AcceptsInput = false;
			ctrlLabel7.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel7);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel7.Style.X + ctrlLabel7.Style.Width + 5), (float)ctrlLabel7.Style.Y, 160, 30, "ActionBoost", GameplayAction.boost, player))
				panel.Add(x_);
			var ctrlLabel8 = new XEL.GUI.Controls.Label();
			ctrlLabel8.Name = "ActionBrake";
			ctrlLabel8.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel7.Style.Width, 30),
				Location = ctrlLabel7.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel7.Style.Height + 10),
				TextValue = GameplayAction.brake.ToFriendlyString()
			};
			ctrlLabel8.AcceptsInput = false;
			ctrlLabel8.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel8);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel8.Style.X + ctrlLabel8.Style.Width + 5), (float)ctrlLabel8.Style.Y, 160, 30, "ActionBrake", GameplayAction.brake, player))
				panel.Add(x_);
			var ctrlLabel9 = new XEL.GUI.Controls.Label();
			ctrlLabel9.Name = "ActionMoveForward";
			ctrlLabel9.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel8.Style.Width, 30),
				Location = ctrlLabel8.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel8.Style.Height + 10),
				TextValue = GameplayAction.moveForward.ToFriendlyString()
			};
			ctrlLabel9.AcceptsInput = false;
			ctrlLabel9.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel9);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel9.Style.X + ctrlLabel9.Style.Width + 5), (float)ctrlLabel9.Style.Y, 160, 30, "ActionMoveForward", GameplayAction.moveForward, player))
				panel.Add(x_);
			var ctrlLabel10 = new XEL.GUI.Controls.Label();
			ctrlLabel10.Name = "ActionMoveBackward";
			ctrlLabel10.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel9.Style.Width, 30),
				Location = ctrlLabel9.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel9.Style.Height + 10),
				TextValue = GameplayAction.moveBackward.ToFriendlyString()
			};
			ctrlLabel10.AcceptsInput = false;
			ctrlLabel10.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel10);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel10.Style.X + ctrlLabel10.Style.Width + 5), (float)ctrlLabel10.Style.Y, 160, 30, "ActionMoveBackward", GameplayAction.moveBackward, player))
				panel.Add(x_);
			var ctrlLabel11 = new XEL.GUI.Controls.Label();
			ctrlLabel11.Name = "ActionRotateLeft";
			ctrlLabel11.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel10.Style.Width, 30),
				Location = ctrlLabel10.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel10.Style.Height + 10),
				TextValue = GameplayAction.rotateLeft.ToFriendlyString()
			};
			ctrlLabel11.AcceptsInput = false;
			ctrlLabel11.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel11);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel11.Style.X + ctrlLabel11.Style.Width + 5), (float)ctrlLabel11.Style.Y, 160, 30, "ActionRotateLeft", GameplayAction.rotateLeft, player))
				panel.Add(x_);
			var ctrlLabel12 = new XEL.GUI.Controls.Label();
			ctrlLabel12.Name = "ActionRotateRight";
			ctrlLabel12.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel11.Style.Width, 30),
				Location = ctrlLabel11.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel11.Style.Height + 10),
				TextValue = GameplayAction.rotateRight.ToFriendlyString()
			};
			ctrlLabel12.AcceptsInput = false;
			ctrlLabel12.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel12);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel12.Style.X + ctrlLabel12.Style.Width + 5), (float)ctrlLabel12.Style.Y, 160, 30, "ActionRotateRight", GameplayAction.rotateRight, player))
				panel.Add(x_);
			var ctrlLabel13 = new XEL.GUI.Controls.Label();
			ctrlLabel13.Name = "ActionMoveLeft";
			ctrlLabel13.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel12.Style.Width, 30),
				Location = ctrlLabel12.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel12.Style.Height + 10),
				TextValue = GameplayAction.moveLeft.ToFriendlyString()
			};
			ctrlLabel13.AcceptsInput = false;
			ctrlLabel13.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel13);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel13.Style.X + ctrlLabel13.Style.Width + 5), (float)ctrlLabel13.Style.Y, 160, 30, "ActionMoveLeft", GameplayAction.moveLeft, player))
				panel.Add(x_);
			var ctrlLabel14 = new XEL.GUI.Controls.Label();
			ctrlLabel14.Name = "ActionMoveRight";
			ctrlLabel14.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel13.Style.Width, 30),
				Location = ctrlLabel13.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel13.Style.Height + 10),
				TextValue = GameplayAction.moveRight.ToFriendlyString()
			};
			ctrlLabel14.AcceptsInput = false;
			ctrlLabel14.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel14);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel14.Style.X + ctrlLabel14.Style.Width + 5), (float)ctrlLabel14.Style.Y, 160, 30, "ActionMoveRight", GameplayAction.moveRight, player))
				panel.Add(x_);
			var ctrlLabel15 = new XEL.GUI.Controls.Label();
			ctrlLabel15.Name = "ActionPause";
			ctrlLabel15.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel14.Style.Width, 30),
				Location = ctrlLabel14.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel14.Style.Height + 10),
				TextValue = GameplayAction.pause.ToFriendlyString()
			};
			ctrlLabel15.AcceptsInput = false;
			ctrlLabel15.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel15);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel15.Style.X + ctrlLabel15.Style.Width + 5), (float)ctrlLabel15.Style.Y, 160, 30, "ActionPause", GameplayAction.pause, player))
				panel.Add(x_);
			var ctrlLabel16 = new XEL.GUI.Controls.Label();
			ctrlLabel16.Name = "ActionShowScores";
			ctrlLabel16.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel15.Style.Width, 30),
				Location = ctrlLabel15.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel15.Style.Height + 10),
				TextValue = GameplayAction.showScores.ToFriendlyString()
			};
			ctrlLabel16.AcceptsInput = false;
			ctrlLabel16.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel16);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel16.Style.X + ctrlLabel16.Style.Width + 5), (float)ctrlLabel16.Style.Y, 160, 30, "ActionShowScores", GameplayAction.showScores, player))
				panel.Add(x_);
			var ctrlLabel17 = new XEL.GUI.Controls.Label();
			ctrlLabel17.Name = "ActionChat";
			ctrlLabel17.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel16.Style.Width, 30),
				Location = ctrlLabel16.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel16.Style.Height + 10),
				TextValue = GameplayAction.chat.ToFriendlyString()
			};
			ctrlLabel17.AcceptsInput = false;
			ctrlLabel17.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel17);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel17.Style.X + ctrlLabel17.Style.Width + 5), (float)ctrlLabel17.Style.Y, 160, 30, "ActionChat", GameplayAction.chat, player))
				panel.Add(x_);
			var ctrlLabel18 = new XEL.GUI.Controls.Label();
			ctrlLabel18.Name = "ActionZoomIn";
			ctrlLabel18.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel17.Style.Width, 30),
				Location = ctrlLabel17.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel17.Style.Height + 10),
				TextValue = GameplayAction.zoomIn.ToFriendlyString()
			};
			ctrlLabel18.AcceptsInput = false;
			ctrlLabel18.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel18);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel18.Style.X + ctrlLabel18.Style.Width + 5), (float)ctrlLabel18.Style.Y, 160, 30, "ActionZoomIn", GameplayAction.zoomIn, player))
				panel.Add(x_);
			// The last row, zoomOut (n=16), sits at y=680. Rows past the panel's height are
			// reached through its vertical scroll.
			var ctrlLabel19 = new XEL.GUI.Controls.Label();
			ctrlLabel19.Name = "ActionZoomOut";
			ctrlLabel19.Style = new XEL.GUI.Style
			{
				Size = new XEL.GUI.Scalar2(ctrlLabel18.Style.Width, 30),
				Location = ctrlLabel18.Style.Location + new XEL.GUI.Scalar2(0, ctrlLabel18.Style.Height + 10),
				TextValue = GameplayAction.zoomOut.ToFriendlyString()
			};
			ctrlLabel19.AcceptsInput = false;
			ctrlLabel19.LayoutMode = XEL.GUI.LayoutMode.NoParent;
			panel.Add(ctrlLabel19);
			foreach (var x_ in CreateKeyMapPair((float)(ctrlLabel19.Style.X + ctrlLabel19.Style.Width + 5), (float)ctrlLabel19.Style.Y, 160, 30, "ActionZoomOut", GameplayAction.zoomOut, player))
				panel.Add(x_);
			// The caller adds the grid to the input panel below the D-pad heading.
			return panel;
		}
		/// <summary>
		/// Builds three columns for one action. Each column is a binding toggle plus a red "X"
		/// clear button, for InputMap, InputMap2 and InputMap3 in that order. The six controls are
		/// returned in creation order (toggle, clear, toggle, clear, ...) and the caller adds them
		/// to its panel.
		/// </summary>
		private static List<XEL.GUI.Control> CreateKeyMapPair(float x, float y, float width, float height, string name, GameplayAction action, Player player)
		{
			var list = new List<XEL.GUI.Control>();
			for (var i = 0; i < 3; i++)
			{
				// map
				var map = player.InputMap;
				switch (i)
				{
					case 0: map = player.InputMap; break;
					case 1: map = player.InputMap2; break;
					case 2: map = player.InputMap3; break;
				}
				// toggle button - event
				var ctrlToggleBtnML = new XEL.GUI.Controls.ToggleButton();
				ctrlToggleBtnML.Name = name + "InputEvent" + i;
				ctrlToggleBtnML.Style = new XEL.GUI.Style
				{
					Size = new XEL.GUI.Scalar2((XEL.GUI.Scalar)width, height),
					Location = new XEL.GUI.Scalar2((XEL.GUI.Scalar)x, (XEL.GUI.Scalar)y)
				};
				ctrlToggleBtnML.LayoutMode = XEL.GUI.LayoutMode.NoParent;
				// Unchecks this button when the handler's argument is some other control.
				ctrlToggleBtnML.Events.OnUnFocus += (control) =>
				{
					if (control != ctrlToggleBtnML)
						ctrlToggleBtnML.IsChecked = false;
				};
				// A destroyed button is unchecked.
				ctrlToggleBtnML.Events.OnDestroy += (control) =>
				{
					ctrlToggleBtnML.IsChecked = false;
				};
				// On a press while already checked, the button is flagged as comparing. The
				// following OnLeftClick reads that flag and cancels the pending wait instead of
				// starting another one.
				ctrlToggleBtnML.Events.OnMouseLeftDown += (control) =>
				{
					if (ctrlToggleBtnML.IsChecked)
						ctrlToggleBtnML.Style.Set(Strings.STR_INTERNAL_IS_COMPARING, true);
				};
				list.Add(ctrlToggleBtnML);
				// Layout per column: toggle 160, gap 5, X 24, gaps 6+5+20. From x=195 the first X
				// is at 360, the next column starts at 415, then 635. The third X ends at 824,
				// inside the 860-wide grid.
				x = (float)(x + (ctrlToggleBtnML.Style.Width + 5));
				// button - clear
				var ctrlBtnX = new XEL.GUI.Controls.Button();
				ctrlBtnX.Name = name + "InputClear" + i;
				ctrlBtnX.Style = new XEL.GUI.Style
				{
					Size = new XEL.GUI.Scalar2(24, 24),
					Location = new XEL.GUI.Scalar2((XEL.GUI.Scalar)x, (XEL.GUI.Scalar)(y + 3))
				};
				ctrlBtnX.LayoutMode = XEL.GUI.LayoutMode.NoParent;
				ctrlBtnX.Style.TextValue = @"X";
				ctrlBtnX.Style.TextColor = XEL.HSL.Red;
				list.Add(ctrlBtnX);
				x += 6;
				x = (float)(x + (ctrlBtnX.Style.Width + 5));
				x += 20;
				// Each frame the caption is reread from this column's map: the bound event's text,
				// or UNSET_EVENT_TEXT. The clear button is enabled only while an event is bound,
				// so changes made elsewhere (presets, the wait helper) show up without extra
				// wiring.
				ctrlToggleBtnML.Events.OnUpdate += (control) =>
				{
					var evt = map.GetEventByAction(action);
					if (evt != null)
					{
						if (ctrlToggleBtnML.Style.TextValue != evt.ToString())
							ctrlToggleBtnML.Style.TextValue = evt.ToString();
					}
					else if (ctrlToggleBtnML.Style.TextValue != UNSET_EVENT_TEXT)
						ctrlToggleBtnML.Style.TextValue = UNSET_EVENT_TEXT;
					if (ctrlBtnX.Enabled != (evt != null))
						ctrlBtnX.Enabled = evt != null;
				};
				ctrlToggleBtnML.Events.OnLeftClick += (control) =>
				{
					// A flagged click (second press on a waiting button) removes the flag,
					// unchecks the button and resets its click State, which ends this button's
					// wait.
					if (ctrlToggleBtnML.Style.GetAs<bool>(Strings.STR_INTERNAL_IS_COMPARING))
					{
						ctrlToggleBtnML.Style.RemoveRule(Strings.STR_INTERNAL_IS_COMPARING);
						ctrlToggleBtnML.IsChecked = false;
						ctrlToggleBtnML.State = default(XEL.GUI.ClickState);
					}
					else
					{
						// Any other waiting button is unchecked, so only one binding waits at a
						// time.
						if (KeyMapping.activeToggleButton != null && KeyMapping.activeToggleButton != ctrlToggleBtnML)
							KeyMapping.activeToggleButton.IsChecked = false;
						KeyMapping.activeToggleButton = ctrlToggleBtnML;
						// Hands the action, player, this column's map and this button to the input
						// helper, which performs the wait and assignment.
						InputGamePlay.WaitForThenAssignKeyMappingAnswer(action, player, map, ctrlToggleBtnML, null);
					}
				};
				// Clearing unchecks whichever button is waiting, even in another row, and forgets
				// it. It then removes the action from this column's map. The next update shows
				// UNSET_EVENT_TEXT and disables this X.
				ctrlBtnX.Events.OnLeftClick += (control) =>
				{
					if (KeyMapping.activeToggleButton != null)
						KeyMapping.activeToggleButton.IsChecked = false;
					KeyMapping.activeToggleButton = null;
					map.RemoveAction(action);
				};
			}
			return list;
		}
		#endregion
	}
	#endregion
}
