/*
 * Buffers incoming TCP messages while a session is being loaded from a remote host, then hands
 * them back in arrival order. RecvTCPMessage queues a copy of each message, except that a
 * SESSIONSEND command only raises ShouldReplay. Replay clears that flag and drains the queue
 * through the delegate given to the constructor.
 */
using System.Collections.Generic;
using PlazSharp.Network.Helpers;

namespace Yargis.Network
{
    /// <summary>
    /// Used when waiting for a session to be loaded remotely.
    /// </summary>
    public class SessionReceiveHelper
    {
        private ClientMessageReceived received;
        private Queue<byte[]> messages;
        private bool replay;

        public SessionReceiveHelper(ClientMessageReceived r)
        {
            received = r;
            messages = new Queue<byte[]>();

            ShouldReplay = false;
        }

        public bool ShouldReplay
        {
            get { return replay; }
            private set 
            { 
                replay = value; 
            }
        }

        public void RecvTCPMessage(Command c, byte[] data, int offset, int count)
        {
            if (c == Command.SESSIONSEND)
            {
                ShouldReplay = true;
                return;
            }

            //Else, queue it.
            byte[] actual = Compression.ExtractRange(data, offset, count);
            // Each queued array holds only this message's bytes, which is why Replay passes offset
            // 0 and the array's full length.
            messages.Enqueue(actual);
        }

        public void Replay()
        {
            ShouldReplay = false;

            while(messages.Count > 0)
            {
                byte[] next = messages.Dequeue();
                received(next, 0, next.Length);
            }
        }
    }
}
