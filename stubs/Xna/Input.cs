// Stand-in for XNA's Keyboard, Mouse and GamePad input (Microsoft.Xna.Framework.Input): state comes from the game window's WinForms events; no game pad is connected.
using System;
using System.Collections.Generic;
using WinKeys = System.Windows.Forms.Keys;
using WinMouseButtons = System.Windows.Forms.MouseButtons;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>Key codes; the values are the Windows virtual-key codes.</summary>
    public enum Keys
    {
        None = 0,
        Back = 8,
        Tab = 9,
        Enter = 13,
        Pause = 19,
        CapsLock = 20,
        Kana = 21,
        Kanji = 25,
        Escape = 27,
        ImeConvert = 28,
        ImeNoConvert = 29,
        Space = 32,
        PageUp = 33,
        PageDown = 34,
        End = 35,
        Home = 36,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        Select = 41,
        Print = 42,
        Execute = 43,
        PrintScreen = 44,
        Insert = 45,
        Delete = 46,
        Help = 47,
        D0 = 48,
        D1 = 49,
        D2 = 50,
        D3 = 51,
        D4 = 52,
        D5 = 53,
        D6 = 54,
        D7 = 55,
        D8 = 56,
        D9 = 57,
        A = 65,
        B = 66,
        C = 67,
        D = 68,
        E = 69,
        F = 70,
        G = 71,
        H = 72,
        I = 73,
        J = 74,
        K = 75,
        L = 76,
        M = 77,
        N = 78,
        O = 79,
        P = 80,
        Q = 81,
        R = 82,
        S = 83,
        T = 84,
        U = 85,
        V = 86,
        W = 87,
        X = 88,
        Y = 89,
        Z = 90,
        LeftWindows = 91,
        RightWindows = 92,
        Apps = 93,
        Sleep = 95,
        NumPad0 = 96,
        NumPad1 = 97,
        NumPad2 = 98,
        NumPad3 = 99,
        NumPad4 = 100,
        NumPad5 = 101,
        NumPad6 = 102,
        NumPad7 = 103,
        NumPad8 = 104,
        NumPad9 = 105,
        Multiply = 106,
        Add = 107,
        Separator = 108,
        Subtract = 109,
        Decimal = 110,
        Divide = 111,
        F1 = 112,
        F2 = 113,
        F3 = 114,
        F4 = 115,
        F5 = 116,
        F6 = 117,
        F7 = 118,
        F8 = 119,
        F9 = 120,
        F10 = 121,
        F11 = 122,
        F12 = 123,
        F13 = 124,
        F14 = 125,
        F15 = 126,
        F16 = 127,
        F17 = 128,
        F18 = 129,
        F19 = 130,
        F20 = 131,
        F21 = 132,
        F22 = 133,
        F23 = 134,
        F24 = 135,
        NumLock = 144,
        Scroll = 145,
        LeftShift = 160,
        RightShift = 161,
        LeftControl = 162,
        RightControl = 163,
        LeftAlt = 164,
        RightAlt = 165,
        BrowserBack = 166,
        BrowserForward = 167,
        BrowserRefresh = 168,
        BrowserStop = 169,
        BrowserSearch = 170,
        BrowserFavorites = 171,
        BrowserHome = 172,
        VolumeMute = 173,
        VolumeDown = 174,
        VolumeUp = 175,
        MediaNextTrack = 176,
        MediaPreviousTrack = 177,
        MediaStop = 178,
        MediaPlayPause = 179,
        LaunchMail = 180,
        SelectMedia = 181,
        LaunchApplication1 = 182,
        LaunchApplication2 = 183,
        OemSemicolon = 186,
        OemPlus = 187,
        OemComma = 188,
        OemMinus = 189,
        OemPeriod = 190,
        OemQuestion = 191,
        OemTilde = 192,
        ChatPadGreen = 202,
        ChatPadOrange = 203,
        OemOpenBrackets = 219,
        OemPipe = 220,
        OemCloseBrackets = 221,
        OemQuotes = 222,
        Oem8 = 223,
        OemBackslash = 226,
        ProcessKey = 229,
        OemCopy = 242,
        OemAuto = 243,
        OemEnlW = 244,
        Attn = 246,
        Crsel = 247,
        Exsel = 248,
        EraseEof = 249,
        Play = 250,
        Zoom = 251,
        Pa1 = 253,
        OemClear = 254
    }

    public enum ButtonState { Released, Pressed }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftStick = 64,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        BigButton = 2048,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768,
        LeftThumbstickLeft = 2097152,
        RightTrigger = 4194304,
        LeftTrigger = 8388608,
        RightThumbstickUp = 16777216,
        RightThumbstickDown = 33554432,
        RightThumbstickRight = 67108864,
        RightThumbstickLeft = 134217728,
        LeftThumbstickUp = 268435456,
        LeftThumbstickDown = 536870912,
        LeftThumbstickRight = 1073741824
    }

    /// <summary>What the game window's events have reported so far.</summary>
    static class InputState
    {
        static readonly HashSet<Keys> pressed = new HashSet<Keys>();
        internal static int MouseX, MouseY, Wheel;
        internal static bool Left, Middle, Right, XButton1, XButton2;

        internal static Keys[] PressedKeys()
        {
            lock (pressed)
            {
                Keys[] keys = new Keys[pressed.Count];
                pressed.CopyTo(keys);
                return keys;
            }
        }

        /// <summary>Maps a WinForms key code to an XNA key: the same numbers, with the sided modifier keys for the plain ones.</summary>
        internal static Keys Map(WinKeys keyCode)
        {
            switch (keyCode & WinKeys.KeyCode)
            {
                // Both sides of Shift, Control and Alt come through here as the left key, so
                // RightShift, RightControl and RightAlt are never reported as down, unlike XNA,
                // which tells the two sides apart.
                case WinKeys.ShiftKey: return Keys.LeftShift;
                case WinKeys.ControlKey: return Keys.LeftControl;
                case WinKeys.Menu: return Keys.LeftAlt;
                default: return (Keys)(int)(keyCode & WinKeys.KeyCode);
            }
        }

        internal static void KeyDown(WinKeys keyCode)
        {
            Keys key = Map(keyCode);
            if (key == Keys.None) return;
            lock (pressed) pressed.Add(key);
        }

        internal static void KeyUp(WinKeys keyCode)
        {
            Keys key = Map(keyCode);
            lock (pressed)
            {
                pressed.Remove(key);
                // WinForms may report a release of either side under the plain modifier code.
                if (key == Keys.LeftShift) pressed.Remove(Keys.RightShift);
                if (key == Keys.LeftControl) pressed.Remove(Keys.RightControl);
                if (key == Keys.LeftAlt) pressed.Remove(Keys.RightAlt);
            }
        }

        internal static void MouseMove(int x, int y)
        {
            MouseX = x;
            MouseY = y;
        }

        internal static void MouseButton(WinMouseButtons button, bool down)
        {
            switch (button)
            {
                case WinMouseButtons.Left: Left = down; break;
                case WinMouseButtons.Middle: Middle = down; break;
                case WinMouseButtons.Right: Right = down; break;
                case WinMouseButtons.XButton1: XButton1 = down; break;
                case WinMouseButtons.XButton2: XButton2 = down; break;
            }
        }

        internal static void MouseWheel(int delta) { Wheel += delta; }

        /// <summary>When the window loses focus nothing stays held.</summary>
        internal static void ReleaseAll()
        {
            lock (pressed) pressed.Clear();
            Left = Middle = Right = XButton1 = XButton2 = false;
        }
    }

    public struct KeyboardState
    {
        readonly Keys[] keys;

        public KeyboardState(params Keys[] keys)
        {
            this.keys = keys == null ? new Keys[0] : (Keys[])keys.Clone();
        }

        public bool IsKeyDown(Keys key) { return keys != null && Array.IndexOf(keys, key) >= 0; }
        public Keys[] GetPressedKeys() { return keys == null ? new Keys[0] : (Keys[])keys.Clone(); }

        public static bool operator ==(KeyboardState a, KeyboardState b)
        {
            Keys[] x = a.GetPressedKeys(), y = b.GetPressedKeys();
            if (x.Length != y.Length) return false;
            foreach (Keys k in x) if (Array.IndexOf(y, k) < 0) return false;
            return true;
        }

        public static bool operator !=(KeyboardState a, KeyboardState b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is KeyboardState && this == (KeyboardState)obj; }

        public override int GetHashCode()
        {
            int hash = 0;
            if (keys != null) foreach (Keys k in keys) hash ^= (int)k * 397;
            return hash;
        }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState() { return new KeyboardState(InputState.PressedKeys()); }
    }

    public struct MouseState
    {
        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton, ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
            : this()
        {
            X = x;
            Y = y;
            ScrollWheelValue = scrollWheel;
            LeftButton = leftButton;
            MiddleButton = middleButton;
            RightButton = rightButton;
            XButton1 = xButton1;
            XButton2 = xButton2;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int ScrollWheelValue { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState MiddleButton { get; private set; }
        public ButtonState RightButton { get; private set; }
        public ButtonState XButton1 { get; private set; }
        public ButtonState XButton2 { get; private set; }

        public static bool operator ==(MouseState a, MouseState b)
        {
            return a.X == b.X && a.Y == b.Y && a.ScrollWheelValue == b.ScrollWheelValue && a.LeftButton == b.LeftButton
                && a.MiddleButton == b.MiddleButton && a.RightButton == b.RightButton && a.XButton1 == b.XButton1 && a.XButton2 == b.XButton2;
        }

        public static bool operator !=(MouseState a, MouseState b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is MouseState && this == (MouseState)obj; }
        public override int GetHashCode() { return X ^ (Y << 16) ^ ScrollWheelValue; }
    }

    /// <summary>Mouse position relative to the game window's client area, from its events.</summary>
    public static class Mouse
    {
        public static MouseState GetState()
        {
            // The values change only when the window's events arrive, so a cursor outside the
            // client area keeps its last position here, whereas XNA reads the cursor position
            // directly when GetState is called.
            return new MouseState(InputState.MouseX, InputState.MouseY, InputState.Wheel,
                Button(InputState.Left), Button(InputState.Middle), Button(InputState.Right),
                Button(InputState.XButton1), Button(InputState.XButton2));
        }

        static ButtonState Button(bool down) { return down ? ButtonState.Pressed : ButtonState.Released; }
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }

    /// <summary>The state of a pad; the stand-in's pads are never connected, so everything is released.</summary>
    public struct GamePadState
    {
        public bool IsConnected { get; private set; }
        public GamePadThumbSticks ThumbSticks { get { return new GamePadThumbSticks(); } }

        public bool IsButtonDown(Buttons button) { return false; }
    }

    public static class GamePad
    {
        /// <summary>
        /// Every player index gives a disconnected pad with nothing pressed, whereas XNA reads the
        /// controller attached for that player.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
    }
}
