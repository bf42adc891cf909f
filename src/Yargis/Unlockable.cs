/*
 * Component holding an entity's hangar price and unlock requirements. SellPrice takes
 * SellingMultiplier of this entity's own price and adds the sell price of each child object's
 * Unlockable, recursing through the child tree. Its setter converts a sell price back into a buy
 * price. CompareTo orders by requirements, then price, then owner name. CompareEntities lifts that
 * order to whole entities so entity lists can be sorted, with entities lacking the component
 * placed first.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Yargis.Components;

namespace Yargis
{
    /// <summary>
    /// Build entities that can be unlocked in the hangar.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Unlockable", 
        Description = "Defines requirements to unlock and buy this entity in the hangar.")]
    public class Unlockable : EntityComponent, IComparable<Unlockable>
    {
        #region Constructors

        public Unlockable()
            : base(CompNames.UNLOCKABLE)
        {

        }
        /// <summary>
        /// UnlockReqs receives the single-player level before the player level, the reverse of this
        /// constructor's parameter order.
        /// </summary>
        public Unlockable(decimal price, int plyLv, int sngPlyLv, string achieves)
            : this()
        {
            this.Price = price;
            this.Reqs = new UnlockReqs(sngPlyLv, plyLv, achieves);
        }
        public Unlockable(decimal price, int plyLv)
            : this(price, new UnlockReqs(plyLv))
        {

        }
        public Unlockable(decimal price, UnlockReqs reqs)
            : this()
        {
            this.Price = price;
            this.Reqs = reqs;
        }
        public Unlockable(Unlockable toCopy)
            : this()
        {
            // Reqs is assigned, not cloned.
            this.Price = toCopy.Price;
            this.Reqs = toCopy.Reqs;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Amount to multiply the buying price to get the selling price.
        /// </summary>
        public static decimal SellingMultiplier = 0.75M;

        #endregion

        #region Properties

        /// <summary>
        /// Reqs to unlock and to buy.
        /// </summary>
        public UnlockReqs Reqs
        { get; set; }

        /// <summary>
        /// The amount of in-game money (NOT real-money) required to purchase the entity.
        /// </summary>
        public decimal Price
        { get; set; }

        /// <summary>
        /// Gets the price the entity can be sold for.
        /// </summary>
        [IgnoreDataMember]
        [Description("Sale price of the entity, including child entities.")]
        public decimal SellPrice
        {
            get
            {
                // Example: Price 100 gives 75; one child with Price 40 and no children of its own
                // adds 30, for 105.
                decimal sum = Price * SellingMultiplier;

                if (Owner != null)
                {
                    for (int i = 0; i < Owner.Objects.Count; i++)
                    {
                        var comp = Owner.Objects[i].GetComp<Unlockable>();
                        if (comp != null)
                            sum += comp.SellPrice;
                    }
                }

                return sum;
            }
            set
            {
                // Only this entity's Price changes and children are ignored, so reading SellPrice
                // back adds their share again. Setting 75 yields a Price of about 100, since the
                // decimal reciprocal of 0.75 is rounded.
                this.Price = value * (1M / SellingMultiplier);
            }
        }

        #endregion

        #region Methods

        public override IEntityComponent Copy()
        {
            return new Unlockable(this);
        }

        public int CompareTo(Unlockable other)
        {
            // Reqs must be set on both sides; the owner-name tiebreak applies only when both
            // components belong to entities.
            int reqs = Reqs.CompareTo(other.Reqs);
            if (reqs != 0)
                return reqs;
            int price = Price.CompareTo(other.Price);
            if (price != 0)
                return price;
            if (Owner != null && other.Owner != null)
                return Owner.Name.CompareTo(other.Owner.Name);
            return 0;
        }

        /// <summary>
        /// Compares two entities based on their unlockable components.
        /// </summary>
        public static int CompareEntities(Entity a, Entity b)
        {
            var ua = a.GetComp<Unlockable>();
            var ub = b.GetComp<Unlockable>();
            // An entity with the component sorts after one without (returns 1). Two entities
            // without it fall back to name order, so plain entities come first, alphabetically.
            if (ua != null)
            {
                if (ub != null)
                    return ua.CompareTo(ub);
                return 1;
            }
            else
            {
                if (ub != null)
                    return -1;
                return a.Name.CompareTo(b.Name);
            }
        }

        public override string ToString()
        {
            return String.Format("Price={0}& PlayerLevel={1}& SinglePlayerLevel={2}& Achievements={3}", Price, Reqs.PlayerLevel, Reqs.SinglePlayer, Reqs.Achievements);
        }
        #endregion
    }
}
