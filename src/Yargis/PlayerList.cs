/*
 * Keeps the players as a list and adds queries over it, serialization passes forwarded to each
 * Player, AI bot creation and kicking. Filter queries return new PlayerList instances sharing the
 * same Player objects. AddAIPlayer builds a uniquely named bot with a randomly chosen ship and
 * gives it a team. It starts the bot's round when a session is active and, on a server, broadcasts
 * it as a joining player. KickPlayer removes a player, destroys the live ship now or through the
 * session's invoker, and on a server disconnects and announces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using PlazSharp;
using PlazSharp.Serialization;
using PlazSharp.Network.Server;

using Microsoft.Xna.Framework;

using XEL;
using Yargis.Components;
using Yargis.Network;

namespace Yargis
{
    public class PlayerList : System.Collections.Generic.List<Player>, IGameSerializable
    {
        public PlayerList()
        {
        }

        /// <summary>
        /// Shallow copy: the new list holds the same Player references.
        /// </summary>
        public PlayerList(PlayerList toCopy)
            : base(toCopy)
        {
        }

        /// <summary>
        /// Limit for the rename counter in AddAIPlayer; when reached, the bot keeps its last tried
        /// name even if taken.
        /// </summary>
        public static readonly int RENAME_GIVEUP = 1000;

        private int cachedHumanCount;

        /// <summary>
        /// Last value computed by HumanCount; stale until HumanCount or UpdateCachedHumanCount runs
        /// again.
        /// </summary>
        public int CachedHumanCount
        {
            get { return cachedHumanCount; }
            protected set { cachedHumanCount = value; }
        }

        /// <summary>
        /// Counts players whose type is not AI and, as a side effect, refreshes CachedHumanCount on
        /// every read.
        /// </summary>
        public int HumanCount
        {
            get
            {
                int cnt = 0;
                for (int i = 0; i < Count; i++)
                    if (this[i].PlayerType.IsHuman())
                        cnt++;

                CachedHumanCount = cnt;
                return cnt;
            }
        }

        public void UpdateCachedHumanCount()
        {
            // Reading HumanCount already stores the value; the assignment stores it again.
            CachedHumanCount = HumanCount;
        }

        /// <summary>
        /// Each player restores its ship link from stored IDs.
        /// </summary>
        public void OnDeserialize()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].OnDeserialize();
            }
        }

        public void OnSerialize()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].OnSerialize();
            }
        }

        /// <summary>
        /// Gets the first player available.
        /// </summary>
        /// <returns>The first player in the list or null if none.</returns>
        public Player GetAPlayer()
        {
            return (Count == 0) ? null : this[0];
        }

        #region Player queries

        /// <summary>
        /// Gets players by this location value
        /// </summary>
        public PlayerList GetPlayersByLocation(NetLocation toCheck)
        {
            var retList = new PlayerList();
            for (int i = 0; i < Count; i++)
                if (this[i].Location == toCheck)
                    retList.Add(this[i]);
            return retList;
        }

        /// <summary>
        /// Gets players by this PlayerType
        /// </summary>
        public PlayerList GetPlayersByType(PlayerType t)
        {
            var retList = new PlayerList();
            for (int i = 0; i < Count; i++)
                if (this[i].PlayerType == t)
                    retList.Add(this[i]);
            return retList;
        }

        /// <summary>
        /// Gets players that process input (AI and Local players)
        /// </summary>
        public PlayerList GetPlayersByShouldProcessInput()
        {
            // ShouldProcessInput is false only for AI, so this selects every non-AI player.
            var retList = new PlayerList();
            for (int i = 0; i < Count; i++)
                if (this[i].PlayerType.ShouldProcessInput())
                    retList.Add(this[i]);
            return retList;
        }

        public Player GetPlayerByName(string n)
        {
            // Exact, case-sensitive comparison; the first match wins, null if none.
            for (int i = 0; i < Count; i++)
                if (this[i].Name == n)
                    return this[i];
            return null;
        }

        public Player GetPlayerByID(System.Guid id)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].PlayerID == id)
                    return this[i];
            return null;
        }

        /// <summary>
        /// Removes all NetNames from players and restores their GUI names
        /// </summary>
        public void UnsetNetNames()
        {
            for (int i = 0; i < Count; i++)
            {
                Player p = this[i];
                // Players without a NetName keep their current Name.
                if (p.NetName != null)
                {
                    p.Name = p.NetName;
                    p.NetName = null;
                }
            }
        }

        #endregion

        #region Scores

        public Scores SumTotalScores()
        {
            Scores total = new Scores();
            for (int i = 0; i < Count; i++)
            {
                // Adds each player's round-plus-game totals.
                total += this[i].currentTotalScores;
            }
            return total;
        }

        #endregion

        public static Entity GetAIShip(EntityList types)
        {
            // Only ship-typed entities whose Name is in this list qualify; one of them is picked
            // at random.
            var allowed = new string[] { "Arcas", "Cyrus", "Ghost", "Strike", "Nemesis", "Indy", "Mantis" };
            List<Entity> allowedTypes = types.Cast<Entity>().Where(a => a.type == typeEnum.ship && allowed.Contains(a.Name)).ToList();
            return allowedTypes.Random();
        }

        public Player AddAIPlayer()
        {
            Player bot = new Player("YargisAI");
            bot.Team = Teams.NO_TEAM;

            // The plain name is tried first; each clash sets the next numbered name. Example: with
            // YargisAI and Bot-2-YargisAI taken, the loop stops on Bot-3-YargisAI.
            int counter = 2;
            while (this.GetPlayerByName(bot.Name) != null)
            {
                bot.Name = "Bot-" + counter + "-YargisAI";
                counter++;
                if (counter == RENAME_GIVEUP)
                    break;
            }

            try
            {
                // CreatingTypes is raised only during ship construction and lowered in finally.
                ParticleTemplate.CreatingTypes = true;
                Ship aibot = (Ship)GetAIShip(Global.Game.ObjectTypesStore).CreateInstance();
                aibot.Owner = bot;
                // The AI component is added before Components.Initialize so it is initialized with
                // the others.
                aibot.Components.Add(CompFactory.AI());

                aibot.Components.Initialize(aibot);
                aibot.World.Location = new Vector3(400, -400, 0);
                bot.CurrentShip = aibot;
                bot.Inventory.Add(aibot);
                // The ship takes NO_TEAM here; EnsurePlayerHasTeam below may give the player a
                // different team.
                aibot.Object.Team = bot.Team;
            }
            finally
            {
                ParticleTemplate.CreatingTypes = false;
            }
            bot.PlayerType = PlayerType.AI;
            Add(bot); // adding it to the list itself

            // adds player to game, should do nothing if the client is doing this
            bot.Team = Teams.NO_TEAM; // force player addition
            // Team is forced back to NO_TEAM just before EnsurePlayerHasTeam, which runs only when
            // a session exists.
            if (Global.Session != null)
                Teams.EnsurePlayerHasTeam(Global.Session, bot);

            // When joining a session in progress, the bot is prepared and its round started at
            // once.
            if (Global.Session != null && Global.Session.IsActive)
            {
                bot.PrepareForGame();
                bot.StartRound(Global.Session);
            }

            if (Global.Network.IsServer)
            {
                // The bot is encoded with Location set to Network, so clients receive it as a
                // remote player, and the server's copy is set back to Local afterwards.
                bot.Location = NetLocation.Network;
                int blength;
                string bencoded;
                TransmitNetworkGame.EncodeCompressed(bot, out blength, out bencoded);
                Global.Network.Server.Broadcast(
                    Command.PLAYERJOIN, blength, bencoded
                );
                bot.Location = NetLocation.Local;
            }

            return bot;
        }

        public void KickPlayer(Player p)
        {
            KickPlayer(p, "You have been kicked", "Player was kicked");
        }

        /// <summary>
        /// Removes the player from the list, destroys their ship in the session and, on a server, notifies and disconnects them.
        /// </summary>
        /// <param name="p">The Player reference to kick (removes).</param>
        public void KickPlayer(Player p, string memoMessage, string announceMessage, IServerConnection conn = null, bool destroyNow = false)
        {
            // Players not in the list are ignored entirely, so kicking the same player again does
            // nothing.
            if (!Remove(p))
                return; // player was not removed, do not do anything

            if (p == null)
                return; // nobody

            // First kill the ship
            if (Global.Session != null)
            {
                // Runs at once when destroyNow is true, otherwise it is queued on the session's
                // Invoker; either way the live ship is resolved when the action runs.
                Action destroyShip = () =>
                {
                    Entity ship = p.CurrentShipInSession;
                    if (ship != null)
                    {
                        // to ensure an instant explosion (also experience points are being awarded to other players)
                        DeathComponent deathComp = ship.GetComp<DeathComponent>();
                        if (deathComp != null)
                        {
                            deathComp.Die();
                        }

                        ship.DestroyNow();
                    }
                };

                if (destroyNow)
                    destroyShip();
                else
                    Global.Session.Invoker.Invoke(destroyShip);

            }

            // Next we send notification to the client that they have been kicked
            // and then they are disconnected
            if (Global.Network != null && Global.Network.IsServer)
            {
                // On a server every kicked player is remembered as disconnected, local ones
                // included.
                Global.Network.Server.RememberDisconnectedPlayer(p);
                if (p.Location != NetLocation.Local)
                {
                    // Without a given connection one is looked up by player name; when none is
                    // found, the disconnect message is skipped.
                    if (conn == null)
                        conn = Global.Network.Server.ClientByName(p.Name);

                    if (conn != null)
                        YargisServer.SendToClientAndDisconnect(conn,
                            Command.DISCONNECT,
                            memoMessage
                        );
                }

                // Other clients hear about the kick only when player sync is enabled.
                if (Global.Network.Server.EnablePlayerSync == true)
                    Global.Network.Server.Broadcast(
                        Command.KICK, p.Name, "", announceMessage
                    );
            }
        }
    }
}
