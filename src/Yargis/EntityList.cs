/*
 * Extends List<Entity> with helpers that, for each entity, forward updates, drawing, serialization
 * and destruction to it, and that look up, filter, instance and reposition entities. Lookups match
 * Name ignoring case or ID exactly. Helpers whose names begin with Deep walk the tree formed by
 * each entity's Objects list. Filters return new lists that hold the same Entity references, while
 * CreateInstances builds fresh entities. Recenter depends on GetCenter and only moves entities
 * that have a WorldComponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Yargis.Components;

namespace Yargis
{
    public class EntityList : List<Entity>
    {
        public EntityList() { }

        public EntityList(IEnumerable<Entity> list) : base(list) { }

        public Entity this[string name]
        {
            get { return Get(name); }
        }

        public Entity this[Guid id]
        {
            get { return Get(id); }
        }

        public void Update()
        {
            // Count is read again on each pass, so an entity added to this list during an update
            // is also updated in the same call.
            for (int i = 0; i < this.Count; i++)
            {
                this[i].Update();
            }
        }

        public void Draw()
        {
            for(int i = 0; i < this.Count; i++)
            {
                this[i].Draw();
            }
        }

        public EntityList Copy(bool deep, bool indDeep)
        {
            // Shallow mode copies only the references. Deep mode builds each element with the
            // Entity copy constructor and passes indDeep on to it.
            if (!deep)
            {
                return new EntityList(this);
            }
            else
            {
                EntityList list = new EntityList();
                for (int j = 0; j < this.Count; j++)
                {
                    list.Add(new Entity(this[j], indDeep));
                }
                return list;
            }
        }

        public EntityList CreateInstances()
        {
            // Each element makes its own instance through Entity.CreateInstance, so every copy
            // gets a new Guid. The caller sets Parent on the results.
            EntityList list = new EntityList();
            for (int j = 0; j < Count; j++)
            {
                list.Add(this[j].CreateInstance());
            }
            return list;
        }

        public EntityList CreateInstancesPreserveID()
        {
            EntityList list = new EntityList();
            for (int j = 0; j < Count; j++)
            {
                list.Add(this[j].CreateInstancePreserveID());
            }
            return list;
        }

        /// <summary>
        /// Return a random element from this list
        /// </summary>
        public Entity Random()
        {
            // Returns null on an empty list instead of calling Rand with an empty range.
            if (Count == 0)
                return null;

            return this[XEL.Rand.Int(0, Count)];
        }

        public EntityList GetAllByCategory(CategoryEnum category)
        {
            EntityList li = new EntityList();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Category == category)
                    li.Add(this[i]);
            }
            return li;
        }

        public EntityList GetAllExceptCategory(CategoryEnum category)
        {
            EntityList li = new EntityList();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Category != category)
                    li.Add(this[i]);
            }
            return li;
        }

        public T Get<T>() where T:Entity
        {
            // OfType also matches subclasses, so Get<Ship>() returns the first Ship-typed element
            // and skips plain entities.
            return this.OfType<T>().FirstOrDefault();
        }

        public T Get<T>(String name) where T:Entity
        {
            for (int i = 0; i < Count; i++)
            {
                // Both the runtime type and the name must match. The name test ignores case, so
                // "Ship" matches "SHIP".
                if (this[i] is T && this[i].Name.Equals(name,StringComparison.OrdinalIgnoreCase))
                    return (T)this[i];
            }
            return null;
        }

        /// <summary>
        /// Returns the first object by its ID, or null if not found.
        /// </summary>
        public Entity Get(Guid id)
        {
            // Returns the first match only. GetAll(Guid) collects every element that shares an ID.
            for(int i = 0; i < Count; i++)
            {
                if (this[i].ID == id) return this[i];
            }
            return null;
        }

        /// <summary>
        /// Return a list of all objects descended from this list, including sub-lists
        /// </summary>
        public EntityList DeepGetAll()
        {
            EntityList list = new EntityList();
            recurseDeepGet(list, this);
            return list;
        }

        public static void recurseDeepGet(EntityList finalList, EntityList cLayer)
        {
            // Adds the whole layer before descending, so for [A, B] where A holds [A1] the result
            // is [A, B, A1].
            finalList.AddRange(cLayer);
            for (int i = 0; i < cLayer.Count; i++)
            {
                recurseDeepGet(finalList, cLayer[i].Objects);
            }
        }

        public Entity DeepGet(Guid id)
        {
            // Each entity is checked before its own subtree, and that subtree before the next
            // sibling, so the first match in that order wins.
            foreach(Entity e in this)
            {
                if (e.ID == id)
                    return e;

                Entity found = e.Objects.DeepGet(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        public Entity GetByName(string name)
        {
            return Get(name);
        }

        public Entity GetByTeam(long team)
        {
            // FirstOrDefault returns null when no entity has this team. Team 0 marks entities with
            // no team.
            return this.FirstOrDefault(a => a.Team == team);
        }

        public Entity GetById(string id)
        {
            // Guid.Parse throws FormatException on a malformed string instead of returning null.
            return Get(Guid.Parse(id));
        }

        /// <summary>
        /// Get the first object with the given name
        /// </summary>
        public Entity Get(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Name.Equals(name,StringComparison.OrdinalIgnoreCase)) return this[i];
            }
            return null;
        }
        /// <summary>
        /// Returns all objects by the given name (non-guid)
        /// </summary>
        public EntityList GetAll(string name)
        {
            EntityList matches = new EntityList();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Name.Equals(name,StringComparison.OrdinalIgnoreCase)) matches.Add(this[i]);
            }
            return matches;
        }

        public EntityList GetAll(Guid id)
        {
            EntityList matches = new EntityList();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ID == id) matches.Add(this[i]);
            }
            return matches;
        }

        /// <summary>
        /// Gets all objects except the given name
        /// </summary>
        public EntityList GetAllExcept(string name)
        {
            EntityList matches = new EntityList();
            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase)) matches.Add(this[i]);
            }
            return matches;
        }

        /// <summary>
        /// Find an object similar to the given one in this list
        /// </summary>
        public Entity FindSimilar(Entity e)
        {
            for (int i = 0; i < this.Count; i++)
            {
                // Name (ignoring case), Category and type must all match. ID is not compared, so
                // an instance can be matched to its template.
                if (e.Name.Equals(this[i].Name,StringComparison.OrdinalIgnoreCase) &&
                    e.Category == this[i].Category &&
                    e.type == this[i].type)
                    return this[i];
            }
            return null;
        }

        public void Recenter(Vector3 newCenter)
        {
            Vector3? oldCenter = GetCenter();
            // When no entity has a WorldComponent, there is no center and nothing moves.
            if (!oldCenter.HasValue)
                return;

            Vector3 center = oldCenter.Value;
            // Zeroing Z means only X and Y are centered. Z is shifted by newCenter.Z alone. For
            // example, entities at (10,0,5) and (30,0,5) give a center of (20,0,0). Recentering
            // them on the origin moves them to (-10,0,5) and (10,0,5).
            center.Z = 0f;

            for (int i = 0; i < Count; i++)
            {
                Entity e = this[i];

                WorldComponent wc = e.GetComp<WorldComponent>();
                if (wc != null)
                    wc.Location = (wc.Location - center) + newCenter;

                // UpdateFromWorld runs after this entity's location has changed.
                WallManager wm = e.GetComp<WallManager>();
                if (wm != null)
                    wm.UpdateFromWorld();
            }
        }

        public Vector3? GetCenter()
        {
            int located = 0;
            Vector3 pos = Vector3.Zero;
            for (int i = 0; i < Count; i++)
            {
                WorldComponent wc = this[i].GetComp<WorldComponent>();
                if (wc != null)
                {
                    pos += wc.Location;
                    located++;
                }
            }

            // Returning null here avoids dividing by zero.
            if (located == 0)
                return null;

            // Divides by the number of entities with a WorldComponent, so entities without one
            // do not affect the result.
            pos /= located;
            return pos;
        }

        /// <summary>
        /// Called by the serializer prior to serialization
        /// </summary>
        public void OnSerialize()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].OnSerialize();
            }
        }

        /// <summary>
        /// Called by the serializer after serialization
        /// </summary>
        public void OnDeserialize()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].OnDeserialize();
            }
        }


        /// <summary>
        /// Destroys all objects in this list.  Inner Objects must be destroyed separately
        /// </summary>
        public void Destroy()
        {
            // Runs backwards because DestroyNow removes the entity from its parent's Objects. When
            // this list is that parent list, the unvisited lower indices do not shift.
            for (int i = Count - 1; i > -1; i--)
            {
                this[i].DestroyNow();
            }
        }

        /// <summary>
        /// Destroys all objects in the list and those in all of their object lists.
        /// </summary>
        public void DestroyAll()
        {
            // Works on a flattened copy, so removals from the entities' own lists do not disturb
            // this loop.
            EntityList descendants = DeepGetAll();
            for (int i = 0; i < descendants.Count; i++)
            {
                descendants[i].DestroyNow();
            }
        }
    }
}
