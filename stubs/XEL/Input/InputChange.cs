// Stand-in for XEL's input change kinds (the engine library XEL can't be had): what a key or button did between two frames.
namespace XEL.Input
{
    public enum InputChange
    {
        /// <summary>Up in the previous frame and up now.</summary>
        None,
        /// <summary>Up in the previous frame, down now.</summary>
        Pressed,
        /// <summary>Down in the previous frame, up now.</summary>
        Released,
        /// <summary>Down in the previous frame and down now.</summary>
        Down,

        // Trigger kinds that callers bind to; the managers never report these.
        NotDown,
        AnyDown,
        DoubleUp,
        Pressing,
        PressOrRelease,

        // Other names callers use for the same reports.
        Presed = Pressed,
        OnPress = Pressed,
        Constant = Down,
    }

    /// <summary>The mouse buttons the mouse manager reports.</summary>
    public enum MouseButtons
    {
        Left,
        Right,
        Middle,
        XButton1,
        XButton2,
    }

    internal static class InputChanges
    {
        public static InputChange From(bool wasDown, bool isDown)
        {
            if (isDown)
            {
                return wasDown ? InputChange.Down : InputChange.Pressed;
            }
            return wasDown ? InputChange.Released : InputChange.None;
        }
    }
}
