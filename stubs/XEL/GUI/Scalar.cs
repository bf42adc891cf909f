// Stand-in for XEL's GUI measures (Scalar, Scalar2, Scalar4, ScalarRectangle): a length is a share of
// the parent's length plus a pixel offset, resolved against the parent for real.
using System;
using System.Globalization;
using Microsoft.Xna.Framework;

namespace XEL.GUI
{
    /// <summary>A length: Percent of the parent's length (1 = 100%) plus Offset pixels.</summary>
    public struct Scalar
    {
        public Scalar(float percent, float offset) { Percent = percent; Offset = offset; }
        public Scalar(float offset) : this(0, offset) { }

        public float Percent { get; set; }
        public float Offset { get; set; }

        public static Scalar Zero { get { return new Scalar(0, 0); } }
        public static Scalar _10 { get { return Pct(0.10f); } }
        public static Scalar _20 { get { return Pct(0.20f); } }
        public static Scalar _25 { get { return Pct(0.25f); } }
        public static Scalar _50 { get { return Pct(0.50f); } }
        public static Scalar _75 { get { return Pct(0.75f); } }
        public static Scalar _100 { get { return Pct(1f); } }

        public static Scalar Pct(float percent) { return new Scalar(percent, 0); }

        /// <summary>Resolves against the parent's length.</summary>
        public float ToFloat(float parent) { return Percent * parent + Offset; }

