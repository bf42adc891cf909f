// Stand-in for XEL's GUI control (the engine library XEL can't be had): a node of the control tree
// with its children, name, groups, style, events and state; its rectangle is resolved from its style
// against its parent. Painting and drawing keep no pixels.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using XEL.GUI.Controls;

namespace XEL.GUI
{
    public delegate void ControlEventHandler(Control sender);

    /// <summary>Where the mouse is with a control: away, over it, or pressing it with the left button.</summary>
    public enum ClickState { NotClicked, MouseOver, MouseDown }

    public class Control
    {
        /// <summary>Joins the parts of a selector path, e.g. "GameSetupScreen &gt; LevelDD".</summary>
        public static string Interchange { get { return " > "; } }

        /// <summary>The group of the buttons Enter presses (UIInput looks them up by "button:accept").</summary>
        public static string ACCEPT_BUTTON_GROUP { get { return "accept"; } }
        /// <summary>The group of the buttons Escape presses ("button:cancel").</summary>
        public static string CANCEL_BUTTON_GROUP { get { return "cancel"; } }

        /// <summary>The GUI manager of the game.</summary>
        public static GUIManager GUI { get { return Xel.GUI; } }

        private Style style = new Style();
        private Style cascaded;
        private int cascadedVersion = -1;

        public Control()
        {
            Children = new ControlCollection(this);
            Events = new ControlEvents();
            Painting = new Painting();
            Name = string.Empty;
            Group = string.Empty;
            Enabled = true;
            Visible = true;
            AcceptsInput = true;
        }

        public string Name { get; set; }

        /// <summary>The control's groups, separated by spaces (selectors match ".group").</summary>
        public string Group { get; set; }

        /// <summary>The text shown; falls back to the cascaded style's TextValue.</summary>
        public virtual string Text
        {
            get { return Style.TextValue ?? CascadedStyle.TextValue ?? string.Empty; }
            set { Style.TextValue = value; }
        }

        public Style Style
        {
            get { return style; }
            set { style = value ?? new Style(); Style.Version++; }
        }

        /// <summary>
        /// The theme's rules that match this control, with its own style on top; a width or height
        /// that none of them gives is the size of the control's content.
        /// </summary>
        public Style CascadedStyle
        {
            get
            {
                int version = Style.Version + ControlSelector.TreeVersion;
                if (cascaded == null || cascadedVersion != version)
                {
                    var merged = new Style();
                    Control top = this;
                    while (top.Parent != null) top = top.Parent;
                    Screen screen = top as Screen;
                    foreach (Theme theme in new[] { GUI != null ? GUI.Theme : null, screen != null ? screen.Theme : null })
                    {
                        if (theme == null) continue;
                        foreach (StyleDefinition def in theme.Definitions)
                        {
                            if (def.Matches(this)) merged.Apply(def.Style);
                        }
                    }
                    merged.Apply(style);
                    Vector2 content = ContentSize(merged);
                    merged.Default("width", (Scalar)content.X);
                    merged.Default("height", (Scalar)content.Y);
                    cascaded = merged;
                    cascadedVersion = version;
                }
                return cascaded;
            }
        }

        /// <summary>The cascaded style as it is laid out (sizes in pixels through DisplayRectangle).</summary>
        public RenderedStyle RenderStyle
        {
            get { return new RenderedStyle(CascadedStyle, DisplayRectangle, ContentRectangle); }
        }

        /// <summary>The children; adding one here sets its Parent, removing one clears it.</summary>
        public ControlCollection Children { get; private set; }
        public Control Parent { get; internal set; }
        public ControlEvents Events { get; private set; }
        public Painting Painting { get; private set; }
        public LayoutMode LayoutMode { get; set; }
        public ClickState State { get; set; }

        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool AcceptsInput { get; set; }

        /// <summary>Selected in its list (selectors name it ":selected").</summary>
        internal bool IsSelected { get; private set; }

        /// <summary>Vertical scroll of the children, in pixels (the style's ScrollY, so setting that scrolls).</summary>
        internal float ScrollOffsetY { get { return Style.ScrollY; } private set { Style.ScrollY = (int)value; } }

