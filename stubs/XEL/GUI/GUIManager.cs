// Stand-in for XEL's GUI manager (the engine library XEL can't be had): keeps the screen stack and
// hands input to the controls; draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XEL.GUI.Controls;

namespace XEL.GUI
{
    public class GUIManager
    {
        /// <summary>Pixels the pointer must travel with the button down before a drag starts.</summary>
        private const int DragDistance = 4;
        /// <summary>Two clicks on one control within this time make a double click.</summary>
        private static readonly TimeSpan DoubleClickTime = TimeSpan.FromMilliseconds(500);

        private readonly Stack<Type> history = new Stack<Type>();
        private Screen screen;
        private Control focus;
        private Control hover;
        private Control pressed;
        private Control rightPressed;
        private Point pressPoint;
        private bool dragging;
        private Vector2 dragOffset;
        private Control lastClicked;
        private DateTime lastClickTime;

        public GUIManager()
        {
            Theme = new Theme();
            GlobalEvents = new ControlEvents();
            Performance = new PerformanceDebugger();
        }

        /// <summary>The font text is measured with when a style names none.</summary>
        public static SpriteFont DefaultFont { get; set; }

        public static float ScreenWidth { get { return Xel.Graphics != null ? Xel.Graphics.ScreenWidth : 1280; } }
        public static float ScreenHeight { get { return Xel.Graphics != null ? Xel.Graphics.ScreenHeight : 720; } }
        public static Vector2 ScreenSize { get { return new Vector2(ScreenWidth, ScreenHeight); } }

        public Theme Theme { get; private set; }

        /// <summary>Events raised for every control, after the control's own.</summary>
        public ControlEvents GlobalEvents { get; set; }

        public PerformanceDebugger Performance { get; private set; }
        public bool ShowPerformance { get; set; }

        /// <summary>The control being dragged (set by the game in OnStartDrag to drag a stand-in icon).</summary>
        public Control DragTarget { get; set; }

        /// <summary>
        /// The control the keyboard goes to (a left press gives it to the control pressed). The one
        /// losing it gets OnUnFocus with the new holder (or null) as the argument.
        /// </summary>
        public Control FocusHolder
        {
            get { return focus; }
            set
            {
                if (focus == value) return;
                Control old = focus;
                focus = value;
                ControlSelector.TreeVersion++;
                if (old != null)
                {
                    old.Events.Invoke("UnFocus", value);
                    if (GlobalEvents != null) GlobalEvents.Invoke("UnFocus", value);
                }
            }
        }

        /// <summary>
        /// The screen shown. Setting it destroys the screen left (raising its OnDestroy) and keeps
        /// its type for Back.
        /// </summary>
        public Screen Screen
        {
            get { return screen; }
            set
            {
                if (screen != null && screen != value) history.Push(screen.GetType());
                Show(value);
            }
        }

        /// <summary>Leaves the current screen for a new one of the type shown before it.</summary>
        public void Back()
        {
            while (history.Count > 0)
            {
                Type previous = history.Pop();
                if (previous.GetConstructor(Type.EmptyTypes) != null)
                {
                    Show((Screen)Activator.CreateInstance(previous));
                    return;
                }
            }
        }

        /// <summary>Shows a screen without keeping the current one for Back.</summary>
        public void SwitchToScreenNoHistory(Screen next)
        {
            Show(next);
        }

        private void Show(Screen next)
        {
            Screen old = screen;
            screen = next;
            focus = null;
            hover = null;
            pressed = null;
            rightPressed = null;
            DragTarget = null;
            dragging = false;
            ControlSelector.TreeVersion++;
            if (old != null && old != next) old.Destroy();
        }

        /// <summary>Drops the references the manager keeps to a destroyed control.</summary>
        internal void Forget(Control c)
        {
            if (focus == c) focus = null;
            if (hover == c) hover = null;
            if (pressed == c) pressed = null;
            if (rightPressed == c) rightPressed = null;
            if (DragTarget == c) { DragTarget = null; dragging = false; }
            if (lastClicked == c) lastClicked = null;
        }

