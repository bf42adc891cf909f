/*
 * Holds a server-browser filter made of a text filter and five visibility flags, all set through
 * the constructor because every property setter is private. Matches runs the flag checks in a
 * fixed order against one ServerData, rejecting the server at the first flag that excludes it.
 * Only a server that passes all of them reaches the text check, which accepts it when the filter
 * text appears in either the server name or the level name.
 */
namespace Yargis.Wrappers
{
    internal struct ServerSettings
    {
        private string filter;
        private bool showFullServers;
        private bool showEmptyServers;
        private bool showPasswordProtectedServers;
        private bool showInternetServers;
        private bool showLanServers;

        public ServerSettings(string filter, bool showFullServers, bool showEmptyServers, bool showPasswordProtectedServers, bool showInternetServers, bool showLanServers)
        {
            // Assigning a fresh default value sets every field to null or false first, so the
            // struct is fully assigned before the fields are copied in one by one.
            this = new ServerSettings(); // good practice to initialise first
            this.filter = filter; 
            this.showFullServers = showFullServers; // intialise attriburtes
            this.showEmptyServers = showEmptyServers;
            this.showPasswordProtectedServers = showPasswordProtectedServers;
            this.showInternetServers = showInternetServers;
            this.showLanServers = showLanServers;
        }
//encapsulate our properties
        public string Filter
        {
            get
            {
                return this.filter;
            }
            private set
            {
                this.filter = value;
            }
        }

        public bool ShowFullServers
        {
            get
            {
                return this.showFullServers;
            }
            private set
            {
                this.showFullServers = value;
            }
        }

        public bool ShowPasswordProtectedServers
        {
            get
            {
                return this.showPasswordProtectedServers;
            }
            private set
            {
                this.showPasswordProtectedServers = value;
            }
        }

        public bool ShowEmptyServers
        {
            get
            {
                return this.showEmptyServers;
            }
            private set
            {
                this.showEmptyServers = value;
            }
        }

        public bool ShowLanServers
        {
            get
            {
                return this.showLanServers;
            }
            private set
            {
                this.showLanServers = value;
            }
        }

        public bool ShowInternetServers
        {
            get
            {
                return this.showInternetServers;
            }
            private set
            {
                this.showInternetServers = value;
            }
        }

        /// <summary>
        /// For example, Players 0, MaxPlayers 8 and ShowEmptyServers false returns false at the
        /// first check. With MaxPlayers 0, an empty server also counts as full, so it needs both
        /// ShowEmptyServers and ShowFullServers.
        /// </summary>
        public bool Matches(ServerData server)
        {
            if ((server.Players == 0) && !this.ShowEmptyServers)
            {
                return false;
            }

            if ((server.Players >= server.MaxPlayers) && !this.ShowFullServers)
            {
                return false;
            }

            if (server.Passworded && !this.ShowPasswordProtectedServers)
            {
                return false;
            }

            if ((server.Source == ServerData.ServerListServerSource.Metaserver) && !this.ShowInternetServers)
            {
                return false;
            }

            // The enum's zero value is the source governed by ShowLanServers. A source that is
            // neither this value nor Metaserver passes both source checks.
            if ((server.Source == default(ServerData.ServerListServerSource)) && !this.ShowLanServers)
            {
                return false;
            }
// an empty filter lets every remaining server through
            if (string.IsNullOrWhiteSpace(this.Filter))
            {
                return true;
            }

            // The match is case-insensitive: a filter "dm" accepts a server named "DM Arena" even
            // when its level name does not contain it.
            return server.ServerName.ContainsIgnoreCase(this.Filter)
                   || server.Level.ContainsIgnoreCase(this.Filter);
        }
    }
}
