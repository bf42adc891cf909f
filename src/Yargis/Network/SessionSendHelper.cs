/*
 * Serializes a game session and sends it to one connection as a SESSIONSEND packet. SendSession
 * first blocks the calling thread, polling every 100 ms, while SessionIsStarting is true. It then
 * calls OnSerialize and picks a connection-type string from the session and screen state. The
 * encoding and the send are queued on the game's invoker as a closure, so they run when the
 * invoker runs them rather than inside SendSession.
 */
using System;
using PlazSharp.Network.Helpers;
using PlazSharp.Network.Server;

namespace Yargis.Network
{
    /// <summary>
    /// Used when serializing the session.
    /// </summary>
    public static class SessionSendHelper
    {
        /// <summary>
        /// Prevents receiving back the session message.
        /// </summary>
        public static bool SessionIsStarting = false;

        public static void SendSession(IServerConnection conn, GameSession session)
        {
            IServerConnection copyConn = conn;
            GameSession copySession = session;

            while(SessionIsStarting)
            {
                System.Threading.Thread.Sleep(100);
            }

            copySession.OnSerialize();

            string conType = "GotoMultiplayer";
            if (Global.Session.IsActive)
                conType = "PreLeaveSessionDisconnect";
            // Checked last, so the results screen overrides the active-session string, and
            // "GotoMultiplayer" is sent only when neither applies.
            if (Global.Game.GUI.Screen is Yargis.GUI.Screens.ResultsScreen)
                conType = "PreLeaveSessionKick";

            Global.Game.Invoker.Invoke(new Action(() =>
                {
                    int compression;
                    string entityToSend;
                    TransmitNetworkGame.EncodeCompressed(copySession, out compression, out entityToSend);

                    copyConn.SendData(NetPack.Pack2(Command.SESSIONSEND, compression,
                        entityToSend, conType), false);
                }));
        }
    }
}
