// Stand-in for XEL's input change kinds (the engine library XEL can't be had): what a key or button did between two frames.
using System;
using System.ComponentModel;
using System.Globalization;

namespace XEL.Input
{
    /// <summary>
    /// What a key or button did between two frames, or what a trigger waits for. A trigger of several kinds
    /// (PressOrRelease) equals each of its kinds, so comparing a reported change with it tells whether it fires.
    /// </summary>
    [TypeConverter(typeof(InputChangeConverter))]
    public struct InputChange : IEquatable<InputChange>
    {
        private readonly int kinds;

        private InputChange(int kinds) { this.kinds = kinds; }

        /// <summary>Up in the previous frame and up now.</summary>
        public static readonly InputChange None = new InputChange(0);
        /// <summary>Up in the previous frame, down now.</summary>
        public static readonly InputChange Pressed = new InputChange(1);
        /// <summary>Down in the previous frame, up now.</summary>
        public static readonly InputChange Released = new InputChange(2);
        /// <summary>Down in the previous frame and down now.</summary>
        public static readonly InputChange Down = new InputChange(4);

        // Trigger kinds that callers bind to; the managers never report these.
        public static readonly InputChange NotDown = new InputChange(8);
        public static readonly InputChange AnyDown = new InputChange(16);
        public static readonly InputChange DoubleUp = new InputChange(32);
        public static readonly InputChange Pressing = new InputChange(64);
        public static readonly InputChange PressOrRelease = new InputChange(1 | 2);

        // Other names callers use for the same reports.
        public static readonly InputChange Presed = Pressed;
        public static readonly InputChange OnPress = Pressed;
        public static readonly InputChange Constant = Down;

        private static readonly string[] names = { "None", "Pressed", "Released", "Down", "NotDown", "AnyDown", "DoubleUp", "Pressing", "PressOrRelease" };
        private static readonly InputChange[] values = { None, Pressed, Released, Down, NotDown, AnyDown, DoubleUp, Pressing, PressOrRelease };

        /// <summary>The same change, or one of the kinds of a trigger of several kinds.</summary>
        public static bool operator ==(InputChange a, InputChange b) { return a.kinds == b.kinds || (a.kinds & b.kinds) != 0; }
        public static bool operator !=(InputChange a, InputChange b) { return !(a == b); }

        /// <summary>Exactly the same change (as a dictionary key).</summary>
        public bool Equals(InputChange other) { return kinds == other.kinds; }
        public override bool Equals(object obj) { return obj is InputChange && Equals((InputChange)obj); }
        public override int GetHashCode() { return kinds; }

        public override string ToString() { return names[Array.IndexOf(values, this)]; }

        public static InputChange Parse(string name) { return values[Array.IndexOf(names, name)]; }
    }

    /// <summary>Writes and reads an input change by its name (saved key maps and triggers).</summary>
    public class InputChangeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) { return sourceType == typeof(string); }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) { return destinationType == typeof(string); }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) { return InputChange.Parse((string)value); }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) { return value.ToString(); }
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