        /// <summary>The resolved rectangle on the screen, in pixels.</summary>
        public ScalarRectangle DisplayRectangle
        {
            get
            {
                Style s = CascadedStyle;
                float px, py, pw, ph;
                if (Parent == null || LayoutMode == LayoutMode.NoParent || LayoutMode == LayoutMode.Independent)
                {
                    px = 0; py = 0; pw = GUIManager.ScreenWidth; ph = GUIManager.ScreenHeight;
                }
                else
                {
                    ScalarRectangle p = Parent.ContentRectangle;
                    px = p.X; py = p.Y - Parent.ScrollOffsetY; pw = p.Width; ph = p.Height;
                }
                return new ScalarRectangle(px + s.X.ToFloat(pw), py + s.Y.ToFloat(ph), s.Width.ToFloat(pw), s.Height.ToFloat(ph));
            }
        }

        /// <summary>The rectangle inside the padding, where the children are laid out.</summary>
        internal ScalarRectangle ContentRectangle
        {
            get
            {
                ScalarRectangle r = DisplayRectangle;
                Scalar4 pad = CascadedStyle.Padding;
                float left = pad.Left.ToFloat(r.Width), right = pad.Right.ToFloat(r.Width);
                float top = pad.Top.ToFloat(r.Height), bottom = pad.Bottom.ToFloat(r.Height);
                return new ScalarRectangle(r.X + left, r.Y + top, r.Width - left - right, r.Height - top - bottom);
            }
        }

        /// <summary>Adds a child (at the end, drawn and hit on top) and returns it.</summary>
        public virtual T Add<T>(T child) where T : Control
        {
            Children.Add(child);
            return child;
        }

        /// <summary>Takes a child out without destroying it.</summary>
        public void Remove(Control child)
        {
            Children.Remove(child);
        }

        /// <summary>Takes this control out of its parent.</summary>
        public void Remove()
        {
            if (Parent != null) Parent.Remove(this);
        }

        /// <summary>Raises OnDestroy, destroys the children and leaves the parent.</summary>
        public virtual void Destroy()
        {
            Events.Invoke("Destroy", this);
            DestroyChildren();
            if (GUI != null) GUI.Forget(this);
            Remove();
        }

        public void DestroyChildren()
        {
            foreach (Control child in Children.ToList()) child.Destroy();
        }

        /// <summary>This control and every control below it.</summary>
        public List<Control> GetAllControls()
        {
            var all = new List<Control> { this };
            foreach (Control child in Children) all.AddRange(child.GetAllControls());
            return all;
        }

        /// <summary>The selector of the path from the top of the tree to this control.</summary>
        public ControlSelector GetFullSelector()
        {
            ControlSelector path = null;
            var chain = new List<Control>();
            for (Control c = this; c != null; c = c.Parent) chain.Insert(0, c);
            foreach (Control c in chain)
            {
                path = new ControlSelector { Ancestor = path, Type = c.GetType().Name, Name = string.IsNullOrEmpty(c.Name) ? null : c.Name };
            }
            return path;
        }

        public void Focus()
        {
            if (GUI != null) GUI.FocusHolder = this;
        }

        /// <summary>Selects this control; in a single-selection parent the siblings are deselected.</summary>
        public void Select()
        {
            if (Parent != null && Parent.CascadedStyle.SelectionMode != SelectionMode.Multiple)
                Parent.DeselectAll();
            if (!IsSelected)
            {
                IsSelected = true;
                ControlSelector.TreeVersion++;
                for (Control p = Parent; p != null; p = p.Parent)
                {
                    if (p.Events.Has("SelectItem")) { p.Events.Invoke("SelectItem", this); break; }
                }
            }
        }

        public void Deselect()
        {
            if (IsSelected) { IsSelected = false; ControlSelector.TreeVersion++; }
        }

        public void DeselectAll()
        {
            foreach (Control child in Children) child.Deselect();
        }

        /// <summary>Scrolls the children to a share of the way down: 0 is the top, 1 the bottom.</summary>
        public void ScrollY(float share)
        {
            ScrollOffsetY = Math.Max(0, Math.Min(1, share)) * MaxScrollY;
        }

        /// <summary>Scrolls the children by pixels (the mouse wheel), within their extent.</summary>
        internal void ScrollByPixels(float pixels)
        {
            ScrollOffsetY = Math.Max(0, Math.Min(MaxScrollY, ScrollOffsetY + pixels));
        }

        /// <summary>How far the children reach below the content rectangle.</summary>
        private float MaxScrollY
        {
            get
            {
                float height = ContentRectangle.Height, bottom = 0;
                foreach (Control child in Children)
                {
                    if (!child.Visible) continue;
                    Style s = child.CascadedStyle;
                    bottom = Math.Max(bottom, s.Y.ToFloat(height) + s.Height.ToFloat(height));
                }
                return Math.Max(0, bottom - height);
            }
        }

