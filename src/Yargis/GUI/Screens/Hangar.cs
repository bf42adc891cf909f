/*
 * Builds and runs the hangar screen, where the player outfits the current ship and trades with the
 * store. The constructor adds a return button. Create then lays out the player panel, editor, ship
 * details, store and item-detail panels, each filled by its own builder method. The selection is
 * held in Object and SelectionArea. List rows, editor slots and a floating drag icon carry the
 * dragged entity and its source area in style keys, and each drop handler switches on that source
 * to buy, sell, fit or unfit. After a change, the affected panel is destroyed and rebuilt through
 * a Reset method, and a Category change rebuilds the store and inventory lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XEL;
using Yargis.Components;
using XEL.GUI;
using XEL.GUI.Controls;
using Xel = XEL.Xel;
using XGui = XEL.GUI;
namespace Yargis.GUI.Screens {
    public partial class Hangar : MenuScreen {
        /// <summary>
        /// Base colour for each category. Every theme style and slot canvas derives its colours
        /// from this entry, so a category missing here makes the dictionary lookup throw in
        /// generateTheme and EditorSlot. The ship and Weapon entries have the same value.
        /// </summary>
        public static Dictionary<CategoryEnum, IColor> ColorMap = new Dictionary<CategoryEnum, IColor>() {
            {  CategoryEnum.ship, HSL.Red.Saturate(-0.5f).Spin(90) },
            {  CategoryEnum.Utility, HSL.Red.Saturate(-0.5f).Spin(0) },
            {  CategoryEnum.Weapon, HSL.Red.Saturate(-0.5f).Spin(90) },
            {  CategoryEnum.Engine, HSL.Red.Saturate(-0.5f).Spin(180) },
            {  CategoryEnum.Armor, HSL.Red.Saturate(-0.5f).Spin(270) }
        };

        /// <summary>
        /// Base fill for a category: lightened by 0.15 and saturated by 0.10. borderColor and
        /// innerBorderColor build on it, so changing it shifts all three.
        /// </summary>
        private static IColor backColor(IColor color) {
            return color.Lighten(0.15f).Saturate(0.10f);
        }

        /// <summary>
        /// Darker, faded variant used as the fill for the normal, hover and checked states. The
        /// border*Pop helpers build on it.
        /// </summary>
        private static IColor backColorPop(IColor color) {
            return color.Lighten(-0.15f).Fade(0.4f);
        }

        /// <summary>
        /// Hover border: backColor lightened again by 0.20.
        /// </summary>
        private static IColor borderColor(IColor color) {
            return backColor(color).Lighten(0.20f);
        }

        private static IColor borderColorPop(IColor color) {
            return backColorPop(color).Lighten(0.25f);
        }

        /// <summary>
        /// Checked and active border: backColor made lighter and more saturated, but by a smaller
        /// lightening step than borderColor.
        /// </summary>
        private static IColor innerBorderColor(IColor color) {
            return backColor(color).Lighten(0.15f).Saturate(0.2f);
        }

        private static IColor innerBorderColorPop(IColor color) {
            return backColorPop(color).Fade(0.2f).Lighten(-0.15f).Saturate(0.2f);
        }

        /// <summary>Creates all reqired styles and adds them to the screen's theme.</summary>
        private void generateTheme(CategoryEnum category) {
            // Adds six style rules for one category: three for its filter tab (normal, hover,
            // checked or active) and three for its editor slot canvases (normal, hover, active or
            // checked). Each selector is the lowercased category name plus "tab" or "slot", the
            // same text that FilterTab and EditorSlot put into the controls' Name and Group. For
            // example, CategoryEnum.Weapon gives ".weapontab" and "canvas.weaponslot". Only the
            // checked tab style sets white text with a black shadow.
            Theme.Add(
                new StyleDefinition(new Style() {
                    BackColor = backColorPop(ColorMap[category]),
                    Border = new Border(2, backColor(ColorMap[category])),
                }, (ControlSelector)("." + category.ToString().ToLowerInvariant() + "tab")),
                new StyleDefinition(new Style() {
                    BackColor = borderColorPop(ColorMap[category]),
                    Border = new Border(2, borderColor(ColorMap[category])),
                }, (ControlSelector)("." + category.ToString().ToLowerInvariant() + "tab:hover")),
                new StyleDefinition(new Style() {
                    BackColor = innerBorderColorPop(ColorMap[category]),
                    Border = new Border(2, innerBorderColor(ColorMap[category])),
                    TextColor = HSL.White,
                    TextShadowColor = HSL.Black
                }, (ControlSelector)("." + category.ToString().ToLowerInvariant() + "tab:checked"), (ControlSelector)("." + category.ToString().ToLowerInvariant() + "tab:active")),
                new StyleDefinition(new Style() {
                    BackColor = backColorPop(ColorMap[category]),
                    Border = new Border(2, backColor(ColorMap[category])),
                }, (ControlSelector)("canvas." + category.ToString().ToLowerInvariant() + "slot")),
                new StyleDefinition(new Style() {
                    BackColor = borderColorPop(ColorMap[category]),
                    Border = new Border(2, borderColor(ColorMap[category])),
                }, (ControlSelector)("canvas." + category.ToString().ToLowerInvariant() + "slot:hover")),
                new StyleDefinition(new Style() {
                    BackColor = innerBorderColorPop(ColorMap[category]),
                    Border = new Border(2, innerBorderColor(ColorMap[category])),
                }, (ControlSelector)("canvas." + category.ToString().ToLowerInvariant() + "slot:active"), (ControlSelector)("canvas." + category.ToString().ToLowerInvariant() + "slot:checked")));
        }

        /// <summary>
        /// Area that a selection or drag came from. Drop handlers and the action buttons switch on
        /// it to choose between buying, selling, fitting and unfitting.
        /// </summary>
        public enum SelectionType {
            Inventory,
            Ship,
            Store,
            Almanac
        }

        #region Variables and Management
        /// <summary>
        /// Owner whose money, level, inventory and ships every buy, sell and fit operation changes.
        /// </summary>
        public Player Player;
        /// <summary>
        /// Ship being edited. SwitchToShip replaces it and rebuilds the editor, because each slot
        /// canvas captures this ship's slot when it is built.
        /// </summary>
        public Ship Ship;

        /// <summary>
        /// Area the current Object was selected from. UpdateEnabledButtons, sell and the upgrade
        /// buttons all depend on it.
        /// </summary>
        public SelectionType SelectionArea;
        /// <summary>
        /// Selected entity shown in the item detail panel, or null when nothing is selected.
        /// </summary>
        public DefaultEntity Object;

        /// <summary>
        /// Containers created once in Create. ResetShipDetails, ResetItemDetails and ResetEditor
        /// use them without checking for null, so Create must run before those calls.
        /// </summary>
        private Panel playPnl;
        private Panel edit;
        private Panel store;
        private Panel bottom;
        private Panel dispEdit;

        protected CategoryEnum _category; // backing variable for Category
        /// <summary>
        /// Store filter category. The setter rebuilds the inventory and store lists only when the
        /// value actually changes, and the filter tabs re-sync to it on their next update.
        /// </summary>
        public CategoryEnum Category {
            get { return _category; }
            set {
                if (_category != value) {
                    _category = value;
                    ResetInventory();
                    ResetStore();
                }
            }
        }

		/// <summary>
		/// Uses the active player and that player's current ship; the return button goes to the
		/// main menu.
		/// </summary>
		public Hangar() : this(Global.ActivePlayer)
		{
		}

		public Hangar(Player player) : this(player, (Ship)player.CurrentShip)
		{
		}

		/// <summary>
		/// goBackTo is the campaign level the return button re-enters. The active player's current
		/// ship is edited.
		/// </summary>
		public Hangar(int goBackTo) : this(Global.ActivePlayer, (Ship)Global.ActivePlayer.CurrentShip, goBackTo)
		{
		}

		public Hangar(Player player, Ship ship) : this(player, ship, -1) {}

		/// <summary>
		/// goBackTo is the campaign level that the return button enters again; -1 returns to the
		/// main menu. The return button is named "mainMenuButton" because Create places the player
		/// panel beside it.
		/// </summary>
		public Hangar(Player player, Ship ship, int goBackTo) : base("GARAGE", "hangar", true)
		{
			// Player and Ship are set before any UI is built, because the builder methods read
			// them.
			Player = player;
			Ship = ship;

			// Theme styles for every mapped category are registered before any control that uses
			// them is created.
			foreach (CategoryEnum category in ColorMap.Keys)
				generateTheme(category);

			// Return button. It is added before Create because Create positions the player panel
			// beside it when no .selected control exists.
			XEL.GUI.Controls.Button back = new XEL.GUI.Controls.Button() {
				Name = "mainMenuButton",
				Group = XEL.GUI.Controls.Button.CANCEL_BUTTON_GROUP,
			};
			// goBackTo is captured by the handler: 3 re-enters campaign level 3, while -1, the
			// default, opens a new MainMenu.
			back.Events.OnLeftClick += (Control a) => {
				if (goBackTo >= 0)
					SinglePlayer.EnterSinglePlayerLevel(goBackTo);
				else
					GUI.Screen = new MainMenu();
			};
			Add(back);

			Create();
			// Set after Create, so that if this changes the value, ResetInventory and ResetStore
			// find the lists Create built. If Category already holds ship, nothing is rebuilt.
			Category = CategoryEnum.ship;
		}

        #endregion

        #region IDs for ctrls
        /// <summary>
        /// Style keys under which list rows, slot canvases and drag icons carry the dragged entity
        /// and the area it came from. Every drop handler reads both.
        /// </summary>
        private static readonly string dragObjectKey = "dragObject";
		private static readonly string dragSourceKey = "dragSource";
		#endregion

        /// <summary>
        /// Builds the layout in a fixed order: the heights of dispEdit and bottom are read when
        /// sizing store and edit, so those two are created first. Below an 85-unit top strip, the
        /// left 40% holds the editor above the ship details, and the right 60% holds the store
        /// above the item details. Each lower panel is 200 high, with a gap of 10.
        /// </summary>
        public void Create() {
            // player info
            Control target = ControlSelector.Parse(".selected").Get(this) ?? ControlSelector.Parse(".mainMenuButton").Get(this);

            playPnl = new Panel() { Name = "playPanel", Group = GroupConstants.MAIN_MENU };
			// The player panel sits 10 units to the right of the anchor's top-right corner.
			playPnl.Style.Location =  target.CascadedStyle.Rectangle.TopRight + new Scalar2(10, 0);
            playPnl.Style.Size = new Scalar2(384, 75);
            this.Add(playPnl);
            PlayerPanel(playPnl, Player);

            Panel screenPanel = new Panel() { Group = GroupConstants.MAIN_SUBMENU };
            screenPanel.Style.Location = new Scalar2(0, 85);
            // Fills the screen below the 85-unit strip: full width, and full height minus 85.
            screenPanel.Style.Size = new Scalar2(new Scalar(1f, 0f), new Scalar(1f, -85f));
            this.Add(screenPanel);

            dispEdit = new Panel() { Name = "displayEdit", Group = GroupConstants.MAIN_MENU };
            dispEdit.Style.Size = new Scalar2(new Scalar(0.6f, -5f), new Scalar(200f));
            // Pinned to the bottom right: x is 40% plus 5, and y is 100% minus its own 200-unit
            // height.
            dispEdit.Style.Location = new Scalar2(new Scalar(0.4f, 5f), new Scalar(1f, (float)(-dispEdit.Style.Height)));
            screenPanel.Add(dispEdit);
            ItemDetailsPanel(dispEdit);

            store = new Panel() { Name = "storePanel", Group = GroupConstants.MAIN_MENU };
            store.Style.Location = new Scalar2(new Scalar(0.4f, 5f), 0);
            // Fills the right column above dispEdit with a gap of 10, so its height is 100% minus
            // 210.
            store.Style.Size = new Scalar2(new Scalar(0.6f, -5f), new Scalar(1f, (float)(-dispEdit.Style.Height - 10)));
            screenPanel.Add(store);
            StorePanel(store);

            bottom = new Panel() { Name = "bottomLeft", Group = GroupConstants.MAIN_MENU };
            bottom.Style.Size = new Scalar2(new Scalar(0.4f, -5f), 200);
            bottom.Style.Location = new Scalar2(0, new Scalar(1f, (float)(-bottom.Style.Height)));
            screenPanel.Add(bottom);
            ShipDetails(bottom);

            edit = new Panel() { Name = "editor", Group = GroupConstants.MAIN_MENU };
            edit.Style.Location = 0f;
            // Fills the left column above the ship details, with the same gap of 10.
            edit.Style.Size = new Scalar2(new Scalar(0.4f, -5f), new Scalar(1f, (float)(-bottom.Style.Height - 10)));
            screenPanel.Add(edit);
            EditorPanel(edit);
        }

        /// <summary>
        /// Rebuilds the stat list after fitting, unfitting, selling or upgrading changes the ship's
        /// values.
        /// </summary>
        public void ResetShipDetails() {
            bottom.DestroyChildren();
            ShipDetails(bottom);
        }

        /// <summary>
        /// With no ship, the panel shows wrapped, centred text instead of a list.
        /// </summary>
        private void ShipDetails(Panel pnl) {
            if (Ship != null) {
                ListView lvw = new ListView() { };
                pnl.Add(lvw);
                lvw.Style.Location = 0;
                lvw.Style.Height = Scalar._100;
                lvw.Style.Width = Scalar._100;
                ShipPropertyList(lvw);
            } else {
                pnl.Style.TextAlignVert = VerticalAlign.Middle;
                pnl.Text = "No Ships";
                pnl.Style.TextWrap = true;
            }
        }

        /// <summary>
        /// Adds one 30-high, non-selectable row for each value component of Ship that is not
        /// flagged IgnoreAsProperty. It uses the same row builder as the item detail list, so
        /// upgrade buttons appear here too.
        /// </summary>
        protected void ShipPropertyList(ListView list) {
            list.Style.SelectionMode = SelectionMode.None;
            list.SetItemHeight(30);

            ComponentList comp = new ComponentList(from c in Ship.Components where c is IValueComponent && !(c as IValueComponent).IgnoreAsProperty select c);

            for (int a = 0; a < comp.Count; a++) {
                IValueComponent value = comp[a] as IValueComponent;
                list.AddItem(ItemPropertyListItem(Ship, value));
            }
        }

        /// <summary>
        /// Static, so other screens can build the same panel. The player is stored in the panel
        /// style under "player", and the child controls carry the names that the static
        /// UpdatePlayerInfo looks up, so renaming either one stops the refresh.
        /// </summary>
        public static void PlayerPanel(Panel pnl, Player p) {
			pnl.Style.Set("player", p);
            Label lblName = new Label() { Name="lblName" };
            lblName.Style.Location = -5;
            lblName.Style.Size = new Scalar2(180, 30);
            pnl.Add(lblName);

            Label lblMoney = new Label() { Name = "MoneyDisplay" };
            lblMoney.Style.Location = lblName.Style.Rectangle.TopRight + new Scalar2(10, 0);
            lblMoney.Style.Size = new Scalar2(180, 30);
            pnl.Add(lblMoney);

            ProgressBarX exp = new ProgressBarX() { Name = "pgbStat" };
            // The experience bar sits under the name. Its width, 180*2+10 = 370, spans both labels
            // and the gap between them; its height is 30*0.75 = 22.5.
            exp.Style.Location = lblName.Style.Rectangle.BottomLeft + new Scalar2(0, 10);
            exp.Style.Size = lblName.Style.Size;
			exp.Style.Width *= 2;
			exp.Style.Width +=10;
			exp.Style.Height *= 0.75f;
            exp.Style.BackColor = HSL.Gray25;
            exp.Style.Border = new Border(1, HSL.White);
            pnl.Add(exp);
            // Label laid exactly over the bar, so the numbers appear centred on it.
            Label lblExp = new Label() { Name = "lblExp", };
            lblExp.Style.Location = exp.Style.Location;
            lblExp.Style.Size = exp.Style.Size;
            lblExp.Style.TextAlign = HorizontalAlign.Center;
            pnl.Add(lblExp);

            UpdatePlayerInfo(p, lblName, lblMoney, lblExp, exp);
        }

        /// <summary>
        /// Lays out one square tile per owned ship in a row. Each tile's side equals the panel's
        /// padding-box height, and tiles are spaced by that side plus 10, so with a height of 100
        /// the second tile starts at x 110.
        /// </summary>
        public void ShipList(Panel pnl) {
            EntityList ships = Player.Ships;
            Scalar2 loc = Scalar2.Zero;
            Scalar2 size = (Scalar2)pnl.RenderStyle.PaddingBox.Height;
            Scalar2 step = new Scalar2(size.X + 10, 0);
            for (int a = 0; a < ships.Count; a++) {
                Ship ship = (Ship)ships[a];
                pnl.Add(ShipItem(ship, loc, size));
                loc += step;
            }
        }

        public Canvas ShipItem(Ship ship, Scalar2 loc, Scalar2 size) {
            Canvas item = new Canvas();
            item.Style.Location = loc;
            item.Style.Size = size;
            // The model is rotated 90 degrees about Z, and the camera is pushed 16 times further
            // out so the ship fits the tile.
            item.ViewLayer.World = Transform.FromRotationZ(MathHelper.ToRadians(90));
            item.Style.Border = new Border(2, HSL.Gray75);
            item.DrawAction += (world, view, projection) => {
                ship.Object.Draw(Info3D.FromMatrix(world), view, projection);
            };
            item.Camera.Position *= 16;

            Label lblShip = new Label();
            lblShip.Text = ship.Name;
            // The name label covers the tile, widened by 10 on each side, with its text at the
            // bottom.
            lblShip.Style.Rectangle = item.Style.Rectangle;
            lblShip.Style.X -= 10;
            lblShip.Style.Width += 20;
            lblShip.Style.TextAlign = HorizontalAlign.Center;
            lblShip.Style.TextAlignVert = VerticalAlign.Bottom;
            item.Add(lblShip);
            return item;
        }

        /// <summary>
        /// Refreshes the player panel of whichever screen is current, so it also works from other
        /// screens that show PlayerPanel. If any of the four named controls is missing, the refresh
        /// is skipped.
        /// </summary>
        public static void UpdatePlayerInfo() {
            Panel playPnl = ControlSelector.Parse(".playPanel").Get(Global.GUI.Screen) as Panel;
            Label lblName = ControlSelector.Parse("#lblName").Get(playPnl) as Label;
			Label lblMoney = ControlSelector.Parse("#MoneyDisplay").Get(playPnl) as Label;
            Label lblExp = ControlSelector.Parse("#lblExp").Get(playPnl) as Label;
            ProgressBarX pgbStat = ControlSelector.Parse("#pgbStat").Get(playPnl) as ProgressBarX;
            if(lblName != null && lblMoney != null && lblExp != null && pgbStat != null)
                UpdatePlayerInfo(playPnl.Style.GetAs<Player>("player"), lblName, lblMoney, lblExp, pgbStat);
        }

        /// <summary>
        /// A null player shows "No Player" in the name and money labels and leaves the experience
        /// label and bar unchanged.
        /// </summary>
        protected static void UpdatePlayerInfo(Player p, Label lblName, Label lblMoney, Label lblExp, ProgressBarX mtrExp) {
            if (p != null) {
                lblName.Text = string.Format("{0} {1}", p.Level, p.Name);
                lblMoney.Text = FormatMoney(p.Money);
                decimal exp = p.ExpPoints;
                // Progress is measured against the experience total needed for the next level.
                decimal expNeeded = Player.ExpForLv(p.Level + 1);
                // Rounded to two decimals before scaling. For example, 150 of 400 gives 0.375,
                // which rounds to 0.38 because decimal rounding goes to even on a tie; it is shown
                // as 38.00% and fed to the bar as 0.38.
                decimal expPercent = Math.Round(exp / expNeeded, 2) * 100;
                lblExp.Text = string.Format("{0} / {1}\n{2}%", exp, expNeeded, expPercent);
                // The fraction (0 to 1) is what gets passed into NormalizedValue.
                mtrExp.NormalizedValue = (float)(expPercent / 100);
            } else {
                lblName.Text = "No Player";
                lblMoney.Text = "No Player";
            }
        }

        /// <summary>
        /// Stacks a 30-high tab header at the top, a 30-high button footer at the bottom, and the
        /// list area between them with gaps of 10, so the list is 100% minus 80 tall. The header
        /// and footer are 20 narrower than the panel.
        /// </summary>
        protected void StorePanel(Panel pnl) {
            Panel header = new Panel();
            header.Style.Location = new Scalar2(0, 0);
            header.Style.Size = new Scalar2(new Scalar(1f, -20f), 30);
            pnl.Add(header);
            StoreTabArea(header);

            Panel foot = new Panel();
            foot.Style.Location = new Scalar2(0, new Scalar(1f, -30f));
            foot.Style.Size = new Scalar2(new Scalar(1f, -20f), 30);
            pnl.Add(foot);
            StoreButtons(foot);

            Panel list = new Panel();
            list.Style.Location = header.Style.Rectangle.BottomLeft + new Scalar2(0, 10);
            list.Style.Size = new Scalar2(new Scalar(1f, 0f), new Scalar(1f, 0f) - header.Style.Height - foot.Style.Height - 20);
            pnl.Add(list);
            StoreListArea(list);
        }

        /// <summary>
        /// Tabs are placed left to right, each 10 units after the previous tab's right edge.
        /// FilterTab adds 3% of the parent width to each given width.
        /// </summary>
        protected void StoreTabArea(Panel pnl) {
			Control last;
            last = pnl.Add(FilterTab(CategoryEnum.ship, "Ships", 0, 0, 50));
            last = pnl.Add(FilterTab(CategoryEnum.Weapon, "Weapons", last.Style.Rectangle.Right + 10, 0, 90));
            last = pnl.Add(FilterTab(CategoryEnum.Armor, "Armor", last.Style.Rectangle.Right + 10, 0, 70));
            last = pnl.Add(FilterTab(CategoryEnum.Engine, "Engines", last.Style.Rectangle.Right + 10, 0, 80));
            last = pnl.Add(FilterTab(CategoryEnum.Utility, "Utility", last.Style.Rectangle.Right + 10, 0, 80));
        }

        /// <summary>
        /// Three action buttons, each a quarter of the footer width minus 5, placed 10 apart. Each
        /// acts only when an Object is selected, and UpdateEnabledButtons finds them by these names
        /// to disable them.
        /// </summary>
        protected void StoreButtons(Panel pnl) {
			Button btnSell;
			Control last;

			Scalar2 buttonSize = new Scalar2(new Scalar(0.25f, -5f), 30);

			// Preview
			Button btnPrev = new Button() { Name="Preview", Text = "Preview" };
			btnPrev.Style.Location = Scalar2.Zero;
			btnPrev.Style.Size = buttonSize;
            // Preview fits the selected object into the ship through AddFromInventory, which
            // changes nothing unless the object is in the inventory.
            btnPrev.Events.OnLeftClick += a => { if (Object != null) {
                    AddFromInventory(Object);
                } };
            last = pnl.Add(btnPrev);

			// Sell object
			btnSell = new Button() { Name = "Sell", Text = "Sell From Ship" };
			btnSell.Style.X = last.Style.Rectangle.Right + 10;
			btnSell.Style.Y = 0;
			btnSell.Style.Size = buttonSize;
			// Sells according to SelectionArea; sell does nothing for the Store area.
			btnSell.Events.OnLeftClick += a => { if (Object != null) SellAction(Object, SelectionArea); };
			last = pnl.Add(btnSell);

			// Buy object
			Button btnBuy = new Button() { Name="Buy", Text = "Buy", };
			btnBuy.Style.X = last.Style.Rectangle.Right + 10;
			btnBuy.Style.Y = 0;
			btnBuy.Style.Size = buttonSize;
            btnBuy.Events.OnLeftClick += a => { if (Object != null) BuyAction(Object); };
            last = pnl.Add(btnBuy);
        }

        /// <summary>
        /// Two columns: the Store and Inventory headings sit side by side, each half the width
        /// minus 5, 20-point and centred.
        /// </summary>
        protected void StoreListArea(Panel pnl) {
			Label lblStore;
			Label lblInventory;
            lblStore = new Label() { Text = "Store" };
            lblStore.Style.Location = new Scalar2(0, 0);
            lblStore.Style.Size = new Scalar2(new Scalar(0.5f, -5f), 30);
            lblStore.Style.TextAlign = HorizontalAlign.Center;
            lblStore.Style.FontSize = 20;
            pnl.Add(lblStore);

            lblInventory = new Label() { Text = "Inventory" };
            lblInventory.Style.Location = lblStore.Style.Rectangle.TopRight + new Scalar2(10, 0);
            lblInventory.Style.Size = lblStore.Style.Size;
            lblInventory.Style.TextAlign = HorizontalAlign.Center;
            lblInventory.Style.FontSize = 20;
            pnl.Add(lblInventory);

			// The inventory list is the left column and the store list the right one; the Reset
			// methods use these fields.
			inventoryList = new ListView(){ };
			inventoryList.Style.Location = lblStore.Style.Rectangle.BottomLeft;
            inventoryList.Style.Size = new Scalar2(new Scalar(0.5f, -5f), new Scalar(1f, 0f) - lblStore.Style.Height);
            pnl.Add(inventoryList);
            InventoryList(inventoryList);

			storeList = new ListView(){ };
			storeList.Style.Location = lblInventory.Style.Rectangle.BottomLeft;
            storeList.Style.Size = new Scalar2(new Scalar(0.5f, -5f), new Scalar(1f, 0f) - lblInventory.Style.Height);
            pnl.Add(storeList);
            StoreList(storeList);
        }

		private ListView storeList;
        /// <summary>
        /// Fills the list with store entries of the current Category. An entry appears only if it
        /// has an Unlockable with a price of at least 0 and a level requirement of at least 0;
        /// entries without one are skipped. Entries above the player's level are still listed, and
        /// StoreItem gives them a lock icon.
        /// </summary>
        public void StoreList(ListView pnl) {
			DefaultEntity obj;

            pnl.Name = "storeList";
            pnl.SetItemHeight(80);
            pnl.Style.SelectionMode = SelectionMode.Single;
			// Selecting a row selects the entity that the row carries under dragObjectKey.
			pnl.Events.OnSelectItem += a => {SelectObject(SelectionType.Store, a.Style[dragObjectKey] as DefaultEntity);};

			EntityList unlocked = Global.Game.ObjectTypesStore.GetAllByCategory(Category);
			for (int a = 0; a < unlocked.Count; a++) {
				obj = (DefaultEntity)unlocked[a];
				Unlockable unl = obj.GetComp<Unlockable>();
				if(unl != null){
					if(unl.Price >= 0){
						if (unl.Reqs.PlayerLevel >= 0)
                            pnl.AddItem(StoreItem(obj, SelectionType.Store));
					}
				}
			}

			pnl.Events.Clear("DropIn");
			// Dropping on the store sells an item dragged from the inventory or the ship. The sale
			// is skipped when the dragged entity's Object is the player's current ship and the
			// player owns only one ship. Drops from the store itself are ignored.
			pnl.Events.OnCatchDrop += a => {
				DefaultEntity dragged = (DefaultEntity)a.Style[dragObjectKey];
				SelectionType sourceArea = (SelectionType)a.Style[dragSourceKey];
				if(dragged != null){
                    if (sourceArea == SelectionType.Inventory || sourceArea == SelectionType.Ship) {
                        if (dragged.Object != Player.CurrentShip || Player.Ships.Count>1) {
                            SellAction(dragged, sourceArea);
                        }
                    }
				}
			};
        }
		private ListView inventoryList;
        /// <summary>
        /// Fills the list with the player's inventory entities of the current Category. Unlike the
        /// store list, no price or level filter applies.
        /// </summary>
        public void InventoryList(ListView pnl) {
            pnl.Name = "invList";
            pnl.SetItemHeight(80);
            pnl.Style.SelectionMode = SelectionMode.Single;
			pnl.Events.OnSelectItem += a => {
				SelectObject(SelectionType.Inventory, a.Style[dragObjectKey] as DefaultEntity);
			};

			EntityList items = Player.Inventory.GetAllByCategory(Category);
            for (int a = 0; a < items.Count; a++)
                pnl.AddItem(StoreItem((DefaultEntity)items[a], SelectionType.Inventory));

			pnl.Events.Clear("DropIn");
            // Dropping here buys a store item into the inventory or unfits an item from the ship.
            // A drop from the inventory itself matches no case and changes nothing.
            pnl.Events.OnCatchDrop += a => {
				DefaultEntity dragged = (DefaultEntity)a.Style[dragObjectKey];
				SelectionType sourceArea = (SelectionType)a.Style[dragSourceKey];
				if(dragged != null){
					switch(sourceArea){
					case SelectionType.Store:
						BuyAction(dragged);
						break;
					case SelectionType.Ship:
						RemoveToInventory(dragged);
						break;
					}
				}
			};
        }

		/// <summary>
		/// Creates the floating 100-unit icon that moves during a drag, centred on the mouse (the
		/// mouse position minus 50 on each axis). It carries the entity and source area under the
		/// drag keys, so drop handlers read them from this icon, and it destroys itself whether the
		/// drag is cancelled or dropped. Assigning GUI.DragTarget puts it in place of the row or
		/// slot that started the drag.
		/// </summary>
		protected Canvas SetupDragIcon(DefaultEntity obj, SelectionType sourceArea){
			Canvas drag = new Canvas();
			drag.Style.Set(dragObjectKey, obj);
			drag.Style.Set(dragSourceKey, sourceArea);
			drag.Style.Size = 100f;
			drag.Style.Draggable = true;
			drag.Style.DragMove = true;
			drag.Style.Location = (Scalar2)Xel.Input.Mouse.Current.Vector2 - drag.Style.Size / 2F;
			drag.DrawAction += DrawObjectAction(obj);
			drag.ViewLayer.Camera.Position *= 15;

			drag.Events.OnCancelDrag += a => {
				a.Destroy();
			};
			drag.Events.OnDrop += a => {
				a.Destroy();
			};

			Control.GUI.DragTarget = drag;

			Add(drag);

			return drag;
		}

		/// <summary>
		/// Returns the first direct child that carries obj under dragObjectKey, or null. The == on
		/// object compares references, and a null result makes AddFromInventory fall back to a full
		/// rebuild.
		/// </summary>
		public Control GetObjectControl(Control parentControl, Entity obj){
			return parentControl.Children.FirstOrDefault(a => a.Style.Get(dragObjectKey) == obj);
		}

		/// <summary>
		/// Builds one row: a 70-wide model preview and the name, plus, for entities with an Unlock,
		/// the price at the top right and the required level at the bottom right. The row name is
		/// the lowercased area plus the entity name, so a store entity named Laser gives
		/// "storeLaser".
		/// </summary>
		protected ListItem StoreItem(DefaultEntity obj, SelectionType area) {
            ListItem item = new ListItem() { Name = area.ToString().ToLowerInvariant() + obj.Name };
            item.Style.Set(dragObjectKey, obj);
            item.Style.Padding = 5f;
			item.Style.Draggable = true;
			// Starting a drag selects the row's entity and creates the drag icon that drop targets
			// read.
			item.Events.OnStartDrag += a => {
				SelectObject(area, obj);
				SetupDragIcon(obj, area);
			};

			item.Style.MouseThrough = true;
			// On double-click, a store row buys its entity. An inventory ship is switched to, and
			// any other inventory item is fitted through AddFromInventory. Rows from other areas
			// do nothing.
			item.Events.OnDoubleLeftClick += a => {
				if(area == SelectionType.Store)
				BuyAction(obj);
				else if(area == SelectionType.Inventory){
					if(obj.category == CategoryEnum.ship){
						SwitchToShip(obj);
					}else
						AddFromInventory(obj);
					}
			};

			Canvas image = new Canvas();image.Style.Location = 0;
			image.Style.Height = Scalar._100;
			image.Style.Width = 70;
            image.DrawAction += DrawObjectAction(obj); image.ViewLayer.Camera.Position *= 15;
            item.Add(image);

			Label nameLabel = new Label() { Name = "label", };
			nameLabel.Style.Location = image.Style.Rectangle.TopRight + new Scalar2(5, 0);
            nameLabel.Style.Height = Scalar._100;
            nameLabel.Style.Width = Scalar._100 - image.Style.Width;
            nameLabel.Text = obj.Name;
            item.Add(nameLabel);

			if(obj.Unlock != null){
				Label PriceLabel = new Label();
                PriceLabel.Style.TextAlign = HorizontalAlign.Right;
                PriceLabel.Style.TextAlignVert = VerticalAlign.Top;
 				PriceLabel.Style.Height = Scalar._50;
				PriceLabel.Style.Width = Scalar._50;
				PriceLabel.Style.Location = new Scalar2(Scalar._50, 0);

				// Inventory rows show what selling would return; store rows show the purchase
				// price.
				if(area == SelectionType.Inventory){
					PriceLabel.Text = FormatMoney(obj.Unlock.SellPrice);
				}else if(area == SelectionType.Store){
					PriceLabel.Text = FormatMoney(obj.Unlock.Price);
				}
				item.Add(PriceLabel);

				// Store rows get a 40 by 36 lock icon in the bottom-right corner.
				if(area == SelectionType.Store){
					Control lockSymbol = new Control();
					lockSymbol.Style.Width = 40;
					lockSymbol.Style.Height= 36;
					lockSymbol.Style.X = Scalar._100 - lockSymbol.Style.Width;
					lockSymbol.Style.Y = Scalar._100 - lockSymbol.Style.Height;
					lockSymbol.Style.BackImage = new ImageStyle("Lock", (Scalar2)Scalar._50, new Scalar2(32, 36), HSL.White.Fade(-0.5f));
					// Re-evaluated on every update against the player's level: once the level
					// reaches the requirement, any "visible" rule on the icon is removed.
					lockSymbol.Events.OnUpdate += (a) => {
						if(Player.Level >= obj.Unlock.Reqs.PlayerLevel){
							if(lockSymbol.Style.HasRule("visible"))
								lockSymbol.Style.RemoveRule("visible");
						}else{
							if(!lockSymbol.Style.HasRule("visible"))
								lockSymbol.Style.BackImage = new ImageStyle("Lock", (Scalar2)Scalar._50, new Scalar2(32, 36), HSL.White.Fade(-0.5f));
						}
					};
					item.Add(lockSymbol);
				}

				Label PlayerLevelLabel = new Label();
                PlayerLevelLabel.Style.TextAlign = HorizontalAlign.Right;
                PlayerLevelLabel.Style.TextAlignVert = VerticalAlign.Bottom;
				PlayerLevelLabel.Style.Height = Scalar._50;
				PlayerLevelLabel.Style.Width = Scalar._50;
				PlayerLevelLabel.Style.Location = (Scalar2)Scalar._50;
				PlayerLevelLabel.Text = "Lv." + obj.Unlock.Reqs.PlayerLevel;

				item.Add(PlayerLevelLabel);
			}

            return item;
        }

		/// <summary>
		/// Toggle tab for one category. Its Name is the lowercased category plus "tab", which
		/// matches the generateTheme selectors, and its width is 3% of the parent plus the given
		/// width.
		/// </summary>
		protected ToggleButton FilterTab(CategoryEnum cat, string text, Scalar x, Scalar y, Scalar width){
			ToggleButton button = new ToggleButton(){ Name = cat.ToString().ToLowerInvariant() + "tab", Group="filtertab", Text = text, };
			button.Style.Set("category", cat);
			button.AffectsSiblings = true;
			button.Style.Height = 30;
			button.Style.Width = new Scalar(0.03f, (float)width);
			button.Style.Location = new Scalar2(x, y);
			// Checking a tab sets Category, which rebuilds the inventory and store lists.
			button.Events.OnCheckChanged += a => {
				if(button.IsChecked){
					if(Category != cat){
						Category = cat;
					}
				}
			};
			// Polled on every update, so the checked state always follows Category, including when
			// SelectObject changes it. This also checks the ship tab at start without a click.
			button.Events.OnUpdate += a => {
				if(button.IsChecked){
					if(Category != cat){
						button.IsChecked = false;
					}
				}else{
					if(Category == cat){
						button.IsChecked = true;
					}
				}
			};
			return button;
		}

		/// <summary>
		/// Rebuilds the inventory list in place for the current Category and scrolls it to the top.
		/// It does nothing until StoreListArea has created the list.
		/// </summary>
		public void ResetInventory() {
            if (inventoryList == null)
                return;
			inventoryList.DestroyChildren();
            inventoryList.Style.ScrollY = 0;
            InventoryList(inventoryList);
		}

		/// <summary>
		/// Same rebuild for the store list, with the same early return before the list exists.
		/// </summary>
		public void ResetStore() {
            if (storeList == null)
                return;
			storeList.DestroyChildren();
			storeList.Style.ScrollY = 0;
			StoreList(storeList);
		}

		#region Ship Editor
		/// <summary>
		/// Fills the editor with the ship-name header, the ship model view, the slot canvases and a
		/// remove button. A selection here comes from a slot canvas, whose "slot" style value holds
		/// the fitted entity.
		/// </summary>
		protected void EditorPanel(Panel pnl) {
			pnl.Style.SelectionMode = SelectionMode.Single;
			pnl.Events.OnSelectItem += a => {
				Slot slot = a.Style["slot"] as Slot;
				// Selecting an empty slot changes nothing.
				if(slot.IsFilled){
					SelectObject(SelectionType.Ship, (DefaultEntity)slot.Link);
				}
			};

			pnl.Events.Clear("DropIn");
			// Drops on the editor outside any slot fit items without a target slot. A store ship
			// is bought and switched to, and any other store item is bought and then fitted. An
			// inventory ship is switched to, and any other inventory item is fitted. An item
			// dragged from a slot is unfitted and then fitted again through AddFromInventory. If
			// either drag key is missing, the handler returns.
			pnl.Events.OnCatchDrop += a => {
				object value = a.Style.Get(dragObjectKey);
				if(value == null)
					return;
				DefaultEntity dragged = (DefaultEntity)value;
				value = a.Style.Get(dragSourceKey);
				if(value == null)
					return;
				SelectionType sourceArea = (SelectionType)value;
				if(dragged != null){
					switch(sourceArea){
					case SelectionType.Store:
						if(dragged.Category == CategoryEnum.ship){
							BuyAction(dragged, newShip => SwitchToShip(newShip));
						}else
							BuyAction(dragged, bought => AddFromInventory(bought));
						break;
					case SelectionType.Inventory:
						if(dragged.Category == CategoryEnum.ship){
							SwitchToShip(dragged);
						}else{
							AddFromInventory(dragged);
						}
						break;
					case SelectionType.Ship:
						RemoveToInventory(dragged);
						AddFromInventory(dragged);
						break;
					}
				}
			};

			Label lblShipName = new Label() { Name = "shipName" };
			lblShipName.Style.TextAlign = HorizontalAlign.Center;
			lblShipName.Style.FontSize = 28;
			lblShipName.Style.FontStyle = FontStyle.Bold;
			lblShipName.Style.Location = 0;
			lblShipName.Style.Size = new Scalar2(new Scalar(1f, 0f), 30);
            pnl.Add(lblShipName);
			if(Ship != null){
				lblShipName.Text = Ship.Name;
				// Clicking the name overlays a text box on the label's rectangle, with all its
				// text selected. Enter copies the text into Ship.Name and closes the box; losing
				// focus closes it without saving.
				lblShipName.Events.OnLeftClick += a => {
                    {
                        TextBox tbxName = new TextBox();
                        tbxName.Text = a.Style.TextValue;
                        tbxName.Style.Rectangle = a.Style.Rectangle;
                        tbxName.SelectAllText();
                        a.Parent.Add(tbxName);
                        tbxName.Focus();
                        tbxName.Events.OnKeyDown += b => {
                            if (Xel.Input.Keyboard.WasPressed(Keys.Enter)) {
                                Ship.Name = b.Style.TextValue;
                                b.Destroy();
                                lblShipName.Text = Ship.Name;
                                UIInput.SkipUIInput = true;
                            }
                        };
                        tbxName.Events.OnUnFocus += d => {
                            tbxName.Destroy();
                        };

						pnl.FlagCascadedOnAllBelow();
					}
                    };
			}
			Canvas drawArea = new Canvas(){ Name = "shipDraw", };
			drawArea.Style.Location = lblShipName.Style.Rectangle.BottomLeft;
            drawArea.Style.Size = new Scalar2(Scalar._100, Scalar._100 - lblShipName.Style.Height);
			// The model is rotated 90 degrees about Z, and WorldRate is zero, so it does not spin.
			drawArea.ViewLayer.World = Transform.FromRotationZ(MathHelper.ToRadians(90));
			drawArea.ViewLayer.WorldRate = TransformRates.Zero;
            drawArea.DrawAction += DrawObjectAction(Ship); drawArea.ViewLayer.Camera.Position *= 15;
			drawArea.Style.MouseThrough = true;
            pnl.Add(drawArea);

			CreateSlots(pnl);

			Button btn = new Button() { Name="remove", Text = "Remove Object", };
			btn.Style.Size = new Scalar2(190, 30);
			// Placed at the bottom-right corner: 100% minus 190 across and 100% minus 30 down.
			btn.Style.Location = (Scalar2)new Scalar(1f, 0f) - btn.Style.Size;
            // Acts on Object whichever area it came from. RemoveToInventory changes nothing unless
            // Ship.Slots.Remove returns a slot.
            btn.Events.OnLeftClick += a => RemoveToInventory(Object);
            pnl.Add(btn);
		}

		/// <summary>
		/// Places nine slot canvases over the ship view: three weapons, one armour, one engine and
		/// four utility. Each side is 14% of the parent plus 7, and every location subtracts half
		/// the size, so the given fractions are slot centres. For example, the first weapon slot is
		/// centred at 50% across and 25% down.
		/// </summary>
		protected void CreateSlots(Control pnl) {
			Scalar size = new Scalar(0.14f, 7);

			Scalar2 loc;
			
			CategoryEnum cat = CategoryEnum.Weapon;
			loc = new Scalar2(Scalar._50 - (size/2f), Scalar._25 - (size/2f));
			Canvas weapon1 = EditorSlot(cat, 0, loc, size);
			pnl.Add(weapon1);

			loc = new Scalar2(Scalar._25 - (size/2f), Scalar.Pct(0.625f) - (size/2f));
			Canvas weapon2 = EditorSlot(cat, 1, loc, size);
			pnl.Add(weapon2);

			loc = new Scalar2(Scalar._75 - (size/2f), Scalar.Pct(0.625f) - (size/2f));
			Canvas weapon3 = EditorSlot(cat, 2, loc, size);
			pnl.Add(weapon3);

			cat = CategoryEnum.Armor;
			loc = new Scalar2(Scalar._50 - (size/2f), Scalar._50 - (size/2f));
			Canvas armor1 = EditorSlot(cat, 0, loc, size);
			pnl.Add(armor1);

			cat = CategoryEnum.Engine;
			loc = new Scalar2(Scalar._50 - (size/2f), Scalar._75 - (size/2f));
			Canvas engine = EditorSlot(cat, 0, loc, size);
			pnl.Add(engine);

			cat = CategoryEnum.Utility;
			// Utility slots come in pairs at 37.5% down, one on each side of the 20% and 80% lines
			// with a gap of 5. The first pair's inner edges therefore sit at 20% minus 5 and 20%
			// plus 5.
			loc = new Scalar2(Scalar.Pct(0.2f) - size - 5, Scalar.Pct(0.375f) - (size/2f));
			Canvas utility1 = EditorSlot(cat, 0, loc, size);
			pnl.Add(utility1);

			loc = new Scalar2(Scalar.Pct(0.2f) + 5, Scalar.Pct(0.375f) - (size/2f));
			Canvas utility2 = EditorSlot(cat, 1, loc, size);
			pnl.Add(utility2);

			loc = new Scalar2(Scalar.Pct(0.8f) - size - 5, Scalar.Pct(0.375f) - (size/2f));
			Canvas utility3 = EditorSlot(cat, 2, loc, size);
			pnl.Add(utility3);

			loc = new Scalar2(Scalar.Pct(0.8f) + 5, Scalar.Pct(0.375f) - (size/2f));
			Canvas utility4 = EditorSlot(cat, 3, loc, size);
			pnl.Add(utility4);
		}

		/// <summary>
		/// Builds the canvas for slot num of category cat on the current Ship. Ship.Slots[cat, num]
		/// is read only once, so after a ship switch ResetEditor must rebuild the canvases. The
		/// Name, for example "weapon1slot", is what GetSlotControl searches for, and the Group
		/// selects the category's slot theme.
		/// </summary>
		protected Canvas EditorSlot(CategoryEnum cat, int num, Scalar2 loc, Scalar size) {
			Slot thisSlot = Ship.Slots[cat, num];

			IColor color = ColorMap[cat];
			Entity prevObject = thisSlot.Link;

			Canvas slotCanvas = new Canvas();
			slotCanvas.Name = cat.ToString().ToLowerInvariant() + num + "slot";
			slotCanvas.Group = cat.ToString().ToLowerInvariant() + "slot";
			slotCanvas.Style.Selectable = true;
			slotCanvas.Style.Set("slot", thisSlot);
			// ResetSlot fires this "slot" event. The canvas repaints only when the fitted entity
			// differs from the one seen at the previous event, then remembers the new one.
			slotCanvas.Style.SetEvent("slot", (ss, o) => {
				slotCanvas.NeedRePaint = thisSlot.Link != prevObject;
				prevObject = thisSlot.Link;
			});
			slotCanvas.Style.Draggable = true;
			// A drag starts only from a filled slot and selects that slot's entity as coming from
			// the Ship area.
			slotCanvas.Events.OnStartDrag += a => {
				if(thisSlot.IsFilled){
					SelectObject(SelectionType.Ship, (DefaultEntity)thisSlot.Link);
					SetupDragIcon((DefaultEntity)thisSlot.Link, SelectionType.Ship);
				}
			};

            slotCanvas.Style.Location = loc;
            slotCanvas.Style.Size = size;
            slotCanvas.DrawAction += (World,View,Projection) => {
				if(thisSlot.IsFilled){
					thisSlot.Link.Draw(Info3D.FromMatrix(World), View, Projection);
				}
			};
			slotCanvas.ViewLayer.Camera.Position *= 15;

			// Double-click unfits the slot's entity into the inventory.
			slotCanvas.Events.OnDoubleLeftClick += a => {
				if(thisSlot.IsFilled)
					RemoveToInventory(thisSlot.Link);
			};

			slotCanvas.Events.Clear("DropIn");
			// Drops onto this slot: a store or inventory ship is switched to, and any other store
			// item is bought and then fitted here. Any other inventory item is fitted here, and an
			// item from another slot swaps places with this slot's content.
			slotCanvas.Events.OnCatchDrop += a => {
				DefaultEntity dragged = (DefaultEntity)(a.Style[dragObjectKey]);
				if(dragged != null){
					SelectionType sourceArea = (SelectionType)(a.Style[dragSourceKey]);
					switch(sourceArea){
					case SelectionType.Store:
						if(dragged.Category == CategoryEnum.ship){
							BuyAction(dragged, newShip => SwitchToShip(newShip));
						}else
							BuyAction(dragged, buyNewToSlot => AddToSlot(thisSlot, buyNewToSlot));
						break;
					case SelectionType.Inventory:
						if(dragged.Category == CategoryEnum.ship){
							SwitchToShip(dragged);
						}else{
							AddToSlot(thisSlot, dragged);
						}
						break;
					case SelectionType.Ship:
						SwitchSlots(thisSlot, dragged);
						break;
					}
				}
			};
			return slotCanvas;
		}

		/// <summary>
		/// The guard tests storeList (the store list), not edit, so the editor is rebuilt only once the
		/// store list exists.
		/// </summary>
		public void ResetEditor() {
            if (storeList == null)
                return;
			edit.DestroyChildren();
			EditorPanel(edit);
		}
		#endregion

		#region Details properties
		/// <summary>
		/// Rebuilds the detail panel for the current Object; SelectObject and the Deselect methods
		/// call it after every change.
		/// </summary>
		public void ResetItemDetails() {
			dispEdit.DestroyChildren();
			ItemDetailsPanel(dispEdit);
		}

		/// <summary>
		/// With an Object, the panel caption is the object's name, and below it sit a square
		/// spinning model view and the object's property list. Without one, a centred prompt is
		/// shown.
		/// </summary>
		public void ItemDetailsPanel(Panel pnl) {
			pnl.Style.FontSize = 22;
			pnl.Style.FontStyle = FontStyle.Bold;
			pnl.Style.TextAlign = HorizontalAlign.Center;
			if(Object != null){
				pnl.Style.TextAlignVert = VerticalAlign.Top;
				pnl.Text = Object.Name;
				Canvas view = new Canvas(){ Name = "itemDisplay", };
				pnl.Add(view);
				view.Style.X = 0;
				view.Style.Y = 40;
				view.Style.Height = Scalar._100 - 40;
				// The view is square except for a 10-unit margin: its width is its rendered height
				// minus 10.
				view.Style.Width = view.RenderStyle.Height - 10;
				// The model spins about Z and X and is repainted every frame, so the motion shows.
				view.DrawAction += DrawObjectAction(Object); view.ViewLayer.WorldRate = TransformRates.Add(TransformRates.FromRotationZ(MathHelper.ToRadians(180)), TransformRates.FromRotationX(MathHelper.ToRadians(180))); view.ViewLayer.RePaintConstantly = true; view.ViewLayer.Camera.Position *= 15;

				ListView itemProps = new ListView();
				pnl.Add(itemProps);
				itemProps.Style.Location = view.Style.Rectangle.TopRight + new Scalar2(10, 0);
				itemProps.Style.Height = view.Style.Height;
				itemProps.Style.Width = Scalar._100 - view.Style.Width - 5;
				ItemPropertyList(itemProps);
			}else{
				pnl.Style.TextAlignVert = VerticalAlign.Middle;
				pnl.Text = "Select an object\nto preview";
				pnl.Style.TextWrap = true;
			}
		}

		/// <summary>
		/// The first row is the description, followed by one row per value component not flagged
		/// IgnoreAsProperty.
		/// </summary>
		protected void ItemPropertyList(ListView list) {
			list.Style.SelectionMode = SelectionMode.None;
			list.SetItemHeight(30);

			ComponentList comp = new ComponentList(from c in Object.Components where c is IValueComponent && !(c as IValueComponent).IgnoreAsProperty select c);

			list.AddItem("Description:\n" + Object.Description);
			for (int a = 0; a < comp.Count; a++) {
				IValueComponent value = comp[a] as IValueComponent;
				list.AddItem(ItemPropertyListItem(Object, value));
			}
		}

		/// <summary>
		/// Builds one property row. It shows the component name and the current value,
		/// right-aligned to end at 45% minus 35. When an upgrade is available, it adds an arrow
		/// image at 45%, the next-level value starting at 45% plus 35, and an upgrade button priced
		/// for the next level.
		/// </summary>
		protected ListItem ItemPropertyListItem(Entity obj, IValueComponent comp) {
			ListItem item = new ListItem();
			item.Text = comp.Name;

			Label lblCurrent;
			Label lblModified;

			lblCurrent = new Label();
			item.Add(lblCurrent);

			string vDisplay = string.Empty;
			// Current/max components show their maximum, not the current amount.
			if (comp is CurrentMaxComponent) {
				vDisplay = (comp as CurrentMaxComponent).GetDisplayMax();
			} else {
				vDisplay = comp.GetDisplayValue();
			}
			lblCurrent.Text = vDisplay;
			lblCurrent.Style.TextAlign = HorizontalAlign.Right;
            lblCurrent.Style.Height = Scalar._100;
			lblCurrent.Style.Width = Scalar._25;
			lblCurrent.Style.X = new Scalar(0.45f, -35) - lblCurrent.Style.Width;

			ComponentList interceptors = comp.GetInterceptors();

			UpgradePattern upgrade = null;
			if(interceptors != null && interceptors.Count > 0){
				upgrade = interceptors.Get<UpgradePattern>();
			}

			// An upgrade is offered while CurrentLevel is below NumberAllowed minus 1. With
			// NumberAllowed 3, levels 0 and 1 show the upgrade and level 2 does not.
			if (upgrade != null && upgrade.CurrentLevel < upgrade.NumberAllowed-1) {
				item.Style.BackImage = new ImageStyle("display-prev", new Scalar2(Scalar.Pct(0.45f), Scalar._50), new Scalar2(35, 22), HSL.White);
				lblModified = new Label();
				item.Add(lblModified);
				// The level is raised only long enough to read the next-level display value, then
				// restored. The button price is read after the restore, so it is
				// PriceAt(CurrentLevel + 1).
				upgrade.CurrentLevel++;
				lblModified.Text = comp.GetDisplayValue();
				upgrade.CurrentLevel--;
				lblModified.Style.Height = Scalar._100;
				lblModified.Style.Width = Scalar._25;
				lblModified.Style.X = new Scalar(0.45f, 35);

				Button btn = new Button() { Text = "Upgrade For " + FormatMoney(upgrade.PriceAt(upgrade.CurrentLevel + 1)) + " Â¤", };
				item.Add(btn);
				btn.Style.FontSize = 14;
				btn.Style.X = Scalar._100 - 150;
				btn.Style.Y = Scalar._50 - 13;
				btn.Style.Width = 140; btn.Style.Height = 24;
                // Upgrades apply only to owned items, from the inventory or the ship; for a store
                // selection the button is shown disabled.
                if (SelectionArea == SelectionType.Inventory || SelectionArea == SelectionType.Ship) {
                    btn.Events.OnLeftClick += a => {
                        // perform upgrade
                        if (upgrade.Upgrade(Player)) {
                            ResetItemDetails();
                            ResetShipDetails();
                            UpdatePlayerInfo();
                        } else {
                            DialogWindow.Alert(this, "Insufficient Funds", "Shortage of " + FormatMoney(upgrade.PriceAt(upgrade.CurrentLevel + 1) - Player.Money) + "Â¤", 500, 200);
                        }
                    };
                } else
                    btn.Enabled = false;
            }

			return item;
		}
		#endregion

		#region ObjectManagement
		/// <summary>
		/// Asks for confirmation when UIUseConfirmDialogs is on and sells only on a yes answer;
		/// otherwise it sells at once. The dialog text reads target.Unlock.SellPrice.
		/// </summary>
		public void SellAction(DefaultEntity target, SelectionType area) {
			if (Global.Settings.UIUseConfirmDialogs) {
                DialogWindow dw = DialogWindow.YesNo(this, "Sell Object", "Are you sure you want\nto sell " + target.Name + " for " + FormatMoney(target.Unlock.SellPrice) + "Â¤", 500, 200);
				dw.Events.OnDialogResponse += a => {
                    if (dw.ResponseBool)
                        sell(target, area);
                };
			}else
				sell(target, area);
		}

		/// <summary>
		/// The checks run in order: the required level, then the price against the player's money.
		/// Either failure shows an alert and buys nothing; after that comes the optional
		/// confirmation. afterBuy runs only with a non-null entity from internalBuy, which lets
		/// drop targets fit or switch to the purchase. A target without an Unlock is ignored.
		/// </summary>
		public void BuyAction(DefaultEntity target, Action<Entity> afterBuy) {
			if(target.Unlock != null){
				Unlockable u = target.Unlock;
				UnlockReqs reqs = u.Reqs;
				if (reqs.PlayerLevel > Player.Level) {
					DialogWindow.Alert(this, "Level insufficient", "Requires Level " + target.Unlock.Reqs.PlayerLevel + " to purchase " + target.Name, 500, 200);
					return;
				}

				if (target.Unlock.Price > Player.Money) {
					DialogWindow.Alert(this, "Insufficient Funds", "Shortage of " + FormatMoney((target.Unlock.Price - Player.Money)) + "Â¤ to purchase " + target.Name, 500, 200);
					return;
				}

				if (Global.Settings.UIUseConfirmDialogs) {
					DialogWindow dw = DialogWindow.YesNo(this, "Buy Item", "Buy " + target.Name + " for " + FormatMoney(target.Unlock.Price) + "Â¤", 500, 200);
					dw.Events.OnDialogResponse += a => {
                        if (dw.ResponseBool) {
							Entity bought = internalBuy(target);
							if(bought != null && afterBuy != null)
								afterBuy(bought);
						}
					};
				}else{
					Entity bought =  internalBuy(target);
					if(bought!= null && afterBuy != null)
					afterBuy(bought);
				}
			}
		}

		public void BuyAction(DefaultEntity target){
			BuyAction(target, null);
		}

		/// <summary>
		/// Only a non-null result from Player.Buy refreshes the inventory list, the player info and
		/// the buttons.
		/// </summary>
		private Entity internalBuy(DefaultEntity t) {
			Entity bought = Player.Buy(t);
			if (bought != null) {
				ResetInventory();
				UpdatePlayerInfo();
				UpdateEnabledButtons();
			}
			return bought;
		}

		/// <summary>
		/// Only the Inventory and Ship areas lead to a sale; any other area does nothing.
		/// </summary>
		private void sell(DefaultEntity target, SelectionType area) {
			if(area == SelectionType.Inventory){
				SellFromInventory(target);
			}else if(area == SelectionType.Ship){
				SellFromShip(target);
			}
		}

		/// <summary>
		/// Only a non-null slot from Player.SellFromShip triggers the follow-up: that slot's canvas
		/// repaints, the selection clears, and the player info and ship stats refresh.
		/// </summary>
		public void SellFromShip(Entity target) {
			Slot slot = Player.SellFromShip(Ship, target);
			if(slot != null){
				ResetSlot(slot);
				DeselectObject();
				UpdatePlayerInfo();
				ResetShipDetails();
			}
		}

		/// <summary>
		/// When the target is the edited ship's object, the editor first switches to the first
		/// other owned ship, so the sold ship is no longer being edited; it switches to that ship
		/// again after the sale.
		/// </summary>
		public void SellFromInventory(Entity target) {
            Entity old = null;
            if (target == Ship.Object) {
                old = Player.Ships.First(a => a != target);
                SwitchToShip(old);
            }
            if (Player.SellFromInventory(target)) {
                DeselectObject();
                ResetInventory();
                UpdatePlayerInfo();
                UpdateEnabledButtons();
            }
            if (old != null)
                SwitchToShip(old);
		}

		/// <summary>
		/// Fits an inventory entity into the slot that Ship.Slots.Add returns for its category; if
		/// no slot is returned, nothing changes. The entity's inventory row is removed directly
		/// when found; otherwise the whole list is rebuilt.
		/// </summary>
		public void AddFromInventory(Entity toAdd) {
			if(Player.Inventory.Contains(toAdd)){
				Slot slot = Ship.Slots.Add(toAdd, toAdd.Category);
				if(slot != null){
					ResetSlot(slot);
					Player.Inventory.Remove(toAdd);
					Control control = GetObjectControl(inventoryList, toAdd);
					if(control != null){
						control.Remove();
					}else
						ResetInventory();
					DeselectObject();
					ResetShipDetails();
				}
			}
		}

		/// <summary>
		/// Buys toAdd and, if the purchase succeeds, fits the bought entity into slot.
		/// </summary>
		public void BuyToSlot(Slot slot, Entity toAdd){
			BuyAction((DefaultEntity)toAdd, a => AddToSlot(slot, a));
		}

		/// <summary>
		/// Swaps obj's current slot with slot. This happens only if slot can hold obj and obj is
		/// fitted on Ship; both canvases then repaint.
		/// </summary>
		public void SwitchSlots(Slot slot, Entity obj){
			if(slot.CanHold(obj)){
				Slot objSlot = Ship.Slots.FindObject(obj);
				if(objSlot != null){
					slot.SwapLink(objSlot);
					ResetSlot(slot);
					ResetSlot(objSlot);
					DeselectObject();
					ResetInventory();
				}
			}
		}

		/// <summary>
		/// Fits an inventory entity into a chosen slot, but only if it is in the inventory and
		/// slot.CanHold accepts it. Swap returns the previous occupant, which goes back to the
		/// inventory and leaves Ship.Children, while toAdd is parented to Ship.
		/// </summary>
		public void AddToSlot(Slot slot, Entity toAdd) {
			if(Player.Inventory.Contains(toAdd)){
				if(slot.CanHold(toAdd)){
					Entity old = slot.Swap(toAdd);
					toAdd.Parent = Ship;
					Ship.Children.Add(toAdd);
					Player.Inventory.Remove(toAdd);
					if(old != null){
						Player.Inventory.Add(old);
						Ship.Children.Remove(old);
					}
                    DeselectObject();
                    ResetSlot(slot);
					ResetInventory();
					ResetShipDetails();
				}
			}
		}
		/// <summary>
		/// Fires the slot canvas's "slot" event, so the canvas repaints if its content changed. It
		/// does nothing when the editor has no canvas for this slot.
		/// </summary>
		public void ResetSlot(Slot slot) {
			Control ctrl = GetSlotControl(slot);
			if(ctrl != null)
				ctrl.Style.InvokeEvent("slot");
		}

		/// <summary>
		/// Unfits toRemove into the inventory. When Ship.Slots.Remove returns null, nothing else
		/// happens.
		/// </summary>
		public void RemoveToInventory(Entity toRemove) {
			Slot slot = Ship.Slots.Remove(toRemove);
			if(slot != null){
				ResetSlot(slot);
				Player.Inventory.Add(toRemove);
				DeselectObject();
				ResetInventory();
				ResetShipDetails();
			}
		}

		#endregion

		#region ControlManagers
		/// <summary>
		/// Builds the same id as EditorSlot's Name, so Weapon slot 1 gives "#weapon1slot", and
		/// searches only inside the editor panel.
		/// </summary>
		public Control GetSlotControl(Slot slot) {
			return ControlSelector.Parse("#" + slot.Category.ToString().ToLowerInvariant() + slot.Number + "slot").Get(edit);
		}

		/// <summary>
		/// Clears the selection in the other two areas first, then records the new one; obj must
		/// not be null, because its Category is read. Setting Category rebuilds the store and
		/// inventory lists when the category changes.
		/// </summary>
		public void SelectObject(SelectionType area, DefaultEntity obj) {
			DeselectObjectExceptIn(area);
			SelectionArea = area;
			Object = obj;
			Category = Object.Category;
			ResetItemDetails();
			UpdateEnabledButtons();
		}

		/// <summary>
		/// Clears Object only if it came from the store, but always clears the store list's
		/// selection.
		/// </summary>
		public void DeselectStore() {
			if (SelectionArea == SelectionType.Store) {
				Object = null;
				ResetItemDetails();
				UpdateEnabledButtons();
			}
            if (storeList != null)
			    storeList.DeselectAll();
		}
		/// <summary>
		/// Same rule as DeselectStore, applied to the inventory area.
		/// </summary>
		public void DeselectInventory() {
			if (SelectionArea == SelectionType.Inventory) {
				Object = null;
				ResetItemDetails();
				UpdateEnabledButtons();
			}
            if (inventoryList != null)
			    inventoryList.DeselectAll();
		}
		/// <summary>
		/// Same rule again, applied to the ship editor.
		/// </summary>
		public void DeselectEditor() {
			if (SelectionArea == SelectionType.Ship) {
				Object = null;
				ResetItemDetails();
				UpdateEnabledButtons();
			}
            if (edit != null)
			    edit.DeselectAll();
		}

		/// <summary>
		/// Clears the two areas other than type. Almanac matches no case, so nothing is cleared for
		/// it.
		/// </summary>
		public void DeselectObjectExceptIn(SelectionType type) {
			switch (type) {
			case SelectionType.Inventory:
				DeselectStore();
				DeselectEditor();
				break;
			case SelectionType.Ship:
				DeselectStore();
				DeselectInventory();
				break;
			case SelectionType.Store:
				DeselectEditor();
				DeselectInventory();
				break;
			}
		}

		/// <summary>
		/// Clears all three areas, so Object ends up null whichever area it came from.
		/// </summary>
		public void DeselectObject() {
			DeselectEditor();
			DeselectInventory();
			DeselectStore();
		}

		/// <summary>
		/// Disables each action button unless the selection is in the area that button acts on; a
		/// button not found by its id is skipped.
		/// </summary>
		public void UpdateEnabledButtons() {
			Button btn;
			// change ship Button enabled
			btn = Find<Button>("#changeShip");
			if(btn != null)
				btn.Disabled = SelectionArea != SelectionType.Ship || Object == null;

			// preview Button enabled
			btn = Find<Button>("#Preview");
			if(btn != null)
				btn.Disabled = SelectionArea != SelectionType.Inventory || Object == null;

			// buy Button enabled
			btn = Find<Button>("#Buy");
			if(btn != null)
				btn.Disabled = SelectionArea != SelectionType.Store || Object == null;

			// sell Button enabled
			btn = Find<Button>("#Sell");
			if(btn != null) {
				// Sell needs an inventory or ship selection. It is also disabled for an inventory
				// selection while the player owns exactly one ship.
				bool disabled = (SelectionArea != SelectionType.Ship && SelectionArea != SelectionType.Inventory) || Object == null;
				if (SelectionArea == SelectionType.Inventory && Object != null && Player.Ships.Count == 1)
					disabled = true;
				btn.Disabled = disabled;
			}
		}
		#endregion

		#region User Interface (for in-game display)
		/// <summary>
		/// When switching to a different ship call. This sets the current ship and triggers an update
		/// </summary>
		/// <param name="newShip"></param>
		public void SwitchToShip(Entity newShip) {
			// Both the screen and the player switch to the new ship. The editor is rebuilt because
			// its slot canvases captured the old ship's slots.
			Ship = (Ship)newShip;
			Player.CurrentShip = newShip;
			ResetEditor();
			ResetItemDetails();
			ResetShipDetails();
		}
		#endregion

		#region Helper funcs, meh
		/// <summary>
		/// Rounds to a whole amount, then writes a minus sign if negative, the currency prefix, and
		/// the absolute value with group separators. For example, -1234.6 becomes a minus sign, the
		/// prefix and "1,235" under a culture that groups with commas.
		/// </summary>
		public static string FormatMoney(decimal amount) {
			decimal rounded = Math.Round(amount);
			return (rounded<0 ? "-": string.Empty) + "Â¤ " + Math.Abs(rounded).ToString("N0");
		}

		/// <summary>
		/// Wraps an entity draw for use as a Canvas.DrawAction, offsetting the canvas world
		/// transform by the entity's ViewingOptions.Adjust when it has one.
		/// </summary>
		public static Action<Matrix, Matrix, Matrix> DrawObjectAction(Entity e){
			return (world, view, projection) => {
				Info3D newWorld = Info3D.FromMatrix(world);
				ViewingOptions view3D = e.GetComp<ViewingOptions>();
				if(view3D != null)
					newWorld += view3D.Adjust;
				e.Draw(newWorld, view, projection);
			};
		}
        #endregion
    }
}
