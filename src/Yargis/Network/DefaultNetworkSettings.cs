using System.Net;
using PlazSharp.Network;
using NLua;

namespace Yargis.Network
{
    /// <summary>
    /// Controls the server creation process for Yargis. This class contains default values
    /// for the various ServerSettings that are passed when the server is constructed. The
    /// server can still be created with custom settings on it, but these are the defaults.
    /// </summary>
    public static class DefaultNetworkSettings
    {
        public static ServerSettings DefaultServerSettings
        {
            get
            {
                // The TCP settings double as the generic server defaults, so ServerIP reads the
                // TCP address.
                return DefaultTCPServerSettings;
            }
        }

        public static TCPServerSettings DefaultTCPServerSettings { get; private set; }
        public static UDPServerSettings DefaultUDPServerSettings { get; private set; }

        public static TCPClientSettings DefaultTCPClientSettings { get; private set; }
        public static UDPClientSettings DefaultUDPClientSettings { get; private set; }

        /// <summary>
        /// Each settings object is created once and shared, so changes made through these
        /// properties affect every later server or client.
        /// </summary>
        static DefaultNetworkSettings()
        {
            DefaultTCPServerSettings = new TCPServerSettings();
            DefaultUDPServerSettings = new UDPServerSettings();

            DefaultTCPClientSettings = new TCPClientSettings();
            DefaultUDPClientSettings = new UDPClientSettings();
        }

        public static IPAddress ServerIP
        {
            get
            {
                return DefaultServerSettings.Server_IPAddress;
            }
            set
            {
                // Both transports are written so the TCP and UDP defaults always share one
                // address.
                DefaultTCPServerSettings.Server_IPAddress = value;
                DefaultUDPServerSettings.Server_IPAddress = value;
            }
        }
    }
}
