using System;
using System.Collections.Generic;
using System.Linq;
using Yargis;
using System.Collections;
using System.Text;
using XEL;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis.Components
{
    /// <summary>
    /// A list of entity components. Posseses convenience functions to access components without iterating over them manually.
    /// </summary>
    public class ComponentList : List<IEntityComponent>, IGameSerializable
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ComponentList() : base() { }

        /// <summary>
        /// Initializes the list with certain components.
        /// </summary>
        /// <param name="comps">The initial set of components.</param>
        public ComponentList(IEnumerable<IEntityComponent> comps) : base(comps) { }

        #endregion

        #region Properties

        /// <summary>
        /// Easy accessor w/ overloaded indexer.
        /// </summary>
        public IEntityComponent this[string name]
        {
            get
            {
                return Get(name);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a copy of this ComponentList.
        /// </summary>
        /// <param name="deep">If true, copies each component in the list as well, saving references.</param>
        /// <returns>A ComponentList that equals (pun) this.</returns>
        public ComponentList Copy(bool deep)
        {
            // A shallow copy holds the same component instances, so changes made through either
            // list show in both.
            if (!deep)
                return new ComponentList(this);

            // A deep copy gets a new instance per component from each component's own Copy, in the
            // same order.
            ComponentList result = new ComponentList();

            for (int i = 0; i < Count; i++)
                result.Add(this[i].Copy());

            return result;
        }

        /// <summary>
        /// Components update in list order, so a component that reads another's state sees this
        /// frame's value only if that one comes earlier.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < Count; i++)
                this[i].Update();
        }

        /// <summary>
        /// Draws only the components that render themselves; those marked DrawAsPart are left for
        /// DrawAsPart to draw.
        /// </summary>
        public void Draw()
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i] is IDrawableEntityComponent && !((IDrawableEntityComponent)this[i]).DrawAsPart)
                    ((IDrawableEntityComponent)this[i]).Draw();
            }
        }

        /// <summary>
        /// Draws the other half of the split: only the components marked DrawAsPart.
        /// </summary>
        public void DrawAsPart()
        {
            for (int i = 0; i < Count; i++)
                if (this[i] is IDrawableEntityComponent && ((IDrawableEntityComponent)this[i]).DrawAsPart)
                    ((IDrawableEntityComponent)this[i]).Draw();
        }

        /// <summary>
        /// Same split as Draw(), but with a caller-supplied world, view and projection instead of
        /// each component's own.
        /// </summary>
        public void Draw(Info3D w, Matrix v, Matrix p)
        {
            for (int i = 0; i < Count; i++)
                if (this[i] is IDrawableEntityComponent && !((IDrawableEntityComponent)this[i]).DrawAsPart)
                    ((IDrawableEntityComponent)this[i]).Draw(w, v, p);
        }

        public void DrawAsPart(Info3D w, Matrix v, Matrix p)
        {
            for (int i = 0; i < Count; i++)
                if (this[i] is IDrawableEntityComponent && ((IDrawableEntityComponent)this[i]).DrawAsPart)
                    ((IDrawableEntityComponent)this[i]).Draw(w, v, p);
        }

        /// <summary>
        /// Every component gets the same owning entity, in list order.
        /// </summary>
        public void Initialize(Entity e)
        {
            for (int i = 0; i < Count; i++)
                this[i].Initialize(e);
        }

        /// <summary>
        /// Finds a component by its Name.
        /// </summary>
        /// <param name="name">The name of the component to find.</param>
        /// <returns>The component if found, otherwise null.</returns>
        public IEntityComponent Get(string name)
        {
            // Names are matched ordinally and case-insensitively, so "HP" and "hp" find the same
            // component. The first match wins when names repeat.
            for (int i = 0; i < Count; i++)
                if (this[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return this[i];

            return null;
        }

        /// <summary>
        /// Type and name must both match. A type that none of the components implements yields
        /// null.
        /// </summary>
        public IEntityComponent Get(Type t, string name)
        {
            for (int i = 0; i < Count; i++)
                if (t.IsInstanceOfType(this[i]) && this[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return this[i];

            return null;
        }

        /// <summary>
        /// Attempts to find a component of a certain type.
        /// </summary>
        /// <typeparam name="T">The type of component to locate.</typeparam>
        /// <returns>The component if found, otherwise null.</returns>
        public T Get<T>() where T : IEntityComponent
        {
            // Returns the first component assignable to T, including subclasses. When none is
            // found, default(T) is null for reference types.
            for (int i = 0; i < Count; i++)
                if (this[i] is T)
                    return (T)this[i];

            return default(T);
        }

        /// <summary>
        /// Attempts to find a component of a certain type and Name.
        /// </summary>
        /// <typeparam name="T">The type of component to locate.</typeparam>
        /// <param name="name">The name of the component to locate.</param>
        /// <returns>The component if found, otherwise null.</returns>
        public T Get<T>(string name) where T : IEntityComponent
        {
            // A name that repeats across types is narrowed by T. Only the first match is returned;
            // use GetAll for every match.
            for (int i = 0; i < Count; i++)
                if (this[i] is T && this[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return (T)this[i];

            return default(T);
        }

        /// <summary>
        /// Gets all components of a certain name and type.
        /// </summary>
        /// <typeparam name="T">The type of component to collect.</typeparam>
        /// <param name="name">The name of the components to collect.</param>
        /// <returns>The components of that name and type. Never null.</returns>
        public ComponentList GetAll<T>(string name) where T : IEntityComponent
        {
            // With no matches the result is an empty list, never null.
            ComponentList result = new ComponentList();

            for (int i = 0; i < Count; i++)
                if (this[i] is T && this[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    result.Add(this[i]);

            return result;
        }

        public ComponentList GetAll<T>() where T : IEntityComponent
        {
            ComponentList result = new ComponentList();

            for (int i = 0; i < Count; i++)
                if (this[i] is T)
                    result.Add(this[i]);

            return result;
        }

        public ComponentList GetAll(string name)
        {
            ComponentList result = new ComponentList();

            for (int i = 0; i < Count; i++)
                if (this[i].Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    result.Add(this[i]);

            return result;
        }

        /// <summary>
        /// Keeps list order, and returns an empty list when every component has the given name.
        /// </summary>
        public ComponentList GetAllExcept(string name)
        {
            return new ComponentList(this.Where(a => !a.Name.Equals(name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Sets the owner entity of all components in this list.
        /// </summary>
        /// <param name="e">The entity which owns all components in this list.</param>
        public void SetOwner(Entity e)
        {
            // Only assigns Owner. The components are not re-initialized here.
            this.ForEach(a => a.Owner = e);
        }

        /// <summary>
        /// Joins each component's ToString with commas and no spaces, for example "a,b,c". An empty
        /// list gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder all = new StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                all.Append(this[i].ToString());
                if (i < Count - 1)
                    all.Append(",");
            }
            return all.ToString();
        }

        /// <summary>
        /// Runs back to front, so the last component added gets its OnInstance call first.
        /// </summary>
        public void OnInstance()
        {
            for (int i = Count - 1; i > -1; i--)
                this[i].OnInstance();
        }

        public void OnSerialize()
        {
            for (int i = 0; i < Count; i++)
                this[i].OnSerialize();
        }

        public void OnDeserialize()
        {
            for (int i = 0; i < Count; i++)
                this[i].OnDeserialize();
        }

        /// <summary>
        /// Destroys back to front, the reverse of the order components were added.
        /// </summary>
        public void Destroy()
        {
            for (int i = Count - 1; i > -1; i--)
                this[i].Destroy();
        }

        /// <summary>
        /// Wraps the same component instances in a ComponentManager; nothing is copied.
        /// </summary>
        public ComponentManager AsManager()
        {
            return new ComponentManager(this);
        }

        #endregion Methods
    }

    /// <summary>
    /// A list of entity components that manages an entity-like object.
    /// For example, an entity design tool could treat an object conventionally with a ComponentManager.
    /// Then, that manager could create a component itself to help render the process.
    /// Then, a new entity could be instanced from that manager.
    /// </summary>
    public class ComponentManager : ComponentList
    {
        public ComponentManager()
            : base()
        {
        }

        public ComponentManager(IEnumerable<IEntityComponent> comps)
            : base(comps)
        {
        }
    }
}
