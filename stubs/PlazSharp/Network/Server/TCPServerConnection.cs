// Stand-in for PlazSharp's TCPServerConnection (PlazSharp.Network.Server): one accepted TCP client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace PlazSharp.Network.Server
{
    /// <summary>
    /// A client accepted by a TCPServer. Outgoing messages go through a queue that is written
    /// out at once; SendDataJumpQueue puts a message in front of any still waiting.
    /// </summary>
    public class TCPServerConnection : IServerConnection
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly LinkedList<byte[]> queue = new LinkedList<byte[]>();
        private readonly object sendLock = new object();
        private volatile bool connected = true;

        internal TCPServerConnection(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
            IP = ((IPEndPoint)client.Client.RemoteEndPoint).Address;
        }

        public IPAddress IP { get; private set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public object Tag1 { get; set; }
        public object Tag2 { get; set; }
        public object Tag3 { get; set; }

        /// <summary>False once either side has closed the connection.</summary>
        public bool Connected { get { return connected; } }

        public void SendData(byte[] data, bool disconnect)
        {
            Send(data, disconnect, false);
        }

        public void SendDataJumpQueue(byte[] data, bool disconnect)
        {
            Send(data, disconnect, true);
        }

        public void Close()
        {
            connected = false;
            client.Close();
        }

        private void Send(byte[] data, bool disconnect, bool jumpQueue)
        {
            lock (queue)
            {
                if (jumpQueue)
                    queue.AddFirst(data);
                else
                    queue.AddLast(data);
            }
            lock (sendLock)
            {
                byte[] next;
                while ((next = Dequeue()) != null)
                {
                    if (!connected)
                        continue;
                    try
                    {
                        Framing.WriteFrame(stream, next);
                    }
                    catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                    {
                        connected = false;
                    }
                }
            }
            if (disconnect)
                Close();
        }

        private byte[] Dequeue()
        {
            lock (queue)
            {
                if (queue.Count == 0)
                    return null;
                byte[] first = queue.First.Value;
                queue.RemoveFirst();
                return first;
            }
        }

        /// <summary>Reads the login message (user name, password) the client sends first.</summary>
        internal bool ReadLogin()
        {
            byte[] login = ReadMessage();
            if (login == null)
                return false;
            string[] fields = NetPack.Unpack2(login, 0, login.Length);
            Username = fields.Length > 0 ? fields[0] : string.Empty;
            Password = fields.Length > 1 ? fields[1] : string.Empty;
            return true;
        }

        /// <summary>The next message from the client, or null once the connection is closed.</summary>
        internal byte[] ReadMessage()
        {
            try
            {
                byte[] message = Framing.ReadFrame(stream);
                if (message == null)
                    Close();
                return message;
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
                Close();
                return null;
            }
        }
    }
}
