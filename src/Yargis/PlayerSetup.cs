/*
 * Builds the first local profile: it settles on a player name, creates the Player and gives it a
 * starting ship that is both an inventory item and the current ship.
 */
using System;
using System.Xml.Serialization;

using PlazSharp;
using PlazSharp.Serialization;
using PlazSharp.Network.Server;

using XEL;
using Yargis.Components;
using Yargis.Network;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Yargis.Components;

namespace Yargis
{
    public static class PlayerSetup
    {

        /// <summary>
        /// Sets up the local game for a first startup
        /// </summary>
        public static Player CreateDefaultPlayer(string newName)
        {
            // find the player name

            if (newName == null || newName.Length == 0)
            {
                // Name fallback order: the argument, the current account's given name, the
                // environment user name, then Pilot; lookup exceptions are swallowed so each
                // failure falls through to the next source.
                try
                {
                    var currentPrincipal = System.DirectoryServices.AccountManagement.UserPrincipal.Current;
                    newName = currentPrincipal.GivenName;
                }
                catch { }
                if (newName == null || newName.Length == 0)
                {
                    try
                    {
                        newName = Environment.UserName;
                    }
                    catch { }
                }
            }

            if (newName == null || newName.Length == 0)
            {
                newName = "Pilot";
            }

            // Longer names are cut, e.g. a 20-character name keeps its first 16 characters.
            if (newName.Length > Player.MaxCharactersForName)
            {
                newName = newName.Substring(0, Player.MaxCharactersForName);
            }

            // create player
            Player p = new Player(newName);

            // create starting ship
            try
            {
                // CreatingTypes stays raised only while the ship is created and is lowered in
                // finally.
                ParticleTemplate.CreatingTypes = true;
                var ship = CreateDefaultShip(p);

                // add the ship to player's inventory
                p.Inventory.Add(ship);

                // make this the current ship
                p.CurrentShip = ship;
            }
            finally
            {
                ParticleTemplate.CreatingTypes = false;
            }


            return p;
        }

        public static Entity CreateDefaultShip(Player owner)
        {
            // Instantiates the Arcas type, which must exist in ObjectTypesStore, initializes
            // components after the owner is set, and places the ship on team 1 at a fixed spot.
            var ship = (Ship)Global.Game.ObjectTypesStore.Get("Arcas").CreateInstance();
            ship.Owner = owner;
            ship.Components.Initialize(ship);
            ship.Object.Team = 1;
            ship.World.Location = new Vector3(-100, 100, 0);
            return ship;
        }

    }
}
