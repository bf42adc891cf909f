/*
 * Builds and sends the game's network messages, deciding on each call whether this process acts as
 * server or client. Client() and Server() read Global.Network and return null when there is none.
 * Most senders try the server first and broadcast, and otherwise send to the server through the
 * client, so a process holding both only broadcasts. Large objects such as entities, level data,
 * bullets and pickups go through EncodeCompressed, which yields a compression flag and a string
 * that are always sent together. Some messages use UDP and others TCP, and a few choose from a
 * parameter or a setting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using PlazSharp.Serialization;
using PlazSharp.Network.Helpers;
using PlazSharp.Network.Server;

using Yargis.GUI;
using Yargis.GUI.Screens;
using Yargis.Components;
using XEL;

namespace Yargis.Network
{
    /// <summary>
    /// Networking utilities, such as function names. Use these methods when sending data to
    /// other players.
    /// </summary>
    public static class TransmitNetworkGame
    {
        #region Code Classes

        /// <summary>
        /// Returns null both when networking is absent and when there is no client. Every sender
        /// can therefore treat null as "not a client" without checking Global.Network itself.
        /// </summary>
        private static YargisClient Client()
        {
            if (Global.Network == null)
                return null;

            return Global.Network.Client;
        }

        /// <summary>
        /// Uses the same null rule as Client(). A non-null result means this process hosts and
        /// should broadcast.
        /// </summary>
        private static YargisServer Server()
        {
            if (Global.Network == null)
                return null;

            return Global.Network.Server;
        }

        #endregion

        #region Text Functions

        /// <summary>
        /// The duration travels as TimeSpan ticks. The server broadcasts over UDP, and a client
        /// sends over its UDP channel to the server. With neither present, nothing is sent.
        /// </summary>
        public static void SendDrawTimedCenterText(string text, TimeSpan time, CenterTextLocation loc)
        {
            if (Server() != null)
            {
                Server().BroadcastUDP(Command.DRAWTIMEDCENTERTEXT, text, time.Ticks, loc);
            }
            else if (Client() != null)
            {
                Client().udpClient.SendData(
                    NetPack.Pack2(Command.DRAWTIMEDCENTERTEXT, text, time.Ticks, loc));
            }
        }

        /// <summary>
        /// Only a client sends a login. On a server or with no network, the call does nothing.
        /// </summary>
        public static void SendAdminLogin(string password)
        {
            if (Client() != null)
            {
                Client().IsAdmin = null; //it will be set by the server.
                Client().SendToServer(Command.ADMINLOGIN, password);
            }
        }
        #endregion

        public static void SendSetSyncRate()
        {
            // The first value turns the sync delay in milliseconds into a rate per second; for
            // example, a ShipSyncDelayMs of 50 gives 1000/50 = 20. Only a server broadcasts this,
            // together with the ping time and both smoothing coefficients.
            if (Server() != null)
                Server().Broadcast(Command.SETSYNCRATE, (1000.0f / Global.Network.ShipSyncDelayMs),
                    Global.Settings.NetServerPingTimeMs, Global.Network.SmoothCoeff, Global.Network.SmoothClientObjsCoeff);
        }

        #region Level Operations

        /// <summary>
        /// Sends a level request for the level "level" to whatever the HOST (server or client) is(/are).
        /// </summary>
        /// <param name="level">The level to send a request for.</param>
        public static void SendLevelRequest(LoadableLevel level)
        {
            // Only a client sends the request. On a server, the call does nothing.
            if (Client() != null)
                Client().SendToServer(Command.LEVELREQUEST, level); 
        }

        /// <summary>
        /// The server will transmit the data for this level request.
        /// </summary>
        public static void SendLevelSend(IServerConnection conn, string[] msg)
        {
            // msg[1] is parsed as the requested level and is also echoed unchanged in the
            // LEVELSEND reply, ahead of the compression flag and the encoded data.
            if (Server() != null)
            {
                // Stays false unless the setup screen's battle-type menu holds an item whose level
                // equals the request. Every other outcome, including another screen, a missing
                // menu or no match, ends with a DISCONNECT sent to the requester.
                bool foundLevel = false;

                if (Global.GUI.Screen is GameSetupScreen)
                {
                    //First, get the actual level name out of LOADABLE.NET.
                    LoadableLevel request = JSON.Deserialize<LoadableFile>(msg[1]);

                    //Get the drop down menu.
                    XEL.GUI.Controls.DropDownMenu menu =
                        XEL.GUI.ControlSelector.Parse(Language.GUIStyle.MNU_BATTLE_TYPE)
                        .Get(Global.GUI.Screen)
                        as XEL.GUI.Controls.DropDownMenu;

                    // The selector result is cast with "as", so a control of another type becomes
                    // null here and falls through to the disconnect.
                    if (menu != null)
                    {
                        LoadableLevel lev;

                        //Look for the level with a matching path.
                        foreach (XEL.GUI.Control c in menu.Items)
                        {
                            // Each menu item carries its level in its style under the
                            // LOADABLE_LEVEL key. That value is compared to the request with
                            // LoadableLevel.Equals.
                            lev = c.Style.GetAs<LoadableLevel>(Language.GUIStyle.LOADABLE_LEVEL);

                            if (lev.Equals(request))
                            {
                                int compression;
                                string entityToSend;
                                // Encodes the level's GetData() result, not the level descriptor
                                // itself, compressed only when that comes out shorter.
                                EncodeCompressed(lev.GetData(), out compression, out entityToSend);

                                conn.SendData(NetPack.Pack2(Command.LEVELSEND, msg[1],
                                    compression, entityToSend), false);

                                foundLevel = true;
                                // The first matching item wins and the rest of the menu is not
                                // searched.
                                break;
                            }
                        }
                    }
                }

                if (!foundLevel)
                {
                    // Goes only to the requesting connection; other players are not told.
                    conn.SendData(NetPack.Pack2(Command.DISCONNECT, "Bad Level Request"), false);
                }
            }
        }

        /// <summary>
        /// Only the server announces the selected level. On a client, the call does nothing.
        /// </summary>
        public static void SendLevelName(LoadableLevel level)
        {
            if (Server() != null)
                Server().Broadcast(Command.LEVELSELECT, level);
        }

        /// <summary>
        /// Only the server broadcasts the game rules.
        /// </summary>
        public static void SendLevelOptions(GameRules rules)
        {
            if (Server() != null)
                Server().Broadcast(Command.LEVELOPTIONS, rules);
        }

        #endregion

        #region Core Gameplay (NORMAL_GAMEPLAY is the "main" function)

        /// <summary>
        /// Go to multiplayer.
        /// </summary>
        public static void SendMultiplayer()
        {
            // Server only: a client calling this sends nothing.
            if (Server() != null)
                Server().Broadcast(Command.GOTOMULTIPLAYER);
        }

        /// <summary>
        /// A server broadcasts the chat and a client forwards it to the server. In both cases
        /// Guid.Empty is sent as the sender when there is no active player. With no network at all,
        /// the message goes straight into the local session.
        /// </summary>
        public static void SendChat(string message)
        {
            if (Server() != null)
            {
                Server().Broadcast(
                    Command.CHAT,
                    message,
                    Global.ActivePlayer != null ? Global.ActivePlayer.PlayerID : Guid.Empty);
                return;
            }
            else if (Client() != null)
            {
                Client().SendToServer(
                    Command.CHAT,
                    message,
                    Global.ActivePlayer != null ? Global.ActivePlayer.PlayerID : Guid.Empty);
            }
            else
                Global.Session.AddMessage(new ReceivedChatMessage(message, 
                    Global.ActivePlayer.PlayerID));
        }

        /// <summary>
        /// Sends an updated position of a single base entity to either the server or all clients.
        /// </summary>
        /// <param name="e">The entity to transmit.</param>
        public static void SendEntityUpdate(Entity e)
        {
            // Only components implementing INetworkAbsoluteComponent are included, as a map from
            // component name to their GetNetAbsolute string. Their names must be unique, because
            // Dictionary.Add throws on a duplicate key.
            if (Client() != null || Server() != null)
            {
                Dictionary<string, string> components = new Dictionary<string, string>();

                for (int i = 0; i < e.Components.Count; i++)
                {
                    if (e.Components[i] is INetworkAbsoluteComponent)
                        components.Add(e.Components[i].Name, 
                            (e.Components[i] as INetworkAbsoluteComponent).GetNetAbsolute());
                }

                // The checked block makes the increment throw OverflowException at the type's
                // maximum instead of wrapping. The incremented value is what gets sent, next to
                // the current tick time.
                checked { e.NetSequence++; }

                // The server path broadcasts over UDP and returns. Only a process without a server
                // reaches the client UDP send.
                if (Server() != null)
                {
                    Server().BroadcastUDP(
                        Command.ENTITYUPDATE,
                        Global.Now.Ticks,
                        e.NetSequence,
                        e.ID,
                        components);
                    return;
                }
                else if (Client() != null)
                {
                    Client().udpClient.SendData(NetPack.Pack2(Command.ENTITYUPDATE,
                        Global.Now.Ticks,
                        e.NetSequence,
                        e.ID,
                        components));
                }
            }
        }

        public static void SendEntityTeleport(Entity e)
        {
            if (Client() != null || Server() != null)
            {
                // Without a WorldComponent nothing is sent and NetSequence is not advanced.
                WorldComponent wc = e.GetComp<WorldComponent>();

                if (wc != null)
                {
                    // This is the same counter SendEntityUpdate advances, so updates and teleports
                    // of one entity share one numbering series.
                    e.NetSequence++;

                    if(Server() != null)
                    {
                        Server().BroadcastUDP(
                            Command.ENTITYTELEPORT,
                            Global.Now.Ticks,
                            e.NetSequence,
                            e.ID,
                            wc.World);
                        return;
                    }
                    else
                    {
                        // Given the outer check and the server branch above, only Client() can be
                        // non-null here.
                        Client().udpClient.SendData(NetPack.Pack2(Command.ENTITYTELEPORT,
                            Global.Now.Ticks,
                            e.NetSequence,
                            e.ID,
                            wc.World));
                    }
                }
            }
        }

        /// <summary>
        /// Both paths send the player ID, the compression flag and the encoded entity. The server
        /// broadcasts, and a client sends to the server.
        /// </summary>
        public static void SendPlayerSpawn(Player p, Entity e)
        {
            if (Server() != null)
            {
                int compression;
                string objString;

                EncodeCompressed(e, out compression, out objString);

                Server().Broadcast(
                    Command.PLAYERSPAWN,
                    p.PlayerID,
                    compression,
                    objString);
                return;
            }
            if (Client() != null)
            {
                int compression;
                string objString;

                EncodeCompressed(e, out compression, out objString);

                Client().SendToServer(
                    Command.PLAYERSPAWN,
                    p.PlayerID,
                    compression,
                    objString);
            }
        }

        /// <summary>
        /// The fire message is tied to owner's root ancestor: the loop climbs Parent links until
        /// one has none. That root supplies the ID, and its WorldComponent supplies the world and
        /// netTime.
        /// </summary>
        public static void SendWeaponFire(Entity owner, Entity newBullet)
        {
            if (Client() != null || Server() != null)
            {
                //Get the root.
                Entity parent = owner;
                while (parent.Parent != null)
                    parent = parent.Parent;

                //Get its world.
                WorldComponent wc = parent.GetComp<WorldComponent>();

                // OnSerialize runs on the bullet before its effects are removed and before it is
                // encoded.
                newBullet.OnSerialize();

                //These things need to be removed.
                List<IEntityComponent> cachedComps = new List<IEntityComponent>();
                // ParticleEffect components are taken off for the encode and appended back at the
                // end of the list afterwards. The i-- keeps the index on the element that shifted
                // into the removed slot; for example, with effects at 1 and 2, removing index 1
                // moves the second to 1, and it is checked next.
                for (int i = 0; i < newBullet.Components.Count; i++)
                {
                    if (newBullet.Components[i] is ParticleEffect)
                    {
                        cachedComps.Add(newBullet.Components[i]);
                        newBullet.Components.RemoveAt(i);
                        i--;
                    }
                }

                // Encoded after its particle effects are removed, so the encoded string leaves them
                // out.
                int compression;
                string bulletString;
                EncodeCompressed(newBullet, out compression, out bulletString);

                //Remove any split-delta time the ship had and send it back to the network.
                if (Server() != null)
                {
                    // Uses Broadcast rather than BroadcastUDP, and the client path uses tcpClient,
                    // unlike WEAPONFIRE2, which uses UDP on both sides.
                    Server().Broadcast(
                        Command.WEAPONFIRE,
                        Global.Now.Ticks,
                        parent.ID,
                        wc.World,
                        compression, bulletString,
                        wc.netTime);
                }
                else
                {
                    Client().tcpClient.SendData(NetPack.Pack2(Command.WEAPONFIRE,
                        Global.Now.Ticks,
                        parent.ID,
                        wc.World,
                        compression, bulletString,
                        wc.netTime));
                }

                //Re-add removed items.
                for (int i = 0; i < cachedComps.Count; i++)
                    newBullet.Components.Add(cachedComps[i]);

                // Reset only after sending, so the next fire message from this root does not
                // repeat the same netTime.
                wc.netTime = 0.0f;
            }
        }

        /// <summary>
        /// Unlike SendWeaponFire, this sends only the weapon and bullet IDs, not an encoded bullet.
        /// The root lookup and the netTime reset work the same way.
        /// </summary>
        public static void SendWeaponFire2(Entity owner, Entity weapon, Entity bullet)
        {
            if (Client() != null || Server() != null)
            {
                //Get the root.
                Entity parent = owner;
                while (parent.Parent != null)
                    parent = parent.Parent;

                //Get its world.
                WorldComponent wc = parent.GetComp<WorldComponent>();

                if(Server() != null)
                {
                    Server().BroadcastUDP(Command.WEAPONFIRE2,
                        Global.Now.Ticks,
                        parent.ID,
                        wc.World,
                        weapon.ID,
                        bullet.ID,
                        wc.netTime);
                }
                else
                {
                    Client().udpClient.SendData(NetPack.Pack2(Command.WEAPONFIRE2,
                        Global.Now.Ticks,
                        parent.ID,
                        wc.World,
                        weapon.ID,
                        bullet.ID,
                        wc.netTime));
                }

                wc.netTime = 0.0f;
            }
        }

        #endregion

        #region Player Functions

        /// <summary>
        /// Awards (or subtracts) resources from a player's tally.
        /// </summary>
        public static void SendAwardPlayer(Player target, Reward r)
        {
            if (Client() != null || Server() != null)
            {
                //Make sure the target is valid.
                if (target != null)
                {
                    // Stays Guid.Empty on a server without a client. A client includes its own
                    // ClientID. A null target sends nothing.
                    Guid clientID = Guid.Empty;

                    if (Client() != null)
                        clientID = Client().ClientID;

                    // A server broadcasts the award over UDP, and a client sends it to the server.
                    if (Server() != null)
                    {
                        //Send to everyone else
                        Server().BroadcastUDP(Command.AWARDPLAYER, target.PlayerID, clientID, r);
                    }
                    else
                    {
                        Client().SendToServer(Command.AWARDPLAYER, target.PlayerID,
                            clientID, r);
                    }
                }
            }
        }

        /// <summary>
        /// The packet is built once. With tcp true it goes through the TCP broadcast or tcpClient;
        /// with the default false it goes over UDP.
        /// </summary>
        public static void SendScoreboardUpdate(Player p, bool tcp = false)
        {
            if (Client() != null || Server() != null)
            {
                byte[] data = NetPack.Pack2(Command.SCOREBOARDUPDATE,
                    p.PlayerID, p.PlayerType, p.Team, p.TempRewards, p.NetPing);

                if (Server() != null)
                {
                    if (tcp)
                        Server().BroadcastData(data);
                    else //UDP
                        Server().UDPServ.Broadcast(data, false);
                }
                else
                {
                    if (tcp)
                        Client().tcpClient.SendData(data);
                    else //UDP
                        Client().udpClient.SendData(data);
                }
            }
        }

        #endregion

        #region Entity Functions

        /// <summary>
        /// The entity runs OnSerialize and is then encoded. The server broadcasts it with the
        /// current tick time, and a client sends it to the server.
        /// </summary>
        public static void SendNewEntity(Entity n)
        {
            if (Client() != null || Server() != null)
            {
                n.OnSerialize();

                // A client with no active player also sends Guid.Empty.
                Guid effecter = Guid.Empty;
                //don't send the effector+owner ID if it's the server doing the sending,
                //we don't need it.
                if (Server() == null && Global.ActivePlayer != null)
                    effecter = Global.ActivePlayer.PlayerID;

                int compression;
                string entityToSend;
                EncodeCompressed(n, out compression, out entityToSend);

                if (Server() != null)
                {
                    Server().Broadcast(
                        Command.NEWENTITY,
                        effecter,
                        Global.Now.Ticks,
                        compression,
                        entityToSend);
                    return;
                }
                else if (Client() != null)
                {
                    Client().SendToServer(
                        Command.NEWENTITY,
                        effecter,
                        Global.Now.Ticks,
                        compression,
                        entityToSend);
                }
            }
        }

        /// <summary>
        /// The change is applied locally with NetChange before anything is sent. The same dxString
        /// then goes into the packet, so receivers get exactly the text the sender applied.
        /// </summary>
        public static void SendComponentChange(INetworkChangableComponent changedComponent,
            Entity effector, object dx)
        {
            if (Client() != null || Server() != null)
            {
                // The effector's OwnerID, or Guid.Empty when there is no effector.
                Guid effectorOwner = Guid.Empty;
                if (effector != null)
                    effectorOwner = effector.OwnerID;

                string dxString;

                // Types implementing INetworkPackable supply their own string form, and anything
                // else falls back to JSON.
                if(dx is INetworkPackable)
                {
                    dxString= (dx as INetworkPackable).ToNetworkPackedString();
                }
                else
                {
                    dxString = JSON.Serialize(dx, false);
                }
                
                changedComponent.NetChange(effector, dxString);

                byte[] pack = NetPack.Pack2(
                        Command.COMPONENTCHANGE,
                        changedComponent.Owner.ID,
                        effector != null ? effector.ID : Guid.Empty,
                        effectorOwner,
                        changedComponent.Name,
                        dxString);

                // NetDamageOverUDP picks the transport for both server and client. Every path
                // sends the same bytes, and none falls through to another.
                if (Server() != null)
                {
                    if (Global.Settings.NetDamageOverUDP)
                    {
                        Server().UDPServ.Broadcast(pack, false);
                        return;
                    }
                    else
                    {
                        Server().TCPServ.Broadcast(pack, false);
                        return;
                    }
                }
                else
                {
                    if (Global.Settings.NetDamageOverUDP)
                    {
                        Client().udpClient.SendData(pack);
                        return;
                    }
                    else
                    {
                        Client().tcpClient.SendData(pack);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Always sends three IDs: the dead entity, the effector and the effector's owner, the last
        /// two as Guid.Empty when there is no effector.
        /// </summary>
        public static void SendEntityDeath(Entity dead, Entity effector)
        {
            if(Server() != null)
            {
                if(effector != null)
                {
                    Server().Broadcast(
                        Command.ENTITYDEATH,
                        dead.ID,
                        effector.ID,
                        effector.OwnerID);
                    return;
                }
                else
                {
                    Server().Broadcast(
                        Command.ENTITYDEATH,
                        dead.ID,
                        Guid.Empty,
                        Guid.Empty);
                    return;
                }
            }
            else if(Client() != null)
            {
                if(effector != null)
                {
                    Client().SendToServer(
                        Command.ENTITYDEATH,
                        dead.ID,
                        effector.ID,
                        effector.OwnerID);
                    return;
                }
                else
                {
                    Client().SendToServer(
                        Command.ENTITYDEATH,
                        dead.ID,
                        Guid.Empty,
                        Guid.Empty);
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the same ENTITYDEATH command with empty effector fields, plus the parent's ID as a
        /// fourth argument.
        /// </summary>
        public static void SendEntityDeathParent(Entity dead, Entity parent)
        {
            if(Server() != null)
            {
                Server().Broadcast(Command.ENTITYDEATH,
                        dead.ID, Guid.Empty, Guid.Empty, parent.ID);
            }
            else if(Client() != null)
            {
                Client().SendToServer(Command.ENTITYDEATH,
                        dead.ID, Guid.Empty, Guid.Empty, parent.ID);
            }
        }

        #endregion

        #region Score Functions

        /// <summary>
        /// Sends the change amount for the named objective, not a total.
        /// </summary>
        public static void SendScoreChange(Player player, string objectiveName, int change)
        {
            if (Server() != null)
            {
                Server().Broadcast(Command.SCORECHANGE, player.PlayerID, objectiveName, change);
                return;
            }
            else if (Client() != null)
            {
                Client().SendToServer(Command.SCORECHANGE, player.PlayerID, objectiveName, change);
            }
        }

        public static void SendTimeLimit()
        {
            // Stays null when the rules have no limit. Otherwise the limit travels as TimeSpan
            // ticks; for example, 5 minutes becomes 3,000,000,000.
            long? time = null;
            if (Global.Session.Level.Rules.TimeLimit != null)
                time = Global.Session.Level.Rules.TimeLimit.Value.Ticks;

            if (Server() != null)
            {
                // The current round number goes out with the limit.
                Server().Broadcast(Command.SETTIMELIMIT, Global.Session.Round, time);
                return;
            }
            else if (Client() != null)
            {
                Client().SendToServer(Command.SETTIMELIMIT, Global.Session.Round, time);
            }
        }

        /// <summary>
        /// Carries the current round, the logic name and the value.
        /// </summary>
        public static void SendLogicValue(string logic, object value)
        {
            if (Server() != null)
            {
                Server().Broadcast(Command.SETLOGICVALUE, Global.Session.Round, logic, value);
                return;
            }
            else if (Client() != null)
            {
                Client().SendToServer(Command.SETLOGICVALUE, Global.Session.Round, logic, value);
            }
        }
        #endregion

        #region Pickups and Slots

        /// <summary>
        /// Sends the pickup to whichever host (server or client) exists.
        /// </summary>
        /// <param name="pickup">The pickup to send.</param>
        public static void SendPickup(Entity pickup)
        {
            // Both paths send the same packet from MakePickupPacket: the server through
            // BroadcastData, a client through tcpClient.
            if(Server() != null)
            {
                Server().BroadcastData(MakePickupPacket(pickup));
            }
            else if(Client() != null)
            {
                Client().tcpClient.SendData(MakePickupPacket(pickup));
            }
        }

        /// <summary>
        /// Takes the world from the parent when there is one, otherwise from the pickup itself. The
        /// slot fields stay CategoryEnum.Action and -1 when there is no parent, the parent has no
        /// SlotManager, or the pickup sits in none of its slots.
        /// </summary>
        internal static byte[] MakePickupPacket(Entity pickup)
        {
            Entity parent = pickup.Parent;
            WorldComponent wc = pickup.GetComp<WorldComponent>();

            Info3D world = parent != null ? parent.GetComp<WorldComponent>().World : wc.World;
            Guid parentID = Guid.Empty;
            CategoryEnum cat = CategoryEnum.Action;
            int offset = -1;

            if (parent != null)
            {
                parentID = parent.ID;

                SlotManager sm = parent.GetComp<SlotManager>();
                if (sm != null)
                {
                    Slot s = sm.FindObject(pickup);
                    if (s != null)
                    {
                        cat = s.Category;
                        offset = s.Number;
                    }
                }
            }

            // The category goes as its enum name string, followed by the slot number, the world
            // and the pickup's status.
            return NetPack.Pack2(
                    Command.PICKUP, parentID, pickup.ID, cat.ToString(), offset,
                    world, pickup.status);
        }

        /// <summary>
        /// Sends a pickup-create packet. This pickup will show up (if not picked up)
        /// on all clients. If picked up during initialization, it will be added automatically.
        /// </summary>
        /// <param name="pickup"></param>
        public static void SendPickupCreate(Entity pickup)
        {
            // Server and client send the same MakePickupCreatePacket bytes, over BroadcastData or
            // tcpClient.
            if (Server() != null)
            {
                Server().BroadcastData(MakePickupCreatePacket(pickup));
            }
            else if (Client() != null)
            {
                Client().tcpClient.SendData(MakePickupCreatePacket(pickup));
            }
        }

        /// <summary>
        /// Uses the same parent, world and slot lookup as MakePickupPacket, but encodes the whole
        /// pickup and leaves out its status.
        /// </summary>
        internal static byte[] MakePickupCreatePacket(Entity pickup)
        {
            Entity parent = pickup.Parent;
            WorldComponent wc = pickup.GetComp<WorldComponent>();

            Info3D world = parent != null ? parent.GetComp<WorldComponent>().World : wc.World;
            Guid parentID = Guid.Empty;
            CategoryEnum cat = CategoryEnum.Action;
            int offset = -1;

            if (parent != null)
            {
                parentID = parent.ID;

                SlotManager sm = parent.GetComp<SlotManager>();
                if (sm != null)
                {
                    Slot s = sm.FindObject(pickup);
                    if (s != null)
                    {
                        cat = s.Category;
                        offset = s.Number;
                    }
                }
            }

            int compression;
            string itemString;
            EncodeCompressed(pickup, out compression, out itemString);

            // The field order differs from PICKUP: parent ID, then the compression flag and
            // encoded pickup, then category, offset and world.
            return NetPack.Pack2(
                 Command.PICKUPCREATE, parentID, compression, itemString, cat.ToString(),
                 offset, world);
        }

        /// <summary>
        /// Sends a slot-item activate packet. The item specified in the slot of the ship given with the
        /// cateogry will have its Link property set as such, and its IsActive set to True for all
        /// connected players' copies. The timestamp will be used to sync up how long the item has
        /// been active for correctly.
        /// </summary>
        /// <param name="ship">The ship whose slot item is being activated.</param>
        /// <param name="cat">The category of the slot of interest.</param>
        /// <param name="slot">The offset of the slot of interest from 0 to N.</param>
        public static void SendSlotActivate(Entity ship, CategoryEnum cat, int slot)
        {
            // Expects the ship to have a SlotManager and a WorldComponent, and the selected slot
            // to have a Link. The indexer sm[cat, slot] picks the slot.
            if (Client() != null || Server() != null)
            {
                SlotManager sm = ship.GetComp<SlotManager>();
                Slot s = sm[cat, slot];
                Entity link = s.Link;

                // The linked entity is serialized and encoded, then sent with the ship's world and
                // the current tick time.
                link.OnSerialize();

                Info3D world = ship.GetComp<WorldComponent>().World;
                int compression;
                string linkString;
                EncodeCompressed(link, out compression, out linkString);

                if (Server() != null)
                {
                    Server().Broadcast(
                        Command.SLOTACTIVATE,
                        ship.ID,
                        cat.ToString(),
                        slot,
                        world,
                        Global.Now.Ticks,
                        compression,
                        linkString);
                }
                else
                {
                    Client().SendToServer(
                        Command.SLOTACTIVATE,
                        ship.ID,
                        cat.ToString(),
                        slot,
                        world,
                        Global.Now.Ticks,
                        compression,
                        linkString);
                }

                // Once sent, the linked entity's smoother is cleared if it has a WorldComponent.
                if (s.Link != null)
                {
                    WorldComponent sWorld = s.Link.GetComp<WorldComponent>();
                    if (sWorld != null)
                        sWorld.smoother = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Server only: sends one PLAYEROPTIONS broadcast per player, so 4 players produce 4
        /// messages. A client calling this sends nothing.
        /// </summary>
        public static void SendPlayerOptions(PlayerList players)
        {
            if (Server() != null)
            {
                for (int i = 0; i < players.Count; i++)
                    Server().Broadcast(
                        Command.PLAYEROPTIONS,
                        players[i].PlayerID,
                        players[i].Team,
                        players[i].PlayerType);
            }
        }

        /// <summary>
        /// Unlike the list overload, this one also lets a client send a single player's options to
        /// the server.
        /// </summary>
        public static void SendPlayerOptions(Player p)
        {
            if (Server() != null)
            {
                Server().Broadcast(
                        Command.PLAYEROPTIONS,
                        p.PlayerID,
                        p.Team,
                        p.PlayerType);
                return;
            }
            else if (Client() != null)
            {
                Client().SendToServer(
                    Command.PLAYEROPTIONS,
                    p.PlayerID,
                    p.Team,
                    p.PlayerType);
            }
        }

        /// <summary>
        /// Serializes o to JSON, compresses its UTF-8 bytes and Base64-encodes the result.
        /// Receivers read the string according to the flag.
        /// </summary>
        public static void EncodeCompressed(object o, out int compression, out string entityToSend)
        {
            string serialized = JSON.Serialize(o, false);

            byte[] bytes = Encoding.UTF8.GetBytes(serialized);
            byte[] compressed = Compression.Compress(bytes);
            string compressedString = Convert.ToBase64String(compressed);

            // Compares character counts. For example, JSON of 2,000 characters that compresses to
            // 300 bytes becomes 400 Base64 characters and is sent with flag 1. JSON of 40
            // characters that compresses to 50 bytes becomes 68 characters and is sent as plain
            // JSON with flag 0.
            if (compressedString.Length < serialized.Length)
            {
                compression = 1;
                entityToSend = compressedString;
            }
            else
            {
                compression = 0;
                entityToSend = serialized;
            }
        }
    }
}
