/*
 * A write-only Stream that buffers written text and, on Flush, sends each non-blank line to a
 * server connection as a chat command. Write decodes the bytes and appends them to a
 * StringBuilder, and nothing is sent until Flush, which also empties the buffer.
 */
using System;
using System.Linq;
using System.Text;
using NLua;
using System.IO;
using PlazSharp.Network.Server;
using System.Net.Sockets;
using PlazSharp.Network;
using PlazSharp.Network.Helpers;
using Yargis.Network;
using PlazSharp.Network.Client;

namespace Yargis
{
    sealed class StringAsStream : Stream
    {
        private IServerConnection conn;

        StringBuilder sb;

        public StringAsStream(IServerConnection conn)
        {
            this.conn = conn;
            sb = new StringBuilder();
        }

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override long Length
        {
            get
            {
                // Length counts buffered characters, not bytes.
                return sb.Length;
            }
        }

        public override long Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Each call decodes only its own byte range, using the platform default encoding.
            string s = Encoding.Default.GetString(buffer, offset, count);
            sb.Append(s);
        }

        public override void Flush()
        {
            // Trimming the whole buffer, splitting on '\n' and trimming each line also removes
            // '\r'; for example, "a\r\n\r\nb" sends "a" and "b" as two chat messages and drops the
            // blank line between them.
            string s = sb.ToString().Trim();
            sb.Clear();
            foreach (string line in s.Split('\n'))
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    conn.SendData(NetPack.Pack2(Yargis.Network.Command.CHAT, line.Trim()), false);
                }
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            // StringBuilder.Length is an int, so larger values are rejected; a smaller value cuts
            // off buffered text, and a larger one pads the buffer with '\0' characters.
            if (value >= int.MaxValue)
            {
                throw new ArgumentException("value", "Capacity greater than int.MaxValue");
            }
            sb.Length = (int)value;
        }
    }
}
