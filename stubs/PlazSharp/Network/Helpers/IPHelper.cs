// Stand-in for PlazSharp's IPHelper (PlazSharp.Network.Helpers).
using System.Net;

namespace PlazSharp.Network.Helpers
{
    public static class IPHelper
    {
        /// <summary>
        /// This machine's address for others to connect to. The stand-in keeps all networking on
        /// this machine, so it is the loopback address.
        /// </summary>
        public static IPAddress GetOwnIP()
        {
            return IPAddress.Loopback;
        }
    }
}
