/*
 * Holds a participant's profile and per-game state: identity, input maps, team, owned entities
 * with a selected storage ship, money and experience kept in PermRewards, and round, game and
 * lifetime scores. Two ship links exist side by side. CurrentShip points into the inventory and is
 * stored by ID, while CurrentShipInSession is the live session entity, resolved lazily from its
 * ID. A game runs PrepareForGame, then StartRound and EndRound for each round, then EndGame, which
 * folds scores upward, makes TempRewards from Award permanent and applies level-ups. OnSerialize
 * and OnDeserialize keep the ID fields and object links consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using XEL;
using PlazSharp;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using Xel = XEL.Xel;
using Yargis.Components;
using System.Runtime.Serialization;


namespace Yargis
{
    /// <summary>
    /// Player information is contained in this class. Note that a Player is not the player entity!
    /// </summary>
    public class Player : IGameSerializable
    {
        /// <summary>
        /// Upper bound on name length; PlayerSetup.CreateDefaultPlayer truncates longer names to
        /// this many characters.
        /// </summary>
        public static readonly int MaxCharactersForName = 16;

        /// <summary>
        /// Ceiling checked by CanLevelUp; once Level reaches it, no further level-up happens
        /// whatever the experience.
        /// </summary>
        public static readonly int MaxLevel = 100;

        /// <summary>
        /// Cached live entity, excluded from serialization so only CurrentShipInSessionID is
        /// stored; the getter rebuilds the reference from that ID.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnoreDataMember]
        private Entity currentShipInSession;
        public System.Guid CurrentShipInSessionID = System.Guid.Empty;
        /// <summary>
        /// The User's current ship - The world-active entity
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnoreDataMember]
        public Entity CurrentShipInSession
        {
            // Returns the cached entity if set; otherwise, with a non-empty ID and an existing
            // session, it looks the ID up in the session's objects and assigns the result through
            // the setter, so a null lookup also clears the ID and later reads return null without
            // looking again.
            get
            {
                if (currentShipInSession != null)
                {
                    return currentShipInSession;
                }
                if (CurrentShipInSessionID == System.Guid.Empty)
                {
                    return null;
                }
                if (Global.Session == null)
                {
                    return null;
                }
                CurrentShipInSession = Global.Session.Objects[CurrentShipInSessionID];
                return currentShipInSession;
            }
            set
            {
                // The setter keeps the ID in step with the reference: null stores Guid.Empty,
                // anything else stores its ID.
                currentShipInSession = value;
                if (value == null)
                {
                    CurrentShipInSessionID = System.Guid.Empty;
                }
                else
                {
                    CurrentShipInSessionID = value.ID;
                }
            }
        }

        /// <summary>
        /// All entities the player owns, ships included; Ships filters it by category and the
        /// serialization hooks delegate to it.
        /// </summary>
        public EntityList Inventory = new EntityList();
        /// <summary>
        /// The User's current ship - An entity useful for storage
        /// </summary>
        public System.Guid CurrentShipID = System.Guid.Empty;
        /// <summary>
        /// Identity used by PlayerList.GetPlayerByID; the named constructor assigns a fresh GUID,
        /// the parameterless one leaves it empty.
        /// </summary>
        public System.Guid PlayerID = System.Guid.Empty;
        [IgnoreDataMember]
        public long NetPlayerConn = -1;
        [IgnoreDataMember]
        public string NetIpAddress = string.Empty;

        /// <summary>
        /// Recomputed from Inventory on every read, so it reflects additions and removals at once.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore, IgnoreDataMember]
        public EntityList Ships
        {
            get
            {
                return Inventory.GetAllByCategory(CategoryEnum.ship);
            }
        }

        private Entity currentShip;

        /// <summary>
        /// Selected ship for storage, ignored by serializers; the setter keeps CurrentShipID in
        /// step, and OnDeserialize restores the reference from that ID.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public Entity CurrentShip
        {
            get { return currentShip; }
            set
            {
                currentShip = value;
                if (value == null)
                    CurrentShipID = System.Guid.Empty;
                else
                    CurrentShipID = value.ID;
            }
        }

        #region Input

        /// <summary>
        /// When non-null, PlayerList.UnsetNetNames moves this value into Name and clears it.
        /// </summary>
        public string NetName;

        public PlayerType PlayerType;

        public NetLocation Location;

        [IgnoreDataMember]
        public float NetPing;

        /// <summary>
        /// Defaults to the first controller and is excluded from both serializers.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public Nullable<PlayerIndex> InputPlayerIndex = PlayerIndex.One;

        public int InputTiltToThumbstick;

        public bool InputTiltReverse;

        public bool InputByMouse = true;

        public int InputPreset;

        public InputMap InputMap;

        public InputMap InputMap2;

        public InputMap InputMap3;

        #endregion

        private string name;

        /// <summary>
        /// Builds a new InputMap from the three maps on every read, so changes to any of them show
        /// up on the next access.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public InputMap CombinedInputMap
        {
            get
            {
                return new InputMap(InputMap, InputMap2, InputMap3);
            }
        }

        public string Name { get { return name; } set { name = value; } }

        #region Teams

        private long team;

        public long Team { get { return team; } set { team = value; } }

        #endregion

        #region Game variables

        /// <summary>
        /// Proxy for PermRewards.money, so Buy and Sell change the permanent rewards directly;
        /// PermRewards already carries the value when serialized.
        /// </summary>
        [IgnoreDataMember]
        public decimal Money
        {
            get
            {
                return PermRewards.money;
            }
            set
            {
                PermRewards.money = value;
            }
        }

        /// <summary>
        /// Permanent money and experience; MakeRewardsPermanent adds TempRewards into it.
        /// </summary>
        public Reward PermRewards = new Reward(0, 1000);

        public int Level = 1;

        /// <summary>
        /// Proxy for PermRewards.xp, which LevelUp spends.
        /// </summary>
        [IgnoreDataMember]
        public int ExpPoints
        {
            get
            {
                return PermRewards.xp;
            }
            set
            {
                PermRewards.xp = value;
            }
        }

        #endregion

        #region Singleplayer

        /// <summary>
        /// Rewards gathered by Award during a game; reset by PrepareForGame and kept only after
        /// MakeRewardsPermanent.
        /// </summary>
        public Reward TempRewards = new Reward(0, 0);

        public CampaignData CampaignData = new CampaignData();

        #endregion

        #region Scores

        public TimeSpan TimeInGame = TimeSpan.Zero;

        /// <summary>
        /// Lifetime totals, increased by EndGame with the finished game's scores.
        /// </summary>
        public Scores universalScores = new Scores();

        public Scores currentRoundScores = new Scores();

        public Scores currentGameScores = new Scores();

        /// <summary>
        /// Game totals so far plus the round in progress, computed on each read;
        /// PlayerList.SumTotalScores adds these across players.
        /// </summary>
        public Scores currentTotalScores
        {
            get
            {
                return currentRoundScores + currentGameScores;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Used by serializers; leaves PlayerID empty and the input maps null.
        /// </summary>
        public Player()
        {
        }

        /// <summary>
        ///   Create a new player
        /// </summary>
        public Player(string n) : this()
        {
            // Sets up a brand-new profile: fresh PlayerID, input preset 0, the default keyboard
            // map and two gamepad maps.
            Name = n;
            PlayerID = System.Guid.NewGuid();
            InputPreset = 0;
            this.InputMap = Yargis.InputMap.DefaultMapKey5();
            InputMap2 = Yargis.InputMap.DefaultMapPad();
            InputMap3 = Yargis.InputMap.DefaultMapPad3();

            // statistics, ranking, honor etc
            universalScores = new Scores();
        }

        #endregion

        #region Serialization

        #region Library

        /// <summary>
        /// The ID is refreshed from CurrentShip before the inventory serializes, so the stored ID
        /// matches the selected ship.
        /// </summary>
        public void OnSerialize()
        {
            // store current ship id, or an empty id for void
            if (CurrentShip != null)
                CurrentShipID = CurrentShip.ID;
            else
                CurrentShipID = System.Guid.Empty;

            Inventory.OnSerialize();
        }

        /// <summary>
        /// The inventory deserializes first so its entities are ready, then it is scanned for the
        /// entity whose ID equals CurrentShipID.
        /// </summary>
        public void OnDeserialize()
        {
            // restore link with current ship

            Inventory.OnDeserialize();
            bool found = false;
            for (int i = 0; i < Inventory.Count; i++)
            {
                if (Inventory[i].ID == CurrentShipID)
                {
                    // found ship, restore link
                    CurrentShip = Inventory[i];
                    found = true;
                    break;
                }
            }
            // If nothing matched, for example because the stored ID was empty, the first inventory
            // ship becomes current; with no ships CurrentShip becomes null and the setter resets
            // CurrentShipID.
            if (found == false)
            {
                CurrentShip = Ships.FirstOrDefault();
            }
        }

        #endregion

        #endregion

        #region Actions

        #region Inventory Actions

        /// <summary>
        ///   Uses our current rewards to buy a new object. The object gets set as our player's OWNED object. (this doesn't automatically put the object in a ship)
        /// </summary>
        /// <param name="typeToBuy">Object to buy</param>
        /// <returns>The newly-created object, or null if unable to purchase.</returns>
        public Entity Buy(Entity typeToBuy)
        {
            Entity newEntity = null;

            // A purchase needs an Unlockable component and enough Money; otherwise nothing changes
            // and null is returned.
            Unlockable unlockable = typeToBuy.GetComp<Unlockable>();
            if (unlockable != null && Money >= unlockable.Price)
            {
                // The price is deducted before the instance is created.
                Money -= unlockable.Price;

                // create the new entity
                try
                {
                    // CreatingTypes is raised only around CreateInstance and lowered in finally,
                    // so an exception cannot leave it raised.
                    ParticleTemplate.CreatingTypes = true;
                    newEntity = typeToBuy.CreateInstance();
                }
                finally
                {
                    ParticleTemplate.CreatingTypes = false;
                }

                // add new object to us
                this.Inventory.Add(newEntity);
            }

            return newEntity;
        }

        /// <summary>
        ///   Removes the specified item from the player's ownership, and adds it's sell-price to the player's money supply.
        /// </summary>
        /// <param name="objToSell">Object to sell</param>
        /// <returns></returns>
        public Slot SellFromShip(Ship ship, Entity objToSell)
        {
            // Goes on only when the slot found for the object links to exactly that object;
            // otherwise null is returned and nothing is sold.
            Slot slot = ship.Slots.FindObject(objToSell);
            if (slot != null && slot.Link == objToSell)
            {

                // Sell credits the money and destroys the object before it leaves the slots;
                // without an Unlockable nothing is sold and null is returned.
                if (Sell(objToSell) == false)
                {
                    return null;
                }

                // Returns whatever Slots.Remove yields for the object.
                return ship.Slots.Remove(objToSell);
            }

            return null;
        }

        /// <summary>
        ///   Removes the specified item from the player's ownership. The item is NOT removed from the player's ships, if applicable.
        /// </summary>
        /// <param name="objToSell">Object to sell</param>
        /// <returns></returns>
        public bool SellFromInventory(Entity objToSell)
        {
            // Should never hit these cases
            if (Ships.Count == 1 && Ships.Contains(objToSell))
            {
                // Selling the player's only ship is refused.
                return false;
            }
            // The selected ship cannot be sold either, even when other ships remain.
            if (objToSell == CurrentShip)
            {
                return false;
            }

            // Objects outside the inventory are refused; owned ones are credited and destroyed by
            // Sell first, then removed from Inventory only if that succeeded.
            if (Inventory.Contains(objToSell))
            {
                if (Sell(objToSell) == false)
                {
                    return false;
                }

                Inventory.Remove(objToSell);

                return true;
            }

            return false;
        }

        /// <summary>
        ///   Removes the specified item, returning its sell value to the player's supply. (no ownership checks are made)
        /// </summary>
        /// <param name="objToSell">Object to sell</param>
        /// <returns>True if sold, false if not.</returns>
        protected bool Sell(Entity obj)
        {
            // Credits SellPrice, not the purchase price, and destroys the entity immediately;
            // without an Unlockable it returns false and changes nothing.
            Unlockable unlockable = obj.GetComp<Unlockable>();
            if (unlockable != null)
            {
                // sell
                Money += unlockable.SellPrice;
                obj.DestroyNow();
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Game actions

        /// <summary>
        /// Clears per-game state: the live ship link, game and round scores, and the temporary
        /// rewards gathered by Award.
        /// </summary>
        public void PrepareForGame()
        {
            CurrentShipInSession = null;
            currentGameScores = new Scores();
            currentRoundScores = new Scores();
            TempRewards = new Reward(0, 0);
        }

        public void StartRound(GameSession session)
        {
            // Observers are moved to Teams.LOWEST_NON_TEAM at every round start.
            if (PlayerType == PlayerType.Observer)
            {
                Team = Teams.LOWEST_NON_TEAM;
            }
            // The finished round's scores are added to the game totals before being replaced; when
            // the session has no level, the round scores are not replaced.
            currentGameScores += currentRoundScores;
            if (session.Level != null)
                currentRoundScores = new Scores(session.Level.Objectives);

            // destroy all used objects
            for (int i = 0; i < session.Objects.Count; i++)
            {
                // Every session object owned by this player is destroyed so the round starts
                // without leftovers.
                if (session.Objects[i].Owner == this)
                {
                    session.Objects[i].Destroy();
                }
            }

            // The live ship is destroyed and unlinked; reading the property first may resolve it
            // from CurrentShipInSessionID.
            if (CurrentShipInSession != null)
            {
                CurrentShipInSession.Destroy();
                CurrentShipInSession = null;
            }
        }

        public void EndRound()
        {
            // Adds the session's time, so Global.Session must be set when this runs.
            TimeInGame += Global.Session.TimeInGame;
        }

        public void EndGame()
        {
            // make temporary values permanent
            currentGameScores += currentRoundScores;
            // Round scores are folded in and cleared here so the universal scores below receive
            // the complete game.
            currentRoundScores = new Scores();
            // Must run before leveling, since LevelUp spends PermRewards.xp through ExpPoints.
            MakeRewardsPermanent();

            // level up
            this.LevelUpToExperience();

            // Drops only the link; the entity itself is not destroyed here.
            CurrentShipInSession = null;

            // update universal scores
            universalScores += currentGameScores;
        }

        /// <summary>
        /// Level-up the player (doesn't respent)
        /// </summary>
        /// <returns></returns>
        public bool LevelUp()
        {
            // Spends the next level's cost from experience, clamped at zero, and increments Level.
            // Example: Level 1 with 150 xp pays ExpForLv(2) = 108, leaving 42 xp at level 2.
            if (this.CanLevelUp)
            {
                this.ExpPoints -= ExpForLv(this.Level + 1);
                this.ExpPoints = (int) MathHelper.Clamp(this.ExpPoints, 0f, int.MaxValue);

                this.Level++;

                return true;
            }
            else
            {
                return false;
            }
        }

        public int LevelUpToExperience()
        {
            int levelsGained = 0;

            // Each pass spends at least 108 xp, since every level above one costs that much or
            // more, or stops at MaxLevel, so the loop ends. Continuing the example, 42 xp is short
            // of ExpForLv(3) = 127, so one level is gained.
            while (this.CanLevelUp)
            {
                this.LevelUp();

                levelsGained++;
            }

            return levelsGained;
        }

        /// <summary>
        /// Checks if the Player has enough experience accumulated to level up
        /// </summary>
        public bool CanLevelUp
        {
            get
            {
                // True while Level is below MaxLevel and ExpPoints is at least ExpForLv(Level +
                // 1).
                return this.Level < MaxLevel && !(this.ExpPoints < Player.ExpForLv(this.Level + 1));
            }
        }

        public void Award(Achievement what, Player enemy, int spLevel)
        {
            // create the reward throught the achievements via the index
            var r = Reward.Get(what, this, enemy, spLevel);
            // Reward.Get builds the reward from the achievement, both players and spLevel; it is
            // then awarded and sent over the network like any other.
            this.Award(r, false);
        }

        public void Award(Reward r)
        {
            // Same as Award(r, false), so the award is also sent over the network.
            Award(r, false);
        }

        public void Award(Reward r, bool netReal)
        {
            // Only with netReal false is the award sent through TransmitNetworkGame; passing true
            // applies it locally without sending.
            if (!netReal)
            {
                Yargis.Network.TransmitNetworkGame.SendAwardPlayer(this, r);
            }

            // Goes into TempRewards, so it lasts only if MakeRewardsPermanent runs, which EndGame
            // does.
            TempRewards.Add(r);

            // show particles showing the player gained something

            // money
            float amount = (float)r.money;

            // Vertical offset for floating texts: the money text sits 45 units above the ship and
            // each shown text moves the next one 40 lower, so experience shown after money appears
            // at 5.
            float ypos = 0;

            // Text is shown only for a non-zero amount while the live ship exists and is alive.
            if (amount != 0 && CurrentShipInSession != null && CurrentShipInSession.status == EntityStatus.alive)
            {
                string moneystr = "+";
                Color c = Color.Gold;
                if (amount < 0)
                {
                    // Negative amounts are drawn in red without the leading plus.
                    moneystr = "";
                    c = Color.Red;
                }
                moneystr += Yargis.GUI.Screens.Hangar.FormatMoney(r.money);

                Components.WorldComponent wc = CurrentShipInSession.GetComp<Components.WorldComponent>();

                // Without a WorldComponent or particle system no text is drawn and the offset is
                // not advanced.
                if (wc != null && Global.Particles != null)
                {
                    Global.Particles.showText(moneystr, wc.Location + Vector3.Up * (45 + ypos), c, 1.0f);
                    ypos -= 40;
                }
            }

            // exp
            amount = r.xp;
            if (amount != 0 && CurrentShipInSession != null && CurrentShipInSession.status == EntityStatus.alive)
            {
                string expstr = "+";
                Color c = Color.LightGreen;
                if (amount < 0)
                {
                    expstr = "-";
                    c = Color.Red;
                }
                expstr = expstr + r.xp + " exp";

                Components.WorldComponent wc = CurrentShipInSession.GetComp<Components.WorldComponent>();

                if (wc != null && Global.Particles != null)
                {
                    Global.Particles.showText(expstr, wc.Location + Vector3.Up * (45 + ypos), c, 1.0f);
                    ypos -= 40;
                }
            }
        }

        // Note: Any objects given to the player via reward must be made known to each client!
        public void MakeRewardsPermanent()
        {
            // TempRewards itself is not cleared here; PrepareForGame resets it for the next game.
            PermRewards.Add(TempRewards);
        }

        public static int ExpForLv(int lv)
        {
            // Levels 1 and below cost nothing; above that the cost is lv cubed plus 100, e.g.
            // level 2 costs 108, level 3 costs 127, level 10 costs 1100.
            if (lv <= 1)
            {
                return 0;
            }
            else
            {
                return (int)Math.Pow(lv, 3) + 100;
            }
        }

        #endregion

        #endregion

        #region To string

        public override string ToString()
        {
            // Returns Name, which is null for a Player built with the parameterless constructor
            // until a name is set.
            return Name;
        }

        #endregion
    }

}
