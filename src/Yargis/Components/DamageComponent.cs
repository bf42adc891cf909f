/*
 * Lowers the hit points of entities the owner collides with. It removes either a fixed amount per
 * application or, with MultiplyByTimeDiff, an amount per second scaled by the frame time. For AI
 * walking it reports every walker as able to pass and scores the spot by the raw damage value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Applies damage to the hit points of objects it collides with.
    /// </summary>
    [ComponentDescriptor(
        ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Damage",
        Description = "Applies damage to an object upon collision.")]
    public class DamageComponent : CollisionEffect<float>, IAIWalkHintComponent
    {
        #region Instance Variables

        private LuaRunner _effect;

        private bool _multiplyByTimeDiff;

        #endregion Instance Variables

        #region Constructors

        public DamageComponent()
            : base(CompNames.DAMAGE)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">The component to copy.</param>
        public DamageComponent(DamageComponent toCopy)
            : base(toCopy)
        {
            MultiplyByTimeDiff = toCopy.MultiplyByTimeDiff;
        }

        #endregion Constructors

        #region Properties

        [Browsable(false)]
        [IgnoreDataMember]
        public LuaRunner Effect
        {
            get
            {
                return _effect;
            }
            set
            {
                _effect = value;
            }
        }

        [DefaultValue(false)]
        [Description("If true, damage will be done according to how long the damage component is effecting the target.")]
        public bool MultiplyByTimeDiff
        {
            get
            {
                return _multiplyByTimeDiff;
            }
            set
            {
                _multiplyByTimeDiff = value;
            }
        }

        #endregion Properties

        #region Methods

        public override void Apply(Entity e)
        {
            HPComponent hp = e.GetComp<HPComponent>();
            // Entities without an HPComponent are left untouched.
            if (hp != null)
            {
                // The owner is recorded as the effector before Current is written, so it is
                // already set when the hit points change.
                hp.EffectorEntity = Owner;
                float damage = Value;
                if (MultiplyByTimeDiff)
                    damage *= Xel.DeltaTime;
                hp.Current = hp.Current - damage;
            }
        }

        public override void Apply(List<Entity> e)
        {
            // Each entity in the list is handled on its own by the single-entity overload.
            for (int i = 0; i < e.Count; i++)
                Apply(e[i]);
        }

        public override IEntityComponent Copy()
        {
            return new DamageComponent(this);
        }

        public bool IsWalkable(Entity walker)
        {
            return true;
        }

        public float AIWalkScore(Entity walker)
        {
            // The score is the damage value itself, so stronger damage scores higher.
            return Value;
        }

        #endregion Methods
    }
}