        /// <summary>Hands this frame's mouse and keyboard to the controls, then updates the screen.</summary>
        public void Update(float elapsedSeconds)
        {
            if (screen == null) return;
            Scalar2 size = screen.EnforcedScreenSize;
            if (screen.Style.Size != size) screen.Style.Size = size;
            if (Xel.Input != null)
            {
                HandleMouse(Xel.Input.Mouse);
                HandleKeyboard(Xel.Input.Keyboard);
            }
            if (screen != null) screen.Update(elapsedSeconds);
        }

        public void Paint()
        {
            if (screen != null) screen.Paint();
        }

        public void Draw()
        {
            if (screen != null) screen.Draw();
            if (ShowPerformance) Performance.Draw();
        }

        /// <summary>Raises an event on a control and then the global one.</summary>
        private void Raise(string name, Control c)
        {
            c.Events.Invoke(name, c);
            if (GlobalEvents != null) GlobalEvents.Invoke(name, c);
        }

        /// <summary>
        /// The topmost control at a point: a modal dialog keeps the pointer to itself, and an open
        /// drop-down list lies over every other control.
        /// </summary>
        internal Control ControlAt(Point p)
        {
            if (screen == null) return null;
            Control root = screen.Children.LastOrDefault(c => c is DialogWindow && c.Visible) ?? screen;
            foreach (DropDownMenu open in root.GetAllControls().OfType<DropDownMenu>().Reverse())
            {
                Control hit = open.Menu.Visible && IsShown(open) ? HitTest(open.Menu, p, DragTarget) : null;
                if (hit != null) return hit;
            }
            return HitTest(root, p, DragTarget);
        }

        private static bool IsShown(Control c)
        {
            for (; c != null; c = c.Parent)
            {
                if (!c.Visible) return false;
            }
            return true;
        }

        private static Control HitTest(Control c, Point p, Control skip)
        {
            if (c == skip || !c.Visible) return null;
            bool inside = c.IsMouseInside(p);
            // A window's exit button lies over the window's own controls.
            Window window = c as Window;
            if (window != null && window.ExitButton.Parent == window.TitleBar && window.TitleBar.Visible && window.ExitButton.Visible
                && window.ExitButton.IsMouseInside(p)) return window.ExitButton;
            OverflowMode overflow = c.CascadedStyle.OverflowX;
            if (inside || overflow == OverflowMode.Visible)
            {
                for (int i = c.Children.Count - 1; i >= 0; i--)
                {
                    Control hit = HitTest(c.Children[i], p, skip);
                    if (hit != null) return hit;
                }
            }
            if (inside && c.AcceptsInput && !c.CascadedStyle.MouseThrough) return c;
            return null;
        }

        private static bool IsEnabled(Control c)
        {
            for (; c != null; c = c.Parent)
            {
                if (!c.Enabled) return false;
            }
            return true;
        }

