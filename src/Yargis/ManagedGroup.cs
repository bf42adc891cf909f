/*
 * Holds an ordered list of ManagedItem wrappers, each pairing a value with a name, an optional
 * world adjustment and destroy flags; the same value may appear more than once. Searches return
 * the index of the first match, or -1, and the adjusting and destroying methods take that index
 * directly. Destroying calls the subclass's DestroyObject for cleanup and then removes the entry,
 * but only when the item's AllowDestroy is set. UpdateAll destroys items flagged ShouldDestroy and
 * advances the adjustment of the rest. Preserved items, those with AllowDestroy false, can be
 * copied into another group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using IOPath = System.IO.Path;

namespace Yargis
{
    // This is a managed group of objects implementing IManaged, or an ManagedItem<T> - would be a set, but sets are designed to not contain duplicate entries. We need this list to be able to contain duplicates.
    public abstract class ManagedGroup<ManagedType> : IEnumerable<ManagedItem<ManagedType>> // Managed group of items. Used for Tiles, Sprites, etc.
    {
        #region Members
        /// <summary>
        /// Order matters: searches return the first match, and Insert and MoveInList change
        /// positions.
        /// </summary>
        protected List<ManagedItem<ManagedType>> items;
        // Removes the game object properly.
        protected abstract void DestroyObject(object destructionHelper, ManagedType obj);
        #endregion
        #region Constructors
        public ManagedGroup()
        {
            this.items = new List<ManagedItem<ManagedType>>();
        }
        /// <summary>
        /// Copies the item references from old; the source sequence is left as it was.
        /// </summary>
        public ManagedGroup(IEnumerable<ManagedItem<ManagedType>> old) :
            this()
        {
            this.items.AddRange(old);
        }
        #endregion
        #region Properties
        public int Count
        {
            get { return this.items.Count; }
        }
        #endregion
        #region Adding
        /// <summary>
        /// Dispatches on the runtime type; any object that is neither a ManagedType nor a
        /// ManagedItem is silently ignored.
        /// </summary>
        public void Add(object obj)
        {
            if(obj is ManagedType)
            {
                this.Add((ManagedType)obj);
                return;
            }
            else
            if(obj is ManagedItem<ManagedType>)
            {
                this.Add((ManagedItem<ManagedType>)obj);
                return;
            }
        }
        public ManagedType Add(ManagedType obj)
        {
            // Stores the item under an empty name.
            return Add(string.Empty, obj);
        }
        public ManagedType Add(string name, ManagedType obj)
        {
            this.items.Add(new ManagedItem<ManagedType>(name, obj));
            return obj;
        }
        public ManagedType Add(string name, ManagedType obj, Entity binding)
        {
            this.items.Add(new ManagedItem<ManagedType>(name, obj) { BoundObject = binding });
            return obj;
        }
        /// <summary>
        /// List.Insert throws if i lies outside 0 to Count.
        /// </summary>
        public ManagedType Insert(int i, string name, ManagedType obj)
        {
            this.items.Insert(i, new ManagedItem<ManagedType>(name, obj));
            return obj;
        }
        public void Add(ManagedItem<ManagedType> obj)
        {
            this.items.Add(obj);
        }
        #endregion
        #region Searching
        public int IndexOf(string name)
        {
            return IndexOf<ManagedType>(name);
        }
        public int IndexOf<T>() where T : ManagedType
        {
            return IndexOf<T>(string.Empty);
        }
        public int IndexOf<T>(string name) where T : ManagedType
        {
            for(int i = 0; i < this.items.Count; i++)
            {
                // A name matches when it contains the search text ignoring case, so "ship" finds
                // "BigShip"; the earliest such item of type T wins.
                if(items[i].Value is T && items[i].Name.ContainsIgnoreCase(name))
                    return i;
            }
            return -1;
        }
        public int IndexOf(ManagedType obj)
        {
            for(int i = 0; i < this.items.Count; i++)
            {
                // Compares values with Equals, so the first equal entry is found even when
                // duplicates exist.
                if(items[i].Value.Equals(obj))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Returns default(T), which is null for reference types, when no item matches.
        /// </summary>
        public T Get<T>(string name) where T : ManagedType
        {
            int i = IndexOf<T>(name);
            if(i != -1)
                return (T)items[i].Value;
            else
                return default(T);
        }
        public T Get<T>() where T : ManagedType
        {
            return Get<T>(string.Empty);
        }
        /// <summary>
        /// Gathers every item whose value is a T, in list order.
        /// </summary>
        public List<T> GetList<T>() where T : ManagedType
        {
            List<T> all = new List<T>();
            for(int i = 0; i < this.items.Count; i++)
            {
                if(items[i].Value is T)
                    all.Add((T)(ManagedType)items[i]);
            }
            return all;
        }
        public ManagedType Get(string name)
        {
            return Get<ManagedType>(name);
        }
        /// <summary>
        /// Returns the same ManagedItem instances, not copies, for entries with AllowDestroy false.
        /// </summary>
        public List<ManagedItem<ManagedType>> GetPreserved()
        {
            List<ManagedItem<ManagedType>> all = new List<ManagedItem<ManagedType>>();
            for(int i = 0; i < this.items.Count; i++)
            {
                if(!items[i].AllowDestroy)
                    all.Add(items[i]);
            }
            return all;
        }
        /// <summary>
        /// Appends the other group's preserved items without removing them there, so both groups
        /// then hold the same entries.
        /// </summary>
        public void TransferPreservedFrom(ManagedGroup<ManagedType> group)
        {
            var preserved = group.GetPreserved();
            this.items.AddRange(preserved);
        }
        #endregion
        #region Adjusting
        /// <summary>
        /// Each key is looked up by name; keys that match nothing are ignored, because
        /// SetAdjustment(int) rejects -1.
        /// </summary>
        public void SetAdjustmentAll(Dictionary<string, Info3D> adjustmentTable)
        {
            foreach(KeyValuePair<string, Info3D> pair in adjustmentTable)
            {
                SetAdjustment(pair.Key, pair.Value);
            }
        }
        public void SetAdjustmentAll(Dictionary<string, Vector3> adjustmentTable)
        {
            foreach(KeyValuePair<string, Vector3> pair in adjustmentTable)
            {
                SetAdjustment(pair.Key, Info3D.FromLocation(pair.Value));
            }
        }
        public void SetAdjustment<T>(string name, Info3D world) where T : ManagedType
        {
            SetAdjustment(IndexOf<T>(name), world);
        }
        public void SetAdjustment(string name, Info3D world)
        {
            SetAdjustment(IndexOf(name), world);
        }
        public void SetAdjustment<T>(Info3D world) where T : ManagedType
        {
            SetAdjustment(this.IndexOf<T>(), world);
        }
        /// <summary>
        /// Out-of-range indexes, including -1 from a failed search, do nothing; the replacement
        /// item is built from the existing name and value plus the new world.
        /// </summary>
        public void SetAdjustment(int i, Info3D world)
        {
            if(i > -1 && i < this.items.Count)
            {
                ManagedItem<ManagedType> m = new ManagedItem<ManagedType>(this.items[i].Name, this.items[i].Value, world);
                this.items[i] = m;
            }
        }
        public void AddAdjustmentAll(Dictionary<string, Info3D> adjustmentTable)
        {
            foreach(KeyValuePair<string, Info3D> pair in adjustmentTable)
            {
                AddAdjustment(pair.Key, pair.Value);
            }
        }
        public void AddAdjustmentAll(Dictionary<string, Vector3> adjustmentTable)
        {
            foreach(KeyValuePair<string, Vector3> pair in adjustmentTable)
            {
                AddAdjustment(pair.Key, Info3D.FromLocation(pair.Value));
            }
        }
        public void AddAdjustment<T>(string name, Info3D world) where T : ManagedType
        {
            AddAdjustment(IndexOf<T>(name), world);
        }
        public void AddAdjustment(string name, Info3D world)
        {
            AddAdjustment(IndexOf(name), world);
        }
        public void AddAdjustment<T>(Info3D world) where T : ManagedType
        {
            AddAdjustment(this.IndexOf<T>(), world);
        }
        /// <summary>
        /// Checks only the lower bound, so callers must pass an index below Count. The new world is
        /// the old World combined with the given one, and Alpha is carried over.
        /// </summary>
        public void AddAdjustment(int i, Info3D world)
        {
            if(i > -1)
            {
                ManagedItem<ManagedType> m = new ManagedItem<ManagedType>(this.items[i].Name, this.items[i].Value, this.items[i].World + world, this.items[i].Alpha);
                this.items[i] = m;
            }
        }
        #endregion
        #region Destroying
        /// <summary>
        /// Does nothing for -1, for an index past the end, or when AllowDestroy is false.
        /// DestroyObject runs before RemoveAt, so the subclass still sees the entry in the list.
        /// </summary>
        public void Destroy(object destructionHelper, int i)
        {
            if(i != -1 && i < this.items.Count && this.items[i].AllowDestroy)
            {
                DestroyObject(destructionHelper, (ManagedType)this.items[i]);
                this.items.RemoveAt(i);
            }
        }
        public void Destroy(object destructionHelper, string name)
        {
            int i = IndexOf(name);
            this.Destroy(destructionHelper, i);
        }
        public void Destroy<T>(object destructionHelper, string name) where T : ManagedType
        {
            int i = IndexOf<T>(name);
            this.Destroy(destructionHelper, i);
        }
        public void Destroy(object destructionHelper, ManagedType obj)
        {
            int i = IndexOf(obj);
            this.Destroy(destructionHelper, i);
        }
        public void DestroyAll(object destructionHelper)
        {
            // Walks backwards so each removal doesn't shift the indexes still to be visited;
            // preserved items remain.
            for(int i = this.items.Count - 1; i > -1; i--)
            {
                this.Destroy(destructionHelper, i);
            }
        }
        #endregion
        #region Updating
        public virtual void UpdateAll(TimeSpan time)
        {
            for(int i = 0; i < this.items.Count; i++)
            {
                Update(i, time);
            }
        }
        /// <summary>
        /// Flagged items are destroyed with a null helper, so DestroyObject implementations must
        /// accept null.
        /// </summary>
        public virtual void Update(int i, TimeSpan time)
        {
            if(this.items[i].ShouldDestroy)
            {
                Destroy(null, i);
                return;
            }
            UpdateAdjustment(i, time);
        }
        /// <summary>
        /// Expects obj to be present. The entry is removed and then reinserted at index+offset,
        /// clamped to 0 through the reduced Count. With 5 items, index 3 and offset 4, the count
        /// drops to 4 and min(7,4)=4 puts the item last.
        /// </summary>
        public void MoveInList(ManagedType obj, int offset)
        {
            int index = IndexOf(obj);

            var item = this.items[index];

            this.items.RemoveAt(index);
            this.items.Insert(Math.Min(Math.Max(index + offset, 0), this.Count), item);
        }
        public void UpdateAllAdjustments(TimeSpan time)
        {
            for(int i = 0; i < this.items.Count; i++)
            {
                UpdateAdjustment(i, time);
            }
        }
        public void UpdateAdjustment(int i, TimeSpan time)
        {
            this.items[i].Update(time);
        }
        #endregion
        #region IEnumerable implementation
        public IEnumerator<ManagedItem<ManagedType>> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
        #region ToString()
        /// <summary>
        /// Produces text such as "2 items of type Sprite: {a, b}", using each item's own ToString.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.items.Count + " items of type " + typeof(ManagedType).Name + ": {");
            for(int i = 0; i < this.items.Count; i++)
            {
                if(i != 0)
                    sb.Append(", ");
                sb.Append(items[i].ToString());
            }
            sb.Append('}');
            return sb.ToString();
        }
        #endregion
    }
}
