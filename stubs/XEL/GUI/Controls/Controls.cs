// Stand-in for XEL's basic controls (the engine library XEL can't be had): panels, buttons, labels,
// text boxes, check boxes, toggle buttons, progress bars and sliders, with the state and the input
// handling each keeps; they draw nothing.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using XEL.GUI.Layers;

namespace XEL.GUI.Controls
{
    public class Label : Control
    {
    }

    /// <summary>A label that holds controls (a panel is returned where a label is asked for).</summary>
    public class Panel : Label
    {
    }

    /// <summary>The "no button" value of XNA's Buttons, which has none.</summary>
    public static class ButtonsExtensions
    {
        public static Buttons None { get { return (Buttons)0; } }
    }

    public class Button : Control
    {
        /// <summary>The padding around a button's text when no style gives one.</summary>
        private const float DefaultPadding = 5;

        public bool AcceptsDoubleClick { get; set; }

        internal override Vector2 ContentSize(Style s)
        {
            return base.ContentSize(s) + (s.HasRule("padding") ? Vector2.Zero : new Vector2(2 * DefaultPadding));
        }

        public bool Disabled { get { return !Enabled; } set { Enabled = !value; } }
    }

    public class TextBox : Label
    {
        private bool allSelected;

        /// <summary>The longest text typing may make; 0 is no limit.</summary>
        public int MaxLength { get; set; }

        /// <summary>The text is shown masked (kept as a setting; nothing is drawn).</summary>
        public bool IsPassword { get; set; }

        public void ClearText() { Text = string.Empty; allSelected = false; }

        /// <summary>Deletes the character before the cursor (the cursor is at the end).</summary>
        public void BackSpace() { OnKey(Keys.Back, false); }

        /// <summary>Types a text at the cursor (the end), within MaxLength.</summary>
        public void InsertAtCursor(string insert)
        {
            string text = allSelected ? string.Empty : Text;
            allSelected = false;
            text += insert;
            Text = MaxLength > 0 && text.Length > MaxLength ? text.Substring(0, MaxLength) : text;
        }

        /// <summary>The next key typed replaces the whole text.</summary>
        public void SelectAllText() { allSelected = true; }

        protected internal override void OnKey(Keys key, bool shift)
        {
            string text = Text;
            if (key == Keys.Back)
            {
                text = allSelected ? string.Empty : (text.Length > 0 ? text.Substring(0, text.Length - 1) : text);
                allSelected = false;
                Text = text;
                return;
            }
            char? c = KeyChar(key, shift);
            if (c == null) return;
            if (allSelected) { text = string.Empty; allSelected = false; }
            if (MaxLength > 0 && text.Length >= MaxLength) return;
            Text = text + c.Value;
        }

        /// <summary>The character a key types on a US keyboard, or null.</summary>
        private static char? KeyChar(Keys key, bool shift)
        {
            if (key >= Keys.A && key <= Keys.Z)
            {
                char c = (char)('a' + (key - Keys.A));
                return shift ? char.ToUpperInvariant(c) : c;
            }
            if (key >= Keys.D0 && key <= Keys.D9)
                return shift ? ")!@#$%^&*("[key - Keys.D0] : (char)('0' + (key - Keys.D0));
            if (key >= Keys.NumPad0 && key <= Keys.NumPad9) return (char)('0' + (key - Keys.NumPad0));
            switch (key)
            {
                case Keys.Space: return ' ';
                case Keys.OemPeriod: case Keys.Decimal: return shift ? '>' : '.';
                case Keys.OemComma: return shift ? '<' : ',';
                case Keys.OemMinus: case Keys.Subtract: return shift ? '_' : '-';
                case Keys.OemPlus: return shift ? '+' : '=';
                case Keys.Add: return '+';
                case Keys.OemQuestion: case Keys.Divide: return shift ? '?' : '/';
                case Keys.OemSemicolon: return shift ? ':' : ';';
                case Keys.OemQuotes: return shift ? '"' : '\'';
                case Keys.Multiply: return '*';
                default: return null;
            }
        }
    }

    public class CheckBox : Control, ICheckable
    {
        /// <summary>The gap between the box and the label.</summary>
        private const float LabelGap = 5;

        private bool isChecked;

        /// <summary>The box (a square as high as a line of text) and, beside it, the label.</summary>
        internal override Vector2 ContentSize(Style s)
        {
            Vector2 label = base.ContentSize(s);
            return new Vector2(label.Y + (label.X > 0 ? LabelGap + label.X : 0), label.Y);
        }

