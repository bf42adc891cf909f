// Part of the PlazSharp stand-in: TCP message framing (length-prefixed) and UDP datagram kinds.
using System;
using System.IO;
using PlazSharp.Network.Helpers;

namespace PlazSharp.Network.Server
{
    /// <summary>
    /// TCP: each message is its byte length (Int32, little endian) followed by its bytes.
    /// UDP: each datagram is one kind byte followed by the message.
    /// </summary>
    internal static class Framing
    {
        public const byte UdpLogin = 0;
        public const byte UdpMessage = 1;
        public const byte UdpCompressedMessage = 2;

        public static void WriteFrame(Stream stream, byte[] data)
        {
            var frame = new byte[4 + data.Length];
            Array.Copy(BitConverter.GetBytes(data.Length), frame, 4);
            Buffer.BlockCopy(data, 0, frame, 4, data.Length);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>The next message, or null when the other side has closed the connection.</summary>
        public static byte[] ReadFrame(Stream stream)
        {
            byte[] header = ReadExactly(stream, 4);
            if (header == null)
                return null;
            return ReadExactly(stream, BitConverter.ToInt32(header, 0));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return data;
        }

        /// <summary>A UDP datagram for a message, compressed when longer than the threshold (if above 0).</summary>
        public static byte[] MakeDatagram(byte[] message, int compressThreshold)
        {
            byte kind = UdpMessage;
            if (compressThreshold > 0 && message.Length > compressThreshold)
            {
                message = Compression.Compress(message);
                kind = UdpCompressedMessage;
            }
            return MakeDatagram(kind, message);
        }

        public static byte[] MakeDatagram(byte kind, byte[] message)
        {
            var datagram = new byte[message.Length + 1];
            datagram[0] = kind;
            Buffer.BlockCopy(message, 0, datagram, 1, message.Length);
            return datagram;
        }

        /// <summary>The message carried by a data datagram, decompressed if it was compressed.</summary>
        public static byte[] ReadDatagram(byte[] datagram)
        {
            byte[] message = Compression.ExtractRange(datagram, 1, datagram.Length - 1);
            return datagram[0] == UdpCompressedMessage ? Compression.Decompress(message) : message;
        }
    }
}
