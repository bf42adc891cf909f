/*
 * Tracks an entity's health as a current/maximum value and sends every assignment to Current
 * through a pipeline: friendly-fire filtering, forwarding locally caused changes over the network
 * instead of applying them, scaling damage by the level's ratio, recording who dealt damage, and
 * running death and kill handling once the value reaches zero. Callers set EffectorEntity just
 * before assigning Current, and the setter clears it afterwards. Changes received from the network
 * enter through NetChange, which flags them so the setter applies them here instead of sending
 * them again. AddChange keeps a per-player damage ledger that healing pays off oldest first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Yargis.GUI;
using Yargis.Network;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "HP", Description = "Defines an entities health.")]
    public class HPComponent : CurrentMaxComponent, ICopyable<IEntityComponent>, INetworkChangableComponent
    {
        /// <summary>
        /// The entity causing the next change to Current; it must be set right before the
        /// assignment because the setter resets it to null in its finally block, even when the
        /// change is ignored.
        /// </summary>
        [Browsable(false), IgnoreDataMember]
        public Entity EffectorEntity;

        /// <summary>
        /// When true, the setter applies a change locally instead of forwarding it; NetChange sets
        /// it around its assignment and the setter sets it when no client or server is running.
        /// </summary>
        bool networkChange;
        bool forceFriendlyFireOn;
        /// <summary>
        /// Ledger of damage per player, kept in order of each player's latest hit; damage amounts
        /// are stored as negative numbers.
        /// </summary>
        List<EntityDamage> damagers;

        public HPComponent()
            : base(CompNames.HP)
        {

        }

        /// <summary>
        /// Only ForceFriendlyFireOn is copied here; the damage ledger and EffectorEntity are left
        /// unset on the copy.
        /// </summary>
        public HPComponent(HPComponent toCopy)
            : base(toCopy)
        {
            ForceFriendlyFireOn = toCopy.ForceFriendlyFireOn;
        }

        public HPComponent(float maximum)
            : base(CompNames.HP, maximum)
        {

        }

        [DefaultValue(false), Description("Friendly fire will damage this component even if it would normally stop the damage.")]
        public bool ForceFriendlyFireOn
        {
            get { return forceFriendlyFireOn; }
            set { forceFriendlyFireOn = value; }
        }

        /// <summary>
        /// Not serialized; AddChange creates it on first use, so it can be null until health first
        /// changes.
        /// </summary>
        [IgnoreDataMember, Browsable(false)]
        public List<EntityDamage> Damagers
        {
            get { return damagers; }
            set { damagers = value; }
        }

        public override IEntityComponent Copy()
        {
            return new HPComponent(this);
        }

        [IgnoreDataMember, Browsable(false)]
        public override float Current
        {
            get
            {
                return base.Current;
            }
            set
            {
                try
                {
                    // Debug invincibility drops every change, healing included.
                    if (Global.Game.DebugFlags[DebugFlag.Invincibility]) return;
                    // With no network session the change counts as already networked, so the
                    // forwarding branch below is skipped and it is applied directly.
                    if (Global.Network == null || (!Global.Network.IsClient && !Global.Network.IsServer))
                        networkChange = true;

                    // A teammate's change is dropped when friendly fire is off, unless the owner
                    // is on no real team or ForceFriendlyFireOn is set; this check does not look
                    // at the sign, so it drops a teammate's healing too.
                    if (EffectorEntity != null && Global.Session != null && Global.Session.Level != null
                        && !Global.Session.Level.Rules.FriendlyFire && EffectorEntity.Team == Owner.Team
                        && Owner.Team > Teams.LOWEST_NON_TEAM && !ForceFriendlyFireOn)
                        return;
                    if (!networkChange)
                    {
                        // A local effector sends the raw difference to the network and returns
                        // without changing health here, because the change is applied when it
                        // comes back through NetChange. A remote effector's change is dropped, and
                        // changes with no owned effector fall through.
                        if (EffectorEntity != null && EffectorEntity.HasOwner)
                        {
                            if (EffectorEntity.NetLocation == NetLocation.Local)
                            {
                                float last = base.Current;
                                float now = value;
                                float change = now - last;
                                TransmitNetworkGame.SendComponentChange(this, EffectorEntity, change);
                                return;
                            }
                            else if (EffectorEntity.NetLocation == NetLocation.Network)
                                return;
                        }
                    }
                    float damage;
                    // Only losses are scaled, so with ratio 0.5, current 100 and value 40, damage
                    // is -60 * 0.5 = -30 and health becomes 70, while healing is applied in full.
                    // Infinite results are clamped to exactly zero or exactly Max.
                    if (Global.Session != null && Global.Session.Level != null
                        && Global.Session.Level.Rules.DamageRatio != 1f)
                    {
                        damage = value - base.Current;
                        if (damage < 0f)
                            damage *= Global.Level.Rules.DamageRatio;
                        if (float.IsNegativeInfinity(damage))
                            damage = -base.Current;
                        else if (float.IsPositiveInfinity(damage))
                            damage = Max - base.Current;
                    }
                    else
                        damage = value - base.Current;
                    // The change is applied relative to the stored value, so with the ratio at 1
                    // health ends up equal to value.
                    base.Current += damage;
                    AddChange(EffectorEntity, damage);
                    if (Current <= 0)
                    {
                        // Death is handled by the side that owns the entity locally, or for an
                        // owned entity that is not its player's current ship.
                        if (Owner.NetLocation == NetLocation.Local
                            || (Owner.HasOwner && Owner != Owner.Owner.CurrentShipInSession))
                        {
                            if (Owner.status == EntityStatus.alive)
                            {
                                if (Global.Session != null && Global.Session.Level != null)
                                {
                                    // Push and pop are paired in try/finally so the script context
                                    // stack stays balanced if the script throws.
                                    LuaRunner.PushContext(this, null, "hpcomp.current");
                                    try
                                    {
                                        object[] ret = Global.Session.Level.OnDeath.Run();
                                        // A script returning a single true cancels the death, but
                                        // health is left at or below zero and the owner stays
                                        // alive.
                                        if (ret != null && ret.Length == 1 && ret[0] is Boolean && (Boolean)ret[0])
                                            return;
                                    }
                                    finally
                                    {
                                        LuaRunner.PopContext();
                                    }
                                    // A mod can also cancel the death here, before the status
                                    // changes.
                                    if (SessionModSupport.NotifySessionDeath(Owner))
                                        return;
                                }
                                // Marking the entity dead first means later assignments that reach
                                // zero skip this block, because it only runs while the status is
                                // alive.
                                Owner.status = EntityStatus.dead;
                                TransmitNetworkGame.SendEntityDeath(Owner, EffectorEntity);
                                if (Global.Session != null && Global.Session.Level != null && EffectorEntity != null)
                                {
                                    // Kill credit needs either everyone-kill logic or an effector
                                    // on a positive team, and then either friendly-fire team-kill
                                    // logic or an effector on another team.
                                    if (Global.Session.Level.AllowEveryoneKillLogic || EffectorEntity.Team > 0)
                                    {
                                        if (Global.Session.Level.AllowFFTeamKillLogic || EffectorEntity.Team != Owner.Team)
                                        {
                                            LuaRunner.PushContext(EffectorEntity, Owner, "hpcomp.current");
                                            try
                                            {
                                                Global.Session.Level.OnKill.Run();
                                            }
                                            finally
                                            {
                                                LuaRunner.PopContext();
                                            }
                                            SessionModSupport.NotifySessionKill(EffectorEntity, Owner);
                                        }
                                    }
                                }
                                DeathComponent dc = Manager.Get<DeathComponent>();
                                if (dc != null)
                                    dc.OnKilled(EffectorEntity);


                                // Only a local AI player's current ship, killed by an owned
                                // effector, posts a chat line naming the killer's owner.
                                if (Global.Session != null
                                    && Owner.HasOwner
                                    && Owner.Owner.PlayerType == PlayerType.AI
                                    && Owner.Owner.Location == NetLocation.Local
                                    && Owner.Owner.CurrentShipInSession == Owner
                                    && EffectorEntity != null
                                    && EffectorEntity.HasOwner)
                                {
                                    Global.Session.AddMessage((ReceivedChatMessage)("Killed by: " + EffectorEntity.Owner.Name));
                                }

                            }
                        }
                    }
                }
                finally
                {
                    EffectorEntity = null;
                }
            }
        }

        protected virtual void AddChange(Entity effector, float change)
        {
            // A positive change (healing) pays off the oldest entries first, carrying any leftover
            // into the next entry. For example, a ledger of [A -30, B -20] healed by 40 removes A
            // with 10 left over, then leaves B at -10.
            if (Damagers == null)
                Damagers = new List<EntityDamage>();
            if (change > 0)
            {
                while (change > 0 && Damagers.Count > 0)
                {
                    EntityDamage damage = Damagers[0];
                    float old = damage.Damage;
                    damage.Damage += change;
                    if (damage.Damage >= 0)
                    {
                        change = damage.Damage;
                        Damagers.RemoveAt(0);
                    }
                    else
                    {
                        // The updated entry is written back into the list so the partial payoff is
                        // stored.
                        Damagers[0] = damage;
                    }
                    if (damage.Damage < 0)
                        return;
                }
            }
            else if (change < 0)
            {
                // Damage with no effector is pooled under Guid.Empty with the name "Unknown".
                int index = -1;
                Guid ownerID = Guid.Empty;
                long team = 0L;
                string name = "Unknown";
                if (effector != null)
                {
                    ownerID = effector.OwnerID;
                    name = effector.HasOwner ? effector.Owner.Name : "Unknown";
                    team = effector.Team;
                }
                // Finds the first entry for the same player, so each player has at most one entry
                // as long as the list is only changed here.
                for (int i = 0; i < Damagers.Count && index == -1; i++)
                {
                    if (Damagers[i].PlayerID == ownerID)
                    {
                        index = i;
                    }
                }
                // The merged entry takes the team and name from the latest hit and moves to the
                // end, so the front of the list always holds the hit that is least recent.
                EntityDamage damage = new EntityDamage(ownerID, team, name, change);
                if (index != -1)
                {
                    EntityDamage other = Damagers[index];
                    damage.Damage += other.Damage;
                    int newIndex = Damagers.ShuffleToEnd(index);
                    Damagers[newIndex] = damage;
                }
                else
                    Damagers.Add(damage);
            }
        }

        /// <summary>
        /// Used to change the value by a networked game.
        /// </summary>
        /// <param name="effector">The entity causing the change.</param>
        /// <param name="dx">The change, as an invariant-culture number.</param>
        public void NetChange(Entity effector, string dx)
        {
            // The setter clears EffectorEntity after the assignment.
            EffectorEntity = effector;
            try
            {
                // Marks the change as coming from the network so the setter applies it (including
                // the damage ratio and death handling) instead of forwarding it again; the flag is
                // reset in finally even if the setter throws.
                networkChange = true;
                // The delta is parsed with the invariant culture so a value such as "-12.5" reads
                // the same on every machine.
                Current = Current + Single.Parse(dx, NumberFormatInfo.InvariantInfo);
            }
            finally
            {
                networkChange = false;
            }
        }
    }
}
