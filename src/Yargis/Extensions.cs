// The game's own small helpers called as Extensions.X(...) or as extension methods from files that import only System and Yargis.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;

namespace Yargis
{
    public static class Extensions
    {
        /// <summary>
        /// Copies from other the parts named by the linear and radial rate types: Constant the
        /// location, Speed the velocity, Radial_Deg the orientation and rotation speed.
        /// </summary>
        public static void CopyFrom(this XEL.Info3D info, XEL.Info3D other, RateType linear, RateType radial)
        {
            var parts = linear | radial;
            if ((parts & RateType.Constant) != 0)
                info.location = other.location;
            if ((parts & RateType.Speed) != 0)
                info.velocity = other.velocity;
            if ((parts & RateType.Radial_Deg) != 0)
            {
                info.orientation = other.orientation;
                info.rotationSpeed = other.rotationSpeed;
            }
        }

        /// <summary>
        /// The 2D quadrant (X, Y) in which 'to' lies seen from 'from': 1 = +X+Y, 2 = -X+Y,
        /// 3 = -X-Y, 4 = +X-Y. A point on an axis counts to the positive side.
        /// </summary>
        public static int GetRelative2DQuadrant(Vector3 from, Vector3 to)
        {
            bool right = to.X >= from.X;
            bool up = to.Y >= from.Y;
            if (up)
                return right ? 1 : 2;
            return right ? 4 : 3;
        }

        /// <summary>
        /// True when both quadrants are set (not 0) and lie diagonally opposite each other.
        /// </summary>
        public static bool IsOpposite2DQuadrant(int a, int b)
        {
            return a != 0 && b != 0 && Math.Abs(a - b) == 2;
        }

        public static bool HasNaN(this Vector3 v)
        {
            return float.IsNaN(v.X) || float.IsNaN(v.Y) || float.IsNaN(v.Z);
        }

        public static bool HasNaN(Vector4 v)
        {
            return float.IsNaN(v.X) || float.IsNaN(v.Y) || float.IsNaN(v.Z) || float.IsNaN(v.W);
        }

        /// <summary>SHA1 of the rest of the stream, as lower-case hex.</summary>
        public static string SHA1(this Stream stream)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return ToHex(sha.ComputeHash(stream));
        }

        /// <summary>SHA1 of the text's UTF-8 bytes, as lower-case hex (the same as the stream of those bytes).</summary>
        public static string SHA1(this string text)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string ToHex(byte[] hash)
        {
            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>The file's last write time in UTC, or DateTime.MinValue when it is missing or can't be read.</summary>
        public static DateTime GetSafeLastWriteTimeUtc(this FileInfo info)
        {
            try
            {
                info.Refresh();
                return info.Exists ? info.LastWriteTimeUtc : DateTime.MinValue;
            }
            catch (IOException) { return DateTime.MinValue; }
            catch (UnauthorizedAccessException) { return DateTime.MinValue; }
        }

        /// <summary>Index of this very object in the list (not an equal one), or -1.</summary>
        public static int IndexOfByReference<T>(this List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
                if (ReferenceEquals(list[i], item))
                    return i;
            return -1;
        }

        /// <summary>Moves the entry at index to the end of the list and returns its new index.</summary>
        public static int ShuffleToEnd<T>(this List<T> list, int index)
        {
            T item = list[index];
            list.RemoveAt(index);
            list.Add(item);
            return list.Count - 1;
        }

        public static bool ContainsIgnoreCase(this string text, string value)
        {
            return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
