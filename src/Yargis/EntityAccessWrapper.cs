/*
 * Wraps an Entity and exposes its identity, ownership, hierarchy and component data through
 * forwarding properties, so every read or write goes straight to the wrapped Entity. Implicit
 * conversions let a wrapper and an Entity stand in for each other, and equality and hashing are
 * delegated to the wrapped Entity.
 */
using System;
using NLua;
using Yargis.Components;

namespace Yargis
{
    public class EntityAccessWrapper
    {
        Entity obj;
        /// <summary>
        /// Stores the given Entity through the Object property; the wrapper keeps no other state of
        /// its own.
        /// </summary>
        public EntityAccessWrapper(Entity obj)
        {
            this.Object = obj;
        }
        public Entity Object
        {
            get { return obj; }
            set { obj = value; }
        }
        public Guid ID
        {
            get { return this.Object.ID; }
            set { this.Object.ID = value; }
        }
        public string Name
        {
            get { return this.Object.Name; }
            set { this.Object.Name = value; }
        }
        public EntityStatus status
        {
            get { return Object.status; }
            set { Object.status = value; }
        }
        public CategoryEnum category
        {
            get { return this.Object.Category; }
            set { this.Object.Category = value; }
        }
        public typeEnum type
        {
            get { return this.Object.type; }
            set { this.Object.type = value; }
        }
        public Guid OwnerID
        {
            get { return this.Object.OwnerID; }
            set { this.Object.OwnerID = value; }
        }
        public Player Owner
        {
            get { return this.Object.Owner; }
            set { this.Object.Owner = value; }
        }
        public Entity Parent
        {
            get { return Object.Parent; }
            set { Object.Parent = value; }
        }
        /// <summary>
        /// Exposes the Entity's Objects collection under the name Children; setting it replaces
        /// that collection on the Entity.
        /// </summary>
        public EntityList Children
        {
            get { return Object.Objects; }
            set { Object.Objects = value; }
        }

        public Yargis.Components.ComponentManager Components
        {
            get { return Object.Components; }
            set { Object.Components = value; }
        }

        public static implicit operator Entity(EntityAccessWrapper wrap) { return wrap.Object; }
        /// <summary>
        /// Converting from an Entity builds a new wrapper each time, so two conversions of one
        /// Entity are distinct objects; Equals and GetHashCode below let them still compare through
        /// the wrapped Entity.
        /// </summary>
        public static implicit operator EntityAccessWrapper(Entity obj) { return new EntityAccessWrapper(obj); }

        /// <summary>
        /// Accepts either a bare Entity or another wrapper and compares the wrapped Entities with
        /// Entity.Equals; any other object falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Entity)
                return this.Object.Equals(obj);
            if (obj is EntityAccessWrapper)
                return this.Object.Equals((obj as EntityAccessWrapper).Object);
            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the wrapped Entity so that wrappers which are Equal also hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Object.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("[EntityAccessWrapper:{0}, {1}; {2}]", this.Name, this.ID, this.Components);
        }
    }
}
