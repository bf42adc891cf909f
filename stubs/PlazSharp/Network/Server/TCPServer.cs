// Stand-in for PlazSharp's TCPServer (PlazSharp.Network.Server): a real TCP listener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PlazSharp.Network.Server
{
    /// <summary>
    /// Listens on Server_IPAddress:Port. Each client first sends a login message (user name and
    /// password, see TCPClient); then it is given a key (1, 2, 3 ...), kept in the client list and
    /// ClientConnected is raised; every later message raises MessageReceived on that client's
    /// own reading thread. A closed client stays in the list (Connected false) until the owner
    /// removes it with ForEachClientDelete.
    /// </summary>
    public class TCPServer : IDisposable
    {
        private readonly TCPServerSettings settings;
        private readonly Dictionary<long, TCPServerConnection> clients = new Dictionary<long, TCPServerConnection>();
        private long nextKey = 1;
        private TcpListener listener;

        public TCPServer(int port, TCPServerSettings settings, bool startNow)
        {
            Port = port;
            this.settings = settings;
            if (startNow)
                StartServer();
        }

        /// <summary>The listening port; after StartServer the port really bound (useful when 0 was given).</summary>
        public int Port { get; private set; }

        public event Action<IServerConnection> ClientConnected;
        public event Action<IServerConnection, byte[], int, int> MessageReceived;

        public void StartServer()
        {
            listener = new TcpListener(settings.Server_IPAddress, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var thread = new Thread(AcceptLoop) { IsBackground = true, Name = "TCPServer accept" };
            thread.Start(listener);
        }

        private void AcceptLoop(object state)
        {
            var listening = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listening.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                var conn = new TCPServerConnection(client);
                var thread = new Thread(ClientLoop) { IsBackground = true, Name = "TCPServer client" };
                thread.Start(conn);
            }
        }

        private void ClientLoop(object state)
        {
            var conn = (TCPServerConnection)state;
            if (!conn.ReadLogin())
                return;
            lock (clients)
            {
                clients.Add(nextKey++, conn);
            }
            ClientConnected?.Invoke(conn);

            byte[] message;
            while (conn.Connected && (message = conn.ReadMessage()) != null)
            {
                MessageReceived?.Invoke(conn, message, 0, message.Length);
            }
        }

        public void Broadcast(byte[] data, bool disconnect)
        {
            foreach (var client in Snapshot())
            {
                if (client.Value.Connected)
                    client.Value.SendData(data, disconnect);
            }
        }

        /// <summary>Runs the action on each client in the list (a copy, so the action may send or close).</summary>
        public void ForEachClient(Action<KeyValuePair<long, TCPServerConnection>> action)
        {
            foreach (var client in Snapshot())
                action(client);
        }

        /// <summary>Runs the test on each client and removes those for which it returns true.</summary>
        public void ForEachClientDelete(Func<KeyValuePair<long, TCPServerConnection>, bool> remove)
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

        public bool ContainsClient(TCPServerConnection conn)
        {
            lock (clients)
            {
                return conn != null && clients.ContainsValue(conn);
            }
        }

        public bool ContainsClientKey(long key)
        {
            lock (clients)
            {
                return clients.ContainsKey(key);
            }
        }

        /// <summary>The client with this key, or null.</summary>
        public TCPServerConnection GetClientByID(long key)
        {
            lock (clients)
            {
                TCPServerConnection conn;
                return clients.TryGetValue(key, out conn) ? conn : null;
            }
        }

        /// <summary>The key of this client, or -1 if it is not in the list.</summary>
        public long IndexOfClient(IServerConnection conn)
        {
            foreach (var client in Snapshot())
            {
                if (client.Value == conn)
                    return client.Key;
            }
            return -1;
        }

        /// <summary>The key of the first client with this user name, or -1.</summary>
        public long IndexOfClientByName(string username, StringComparison comparison)
        {
            foreach (var client in Snapshot())
            {
                if (string.Equals(client.Value.Username, username, comparison))
                    return client.Key;
            }
            return -1;
        }

        /// <summary>The first client with this user name, or null.</summary>
        public TCPServerConnection ClientByName(string username, StringComparison comparison)
        {
            long key = IndexOfClientByName(username, comparison);
            return key < 0 ? null : GetClientByID(key);
        }

        /// <summary>Clients still connected.</summary>
        public int GetActiveClientCount()
        {
            return Snapshot().Count(c => c.Value.Connected);
        }

        /// <summary>Clients in the list, connected or not.</summary>
        public int GetClientCount()
        {
            lock (clients)
            {
                return clients.Count;
            }
        }

        /// <summary>Stops listening and closes every client.</summary>
        public void Dispose()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            foreach (var client in Snapshot())
                client.Value.Close();
            lock (clients)
            {
                clients.Clear();
            }
        }

        private List<KeyValuePair<long, TCPServerConnection>> Snapshot()
        {
            lock (clients)
            {
                return clients.ToList();
            }
        }
    }
}
