using System;
using System.Collections.Generic;
using System.Linq;

using Yargis.Components;
using Yargis.Network;

namespace Yargis
{
    /// <summary>
    /// Manages a bunch of slots! All sorts of stuff here for getting slots, unslotting, destroying.
    /// </summary>
    [ComponentDescriptor(Description = "Stores links to a ship's parts by slot.", FriendlyName = "Slot Manager", ComponentCategory = ComponentCategory.Gameplay)]
    public class SlotManager : EntityComponent
    {
        /// <summary>
        /// The maximum number of action slots possible.
        /// </summary>
        public const int MaxActionCount = 4;
        /// <summary>
        /// Used by the serialization system to save Action slots. Do not access this directly.
        /// </summary>
        public List<Slot> SerializedActionSlots;
        /// <summary>
        /// Number of weapon slots to create for this entity.
        /// </summary>
        public int MaxWeaponCount = 3;
        /// <summary>
        /// Number of armor slots to create for this entity.
        /// </summary>
        public int MaxArmorCount = 1;
        /// <summary>
        /// Number of engine slots to create for this entity.
        /// </summary>
        public int MaxEngineCount = 1;
        /// <summary>
        /// Number of utility slots to create for this entity.
        /// </summary>
        public int MaxUtilityCount = 4;
        /// <summary>
        /// List of current slots.
        /// </summary>
        public List<Slot> List{get{return list;}set{list=value;}} List<Slot> list;

        /// <summary>
        /// Determine if this contains any action slots
        /// </summary>
        public bool HasActionSlots { get { return Action.Count > 0; } }

        /// <summary>
        /// The default constructor builds the regular slots and the action slots from the Max
        /// counts.
        /// </summary>
        public SlotManager() : this(true) { }

        /// <summary>
        /// Used by Json.NET when loading. It creates no slots, because the saved list supplies
        /// them.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SlotManager(Newtonsoft.Json.JsonConstructorAttribute nothing) : this(false) { }

        /// <summary>
        /// When create is false the list starts empty. In that case the action slots are rebuilt
        /// only later, in OnInstance or OnDeserialize.
        /// </summary>
        public SlotManager(bool create) : base(CompNames.SLOT_MANAGER)
        {
            List = new List<Slot>();
            if (create)
            {
                CreateSlots();
                ResetActionSlots();
            }
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="slots">original</param>
        public SlotManager(SlotManager slots) : base(slots) 
        {
            // Every slot is copied into a new Slot, so the copies keep the same links but changes
            // to their links do not affect the source.
            List = new List<Slot>(slots.List.Count);
            for (int i = 0; i < slots.List.Count; i++)
                List.Insert(i, new Slot(slots.List[i]));

            // The limits are copied after the slots and do not resize them. The copied list keeps
            // the source's slot counts.
            slots.CopyMaxCountsTo(this);
        }

        /// <summary>
        /// Component messages.
        /// </summary>
        public override void OnInstance()
        {
            base.OnInstance();
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].IsFilled)
                {
                    // Each link is replaced by the owner's equivalent object when FindSimilar
                    // finds one. Otherwise the existing link is kept.
                    Entity swap = Owner.Objects.FindSimilar(List[i].Link);
                    if (swap != null)
                        List[i].Link = swap;
                }
            }

