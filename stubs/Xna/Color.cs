// Stand-in for XNA's Color (Microsoft.Xna.Framework): packed RGBA bytes with real conversions and the named colours.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        byte r, g, b, a;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        public Color(int r, int g, int b, int a)
        {
            this.r = ToByte(r);
            this.g = ToByte(g);
            this.b = ToByte(b);
            this.a = ToByte(a);
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public Color(float r, float g, float b, float a)
        {
            this.r = ToByte(r);
            this.g = ToByte(g);
            this.b = ToByte(b);
            this.a = ToByte(a);
        }

        public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z, 1f) { }
        public Color(Vector4 vector) : this(vector.X, vector.Y, vector.Z, vector.W) { }

        static byte ToByte(int value) { return (byte)(value < 0 ? 0 : value > 255 ? 255 : value); }
        static byte ToByte(float value) { return ToByte((int)Math.Round(MathHelper.Clamp(value, 0f, 1f) * 255f)); }

        public byte R { get { return r; } set { r = value; } }
        public byte G { get { return g; } set { g = value; } }
        public byte B { get { return b; } set { b = value; } }
        public byte A { get { return a; } set { a = value; } }

        /// <summary>The four bytes packed as A B G R from high to low.</summary>
        public uint PackedValue
        {
            get { return (uint)(r | (g << 8) | (b << 16) | (a << 24)); }
            set { r = (byte)value; g = (byte)(value >> 8); b = (byte)(value >> 16); a = (byte)(value >> 24); }
        }

        public Vector3 ToVector3() { return new Vector3(r / 255f, g / 255f, b / 255f); }
        public Vector4 ToVector4() { return new Vector4(r / 255f, g / 255f, b / 255f, a / 255f); }

        public static Color Lerp(Color value1, Color value2, float amount)
        {
            return new Color(
                (int)MathHelper.Lerp(value1.r, value2.r, amount),
                (int)MathHelper.Lerp(value1.g, value2.g, amount),
                (int)MathHelper.Lerp(value1.b, value2.b, amount),
                (int)MathHelper.Lerp(value1.a, value2.a, amount));
        }

        /// <summary>Scales all four channels (premultiplied alpha fade).</summary>
        public static Color operator *(Color value, float scale)
        {
            return new Color((int)(value.r * scale), (int)(value.g * scale), (int)(value.b * scale), (int)(value.a * scale));
        }

        public static bool operator ==(Color x, Color y) { return x.PackedValue == y.PackedValue; }
        public static bool operator !=(Color x, Color y) { return x.PackedValue != y.PackedValue; }

        public bool Equals(Color other) { return PackedValue == other.PackedValue; }
        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return PackedValue.GetHashCode(); }
        public override string ToString() { return string.Format("{{R:{0} G:{1} B:{2} A:{3}}}", r, g, b, a); }

        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }
        public static Color AliceBlue { get { return new Color(240, 248, 255, 255); } }
        public static Color Aqua { get { return new Color(0, 255, 255, 255); } }
        public static Color Azure { get { return new Color(240, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color Brown { get { return new Color(165, 42, 42, 255); } }
        public static Color BurlyWood { get { return new Color(222, 184, 135, 255); } }
        public static Color Chocolate { get { return new Color(210, 105, 30, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }
        public static Color Crimson { get { return new Color(220, 20, 60, 255); } }
        public static Color Cyan { get { return new Color(0, 255, 255, 255); } }
        public static Color DarkBlue { get { return new Color(0, 0, 139, 255); } }
        public static Color DarkGray { get { return new Color(169, 169, 169, 255); } }
        public static Color DarkGreen { get { return new Color(0, 100, 0, 255); } }
        public static Color DarkMagenta { get { return new Color(139, 0, 139, 255); } }
        public static Color DarkOliveGreen { get { return new Color(85, 107, 47, 255); } }
        public static Color DarkOrange { get { return new Color(255, 140, 0, 255); } }
        public static Color DarkRed { get { return new Color(139, 0, 0, 255); } }
        public static Color DarkViolet { get { return new Color(148, 0, 211, 255); } }
        public static Color DeepPink { get { return new Color(255, 20, 147, 255); } }
        public static Color DeepSkyBlue { get { return new Color(0, 191, 255, 255); } }
        public static Color Firebrick { get { return new Color(178, 34, 34, 255); } }
        public static Color ForestGreen { get { return new Color(34, 139, 34, 255); } }
        public static Color Gold { get { return new Color(255, 215, 0, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color HotPink { get { return new Color(255, 105, 180, 255); } }
        public static Color IndianRed { get { return new Color(205, 92, 92, 255); } }
        public static Color Indigo { get { return new Color(75, 0, 130, 255); } }
        public static Color Khaki { get { return new Color(240, 230, 140, 255); } }
        public static Color LightBlue { get { return new Color(173, 216, 230, 255); } }
        public static Color LightCyan { get { return new Color(224, 255, 255, 255); } }
        public static Color LightGoldenrodYellow { get { return new Color(250, 250, 210, 255); } }
        public static Color LightGray { get { return new Color(211, 211, 211, 255); } }
        public static Color LightGreen { get { return new Color(144, 238, 144, 255); } }
        public static Color LightSalmon { get { return new Color(255, 160, 122, 255); } }
        public static Color LightSlateGray { get { return new Color(119, 136, 153, 255); } }
        public static Color LightSteelBlue { get { return new Color(176, 196, 222, 255); } }
        public static Color LimeGreen { get { return new Color(50, 205, 50, 255); } }
        public static Color Magenta { get { return new Color(255, 0, 255, 255); } }
        public static Color Maroon { get { return new Color(128, 0, 0, 255); } }
        public static Color MediumPurple { get { return new Color(147, 112, 219, 255); } }
        public static Color MediumSeaGreen { get { return new Color(60, 179, 113, 255); } }
        public static Color MediumSlateBlue { get { return new Color(123, 104, 238, 255); } }
        public static Color MediumVioletRed { get { return new Color(199, 21, 133, 255); } }
        public static Color MidnightBlue { get { return new Color(25, 25, 112, 255); } }
        public static Color Navy { get { return new Color(0, 0, 128, 255); } }
        public static Color Olive { get { return new Color(128, 128, 0, 255); } }
        public static Color Orange { get { return new Color(255, 165, 0, 255); } }
        public static Color OrangeRed { get { return new Color(255, 69, 0, 255); } }
        public static Color PaleTurquoise { get { return new Color(175, 238, 238, 255); } }
        public static Color PaleVioletRed { get { return new Color(219, 112, 147, 255); } }
        public static Color Pink { get { return new Color(255, 192, 203, 255); } }
        public static Color PowderBlue { get { return new Color(176, 224, 230, 255); } }
        public static Color Purple { get { return new Color(128, 0, 128, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color RosyBrown { get { return new Color(188, 143, 143, 255); } }
        public static Color SandyBrown { get { return new Color(244, 164, 96, 255); } }
        public static Color Silver { get { return new Color(192, 192, 192, 255); } }
        public static Color SkyBlue { get { return new Color(135, 206, 235, 255); } }
        public static Color SlateBlue { get { return new Color(106, 90, 205, 255); } }
        public static Color Thistle { get { return new Color(216, 191, 216, 255); } }
        public static Color Turquoise { get { return new Color(64, 224, 208, 255); } }
        public static Color Violet { get { return new Color(238, 130, 238, 255); } }
        public static Color Wheat { get { return new Color(245, 222, 179, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }
    }
}
