// Stand-in for PlazSharp's UDPClient (PlazSharp.Network.Client): a real UDP socket.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PlazSharp.Network.Helpers;
using PlazSharp.Network.Server;

namespace PlazSharp.Network.Client
{
    /// <summary>
    /// Talks to a UDPServer. SendLoginMessage sends Username and Password (the server makes a
    /// connection from it); SendData sends a message, compressed when longer than
    /// UDPClient_CompressThreshold. Each datagram received raises MessageReceived on the
    /// receiving thread.
    /// </summary>
    public class UDPClient : IDisposable
    {
        private readonly string remoteHost;
        private readonly int remotePort;
        private readonly UDPClientSettings settings;
        private UdpClient socket;
        private volatile bool disposed;

        public UDPClient(string remoteHost, int remotePort, UDPClientSettings settings)
        {
            this.remoteHost = remoteHost;
            this.remotePort = remotePort;
            this.settings = settings;
        }

        public string Username { get; set; }
        public string Password { get; set; }

        public event ClientMessageReceived MessageReceived;

        public void StartClient()
        {
            socket = new UdpClient();
            socket.Connect(remoteHost, remotePort);
            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "UDPClient receive" };
            thread.Start(socket);
        }

        private void ReceiveLoop(object state)
        {
            var receiving = (UdpClient)state;
            while (!disposed)
            {
                IPEndPoint from = null;
                byte[] datagram;
                try
                {
                    datagram = receiving.Receive(ref from);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    // The server's port was not open yet (a refused earlier send); keep listening.
                    continue;
                }
                if (datagram.Length == 0 || datagram[0] == Framing.UdpLogin)
                    continue;
                byte[] message = Framing.ReadDatagram(datagram);
                MessageReceived?.Invoke(message, 0, message.Length);
            }
        }

        public void SendLoginMessage()
        {
            Send(Framing.MakeDatagram(Framing.UdpLogin, NetPack.Pack2(Username, Password)));
        }

        public void SendData(byte[] data)
        {
            Send(Framing.MakeDatagram(data, settings.UDPClient_CompressThreshold));
        }

        private void Send(byte[] datagram)
        {
            if (socket == null || disposed)
                return;
            try
            {
                socket.Send(datagram, datagram.Length);
            }
            catch (SocketException)
            {
                // The datagram could not go out: UDP gives no guarantee of delivery anyway.
            }
        }

        public void Dispose()
        {
            disposed = true;
            if (socket != null)
                socket.Close();
        }
    }
}