        /// <summary>Setting a new value raises OnCheckChanged.</summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                ControlSelector.TreeVersion++;
                Events.Invoke("CheckChanged", this);
            }
        }

        protected internal override void OnClick() { IsChecked = !IsChecked; }
    }

    public class ToggleButton : Button, ICheckable
    {
        private bool isChecked;

        /// <summary>When checked, the sibling toggle buttons that also affect siblings are unchecked (tabs).</summary>
        public bool AffectsSiblings { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                ControlSelector.TreeVersion++;
                if (value && AffectsSiblings && Parent != null)
                {
                    foreach (Control sibling in Parent.Children)
                    {
                        ToggleButton other = sibling as ToggleButton;
                        if (other != null && other != this && other.AffectsSiblings) other.IsChecked = false;
                    }
                }
                Events.Invoke("CheckChanged", this);
            }
        }

        public void ToggleCheck() { IsChecked = !IsChecked; }

        /// <summary>A click toggles; a checked tab (AffectsSiblings) stays checked.</summary>
        protected internal override void OnClick()
        {
            if (!(AffectsSiblings && IsChecked)) ToggleCheck();
        }
    }

    /// <summary>A bar showing NumValue between NumMin and NumMax of its style.</summary>
    public class ProgressBarX : Control
    {
        public float NormalizedValue
        {
            get
            {
                float range = Style.NumMax - Style.NumMin;
                return range == 0 ? 0 : (Style.NumValue - Style.NumMin) / range;
            }
            set { Style.NumValue = Style.NumMin + value * (Style.NumMax - Style.NumMin); }
        }
    }

    /// <summary>Names shared by sliders: the groups of their parts and the jump event.</summary>
    public static class Slider
    {
        public const string TRACK_GROUP = "slider-track";
        public const string GRIP_GROUP = "slider-grip";
        /// <summary>Raised on the slider when a click makes the grip jump to the pointer.</summary>
        public const string EVENT_SLIDER_JUMP = "SliderJump";
    }

    /// <summary>A horizontal slider: a track and a grip the mouse drags; the value runs from 0 to 1.</summary>
    public class SliderX : Control
    {
        private const float GripWidth = 32;
        private float value;

        public SliderX()
        {
            Track = new Panel { Group = Slider.TRACK_GROUP, AcceptsInput = false };
            Track.Style.Location = Scalar2.Zero;
            Track.Style.Size = new Scalar2(Scalar._100, Scalar._100);
            base.Add(Track);
            Grip = new Button { Group = Slider.GRIP_GROUP };
            Grip.Style.Size = new Scalar2(GripWidth, Scalar._100);
            Grip.Style.Draggable = true;
            Grip.Style.DragMove = true;
            base.Add(Grip);
            PlaceGrip();
        }

        public Control Track { get; private set; }
        public Control Grip { get; private set; }

        /// <summary>The number of steps the value snaps to (0: no snapping).</summary>
        public int Steps { get; set; }

        public float NormalizedValue
        {
            get { return value; }
            set { this.value = Snap(value); PlaceGrip(); }
        }

        private float Snap(float v)
        {
            v = Math.Max(0, Math.Min(1, v));
            return Steps > 0 ? (float)Math.Round(v * Steps) / Steps : v;
        }

        private void PlaceGrip()
        {
            Scalar x = new Scalar(value, -GripWidth * value);
            if (Grip.Style.X != x) Grip.Style.X = x;
            if (Grip.Style.Y != Scalar.Zero) Grip.Style.Y = Scalar.Zero;
        }

        /// <summary>The value under a pixel x on the screen.</summary>
        private float ValueAt(float screenX)
        {
            ScalarRectangle r = DisplayRectangle;
            float run = r.Width - GripWidth;
            return run <= 0 ? 0 : (screenX - r.X - GripWidth / 2) / run;
        }

        /// <summary>A click on the track makes the grip jump there.</summary>
        protected internal override void OnClick()
        {
            if (Xel.Input == null) return;
            NormalizedValue = ValueAt(Xel.Input.Mouse.Current.X);
            Events.Invoke(Slider.EVENT_SLIDER_JUMP, this);
        }

        public override void Update(float timeInSec)
        {
            if (GUI != null && GUI.DragTarget == Grip)
            {
                ScalarRectangle g = Grip.DisplayRectangle;
                value = Snap(ValueAt(g.X + GripWidth / 2));
            }
            else
            {
                PlaceGrip();
            }
            base.Update(timeInSec);
        }
    }

    /// <summary>Keeps a label as high as its text.</summary>
    public static class TextScrolling
    {
        public static void SetHeight(Label label)
        {
            ScalarRectangle r = label.DisplayRectangle;
            float height = TextLayer.Measure(label.CascadedStyle.Text.SFont, label.Text, label.CascadedStyle.TextWrap, r.Width, 1f).Y;
            if (label.Style.Height != (Scalar)height) label.Style.Height = height;
        }

        /// <summary>Sets the label's height to its text's on every update where the text changed.</summary>
        public static void AddSetHeightOnTextChange(Label label)
        {
            string last = null;
            label.Events.OnUpdate += c =>
            {
                if (label.Text == last) return;
                last = label.Text;
                SetHeight(label);
            };
        }
    }
}