            // SerializedActionSlots is non-null only after a save or a load. Saved action slots
            // replace any existing ones, so assignments made by the player survive.
            if (SerializedActionSlots != null)
            {
                // Existing action slots must be removed before adding the saved ones. Without
                // this, the list would hold two sets of action slots.
                DeconstructActionSlots();
                for (int i = 0; i < SerializedActionSlots.Count; i++)
                {
                    SerializedActionSlots[i].OnDeserialize();
                    SerializedActionSlots[i].RestoreLink(Owner.Objects);
                }
                List.AddRange(SerializedActionSlots);
                // Cleared so that a later OnInstance rebuilds the action slots from the weapons
                // instead of reusing an old snapshot.
                SerializedActionSlots = null;
            }
            else
                ResetActionSlots();
        }

        /// <summary>
        /// XEL environment message.
        /// </summary>
        public override void OnSerialize()
        {
            base.OnSerialize();
            for(int i = 0; i < List.Count; i++)
                List[i].OnSerialize();

            // This is captured after every slot has refreshed its LinkID, so the snapshot holds
            // current IDs. It shares the same Slot objects as List.
            SerializedActionSlots = GetSlotGroup(CategoryEnum.Action);
        }

        /// <summary>
        /// XEL environment message.
        /// </summary>
        public override void OnDeserialize()
        {
            base.OnDeserialize();
            // Action slots are dropped before restoring, then rebuilt from the restored weapon
            // slots. This means their contents after a load follow the weapons, not their saved
            // state.
            DeconstructActionSlots();
            for (int i = 0; i < List.Count; i++)
            {
                List[i].OnDeserialize();
                List[i].RestoreLink(Owner.Objects);
            }
            ConstructActionSlots();
        }

        ////////////////////////////////////////////////////////// LOE SPECIFIC
        ///  
        /// <summary>
        /// Get the current max number of a specific category of slots.
        /// </summary>
        /// <param name="cat">Category to use.</param>
        /// <returns>Max number.</returns>
        public int GetMaxCount(CategoryEnum cat)
        {
            switch (cat)
            {
                case CategoryEnum.Weapon: return MaxWeaponCount;
                case CategoryEnum.Armor: return MaxArmorCount;
                case CategoryEnum.Engine: return MaxEngineCount;
                case CategoryEnum.Utility: return MaxUtilityCount;
                // The action limit is fixed. SetMaxCount ignores Action and any other category.
                case CategoryEnum.Action: return SlotManager.MaxActionCount;
                default: return 0;
            }
        }

        /// <summary>
        /// Set the queried length for a specific category of slots, limited to only those which make sense to be set.
        /// </summary>
        /// <param name="cat">Category</param>
        /// <param name="newValue">new length to be queried.</param>
        public void SetMaxCount(CategoryEnum cat, int newValue)
        {
            switch (cat)
            {
                case CategoryEnum.Weapon: MaxWeaponCount = newValue; break;
                case CategoryEnum.Armor: MaxArmorCount = newValue; break;
                case CategoryEnum.Engine: MaxEngineCount = newValue; break;
                // Changing a limit does not add or remove slots. It takes effect only when
                // CreateSlots runs again.
                case CategoryEnum.Utility: MaxUtilityCount = newValue; break;
            }
        }

        /// <summary>
        /// Copy max counts to another slot manager.
        /// </summary>
        /// <param name="sm">slot manager</param>
        public void CopyMaxCountsTo(SlotManager sm)
        {
            sm.MaxWeaponCount = MaxWeaponCount;
            sm.MaxUtilityCount = MaxUtilityCount;
            sm.MaxArmorCount = MaxArmorCount;
            sm.MaxEngineCount = MaxEngineCount;
        }

        /// <summary>
        /// Create the slots for this Entity.
        /// </summary>
        public void CreateSlots()
        {
            // This throws away every slot, including action slots and their links. Callers must
            // rebuild the action slots afterwards, for example with ResetActionSlots.
            List.Clear();
            // Slots are numbered from 0 within each category. With the default limits this gives
            // Weapon 0–2, Armor 0, Engine 0 and Utility 0–3, which is 9 slots.
            CategoryEnum[] cats = { CategoryEnum.Weapon, CategoryEnum.Armor, CategoryEnum.Engine, CategoryEnum.Utility };
            for (int c = 0; c < cats.Length; c++)
                for (int i = 0; i < GetMaxCount(cats[c]); i++)
                    List.Add(new Slot(cats[c], i));
        }

        /// <summary>
        /// Update all IDs stored within slots.
        /// </summary>
        public void UpdateIDs()
        {
            for (int i = 0; i < List.Count; i++)
                List[i].UpdateID();
        }

        ///////////////////////////////////////////////////////////// UTILITY
        
        /// <summary>
        /// Get only the action slots
        /// </summary>
        public List<Slot> Action { get { return this[CategoryEnum.Action]; } }

        /// <summary>
        /// Get the list of slots from a category.
        /// </summary>
        /// <param name="cat">Category or list.</param>
        /// <returns>List of slots.</returns>
        public List<Slot> this[CategoryEnum cat] { get { return GetSlotGroup(cat); } }

        /// <summary>
        /// Get a specific slot.
        /// </summary>
        /// <param name="cat">Category of slot.</param>
        /// <param name="number">Slot number.</param>
        /// <returns>Specific slot, or null if number nonexistent.</returns>
        public Slot this[CategoryEnum cat, int number] { get { return GetSlot(cat,number); } }

        ////////////////////////////////////////////////////////// SLOT QUERIES

        /// <summary>
        /// Find the first slot whose linked entity has the specified name (case-insensitive).
        /// </summary>
        /// <param name="name">Name to find.</param>
        /// <returns>Found slot, or null if none!</returns>
        public Slot GetByName(string name)
        {
            // Empty slots are skipped. If the name passed in is null, Equals returns false rather
            // than throwing.
            return List.FirstOrDefault(a => a.Link != null && a.Link.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Find the first slot containing the specified id.
        /// </summary>
        /// <param name="id">ID to check slot links for.</param>
        /// <returns>Found slot, or null if none.</returns>
        public Slot GetById(string id)
        {
            // Guid.Parse throws on null or badly formed text. It does not return null in those
            // cases.
            Guid guid = Guid.Parse(id);

            return List.FirstOrDefault(a => a.Link != null && a.Link.ID == guid );
        }

        /// <summary>
        /// Get all slots of a given category.
        /// </summary>
        /// <param name="cat">Category or set of categories.</param>
        /// <returns>All matching slots.</returns>
        public List<Slot> GetSlotGroup(CategoryEnum cat)
        {
            // Returns a new list each time. Adding or removing items in it does not change List,
            // but the Slot objects themselves are shared.
            return List.Where(a => a.Category == cat).ToList();
        }

        /// <summary>
        /// Get all slots within a given category that are filled.
        /// </summary>
        /// <param name="cat">Category or set of categories.</param>
        /// <returns>All filled slots, or empty list if none.</returns>        
        public List<Slot> GetFilledSlots(CategoryEnum cat)
        {
            return this[cat].Where(a => a.Link != null).ToList();
        }

        /// <summary>
        /// Get all slots within a given category that are empty.
        /// </summary>
        /// <param name="cat">Category or set of categories.</param>
        /// <returns>All empty slots, or empty list if none.</returns>
        public List<Slot> GetEmptySlots(CategoryEnum cat)
        {
            return this[cat].Where(a => a.Link == null).ToList();
        }

        /// <summary>
        /// Gets a slot from a category which contains a slotted Entity, and has a matching list index.
        /// </summary>
        /// <param name="cat">Category or set of categories.</param>
        /// <param name="index">Filled slot index.</param>
        /// <returns>Filled List slot.</returns>
        public Slot GetFilledSlot(CategoryEnum cat, int index)
        {
            // The index counts only filled slots, not slot numbers. An index past the end throws
            // ArgumentOutOfRangeException.
            return GetFilledSlots(cat)[index];
        }

        /// <summary>
        /// Gets a slot from a category which contains no slotted Entity, and has a matching list index.
        /// </summary>
        /// <param name="cat">Category or set of categories.</param>
        /// <param name="index">Empty slot index.</param>
        /// <returns>Empty List slot.</returns>
        public Slot GetEmptySlot(CategoryEnum cat, int index)
        {
            // The index counts only empty slots. An index past the end throws
            // ArgumentOutOfRangeException.
            return GetEmptySlots(cat)[index];
        }

        /// <summary>
        /// Retrieve a slot associated with a specific category and slot number.
        /// </summary>
        /// <param name="cat">Slot's associated category or set of categories.</param>
        /// <param name="number">Slot number.</param>
        /// <returns>Matching slot, or null if none.</returns>
        public Slot GetSlot(CategoryEnum cat, int number)
        {
            // Returns null when no slot in the category has that number.
            return this[cat].FirstOrDefault(a => a.Number == number);
        }

        /// <summary>
        /// Find a slot which holds a matching Entity object.
        /// </summary>
        /// <param name="slottedObj">Entity to find.</param>
        /// <returns>Matching slot, or null if none.</returns>
        public Slot FindObject(Entity slottedObj)
        {
            // Matches by ID, not by reference, so an equivalent copy of the entity is also found.
            // A null slottedObj throws once a filled slot is reached.
            return List.FirstOrDefault(a => a.IsFilled && slottedObj.ID == a.Link.ID);
        }

        /// <summary>
        /// Find a slot which holds a matching Entity object.
        /// </summary>
        /// <param name="cat">Category of slot to search in.</param>
        /// <param name="slottedObj">Entity to find.</param>
        /// <returns>Matching slot, or null if none.</returns>
        public Slot FindObject(CategoryEnum cat, Entity slottedObj)
        {
            // SingleOrDefault throws InvalidOperationException if two slots in the category hold
            // the same ID.
            return this[cat].SingleOrDefault(a => a.IsFilled && slottedObj.ID == a.Link.ID);
        }

        /// <summary>
        /// Find the first empty Slot in a category.
        /// </summary>
        /// <param name="cat">Slot category.</param>
        /// <returns>First empty Slot, or null if none.</returns>
        public Slot FirstEmptySlot(CategoryEnum cat)
        {
            // The first empty slot in list order, which for slots built by CreateSlots is the
            // lowest number.
            return this[cat].FirstOrDefault(a => a.IsEmpty);
        }

        //////////////////////////////////////////////////////////////// ACTIONS SPECIFIC:

        /// <summary>
        /// Unslot all action slots within this Entity, and recreate using the current weapons on the ship. The call to DeconstructActionSlots prevents copying action slots which already exist within SlotManager.
        /// </summary>
        public void ResetActionSlots()
        {
            // Removing first keeps each rebuild from adding another set of action slots on top of
            // the existing ones.
            DeconstructActionSlots();
            ConstructActionSlots();
        }

        /// <summary>
        /// Create action slots for this ship using the specifications (only count for now) from the weapon slots.
        /// </summary>
        public void ConstructActionSlots()
        {
            // This snapshot decides how many action slots are built. With 3 weapon slots, 4 action
            // slots are created, numbered 0–3.
            List<Slot> weaponSlots = this[CategoryEnum.Weapon];

            //Essentially we just copy all weapon slots over and change the category of the copies to the action category.
            for (int i = 0; i < weaponSlots.Count; i++)
            {
                // The copy carries the weapon's link, so each action slot starts holding the same
                // entity as the weapon slot with the same number.
                Slot actionSlot = new Slot(weaponSlots[i]);
                actionSlot.Category = CategoryEnum.Action;
                List.Add(actionSlot);
            }
            // The extra slot takes the next number after the copies. With the default three
            // weapons this reaches the limit of four action slots.
            List.Add(new Slot(CategoryEnum.Action, weaponSlots.Count));   //Add an extra empty action slot.
        }

        /// <summary>
        /// Remove all action slots within this Entity.
        /// </summary>
        public void DeconstructActionSlots()
        {
            // Removing from List while iterating over List would throw. Iterating over this
            // separate snapshot avoids that.
            List<Slot> toclean = this[CategoryEnum.Action];
            for (int i = 0; i < toclean.Count; i++)
                List.Remove(toclean[i]);
        }

        //////////////////////////////////////////////////////////// CONTENT SPECIFIC

        /// <summary>
        /// Empty all slots within this Entity by clearing their links.
        /// </summary>
        public void ClearContents()
        {
            // Only the links are cleared. Parents and Owner.Objects are left untouched.
            for(int i = 0; i < List.Count; i++)
                List[i].Link = null;
        }

        /// <summary>
        /// Initialize the contents of a ship. Just auto-slot it to the first open slot. This could be a hazardous function if some part of the list isn't set up right or is missing slots.
        /// </summary>
        /// <param name="objects"></param>
        public void PopulateContents(EntityList objects, Entity parent)
        {
            // The objects argument is replaced by parent.Objects, so the list passed in is never
            // read.
            objects = parent.Objects;
            for (int i = 0; i < objects.Count; i++)
            {
                // Each object goes to the first free slot of its own category. Items have no
                // category slot of their own, so one lands only if Items are given slots.
                Slot s = FirstEmptySlot(objects[i].Category);
                // When a category is full, this throws partway through, and the objects already
                // placed stay slotted.
                if (s != null)
                    s.Link = objects[i];
                else
                    throw new InvalidOperationException("Could not create Entity contents of entity " + objects[i]);
            }
        }

        /// <summary>
        /// Forcefully set a slot, indexing by category and number.
        /// </summary>
        /// <param name="e">Entity to be slotted into new slot.</param>
        /// <param name="cat">Category of slot.</param>
        /// <param name="slotNo">Slot number.</param>
        /// <returns>Entity passed in unless no slot found/invalid specification.</returns>
        public Entity Set(Entity e, CategoryEnum cat, int slotNo)
        {
            // If no slot matches the number, nothing is changed and null is returned.
            Slot s = this[cat, slotNo];
            if (s != null)
            {
                // The slot may reject e because of its category and stay empty, yet e is still
                // parented and added to Owner.Objects below.
                s.Link = e;
                // Any entity already in the slot is overwritten without having its parent cleared
                // or being removed from Owner.Objects.
                e.status = EntityStatus.inventory;
                e.Parent = Owner;
                Owner.Objects.Add(e);
                return e;
            }
            return null;
        }

        /// <summary>
        /// Runs only on the server, so slotting happens there and pickups are sent outward from
        /// there. Clients always get null.
        /// </summary>
        public Entity AddToAction(Entity e)
        {
            if (Owner.NetLocation != NetLocation.Local)
                return null;

            Slot added = Add(e, CategoryEnum.Action);
            // The pickup is sent only when a slot was found and accepted e. A Weapon or Item is
            // accepted by action slots.
            if (added != null && added.Link != null)
            {
                TransmitNetworkGame.SendPickup(e);
                return e;
            }

            return null;
        }

        /// <summary>
        /// Server-only, like the other overload. With a null slot nothing is slotted, but a pickup
        /// is still sent for e.
        /// </summary>
        public Entity AddToAction(Entity e, Slot s)
        {
            if (Owner.NetLocation != NetLocation.Local)
                return null;

            if (s != null)
            {
                s.Link = e;
                e.status = EntityStatus.inventory;
                e.Parent = Owner;
                Owner.Objects.Add(e);
            }

            // The pickup is sent even if the slot rejected e because of its category.
            if (e != null)
                TransmitNetworkGame.SendPickup(e);
            return e;
        }

        /// <summary>
        /// Add a new entity to the first open slot, filing it under that category. The owner is assigned as the parent.
        /// </summary>
        /// <param name="e">Entity to add.</param>
        /// <param name="cat">Category.</param>
        /// <returns>The slot the entity was put into, or null if couldn't.</returns>
        public Slot Add(Entity e, CategoryEnum cat)
        {
            // If no empty slot is found, e is left untouched and null is returned.
            Slot s = FirstEmptySlot(cat);
            if (s != null)
            {
                s.Link = e;
                e.status = EntityStatus.inventory;
                e.Parent = Owner;
                Owner.Objects.Add(e);
                return s;
            }
            return null;
        }
        /// <summary>
        /// Add a new entity to the entity's slots.
        /// </summary>
        /// <param name="e">Entity to add.</param>
        /// <returns>Entity that was added, fails if no slots of requested category open </returns>
        public Entity Add(Entity e)
        {
            // Uses the entity's own category. When that category has no empty slot, Add returns
            // null, and reading Link then throws.
            return Add(e, e.Category).Link;
        }

        /// <summary>
        /// Unslots an entity from the owner entity by its category and number, deleting all parenting related info about it.
        /// </summary>
        /// <param name="cat">Category of slot.</param>
        /// <param name="slotNo">Number of slot.</param>
        /// <returns>Entity unslotted, or null if no slot or entity found/requested.</returns>
        public Entity Remove(CategoryEnum cat, int slotNo)
        {
            // A matching slot that is already empty still returns null, from Empty.
            Slot s = this[cat, slotNo];
            if (s != null)
            {
                // The parent is cleared and the entity removed from the owner's objects before the
                // slot is emptied, while the link is still readable.
                if (s.Link != null)
                {
                    s.Link.Parent = null;
                    Owner.Objects.Remove(s.Link);
                }
                return s.Empty();
            }
            return null;
        }

        /// <summary>
        /// Unslot a specific Entity, looked up by the object instance passed in.
        /// </summary>
        /// <param name="cat">Category of slot.</param>
        /// <param name="toRemove">Entity object representing link to unslot.</param>
        /// <returns>unslotted entity, or null if no entity found to match specification.</returns>
        public Entity Remove(CategoryEnum cat, Entity toRemove)
        {
            // This can throw if two slots in the category hold the same entity. See FindObject.
            Slot s = FindObject(cat, toRemove);
            if (s != null)
            {
                if (s.Link != null)
                {
                    s.Link.Parent = null;
                    Owner.Objects.Remove(s.Link);
                }
                return s.Empty();
            }
            return null;
        }
        /// <summary>
        /// Unslot a specific Entity, looked up by the object instance passed in, no need to specify category.
        /// </summary>
        /// <param name="toRemove">Entity to unslot.</param>
        /// <returns>Slot specified in query, or null if given parameter only exists outside this Entity.</returns>
        public Slot Remove(Entity toRemove)
        {
            // Returns the slot, not the entity, because the link has been cleared by the time this
            // returns.
            Slot s = FindObject(toRemove);
            if (s != null)
            {
                if (s.Link != null)
                {
                    s.Link.Parent = null;
                    Owner.Objects.Remove(s.Link);
                    // Only the first slot holding this entity is emptied. A copy of it in an
                    // action slot stays linked.
                    s.Empty();
                }
                return s;
            }
            return null;
        }

        ///////////////////////////////////////////////////////////// UNSLOTTING
        ///          
        /// <summary>
        /// Delete a specific Entity, looked up by the number and category. Removes its parent reference, calls Destroy() on it.
        /// </summary>
        /// <param name="cat">Category of slot.</param>
        /// <param name="slotNo">Number of slot.</param>
        /// <returns>True if unslotted and destroyed, false if entity isn't present, or different kind of error.</returns>
        public bool Delete(CategoryEnum cat, int slotNo)
        {
            // Destroy runs only if something was actually unslotted. An empty or missing slot
            // leaves everything untouched.
            Entity unslotted = Remove(cat, slotNo);
            if (unslotted != null)
            {
                unslotted.Destroy();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Delete a specific Entity, looked up by the object instance passed in. Removes its parent reference, calls Destroy() on it.
        /// </summary>
        /// <param name="cat">Category of slot.</param>
        /// <param name="toRemove">Entity object representing link to unslot, delete, and destroy.</param>
        /// <returns>True if unslotted and destroyed, false if entity isn't present, or different kind of error.</returns>
        public bool Delete(CategoryEnum cat, Entity toRemove)
        {
            Entity unslotted = Remove(cat, toRemove);
            if (unslotted != null)
            {
                unslotted.Destroy();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Delete a specific Entity, looked up by the object instance passed in. Don't specify which cat it's under.
        /// </summary>
        /// <param name="toRemove">Entity to be unslotted/deleted/etc.</param>
        /// <returns>True if unslotted deleted and destroyed, false if entity isn't present, or different kind of error.</returns>
        public bool Delete(Entity toRemove)
        {
            Slot freed = Remove(toRemove);
            if (freed != null)
            {
                // The entity destroyed is the one passed in. It can be a different instance from
                // the one that was slotted, since FindObject matches by ID.
                toRemove.Destroy();
                return true;
            }
            return false;
        }

        ////////////////////////////////////////////////// COPY

        /// <summary>
        /// Copy constructor/copy constructor wrapper.
        /// </summary>
        /// <returns>new instance...</returns>
        public override IEntityComponent Copy()
        {
            // The copy includes whatever action slots are currently in List.
            return new SlotManager(this);
        }
    }

}
