// Stand-in for PlazSharp's UDPServer (PlazSharp.Network.Server): a real UDP socket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PlazSharp.Network.Server
{
    /// <summary>
    /// Receives datagrams on Server_IPAddress:Port. A login datagram (user name, password, see
    /// UDPClient.SendLoginMessage) from a new address makes a connection; if AllowConnection (when
    /// set) accepts the login, it gets the next key (1, 2, 3 ...) and ClientConnected is raised.
    /// With UDPServer_RaiseConnectAlways a login from a known address, if allowed, updates its
    /// user name and password and raises ClientConnected again; otherwise it is ignored.
    /// Message datagrams from active connections raise MessageReceived on the receiving thread;
    /// others are dropped. Messages longer than UDPServer_CompressThreshold are sent compressed.
    /// </summary>
    public class UDPServer : IDisposable
    {
        private readonly UDPServerSettings settings;
        private readonly Dictionary<long, UDPServerConnection> clients = new Dictionary<long, UDPServerConnection>();
        private long nextKey = 1;
        private UdpClient socket;
        private volatile bool disposed;

        public UDPServer(int port, UDPServerSettings settings, bool startNow)
        {
            Port = port;
            this.settings = settings;
            if (startNow)
                StartServer();
        }

        /// <summary>The listening port; after StartServer the port really bound (useful when 0 was given).</summary>
        public int Port { get; private set; }

        /// <summary>Decides whether a new login is accepted; null accepts all.</summary>
        public Func<UDPServerConnection, bool> AllowConnection { get; set; }

        public event Action<IServerConnection> ClientConnected;
        public event Action<IServerConnection, byte[], int, int> MessageReceived;

        public void StartServer()
        {
            socket = new UdpClient(new IPEndPoint(settings.Server_IPAddress, Port));
            Port = ((IPEndPoint)socket.Client.LocalEndPoint).Port;
            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "UDPServer receive" };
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
                    // A reset from an earlier send to a closed port; the socket is still usable.
                    continue;
                }
                if (datagram.Length == 0)
                    continue;
                if (datagram[0] == Framing.UdpLogin)
                    ReceiveLogin(from, datagram);
                else
                    ReceiveMessage(from, datagram);
            }
        }

        private void ReceiveLogin(IPEndPoint from, byte[] datagram)
        {
            string[] fields = NetPack.Unpack2(datagram, 1, datagram.Length - 1);
            string username = fields.Length > 0 ? fields[0] : string.Empty;
            string password = fields.Length > 1 ? fields[1] : string.Empty;

            UDPServerConnection conn = Find(from);
            if (conn != null && !settings.UDPServer_RaiseConnectAlways)
                return;
            var login = new UDPServerConnection(this, from, username, password);
            if (AllowConnection != null && !AllowConnection(login))
                return;
            if (conn == null)
            {
                conn = login;
                lock (clients)
                {
                    clients.Add(nextKey++, conn);
                }
            }
            else
            {
                conn.Username = username;
                conn.Password = password;
            }
            ClientConnected?.Invoke(conn);
        }

        private void ReceiveMessage(IPEndPoint from, byte[] datagram)
        {
            UDPServerConnection conn = Find(from);
            if (conn == null)
                return;
            byte[] message = Framing.ReadDatagram(datagram);
            MessageReceived?.Invoke(conn, message, 0, message.Length);
        }

        /// <summary>The active connection of this address and port, or null.</summary>
        private UDPServerConnection Find(IPEndPoint from)
        {
            lock (clients)
            {
                return clients.Values.FirstOrDefault(c => c.IsActive() && c.EndPoint.Equals(from));
            }
        }

        internal void Send(IPEndPoint to, byte[] message)
        {
            if (socket == null || disposed)
                return;
            byte[] datagram = Framing.MakeDatagram(message, settings.UDPServer_CompressThreshold);
            try
            {
                socket.Send(datagram, datagram.Length, to);
            }
            catch (SocketException)
            {
                // The datagram could not go out: UDP gives no guarantee of delivery anyway.
            }
        }

        public void Broadcast(byte[] data, bool disconnect)
        {
            foreach (var client in Snapshot())
            {
                if (client.Value.IsActive())
                    client.Value.SendData(data, disconnect);
            }
        }

        /// <summary>Sends to every active client but the excluded one.</summary>
        public void BroadcastExclude(IServerConnection excluded, byte[] data, bool disconnect)
        {
            foreach (var client in Snapshot())
            {
                if (client.Value != excluded && client.Value.IsActive())
                    client.Value.SendData(data, disconnect);
            }
        }

        /// <summary>Runs the action on each client in the list (a copy, so the action may send or close).</summary>
        public void ForEachClient(Action<KeyValuePair<long, UDPServerConnection>> action)
        {
            foreach (var client in Snapshot())
                action(client);
        }

        /// <summary>Runs the test on each client and removes those for which it returns true.</summary>
        public void ForEachClientDelete(Func<KeyValuePair<long, UDPServerConnection>, bool> remove)
        {
            foreach (var client in Snapshot())
            {
                if (remove(client))
                {
                    lock (clients)
                    {
                        clients.Remove(client.Key);
                    }
                }
            }
        }

        /// <summary>Clients not closed.</summary>
        public int GetActiveClientCount()
        {
            return Snapshot().Count(c => c.Value.IsActive());
        }

        /// <summary>Clients in the list, closed or not.</summary>
        public int GetClientCount()
        {
            lock (clients)
            {
                return clients.Count;
            }
        }

        /// <summary>Closes the socket and forgets every client.</summary>
        public void Dispose()
        {
            disposed = true;
            if (socket != null)
            {
                socket.Close();
            }
            foreach (var client in Snapshot())
                client.Value.Close();
            lock (clients)
            {
                clients.Clear();
            }
        }

        private List<KeyValuePair<long, UDPServerConnection>> Snapshot()
        {
            lock (clients)
            {
                return clients.ToList();
            }
        }
    }
}
