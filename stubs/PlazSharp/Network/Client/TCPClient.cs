// Stand-in for PlazSharp's TCPClient (PlazSharp.Network.Client): a real TCP connection.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using PlazSharp.Network.Helpers;
using PlazSharp.Network.Server;

namespace PlazSharp.Network.Client
{
    /// <summary>
    /// Connects to a TCPServer. StartClient connects, sends the login message (Username,
    /// Password) and then raises MessageReceived for each message on its own reading thread.
    /// If the server can't be reached, StartClient returns with Connected false.
    /// </summary>
    public class TCPClient : IDisposable
    {
        private readonly object sendLock = new object();
        private TcpClient client;
        private NetworkStream stream;
        private volatile bool connected;

        public TCPClient(string remoteHost, int remotePort, TCPClientSettings settings)
        {
            RemoteHost = remoteHost;
            RemotePort = remotePort;
        }

        public string RemoteHost { get; private set; }
        public int RemotePort { get; private set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool Connected { get { return connected; } }

        public event ClientMessageReceived MessageReceived;

        public void StartClient()
        {
            client = new TcpClient();
            try
            {
                client.Connect(RemoteHost, RemotePort);
            }
            catch (SocketException)
            {
                client.Close();
                return;
            }
            stream = client.GetStream();
            connected = true;
            SendData(NetPack.Pack2(Username, Password));
            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "TCPClient receive" };
            thread.Start();
        }

        private void ReceiveLoop()
        {
            while (connected)
            {
                byte[] message;
                try
                {
                    message = Framing.ReadFrame(stream);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    message = null;
                }
                if (message == null)
                {
                    Close();
                    return;
                }
                MessageReceived?.Invoke(message, 0, message.Length);
            }
        }

        /// <summary>Sends one message; does nothing once the connection is closed.</summary>
        public void SendData(byte[] data)
        {
            lock (sendLock)
            {
                if (!connected)
                    return;
                try
                {
                    Framing.WriteFrame(stream, data);
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    Close();
                }
            }
        }

        public void Close()
        {
            connected = false;
            if (client != null)
                client.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