        /// <summary>
        /// Reads "50%" (a share), "10px" or "0.5 raw" (pixels / a plain amount) and a bare number
        /// (a factor: Percent), joined by + or spaces, e.g. "50% + 10px". Text after a "/" is a
        /// comment ("0.50 raw / upgrade").
        /// </summary>
        public static Scalar Parse(string text)
        {
            Scalar result = Zero;
            int slash = text.IndexOf('/');
            if (slash >= 0) text = text.Substring(0, slash);
            string[] parts = text.Replace("+", " + ").Replace("-", " -").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i].Trim().ToLowerInvariant();
                if (p == "+" || p == "raw" || p == "px") continue;
                bool offset = p.EndsWith("px") || (i + 1 < parts.Length && (parts[i + 1].ToLowerInvariant() == "raw" || parts[i + 1].ToLowerInvariant() == "px"));
                if (p.EndsWith("%"))
                    result.Percent += float.Parse(p.TrimEnd('%'), CultureInfo.InvariantCulture) / 100f;
                else if (offset)
                    result.Offset += float.Parse(p.Replace("px", ""), CultureInfo.InvariantCulture);
                else
                    result.Percent += float.Parse(p, CultureInfo.InvariantCulture);
            }
            return result;
        }

        public static implicit operator Scalar(float offset) { return new Scalar(0, offset); }
        public static implicit operator Scalar(int offset) { return new Scalar(0, offset); }
        /// <summary>
        /// The pixel part; resolved lengths (DisplayRectangle) are pixels only. A length has no product
        /// of its own: `length * n` multiplies this pixel part (the main menu's panel is as wide as its
        /// 250 px buttons, not 30% of the screen more).
        /// </summary>
        public static implicit operator float(Scalar s) { return s.Offset; }

        public static Scalar operator +(Scalar a, Scalar b) { return new Scalar(a.Percent + b.Percent, a.Offset + b.Offset); }
        public static Scalar operator -(Scalar a, Scalar b) { return new Scalar(a.Percent - b.Percent, a.Offset - b.Offset); }
        public static Scalar operator -(Scalar a) { return new Scalar(-a.Percent, -a.Offset); }
        public static Scalar operator /(Scalar a, float f) { return new Scalar(a.Percent / f, a.Offset / f); }
        public static bool operator ==(Scalar a, Scalar b) { return a.Percent == b.Percent && a.Offset == b.Offset; }
        public static bool operator !=(Scalar a, Scalar b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Scalar && (Scalar)obj == this; }
        public override int GetHashCode() { return Percent.GetHashCode() ^ Offset.GetHashCode(); }
        public override string ToString()
        {
            return (Percent * 100).ToString(CultureInfo.InvariantCulture) + "% + " + Offset.ToString(CultureInfo.InvariantCulture) + "px";
        }
    }

    /// <summary>A pair of lengths (a location or a size).</summary>
    public struct Scalar2
    {
        public Scalar X;
        public Scalar Y;

        public Scalar2(Scalar x, Scalar y) { X = x; Y = y; }
        public Scalar2(Scalar both) : this(both, both) { }
        public Scalar2(float xPercent, float xOffset, Scalar y) : this(new Scalar(xPercent, xOffset), y) { }
        public Scalar2(float xPercent, float xOffset, float yPercent, float yOffset)
            : this(new Scalar(xPercent, xOffset), new Scalar(yPercent, yOffset)) { }

        public static Scalar2 Zero { get { return new Scalar2(0, 0); } }

        public Vector2 ToVector2() { return new Vector2(X.Offset, Y.Offset); }

        /// <summary>Resolves the shares against a size, giving pixels only.</summary>
        public Scalar2 ToOffset(Scalar2 size)
        {
            return new Scalar2(X.ToFloat(size.X.Offset), Y.ToFloat(size.Y.Offset));
        }

        public static Scalar2 SmoothStep(Scalar2 a, Scalar2 b, float amount)
        {
            return new Scalar2(
                new Scalar(MathHelper.SmoothStep(a.X.Percent, b.X.Percent, amount), MathHelper.SmoothStep(a.X.Offset, b.X.Offset, amount)),
                new Scalar(MathHelper.SmoothStep(a.Y.Percent, b.Y.Percent, amount), MathHelper.SmoothStep(a.Y.Offset, b.Y.Offset, amount)));
        }

        public static implicit operator Scalar2(Scalar both) { return new Scalar2(both, both); }
        public static implicit operator Scalar2(float both) { return new Scalar2(both, both); }
        public static implicit operator Scalar2(Vector2 v) { return new Scalar2(v.X, v.Y); }

        public static Scalar2 operator +(Scalar2 a, Scalar2 b) { return new Scalar2(a.X + b.X, a.Y + b.Y); }
        public static Scalar2 operator -(Scalar2 a, Scalar2 b) { return new Scalar2(a.X - b.X, a.Y - b.Y); }
        public static Scalar2 operator /(Scalar2 a, float f) { return new Scalar2(a.X / f, a.Y / f); }
        public static bool operator ==(Scalar2 a, Scalar2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Scalar2 a, Scalar2 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Scalar2 && (Scalar2)obj == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ (Y.GetHashCode() * 31); }
        public override string ToString() { return "(" + X + ", " + Y + ")"; }
    }

    /// <summary>Four lengths around a box (padding, margin).</summary>
    public struct Scalar4
    {
        public Scalar Top, Right, Bottom, Left;

        public Scalar4(Scalar all) { Top = Right = Bottom = Left = all; }
        public Scalar4(Scalar top, Scalar right, Scalar bottom, Scalar left) { Top = top; Right = right; Bottom = bottom; Left = left; }

        public static Scalar4 Zero { get { return new Scalar4(0); } }

        public static implicit operator Scalar4(float all) { return new Scalar4(all); }
    }

    /// <summary>A rectangle of lengths; a control's DisplayRectangle holds pixels only.</summary>
    public struct ScalarRectangle
    {
        public Scalar X, Y, Width, Height;

        public ScalarRectangle(Scalar x, Scalar y, Scalar width, Scalar height) { X = x; Y = y; Width = width; Height = height; }

        public Scalar Right { get { return X + Width; } }
        public Scalar Bottom { get { return Y + Height; } }
        public Scalar2 TopRight { get { return new Scalar2(Right, Y); } }
        public Scalar2 BottomLeft { get { return new Scalar2(X, Bottom); } }

        public bool Contains(float x, float y)
        {
            return x >= X.Offset && y >= Y.Offset && x < X.Offset + Width.Offset && y < Y.Offset + Height.Offset;
        }

        public static explicit operator Rectangle(ScalarRectangle r)
        {
            return new Rectangle((int)r.X.Offset, (int)r.Y.Offset, (int)r.Width.Offset, (int)r.Height.Offset);
        }
    }

    /// <summary>Pixel lengths from numbers: 30.Px().</summary>
    public static class ScalarExtensions
    {
        public static Scalar Px(this int pixels) { return new Scalar(0, pixels); }
    }
}
