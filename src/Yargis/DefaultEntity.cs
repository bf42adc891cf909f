/*
 * Wraps an Entity to give typed access to its description, category and common components. Each
 * component is looked up on every access, by a CompNames key or, for Collision, by type alone.
 * Implicit conversions let a DefaultEntity and an Entity each be passed where the other is
 * expected.
 */
using System;
using Yargis.Components;

namespace Yargis
{
    public class DefaultEntity : EntityAccessWrapper
    {
        public DefaultEntity(Entity e) : base(e) { }

        public static implicit operator Entity(DefaultEntity wrap)
        {
            // A null wrapper converts to a null Entity instead of throwing.
            if (wrap != null)
                return wrap.Object;

            return null;
        }

        public static implicit operator DefaultEntity(Entity obj)
        {
            // Makes a new wrapper on every conversion, so two conversions of one entity give two
            // distinct wrapper objects; this direction has no null check.
            return new DefaultEntity(obj);
        }

        public string Description
        {
            get
            {
                return Object.Description;
            }
            set
            {
                Object.Description = value;
            }
        }

        public CategoryEnum Category
        {
            get { return Object.Category; }
            set { Object.Category = value; }
        }

        public Unlockable Unlock
        {
            // These getters cache nothing: each access repeats the lookup, so a component added or
            // replaced later is seen at once.
            get { return Object.GetComp<Unlockable>(CompNames.UNLOCKABLE); }
        }

        public HPComponent HP
        {
            get
            {
                return Object.GetComp<HPComponent>(CompNames.HP);
            }
        }

        public CurrentMaxComponent Power
        {
            get { return Object.GetComp<CurrentMaxComponent>(CompNames.POWER); }
        }

        public SpeedComponent Speed
        {
            get { return Object.GetComp<SpeedComponent>(CompNames.SPEED); }
        }

        public WorldComponent World
        {
            get { return Object.GetComp<WorldComponent>(CompNames.WORLD); }
        }

        public DeathComponent Death
        {
            get { return Object.GetComp<DeathComponent>(CompNames.DEATH); }
        }

        public CollisionComponent Collision
        {
            // Found by type, not by a name key, unlike the properties above.
            get { return Object.GetComp<CollisionComponent>(); }
        }

        public IEntityComponent GetComp(string name)
        {
            return Components.Get(name);
        }

        public T GetComp<T>(string name) where T : IEntityComponent
        {
            return Components.Get<T>(name);
        }

        public T GetComp<T>() where T : IEntityComponent
        {
            return Components.Get<T>();
        }

        public IEntityComponent GetComp<T>(ComponentSelector sel) where T : IEntityComponent
        {
            return Components.FirstSel<IEntityComponent>(sel);
        }        

        public override string ToString()
        {
            // For example, an entity named Ship with ID 4 gives "Ship(4)", a newline, then the
            // components' own string form.
            return Name + "(" + ID + ")\n" + Components;
        }

    }
}
