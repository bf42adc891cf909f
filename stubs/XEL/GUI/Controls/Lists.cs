// Stand-in for XEL's list controls (the engine library XEL can't be had): a list view stacking its
// items, list items that select on a click, and a drop-down menu whose open list picks the item shown.
using System.Collections.Generic;
using System.Linq;

namespace XEL.GUI.Controls
{
    /// <summary>A row of a list; a left click selects it (raising OnSelectItem on the list).</summary>
    public class ListItem : Control
    {
    }

    /// <summary>Stacks its items from the top, each ItemHeight high and as wide as the list.</summary>
    public class ListView : Control
    {
        private float itemHeight = 30;

        public ListView()
        {
            Style.SelectionMode = SelectionMode.Single;
            Style.Overflow = OverflowMode.Auto; // items past its bottom scroll, not spill over
        }

        /// <summary>The items (the list's children).</summary>
        public List<Control> Items { get { return Children.ToList(); } }

        public ListView SetItemHeight(float height)
        {
            itemHeight = height;
            ArrangeItems();
            return this;
        }

        internal float ItemHeight { get { return itemHeight; } }

        /// <summary>Adds an item: a control as it is, anything else as a ListItem showing its text.</summary>
        public Control AddItem(object item)
        {
            Control c = item as Control ?? new ListItem { Text = item == null ? string.Empty : item.ToString() };
            Add(c);
            ArrangeItems();
            return c;
        }

        /// <summary>Places the items one under the other.</summary>
        public void ArrangeItems()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Style s = Children[i].Style;
                Scalar y = i * itemHeight;
                if (s.X != Scalar.Zero) s.X = Scalar.Zero;
                if (s.Y != y) s.Y = y;
                if (s.Width != Scalar._100) s.Width = Scalar._100;
                if (s.Height != (Scalar)itemHeight) s.Height = itemHeight;
            }
        }

        public override void Update(float timeInSec)
        {
            ArrangeItems();
            base.Update(timeInSec);
        }
    }

    /// <summary>
    /// A box showing the selected item (or InitialText); a click opens the Menu of items below it,
    /// and a click on an item selects it, shows it in the box and closes the menu.
    /// </summary>
    public class DropDownMenu : Control
    {
        private ListItem selectedDisplay;
        private Control selected;

        public DropDownMenu()
        {
            Menu = new ListView { Name = "menu", Visible = false };
            Menu.Style.Location = new Scalar2(0, Scalar._100);
            Menu.Style.Width = Scalar._100;
            Menu.Events.OnSelectItem += ShowSelected;
            base.Add(Menu);
        }

        /// <summary>The list of items that opens below the box.</summary>
        public ListView Menu { get; private set; }

        /// <summary>The items of the menu.</summary>
        public List<Control> Items { get { return Menu.Children.ToList(); } }

        /// <summary>The text shown while nothing is selected.</summary>
        public string InitialText { get; set; }

        /// <summary>The menu is as wide as its items rather than the box (kept as a setting).</summary>
        public bool OverrideMenuWidth { get; set; }

        /// <summary>The box's copy of the selected item (its text and style), or null.</summary>
        public ListItem SelectedDisplay
        {
            get { return selectedDisplay != null && selectedDisplay.Parent == this ? selectedDisplay : null; }
        }

        /// <summary>The selected item of the menu (none until one is picked).</summary>
        public Selection Selected { get { return new Selection(SelectedDisplay != null ? selected : null); } }

        public override string Text
        {
            get { return SelectedDisplay != null ? SelectedDisplay.Text : InitialText ?? base.Text; }
            set { base.Text = value; }
        }

        public Control AddItem(object item) { return Menu.AddItem(item); }

        public DropDownMenu SetItemHeight(float height) { Menu.SetItemHeight(height); return this; }

        public void ArrangeItems() { Menu.ArrangeItems(); }

        /// <summary>Selects an item of the menu as a click on it would.</summary>
        public void SelectChild(Control item) { item.Select(); }

        private void ShowSelected(Control item)
        {
            if (selectedDisplay != null) selectedDisplay.Destroy();
            selected = item;
            var display = new ListItem { AcceptsInput = false };
            display.Style.Apply(item.Style);
            display.Style.Location = Scalar2.Zero;
            display.Style.Size = new Scalar2(Scalar._100, Scalar._100);
            display.Text = item.Text;
            selectedDisplay = base.Add(display);
            Menu.Visible = false;
        }

        /// <summary>A click on the box opens or closes the menu.</summary>
        protected internal override void OnClick() { Menu.Visible = !Menu.Visible; }

        public override void Update(float timeInSec)
        {
            float height = Menu.Children.Count * Menu.ItemHeight;
            if (Menu.Style.Height != (Scalar)height) Menu.Style.Height = height;
            base.Update(timeInSec);
        }
    }

    /// <summary>A selected item, or none.</summary>
    public struct Selection
    {
        private readonly Control item;

        public Selection(Control item) { this.item = item; }

        public T GetValueOrDefault<T>() where T : Control { return item as T; }
    }
}
