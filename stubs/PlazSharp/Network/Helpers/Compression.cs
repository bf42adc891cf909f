// Stand-in for PlazSharp's Compression helper (PlazSharp.Network.Helpers): real GZip.
using System;
using System.IO;
using System.IO.Compression;

namespace PlazSharp.Network.Helpers
{
    public static class Compression
    {
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
                {
                    gzip.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }

        /// <summary>A new array holding data[offset .. offset+count).</summary>
        public static byte[] ExtractRange(byte[] data, int offset, int count)
        {
            var range = new byte[count];
            Buffer.BlockCopy(data, offset, range, 0, count);
            return range;
        }
    }
}
