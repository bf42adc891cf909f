// Stand-in for PlazSharp's server-side connection interface (PlazSharp.Network.Server).
using System.Net;

namespace PlazSharp.Network.Server
{
    /// <summary>
    /// One client as the server sees it. Username and Password are what the client logged in
    /// with; Tag1..Tag3 are free slots for the server's own use.
    /// </summary>
    public interface IServerConnection
    {
        IPAddress IP { get; }
        string Username { get; set; }
        string Password { get; set; }
        object Tag1 { get; set; }
        object Tag2 { get; set; }
        object Tag3 { get; set; }

        /// <summary>Sends one message; with disconnect set, the connection is closed after it.</summary>
        void SendData(byte[] data, bool disconnect);
    }

    /// <summary>An object that writes its own compact text for network messages.</summary>
    public interface INetworkPackable
    {
        string ToNetworkPackedString();
    }
}
