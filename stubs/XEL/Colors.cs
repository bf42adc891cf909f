// Stand-in for XEL's colour types (the engine library XEL can't be had): HSL and RGB colours with
// lighten/saturate/fade/spin/blend, and colour helpers for XNA's Color (real conversions).
using System;
using Microsoft.Xna.Framework;

namespace XEL
{
    /// <summary>A colour that can be changed in HSL terms and turned into an XNA Color.</summary>
    public interface IColor
    {
        Color ToXNA();
        HSL ToHSL();
        RGB ToRGB();
        /// <summary>Adds amount (-1..1) to the lightness.</summary>
        IColor Lighten(float amount);
        /// <summary>Adds amount (-1..1) to the saturation.</summary>
        IColor Saturate(float amount);
        /// <summary>Adds amount (-1..1) to the opacity.</summary>
        IColor Fade(float amount);
        /// <summary>Turns the hue by the given degrees.</summary>
        IColor Spin(float degrees);
        /// <summary>Blends toward other by amount (0..1), in HSL, the hue the short way round.</summary>
        IColor Lerp(IColor other, float amount);
        /// <summary>The blend half way to other.</summary>
        IColor Average(IColor other);
    }

    /// <summary>Hue in degrees (0..360), saturation, lightness and alpha (0..1).</summary>
    public class HSL : IColor
    {
        public float H;
        public float S;
        public float L;
        public float A;

        public HSL() : this(0f, 0f, 0f, 1f) { }

        public HSL(float h, float s, float l) : this(h, s, l, 1f) { }

        public HSL(float h, float s, float l, float a)
        {
            H = Wrap(h);
            S = Clamp(s);
            L = Clamp(l);
            A = Clamp(a);
        }

        public static HSL White { get { return new HSL(0f, 0f, 1f); } }
        public static HSL Black { get { return new HSL(0f, 0f, 0f); } }
        public static HSL Gray { get { return new HSL(0f, 0f, 0.5f); } }
        public static HSL Gray25 { get { return new HSL(0f, 0f, 0.25f); } }
        public static HSL Gray75 { get { return new HSL(0f, 0f, 0.75f); } }
        public static HSL Transparent { get { return new HSL(0f, 0f, 0f, 0f); } }
        public static HSL Red { get { return new HSL(0f, 1f, 0.5f); } }
        public static HSL Orange { get { return new HSL(30f, 1f, 0.5f); } }
        public static HSL Yellow { get { return new HSL(60f, 1f, 0.5f); } }
        public static HSL Chartreuse { get { return new HSL(90f, 1f, 0.5f); } }
        public static HSL Green { get { return new HSL(120f, 1f, 0.5f); } }
        public static HSL SpringGreen { get { return new HSL(150f, 1f, 0.5f); } }
        public static HSL Cyan { get { return new HSL(180f, 1f, 0.5f); } }
        public static HSL Azure { get { return new HSL(210f, 1f, 0.5f); } }
        public static HSL Blue { get { return new HSL(240f, 1f, 0.5f); } }
        public static HSL Violet { get { return new HSL(270f, 1f, 0.5f); } }
        public static HSL Magenta { get { return new HSL(300f, 1f, 0.5f); } }
        public static HSL Rose { get { return new HSL(330f, 1f, 0.5f); } }

        public HSL Lighten(float amount) { return new HSL(H, S, L + amount, A); }
        public HSL Saturate(float amount) { return new HSL(H, S + amount, L, A); }
        public HSL Fade(float amount) { return new HSL(H, S, L, A + amount); }
        public HSL Spin(float degrees) { return new HSL(H + degrees, S, L, A); }
        public HSL Lerp(IColor other, float amount) { return Lerp(this, other.ToHSL(), amount); }
        public HSL Average(IColor other) { return Lerp(other, 0.5f); }

        public static HSL Lerp(HSL a, HSL b, float amount)
        {
            float dh = b.H - a.H;
            if (dh > 180f) dh -= 360f;
            if (dh < -180f) dh += 360f;
            return new HSL(a.H + dh * amount, a.S + (b.S - a.S) * amount, a.L + (b.L - a.L) * amount, a.A + (b.A - a.A) * amount);
        }

        public HSL ToHSL() { return new HSL(H, S, L, A); }

        public RGB ToRGB()
        {
            float c = (1f - Math.Abs(2f * L - 1f)) * S;
            float hp = H / 60f;
            float x = c * (1f - Math.Abs(hp % 2f - 1f));
            float r = 0f, g = 0f, b = 0f;
            if (hp < 1f) { r = c; g = x; }
            else if (hp < 2f) { r = x; g = c; }
            else if (hp < 3f) { g = c; b = x; }
            else if (hp < 4f) { g = x; b = c; }
            else if (hp < 5f) { r = x; b = c; }
            else { r = c; b = x; }
            float m = L - c / 2f;
            return new RGB(r + m, g + m, b + m, A);
        }

        public Color ToXNA() { return ToRGB().ToXNA(); }

        public static implicit operator Color(HSL c) { return c.ToXNA(); }