        /// <summary>Layout and styles are resolved on demand; these mark them to be read again.</summary>
        public void FlagChangesOnAllBelow() { Style.Version++; }
        public void FlagNeedsAttachmentOnAllBelow() { Style.Version++; }
        public void FlagStylesOnAllBelow() { Style.Version++; }
        public void FlagCascadedOnAllBelow() { Style.Version++; }
        public void UpdateStyleStages() { Style.Version++; }

        /// <summary>Raises OnUpdate, then updates the children.</summary>
        public virtual void Update(float timeInSec)
        {
            Events.Invoke("Update", this);
            foreach (Control child in Children.ToList())
            {
                if (child.Parent == this) child.Update(timeInSec);
            }
        }

        /// <summary>Paints the control and its children (nothing is kept: drawing is a stand-in).</summary>
        public virtual void Paint()
        {
            Painting.Update();
            foreach (Control child in Children.ToList()) child.Paint();
        }

        public virtual void Draw(ScalarRectangle? clipRect)
        {
            if (Visible) DrawChildren();
        }

        public void DrawChildren()
        {
            foreach (Control child in Children.ToList()) child.Draw(null);
        }

        /// <summary>Draws the painted layers into a target rectangle: nothing to draw here.</summary>
        public void DrawPaint(object target, ScalarRectangle rect) { }

        protected internal virtual bool IsMouseInside(Point p)
        {
            ScalarRectangle r = DisplayRectangle;
            return r.Contains(p.X, p.Y);
        }

        /// <summary>The size of the control's content in a cascaded style: its text and its padding.</summary>
        internal virtual Vector2 ContentSize(Style s)
        {
            Scalar4 pad = s.Padding;
            return XEL.GUI.Layers.TextLayer.Measure(s.Text.SFont, s.TextValue, false, 0, s.TextScale)
                + new Vector2(pad.Left.Offset + pad.Right.Offset, pad.Top.Offset + pad.Bottom.Offset);
        }

        /// <summary>The key the control takes from the keyboard while it has the focus.</summary>
        protected internal virtual void OnKey(Microsoft.Xna.Framework.Input.Keys key, bool shift) { }

        /// <summary>A left click the control handles itself (a check box toggles) before OnLeftClick.</summary>
        protected internal virtual void OnClick() { }

        public override string ToString() { return GetType().Name + "#" + Name; }
    }

    /// <summary>A cascaded style laid out: location and size in pixels, and the box inside the padding.</summary>
    public class RenderedStyle : Style
    {
        internal RenderedStyle(Style cascaded, ScalarRectangle display, ScalarRectangle content)
        {
            Apply(cascaded);
            Rectangle = display;
            PaddingBox = content;
        }

        public ScalarRectangle PaddingBox { get; private set; }
    }

    /// <summary>A control's children: keeps each child's Parent in step with the list.</summary>
    public class ControlCollection : System.Collections.ObjectModel.Collection<Control>
    {
        private readonly Control owner;

        internal ControlCollection(Control owner) { this.owner = owner; }

        protected override void InsertItem(int index, Control item)
        {
            if (item.Parent != null)
            {
                int old = item.Parent == owner ? IndexOf(item) : -1;
                item.Parent.Children.Remove(item);
                if (old >= 0 && old < index) index--;
            }
            item.Parent = owner;
            base.InsertItem(index, item);
            ControlSelector.TreeVersion++;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            ControlSelector.TreeVersion++;
        }

        protected override void SetItem(int index, Control item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            foreach (Control c in this) c.Parent = null;
            base.ClearItems();
            ControlSelector.TreeVersion++;
        }
    }

    public static class ControlExtensions
    {
        /// <summary>Adds a handler for a named event (EventType) and returns the control, for chaining.</summary>
        public static T On<T>(this T control, string eventType, ControlEventHandler handler) where T : Control
        {
            control.Events.Add(eventType, handler);
            return control;
        }
    }

    /// <summary>The painting layers of a control.</summary>
    public class Painting
    {
        public Painting() { Layers = new List<XEL.GUI.Layers.RenderLayer>(); }
        public List<XEL.GUI.Layers.RenderLayer> Layers { get; private set; }
        public void Update() { }
    }
}
