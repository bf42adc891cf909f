using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Yargis
{
    /// <summary>
    /// Stores index for a corresponding object by ID.
    /// </summary>
    public class Slot : IGameSerializable
    {
        /// <summary>
        /// Default number for a slot, which means no number specified.
        /// </summary>
        public static readonly int DefaultNumber = -1;

        /// <summary>
        /// Not serialized. After loading, only LinkID survives, and RestoreLink rebuilds this
        /// reference from it.
        /// </summary>
        [IgnoreDataMember] Entity link;

        /// <summary>
        /// ID of linked entity.
        /// </summary>
        public Guid LinkID;

        /// <summary>
        /// Slot number by category.
        /// </summary>
        public int Number { get { return number; } set { number = value; } } int number;

        /// <summary>
        /// For strange human-reasons, numbers are backend indexed to be zero-based. This returns a version that accounts for that (index+1). You shouldn't try to use this except for display purposes.
        /// </summary>
        public int DisplayNumber { get { return Number+1; } set { Number = value-1; } }

        /// <summary>
        /// Category of parts to be placed in this slot.
        /// </summary>
        public CategoryEnum Category { get { return cat; } set { cat = value; } } CategoryEnum cat;

        /// <summary>
        /// Whether or not this slot has something in it
        /// </summary>
        [IgnoreDataMember][Browsable(false)]
        public bool IsFilled { get { return Link != null; } }

        /// <summary>
        /// Whether or not this slot is empty
        /// </summary>
        [Browsable(false)][IgnoreDataMember]
        public bool IsEmpty { get { return Link == null; } }

        /// <summary>
        /// The name of this slot
        /// </summary>
        [IgnoreDataMember][Browsable(false)]
        public string Name { get { return Category.ToString() + DisplayNumber; } }

        /// <summary>
        /// Link to a loaded Entity
        /// </summary>
        [IgnoreDataMember]
        public Entity Link
        {
            // Every assignment goes through the category filter, so a rejected entity empties the
            // slot instead of leaving the old link in place.
            get { return link; }
            set
            {
                // An entity this slot cannot hold turns into null here. The slot then ends up
                // empty and LinkID becomes Guid.Empty.
                value = getAcceptableItem(value);
                link = value;
                if (link == null)
                    LinkID = Guid.Empty;
                else
                {
                    // LinkID is kept in step with the link on every successful set, so saving
                    // always writes the current entity's ID.
                    LinkID = value.ID;
                    // Each successful fill, including re-assigning the same entity, restarts a
                    // lock of about a third of a second.
                    LockForSeconds(0.33f);
                }
            }
        }
        /// <summary>
        /// Determine if this slot can consume the specified object for the purposes of this slot
        /// </summary>
        /// <param name="item">object to consume</param>
        /// <returns>Entity object to consume if consumption is allowed, otherwise null</returns>
        Entity getAcceptableItem(Entity item)
        {
            // Action slots take both Items and Weapons. Every other slot takes only its own
            // category. This matches CanHold, so the two must be changed together.
            if (item == null)
                return null;
            else if ((Category == CategoryEnum.Action && (item.Category == CategoryEnum.Item || item.Category == CategoryEnum.Weapon))
                     || item.Category == this.Category)
                return item;
            else
                return null;
        }

        /// <summary>
        /// Check if this slot can hold an entity.
        /// </summary>
        /// <param name="incoming">Entity to check against this slot.</param>
        /// <returns>True if can hold, false if entity null or cannot be held.</returns>
        public bool CanHold(Entity incoming)
        {
            // Same rule as getAcceptableItem, but it answers the question without changing the
            // slot.
            if (incoming == null)
                return false;
            else if ((Category == CategoryEnum.Action && (incoming.Category == CategoryEnum.Item || incoming.Category == CategoryEnum.Weapon))
                     || incoming.Category == this.Category)
                return true;
            else
                return false;
        }

        /// <summary>
        /// When you put something into a slot, it locks the slot for a certain number of seconds. Specify with this.
        /// </summary>
        /// <param name="sec">seconds to lock slot for</param>
        public void LockForSeconds(float sec) { EndLockAt = DateTime.Now.AddSeconds(sec); }

        /// <summary>
        /// This is good for a couple of things: preventing slot from emitting Left events, and helping to determine if an entity should become unslotted. (We don't unslot if it's locked)
        /// </summary>
        [Browsable(false)]
        public bool Locked { get { return DateTime.Now < EndLockAt; } }

        /// <summary>
        /// Point at which this should no longer be locked. This is updated automatically when the Link changes - you shouldn't increment it ever.
        /// </summary>
        public DateTime EndLockAt = DateTime.MinValue;

        /// <summary>
        /// Empty constructor. Nothing to see here.
        /// </summary>
        public Slot() { }
        /// <summary>
        /// Construct a new Slot to a category and number.
        /// </summary>
        /// <param name="cat">Callback to this.Category</param>
        /// <param name="num">Callback to this.Number</param>
        public Slot(CategoryEnum cat, int num) : this(cat, num, null, Guid.Empty) { }
        /// <summary>
        /// Construct a new Slot to a category and number, and specify a Link.
        /// </summary>
        /// <param name="cat">Callback to this.Category</param>
        /// <param name="num">Callback to this.Number</param>
        /// <param name="link">Callback to this.Link</param>
        /// <param name="linkID">Callback to this.LinkID</param>
        public Slot(CategoryEnum cat, int num, Entity link, Guid linkID)
        {
            // Number and Category must be set before Link, because the category filter in the Link
            // setter reads Category.
            Number = num;
            Category = cat;
            // With a null link, this clears LinkID and does not start the lock.
            Link = link;
            // LinkID is assigned after Link and overwrites whatever the setter stored. This lets a
            // slot carry an ID with no loaded entity, ready for RestoreLink. If the ID passed in
            // differs from the link's ID, the two disagree.
            LinkID = linkID;
        }
        /// <summary>
        /// Copy constructor. Clone an old Slot.
        /// </summary>
        /// <param name="s">Slot to clone.</param>
        public Slot(Slot s) : this(s.Category, s.Number, s.Link, s.LinkID) { }

        /// <summary>
        /// Refresh the stored link ID from the current link.
        /// </summary>
        public void UpdateID()
        {
            // Assigning the link to itself runs the setter again. That refreshes LinkID, re-checks
            // the category and restarts the lock. An empty slot stays empty with Guid.Empty.
            Link = Link;
        }

        /// <summary>
        /// Swap link on a slot to another slot.
        /// </summary>
        /// <param name="otherSlot"></param>
        public void SwapLink(Slot otherSlot)
        {
            // Both slots go through the category filter. If one side cannot hold the other's
            // entity, that side ends up empty and the entity is no longer held by either slot.
            Entity tempEntity;
            tempEntity = otherSlot.Link;
            otherSlot.Link = this.Link;
            this.Link = tempEntity;
        }

        /// <summary>
        /// Swap link of one slot with that of another.
        /// </summary>
        /// <param name="firstSlot"></param>
        /// <param name="secondSlot"></param>
        public static void SwapLink(Slot firstSlot, Slot secondSlot)
        {
            firstSlot.SwapLink(secondSlot);
        }

        /// <summary>
        /// Swap link
        /// </summary>
        /// <param name="toSwapIn">Entity to swap in.</param>
        /// <returns>old entity</returns>
        public Entity Swap(Entity toSwapIn)
        {
            // The old link is returned even when toSwapIn is rejected by the category filter and
            // the slot ends up empty.
            Entity oldLink = Link;
            Link = toSwapIn;
            return oldLink;
        }
        /// <summary>
        /// XEL environment method/event.
        /// </summary>
        public void OnDeserialize() { }
        /// <summary>
        /// XEL environment method/event.
        /// </summary>
        public void OnSerialize() 
        {
            // Takes the ID from the live link just before saving, so LinkID can never be stale in
            // the saved data.
            if (Link == null)
                LinkID = Guid.Empty;
            else
                LinkID = Link.ID;
        }

        /// <summary>
        /// Given environment object containing collective of game objects, restore this Slot's link.
        /// </summary>
        /// <param name="objects">collection of game objects</param>
        /// <returns>true if found entity, false if not</returns>
        public bool RestoreLink(EntityList objects)
        {
            // If no object matches LinkID, the slot is emptied and LinkID reset to Guid.Empty, so
            // a failed restore loses the stored ID.
            Link = objects.Get(LinkID);
            return Link != null;
        }


        /// <summary>
        /// Empty this Slot, returning the old link.
        /// </summary>
        /// <returns>old link</returns>
        public Entity Empty()
        {
            // Emptying through the setter also resets LinkID. The lock is left as it was.
            Entity oldLink = Link;
            Link = null;
            return oldLink;
        }

        /// <summary>
        /// Override.
        /// </summary>
        /// <returns>Link name, or slot name</returns>
        public override string ToString()
        {
            // Empty slots show their slot name, made from the category and the one-based number,
            // such as "Weapon1".
            if(IsEmpty)
                return Name;
            return Link.Name;
        }
    }
}