        IColor IColor.Lighten(float amount) { return Lighten(amount); }
        IColor IColor.Saturate(float amount) { return Saturate(amount); }
        IColor IColor.Fade(float amount) { return Fade(amount); }
        IColor IColor.Spin(float degrees) { return Spin(degrees); }
        IColor IColor.Lerp(IColor other, float amount) { return Lerp(other, amount); }
        IColor IColor.Average(IColor other) { return Average(other); }

        public override string ToString()
        {
            return string.Format("{{H:{0} S:{1} L:{2} A:{3}}}", H, S, L, A);
        }

        internal static float Clamp(float v) { return v < 0f ? 0f : (v > 1f ? 1f : v); }

        internal static float Wrap(float degrees)
        {
            degrees %= 360f;
            return degrees < 0f ? degrees + 360f : degrees;
        }
    }

    /// <summary>Red, green, blue and alpha (0..1).</summary>
    public class RGB : IColor
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public RGB() : this(0f, 0f, 0f, 1f) { }

        public RGB(float r, float g, float b) : this(r, g, b, 1f) { }

        public RGB(float r, float g, float b, float a)
        {
            R = HSL.Clamp(r);
            G = HSL.Clamp(g);
            B = HSL.Clamp(b);
            A = HSL.Clamp(a);
        }

        public RGB(Color c) : this(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f) { }

        public Color ToXNA() { return new Color(R, G, B, A); }

        public RGB ToRGB() { return new RGB(R, G, B, A); }

        public HSL ToHSL()
        {
            float max = Math.Max(R, Math.Max(G, B));
            float min = Math.Min(R, Math.Min(G, B));
            float l = (max + min) / 2f;
            float d = max - min;
            if (d == 0f)
            {
                return new HSL(0f, 0f, l, A);
            }
            float s = d / (1f - Math.Abs(2f * l - 1f));
            float h;
            if (max == R) h = 60f * (((G - B) / d) % 6f);
            else if (max == G) h = 60f * ((B - R) / d + 2f);
            else h = 60f * ((R - G) / d + 4f);
            return new HSL(h, s, l, A);
        }

        public RGB Lighten(float amount) { return ToHSL().Lighten(amount).ToRGB(); }
        public RGB Saturate(float amount) { return ToHSL().Saturate(amount).ToRGB(); }
        public RGB Fade(float amount) { return new RGB(R, G, B, A + amount); }
        public RGB Spin(float degrees) { return ToHSL().Spin(degrees).ToRGB(); }
        public RGB Lerp(IColor other, float amount) { return ToHSL().Lerp(other, amount).ToRGB(); }
        public RGB Average(IColor other) { return Lerp(other, 0.5f); }

        public static implicit operator Color(RGB c) { return c.ToXNA(); }

        IColor IColor.Lighten(float amount) { return Lighten(amount); }
        IColor IColor.Saturate(float amount) { return Saturate(amount); }
        IColor IColor.Fade(float amount) { return Fade(amount); }
        IColor IColor.Spin(float degrees) { return Spin(degrees); }
        IColor IColor.Lerp(IColor other, float amount) { return Lerp(other, amount); }
        IColor IColor.Average(IColor other) { return Average(other); }

        public override string ToString()
        {
            return string.Format("{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
        }
    }

    /// <summary>Helpers and extension methods for XNA's Color.</summary>
    public static class ColorHelp
    {
        public static RGB ToRGB(this Color c) { return new RGB(c); }

        public static HSL ToHSL(this Color c) { return new RGB(c).ToHSL(); }

        public static HSL Lighten(this Color c, float amount) { return c.ToHSL().Lighten(amount); }

        public static HSL Saturate(this Color c, float amount) { return c.ToHSL().Saturate(amount); }

        public static HSL Fade(this Color c, float amount) { return c.ToHSL().Fade(amount); }

        /// <summary>The HSL lightness (0..1).</summary>
        public static float Lightness(this Color c) { return c.ToHSL().L; }

        /// <summary>Adds amount (-1..1) to each of red, green and blue.</summary>
        public static Color Add(this Color c, float amount) { return Add(c, amount, amount, amount); }

        public static Color Add(this Color c, float red, float green, float blue)
        {
            return new Color(c.R / 255f + red, c.G / 255f + green, c.B / 255f + blue, c.A / 255f);
        }

        public static Color AddGreen(this Color c, float amount) { return Add(c, 0f, amount, 0f); }

        /// <summary>The channel-wise mean of two colours (alpha included).</summary>
        public static Color Average(this Color a, Color b)
        {
            return new Color((a.R + b.R) / 2, (a.G + b.G) / 2, (a.B + b.B) / 2, (a.A + b.A) / 2);
        }

        /// <summary>The opposite colour, alpha kept.</summary>
        public static Color Invert(Color c) { return new Color(255 - c.R, 255 - c.G, 255 - c.B, c.A); }

        public static HSL Lerp(HSL a, HSL b, float amount) { return HSL.Lerp(a, b, amount); }

        public static T Lerp<T>(T a, T b, float amount) where T : IColor { return (T)a.Lerp(b, amount); }

        /// <summary>A byte channel as 0..1.</summary>
        public static float ToFloat(this byte value) { return value / 255f; }
    }
}
