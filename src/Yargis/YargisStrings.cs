// The game's own message texts of the network client; each name spells its text.
namespace Yargis
{
    /// <summary>
    /// Every member is a const, so its text is built into each caller when that caller is compiled;
    /// changing a text needs the callers to be rebuilt.
    /// </summary>
    public static class YargisStrings
    {
        /// <summary>
        /// A composite format string: string.Format fills {0} and {1} with its first and second
        /// arguments, e.g. 3 and "ping" give "Rec 3: ping".
        /// </summary>
        public const string YargisClient_ClientMessageReceived_Rec__0___1_ = "Rec {0}: {1}";
        public const string YargisClient_ClientMessageReceived__ = " ";
        /// <summary>
        /// Has a space at each end, so it joins two values without more padding.
        /// </summary>
        public const string YargisClient_ClientMessageReceived_was_kicked_ = " was kicked by ";
        public const string YargisClient_ClientMessageReceived_Kick_End = ".";
        /// <summary>
        /// Ends with ": ", so a value appended directly reads cleanly.
        /// </summary>
        public const string YargisClient_ClientMessageReceived_Unknown_session_change_reason_ = "Unknown session change reason: ";
        public const string YargisClient_ClientMessageReceived_data = "data";
        public const string YargisClient_ClientMessageReceived_Replaying___ = "Replaying...";
        public const string YargisClient_ClientMessageReceived_Replay_completed_ = "Replay completed.";
        public const string YargisClient_StartClient_UdpConnect__0__host_may_not_be_reached__check_port_forward_and_internet_ = "UDP connect failed: the host may not be reached, check port forwarding and the internet connection.";
        public const string YargisClient_StartClient_YargisUdpPingThread = "YargisUdpPingThread";
        public const string YargisClient_ReceiveUDPConnected_YargisPingThread = "YargisPingThread";
    }
}
