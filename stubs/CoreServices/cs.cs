// Stand-in for CoreServices' cs.ServerData (CoreServices): one server entry of the metaserver list.
namespace CoreServices
{
    public static class cs
    {
        public class ServerData
        {
            public string ServerName { get; set; }
            public string IP { get; set; }
            public int Port { get; set; }
            public string Level { get; set; }
            public string Auth { get; set; }
            public int Players { get; set; }
            public int? MaxPlayers { get; set; }
            public bool Passworded { get; set; }
        }
    }
}
