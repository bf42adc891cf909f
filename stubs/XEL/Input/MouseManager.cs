// Stand-in for XEL's mouse manager (the engine library XEL can't be had): keeps this frame's and the
// previous frame's mouse state (from XNA's Mouse.GetState()) and reports changes between them.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace XEL.Input
{
    /// <summary>The mouse position, wheel and buttons at one frame.</summary>
    public class MouseInfo
    {
        public MouseInfo() { }

        public MouseInfo(MouseState state)
        {
            this.X = state.X;
            this.Y = state.Y;
            this.Scroll = state.ScrollWheelValue;
            this.Left = state.LeftButton == ButtonState.Pressed;
            this.Right = state.RightButton == ButtonState.Pressed;
            this.Middle = state.MiddleButton == ButtonState.Pressed;
            this.XButton1 = state.XButton1 == ButtonState.Pressed;
            this.XButton2 = state.XButton2 == ButtonState.Pressed;
        }

        public int X { get; private set; }
        public int Y { get; private set; }

        /// <summary>The wheel's running total since the game started.</summary>
        public int Scroll { get; private set; }

        public bool Left { get; private set; }
        public bool Right { get; private set; }
        public bool Middle { get; private set; }
        public bool XButton1 { get; private set; }
        public bool XButton2 { get; private set; }

        public Point Point { get { return new Point(this.X, this.Y); } }

        public Vector2 Vector2 { get { return new Vector2(this.X, this.Y); } }

        /// <summary>True when any button is down.</summary>
        public bool AnyPressed { get { return Left || Right || Middle || XButton1 || XButton2; } }

        public bool this[MouseButtons button] { get { return IsDown(button); } }

        public bool IsDown(MouseButtons button)
        {
            switch (button)
            {
                case MouseButtons.Left: return Left;
                case MouseButtons.Right: return Right;
                case MouseButtons.Middle: return Middle;
                case MouseButtons.XButton1: return XButton1;
                case MouseButtons.XButton2: return XButton2;
                default: return false;
            }
        }

        internal bool SameAs(MouseInfo other)
        {
            return X == other.X && Y == other.Y && Scroll == other.Scroll && Left == other.Left && Right == other.Right
                && Middle == other.Middle && XButton1 == other.XButton1 && XButton2 == other.XButton2;
        }
    }

    public class MouseManager
    {
        /// <summary>Settings the game passes on; kept, the cursor comes straight from the window.</summary>
        public static bool ApplySensitivity { get; set; }
        public static float Sensitivity { get; set; } = 1f;

        public MouseManager()
        {
            this.Current = new MouseInfo();
            this.Previous = new MouseInfo();
        }

        public MouseInfo Current { get; private set; }

        public MouseInfo Previous { get; private set; }

        /// <summary>Moves Current to Previous and takes the new state. Returns true when anything changed.</summary>
        public bool Update(MouseState state)
        {
            this.Previous = this.Current;
            this.Current = new MouseInfo(state);
            return !this.Current.SameAs(this.Previous);
        }

        public InputChange GetChangeState(MouseButtons button)
        {
            return InputChanges.From(this.Previous.IsDown(button), this.Current.IsDown(button));
        }

        public bool IsDown(MouseButtons button) { return this.Current.IsDown(button); }

        public bool WasPressed(MouseButtons button) { return GetChangeState(button) == InputChange.Pressed; }

        public bool WasReleased(MouseButtons button) { return GetChangeState(button) == InputChange.Released; }

    }
}