        private void HandleMouse(XEL.Input.MouseManager mouse)
        {
            Point p = mouse.Current.Point;
            Control over = ControlAt(p);
            if (over != hover)
            {
                if (hover != null) { hover.State = ClickState.NotClicked; Raise("MouseExit", hover); }
                hover = over;
                if (hover != null) { hover.State = ClickState.MouseOver; Raise("MouseEnter", hover); }
                ControlSelector.TreeVersion++;
            }

            if (mouse.WasPressed(XEL.Input.MouseButtons.Left))
            {
                pressed = over;
                pressPoint = p;
                if (over != null && IsEnabled(over))
                {
                    over.State = ClickState.MouseDown;
                    ControlSelector.TreeVersion++;
                    Raise("MouseLeftDown", over);
                }
                FocusHolder = over;
            }

            if (pressed != null && !dragging && mouse.IsDown(XEL.Input.MouseButtons.Left)
                && Math.Abs(p.X - pressPoint.X) + Math.Abs(p.Y - pressPoint.Y) >= DragDistance)
            {
                Control source = DraggableFrom(pressed);
                if (source != null)
                {
                    dragging = true;
                    DragTarget = null;
                    Raise("StartDrag", source);
                    if (DragTarget == null && source.CascadedStyle.DragMove) DragTarget = source;
                    if (DragTarget != null)
                    {
                        ScalarRectangle r = DragTarget.DisplayRectangle;
                        dragOffset = new Vector2(r.X - pressPoint.X, r.Y - pressPoint.Y);
                    }
                }
            }

            if (dragging && DragTarget != null)
            {
                // The dragged control follows the pointer, placed in its parent's pixels.
                ScalarRectangle parent = DragTarget.Parent != null ? DragTarget.Parent.ContentRectangle : new ScalarRectangle(0, 0, ScreenWidth, ScreenHeight);
                DragTarget.Style.Location = new Scalar2(p.X + dragOffset.X - parent.X, p.Y + dragOffset.Y - parent.Y);
            }

            if (mouse.WasReleased(XEL.Input.MouseButtons.Left))
            {
                Control down = pressed;
                pressed = null;
                if (down != null && down.State == ClickState.MouseDown)
                {
                    down.State = down == hover ? ClickState.MouseOver : ClickState.NotClicked;
                    ControlSelector.TreeVersion++;
                }
                if (dragging)
                {
                    EndDrag(over);
                }
                else if (down != null && down == over && IsEnabled(over))
                {
                    Click(over);
                }
            }

            if (mouse.WasPressed(XEL.Input.MouseButtons.Right)) rightPressed = over;
            if (mouse.WasReleased(XEL.Input.MouseButtons.Right))
            {
                if (rightPressed != null && rightPressed == over && IsEnabled(over)) Raise("RightClick", over);
                rightPressed = null;
            }

            int wheel = mouse.Current.Scroll - mouse.Previous.Scroll;
            if (wheel != 0 && over != null)
            {
                for (Control c = over; c != null; c = c.Parent)
                {
                    OverflowMode y = c.CascadedStyle.OverflowY;
                    if (y == OverflowMode.Scroll || y == OverflowMode.Auto) { c.ScrollByPixels(-wheel / 4f); break; }
                }
            }
        }

        /// <summary>Runs a left click on a control as the mouse does: its own handling, OnLeftClick, selecting the list item (or selectable control) it is in, and a double click.</summary>
        internal void Click(Control c)
        {
            c.OnClick();
            Raise("LeftClick", c);
            for (Control item = c; item != null; item = item.Parent)
            {
                if (item is ListItem || item.CascadedStyle.Selectable)
                {
                    if (item.Parent != null && item.Parent.CascadedStyle.SelectionMode != SelectionMode.None) item.Select();
                    break;
                }
            }
            DateTime now = DateTime.UtcNow;
            if (lastClicked == c && now - lastClickTime <= DoubleClickTime)
            {
                // As a drag does, a double click reaches the nearest control (the hit one or above) handling it.
                Control target = c;
                while (target.Parent != null && !target.Events.Has("DoubleLeftClick")) target = target.Parent;
                Raise("DoubleLeftClick", target);
                lastClicked = null;
            }
            else
            {
                lastClicked = c;
                lastClickTime = now;
            }
        }

        private static Control DraggableFrom(Control c)
        {
            for (; c != null; c = c.Parent)
            {
                if (c.CascadedStyle.Draggable) return c;
            }
            return null;
        }

        private void EndDrag(Control over)
        {
            Control dragged = DragTarget;
            dragging = false;
            DragTarget = null;
            if (dragged == null) return;
            Control catcher = over;
            while (catcher != null && !catcher.Events.Has("CatchDrop")) catcher = catcher.Parent;
            if (catcher != null && catcher != dragged) catcher.Events.Invoke("CatchDrop", dragged);
            else Raise("CancelDrag", dragged);
            Raise("Drop", dragged);
        }

        private void HandleKeyboard(XEL.Input.KeyManager keyboard)
        {
            Control target = focus;
            if (target == null || target.Parent == null && target != screen) return;
            bool shift = keyboard.Current.Shift;
            foreach (Keys key in keyboard.Current.Keys)
            {
                if (!keyboard.WasPressed(key)) continue;
                target.OnKey(key, shift);
                Raise("KeyDown", target);
                Raise("KeyPress", target);
                if (focus != target) break;
            }
        }
    }
}
