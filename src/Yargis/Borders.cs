/*
 * Describes an integer axis-aligned rectangle by its four edge coordinates, keeping Right ≥ Left
 * and Top ≥ Bottom through the static Verify that every constructor, property setter and the
 * scaling operator goes through. The size-based constructor and the Width and Height setters
 * centre the rectangle on the origin. The hit tests and RandomLocation read the edges to test or
 * produce points in the plane.
 */
using System;

using Microsoft.Xna.Framework;
using XEL;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Yargis
{
    [JsonNoToString]
    public struct Borders
    {
        /// <summary>
        /// The four public fields are the serialized state, because the matching properties are
        /// excluded from XML and data-contract serialization. Assigning a field directly skips
        /// validation, so call Verify() afterwards.
        /// </summary>
        public int right;
        public int left;
        public int top;
        public int bottom;

        public Borders(Borders toCopy)
            : this(toCopy.right, toCopy.left, toCopy.top, toCopy.bottom)
        {
        }

        public Borders(int _right, int _left, int _top, int _bottom)
        {
            right = _right;
            left = _left;
            top = _top;
            bottom = _bottom;
            Verify();
        }

        /// <summary>
        /// Halves each size with integer division before mirroring it about zero, so an odd size
        /// loses one unit: width 5 gives right 2, left -2 and Width 4.
        /// </summary>
        public Borders(int _width, int _height)
        {
            _width /= 2;
            _height /= 2;
            right = _width;
            left = -_width;
            top = _height;
            bottom = -_height;
            Verify();
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public int Right
        {
            get { return right; }
            set
            {
                // Validates the candidate with the other three current edges before storing it, so
                // a rejected value throws and leaves the struct unchanged.
                Verify(value, left, top, bottom);
                right = value;
            }
        }

        [IgnoreDataMember]
        [XmlIgnore]
        public int Left
        {
            get { return left; }
            set
            {
                Verify(right, value, top, bottom);
                left = value;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public int Top
        {
            get { return top; }
            set
            {
                Verify(right, left, value, bottom);
                top = value;
            }
        }

        [XmlIgnore]
        [IgnoreDataMember]
        public int Bottom
        {
            get { return bottom; }
            set
            {
                Verify(right, left, top, value);
                bottom = value;
            }
        }

        [IgnoreDataMember]
        [Browsable(false)]
        [XmlIgnore]
        public Vector2 Size { get { return new Vector2(Width, Height); } }

        [IgnoreDataMember]
        [Browsable(false)]
        [XmlIgnore]
        public int Width
        {
            get { return Right - Left; }
            set
            {
                // Re-centres horizontally on zero rather than keeping the current left edge: Width
                // = 10 gives left -5 and right 5, and a negative value makes right < left and
                // throws.
                var half = value / 2;
                Verify(half, -half, top, bottom);
                right = half;
                left = -half;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        [IgnoreDataMember]
        public int Height
        {
            get { return Top - Bottom; }
            set
            {
                var half = value / 2;
                Verify(right, left, half, -half);
                top = half;
                bottom = -half;
            }
        }

        public void Verify()
        {
            Verify(right, left, top, bottom);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when a pair of opposite edges is inverted; equal
        /// edges, and so a zero-size rectangle, pass.
        /// </summary>
        public static void Verify(int right, int left, int top, int bottom)
        {
            if (bottom > top)
                throw new ArgumentOutOfRangeException("bottom>top");
            if (top < bottom)
                throw new ArgumentOutOfRangeException("top<bottom");
            if (left > right)
                throw new ArgumentOutOfRangeException("left>right");
            if (right < left)
                throw new ArgumentOutOfRangeException("right<left");
        }

        public bool InsideRange(float x, float y)
        {
            // Comparisons are strict, so a point lying exactly on an edge counts as outside.
            return x > Left && x < Right && y < Top && y > Bottom;
        }

        public bool InsideRange(float x, float y, float tolerance)
        {
            // Pushes every edge outward by tolerance: with Left -5 and tolerance 1, an x of -5.5
            // is inside. A negative tolerance shrinks the area instead.
            return x > Left - tolerance && x < Right + tolerance && y < Top + tolerance && y > Bottom - tolerance;
        }

        /// <summary>
        /// Only X and Y are tested; Z is ignored.
        /// </summary>
        public bool IsInside(Vector3 loc)
        {
            return loc.X > Left && loc.X < Right && loc.Y < Top && loc.Y > Bottom;
        }

        public Vector3 RandomLocation()
        {
            return Rand.Float2((float)Left, (float)Right, (float)Bottom, (float)Top).ToVector3();
        }

        public static Borders operator *(Borders b, float f)
        {
            // Scales each edge and truncates toward zero: (10, -10, 7, -7) times 0.5 gives (5, -5,
            // 3, -3). A negative factor swaps non-degenerate edges, so the constructor's Verify
            // throws.
            return new Borders((int)(b.right * f), (int)(b.left * f), (int)(b.top * f), (int)(b.bottom * f));
        }

        public override string ToString()
        {
            // Reports size only, so rectangles of equal size at different positions print alike.
            return Width + "x" + Height;
        }
    }
}
