// Stand-in for PlazSharp's server and client settings (PlazSharp.Network).
using System.Net;

namespace PlazSharp.Network
{
    /// <summary>
    /// Settings shared by the servers. The address the servers listen on defaults to loopback
    /// in this stand-in, so nothing listens beyond this machine.
    /// </summary>
    public class ServerSettings
    {
        public IPAddress Server_IPAddress { get; set; } = IPAddress.Loopback;
    }

    public class TCPServerSettings : ServerSettings
    {
    }

    public class UDPServerSettings : ServerSettings
    {
        /// <summary>Messages longer than this many bytes are sent compressed; 0 or less: never.</summary>
        public int UDPServer_CompressThreshold { get; set; }

        /// <summary>Raise ClientConnected on every login message, not only on the first.</summary>
        public bool UDPServer_RaiseConnectAlways { get; set; }
    }

    public class TCPClientSettings
    {
    }

    public class UDPClientSettings
    {
        /// <summary>Messages longer than this many bytes are sent compressed; 0 or less: never.</summary>
        public int UDPClient_CompressThreshold { get; set; }
    }
}
