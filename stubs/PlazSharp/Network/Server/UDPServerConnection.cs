// Stand-in for PlazSharp's UDPServerConnection (PlazSharp.Network.Server): one UDP client endpoint.
using System.Net;

namespace PlazSharp.Network.Server
{
    /// <summary>
    /// A client of a UDPServer, known by the address and port its datagrams come from. It is
    /// active from its login until Close.
    /// </summary>
    public class UDPServerConnection : IServerConnection
    {
        private readonly UDPServer server;
        private volatile bool active = true;

        internal UDPServerConnection(UDPServer server, IPEndPoint endPoint, string username, string password)
        {
            this.server = server;
            EndPoint = endPoint;
            Username = username;
            Password = password;
        }

        internal IPEndPoint EndPoint { get; private set; }

        public IPAddress IP { get { return EndPoint.Address; } }
        public string Username { get; set; }
        public string Password { get; set; }
        public object Tag1 { get; set; }
        public object Tag2 { get; set; }
        public object Tag3 { get; set; }

        public bool IsActive()
        {
            return active;
        }

        public void SendData(byte[] data, bool disconnect)
        {
            if (active)
                server.Send(EndPoint, data);
            if (disconnect)
                Close();
        }

        /// <summary>Stops sending to and receiving from this client; the server forgets it on ForEachClientDelete.</summary>
        public void Close()
        {
            active = false;
        }
    }
}
