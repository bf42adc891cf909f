// Stand-in for PlazSharp's SSDP discovery (PlazSharp.Network.Discovery): a real UDP responder.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PlazSharp.Network.Discovery
{
    /// <summary>
    /// Answers SSDP searches: every datagram starting with "M-SEARCH" that arrives at
    /// Server_IPAddress:Port gets a reply "HTTP/1.1 200 OK" plus header lines, sent back to the
    /// sender. The stand-in joins no multicast group and sends no NOTIFY messages.
    /// </summary>
    public abstract class SSDPServerBase : IDisposable
    {
        private readonly ServerSettings settings;
        private UdpClient socket;
        private volatile bool disposed;

        protected SSDPServerBase(ServerSettings settings)
        {
            this.settings = settings;
            Port = 1900;
        }

        /// <summary>The port to answer on; SSDP's own 1900 unless set. After StartAnnouncing, the port really bound.</summary>
        public int Port { get; set; }

        /// <summary>The header lines of the answer to this search request.</summary>
        protected abstract string CreateResponseHeaders(string request);

        public void StartAnnouncing()
        {
            socket = new UdpClient(new IPEndPoint(settings.Server_IPAddress, Port));
            Port = ((IPEndPoint)socket.Client.LocalEndPoint).Port;
            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "SSDP server" };
            thread.Start(socket);
        }

        private void ReceiveLoop(object state)
        {
            var receiving = (UdpClient)state;
            while (!disposed)
            {
                IPEndPoint from = null;
                string request;
                try
                {
                    request = Encoding.UTF8.GetString(receiving.Receive(ref from));
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }
                if (!request.StartsWith("M-SEARCH", StringComparison.OrdinalIgnoreCase))
                    continue;
                byte[] reply = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\n" + CreateResponseHeaders(request) + "\r\n");
                try
                {
                    receiving.Send(reply, reply.Length, from);
                }
                catch (SocketException)
                {
                }
            }
        }

        public void Dispose()
        {
            disposed = true;
            if (socket != null)
                socket.Close();
        }
    }

    /// <summary>An SSDP responder whose answer headers are made afresh for each request by a function.</summary>
    public class DynamicSSDPServer : SSDPServerBase
    {
        private readonly Func<string, string> createHeaders;

        public DynamicSSDPServer(Func<string, string> createHeaders, ServerSettings settings)
            : base(settings)
        {
            this.createHeaders = createHeaders;
        }

        protected override string CreateResponseHeaders(string request)
        {
            return createHeaders(request);
        }
    }

    /// <summary>
    /// Searches for SSDP responders: Search sends one "M-SEARCH" datagram, with the searcher's own
    /// header lines and the request's, and raises ResponseReceived for every answer that arrives
    /// within the wait. The stand-in searches this machine only (the loopback address at Port),
    /// where the stand-in responders listen, instead of the SSDP multicast group.
    /// </summary>
    public class SSDPClient
    {
        private readonly Func<string> createUserData;
        private readonly Func<long> clock;

        /// <param name="createUserData">Header lines sent with every search (e.g. a timestamp).</param>
        /// <param name="clock">Gives the arrival time of answers, in the unit the searcher's headers use.</param>
        public SSDPClient(Func<string> createUserData, Func<long> clock)
        {
            this.createUserData = createUserData;
            this.clock = clock;
            Port = 1900;
        }

        /// <summary>The port responders answer on; SSDP's own 1900 unless set.</summary>
        public int Port { get; set; }

        public event Action<SSDPResponse> ResponseReceived;

        /// <summary>Sends a search in the background and listens for answers for the given time.</summary>
        public void Search(string requestUserData, TimeSpan wait)
        {
            var thread = new Thread(() =>
            {
                using (var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    byte[] request = Encoding.UTF8.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nST: ssdp:all\r\n" +
                        createUserData() + "\r\n" + requestUserData + "\r\n\r\n");
                    socket.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, Port));
                    DateTime end = DateTime.UtcNow + wait;
                    while (DateTime.UtcNow < end)
                    {
                        socket.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.UtcNow).TotalMilliseconds);
                        IPEndPoint from = null;
                        byte[] answer;
                        try
                        {
                            answer = socket.Receive(ref from);
                        }
                        catch (SocketException)
                        {
                            continue;
                        }
                        ResponseReceived?.Invoke(new SSDPResponse(Encoding.UTF8.GetString(answer), from, clock()));
                    }
                }
            }) { IsBackground = true, Name = "SSDP search" };
            thread.Start();
        }
    }

    /// <summary>An answer to an SSDP search: its text, where it came from and when it arrived.</summary>
    public class SSDPResponse
    {
        private readonly string text;

        /// <param name="recvTime">Arrival time, in the unit the searcher chose (e.g. Stopwatch or DateTime ticks).</param>
        public SSDPResponse(string text, EndPoint host, long recvTime)
        {
            this.text = text;
            this.host = host;
            this.recvTime = recvTime;
        }

        public readonly EndPoint host;
        public readonly long recvTime;

        /// <summary>The trimmed value of the first "name: value" line with this name (any case), or null.</summary>
        public string ExtractHeader(string name)
        {
            foreach (string line in text.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && string.Equals(line.Substring(0, colon).Trim(), name, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(colon + 1).Trim();
            }
            return null;
        }
    }
}
