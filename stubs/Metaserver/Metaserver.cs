// Stand-in for the game's metaserver, its maker's web service that can't be had: a small HTTP
// server on this machine (127.0.0.1, port 8081 unless another is given) answering what the game
// asks of it: the server list its Connections screen shows (GET /serverlist?full=0|1, a JSON array
// of cs.ServerData) and the shared bans of MetaserverBanProvider (POST /banctl/add, /banquery).
// Game servers enter the list with POST /register (name, port, level, players, maxplayers,
// passworded; the address is the one the request comes from), answered with the auth token their
// ban requests carry as "game". Run: mono Metaserver.exe [port]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using CoreServices;
using Newtonsoft.Json;

namespace Metaserver
{
    public class MetaserverListener : IDisposable
    {
        class Ban
        {
            public string IP;
            public string Reason;
            public DateTime Expires;
        }

        readonly HttpListener listener = new HttpListener();
        readonly object sync = new object();
        readonly Dictionary<string, cs.ServerData> servers = new Dictionary<string, cs.ServerData>();
        readonly HashSet<string> tokens = new HashSet<string>();
        readonly List<Ban> bans = new List<Ban>();

        /// <summary>Base address the game's NetMetaserver setting names, e.g. http://127.0.0.1:8081.</summary>
        public string Address { get; private set; }

        public MetaserverListener(int port)
        {
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Answer, null);
        }

        void Answer(IAsyncResult result)
        {
            if (!listener.IsListening)
                return;
            HttpListenerContext context = listener.EndGetContext(result);
            listener.BeginGetContext(Answer, null);

            HttpListenerRequest request = context.Request;
            NameValueCollection form = request.QueryString;
            if (request.HttpMethod == "POST")
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());

            string answer;
            int status = 200;
            switch (request.Url.AbsolutePath.TrimEnd('/'))
            {
                case "/serverlist": answer = List(form["full"] == "1"); break;
                case "/register": answer = Register(request.RemoteEndPoint.Address.ToString(), form); break;
                case "/banctl/add": answer = AddBan(form); break;
                case "/banquery": answer = QueryBan(form); break;
                default: answer = "unknown request"; status = 404; break;
            }
            if (answer == null)
            {
                answer = "unknown game";
                status = 403;
            }

            byte[] data = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        string List(bool includeFull)
        {
            lock (sync)
                return JsonConvert.SerializeObject(servers.Values.Where(s => includeFull || s.MaxPlayers == null || s.Players < s.MaxPlayers).ToList());
        }

        string Register(string ip, NameValueCollection form)
        {
            var server = new cs.ServerData
            {
                ServerName = form["name"],
                IP = ip,
                Port = int.Parse(form["port"]),
                Level = form["level"] ?? string.Empty,
                Players = int.Parse(form["players"] ?? "0"),
                MaxPlayers = string.IsNullOrEmpty(form["maxplayers"]) ? (int?)null : int.Parse(form["maxplayers"]),
                Passworded = form["passworded"] == "1",
            };
            string token = Guid.NewGuid().ToString("N");
            lock (sync)
            {
                servers[ip + ":" + server.Port] = server;
                tokens.Add(token);
            }
            return token;
        }

        /// <summary>A ban from a registered game server: for duration seconds, or for good when 0.</summary>
        string AddBan(NameValueCollection form)
        {
            double seconds = double.Parse(form["duration"], System.Globalization.CultureInfo.InvariantCulture);
            lock (sync)
            {
                if (!tokens.Contains(form["game"] ?? string.Empty))
                    return null;
                bans.Add(new Ban { IP = form["ip"], Reason = form["reason"], Expires = seconds == 0 ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(seconds) });
            }
            return "ok";
        }

        /// <summary>"banned: reason" while a ban of the address holds, else "ok".</summary>
        string QueryBan(NameValueCollection form)
        {
            lock (sync)
            {
                if (!tokens.Contains(form["game"] ?? string.Empty))
                    return null;
                Ban ban = bans.FirstOrDefault(b => b.IP == form["ip"] && DateTime.UtcNow < b.Expires);
                return ban == null ? "ok" : "banned: " + ban.Reason;
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        static void Main(string[] args)
        {
            using (var metaserver = new MetaserverListener(args.Length > 0 ? int.Parse(args[0]) : 8081))
            {
                metaserver.Start();
                Console.WriteLine("Metaserver stand-in at " + metaserver.Address + "; runs until stopped.");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
