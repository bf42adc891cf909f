// Stand-in for PlazSharp's NetPack message packing (PlazSharp.Network.Server).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PlazSharp.Network.Server
{
    /// <summary>
    /// Packs a list of values into one message and back into strings. The message is the value
    /// count, then each value as UTF-8 text with its byte length in front (Int32, little endian).
    /// Values are written as invariant text: enums as their number, null as the empty string, an
    /// INetworkPackable (a world frame) as its packed text, other objects (a level, game rules) as
    /// JSON, as the game reads them back.
    /// </summary>
    public static class NetPack
    {
        public static byte[] Pack2(params object[] values)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(values.Length);
                foreach (object value in values)
                {
                    byte[] text = Encoding.UTF8.GetBytes(ToText(value));
                    writer.Write(text.Length);
                    writer.Write(text);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static string[] Unpack2(byte[] buffer, int offset, int count)
        {
            using (var stream = new MemoryStream(buffer, offset, count))
            using (var reader = new BinaryReader(stream, Encoding.UTF8))
            {
                var values = new string[reader.ReadInt32()];
                for (int i = 0; i < values.Length; i++)
                {
                    int length = reader.ReadInt32();
                    values[i] = Encoding.UTF8.GetString(reader.ReadBytes(length));
                }
                return values;
            }
        }

        private static string ToText(object value)
        {
            if (value == null)
                return string.Empty;
            if (value is string)
                return (string)value;
            if (value is Enum)
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            if (value is float)
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is double)
                return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is IFormattable)
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            if (value is bool || value is char)
                return value.ToString();
            if (value is INetworkPackable)
                return ((INetworkPackable)value).ToNetworkPackedString();
            return PlazSharp.Serialization.JSON.Serialize(value, false);
        }
    }
}
