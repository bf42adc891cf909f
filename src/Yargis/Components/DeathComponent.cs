/*
 * Ages its host every frame and ends it when an age limit is reached, when an optional countdown
 * runs out, or when the owner is found already marked dead. Expire marks the owner dead and then
 * runs Die. Die emits an optional entity, runs an optional Lua script, makes every child object's
 * DeathComponent die too, and marks the owner destroyed unless OnDie is None. Expire then destroys
 * an owner that is so marked. OnKilled is a separate hook that gives the killer's player the
 * configured achievement and reward.
 */
using System;
using XEL;
using System.ComponentModel;
using System.Runtime.Serialization;
using Yargis;

namespace Yargis.Components
{
    /// <summary>
    /// Defines behavior for the increasing age of the host object.
    /// </summary>
    [ComponentDescriptor(
        ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Death Controller",
        Description = "Controls when and how an object dies.")]
    public class DeathComponent : EntityComponent
    {
        #region Instance Variables

        /// <summary>
        /// Set at construction and reset in Initialize, so a copied value lasts only until the copy
        /// is initialized.
        /// </summary>
        public DateTime CreateTime;

        private float _age;

        /// <summary>
        /// Null means there is no age limit; the timer and the dead-status check can still expire
        /// the host.
        /// </summary>
        private float? _deathAge;

        private float? _timer;

        private bool _timerRunning;

        private DeathAction _onDie;

        private LuaRunner scr_OnDeath;

        /// <summary>
        /// This emitter is owned by the component. The copy constructor builds a new emitter from
        /// the source's, so copies do not share one, and OnOwnerChanged keeps its owner in step.
        /// </summary>
        private EmitterComponent emit;

        private Achievement kAchieve;

        private Reward kReward;

        #endregion Instance Variables

        #region Constructors

        /// <summary>
        /// Creates a default DeathComponent with no Death age set.
        /// </summary>
        public DeathComponent()
            : base(CompNames.DEATH)
        {
            CreateTime = Global.Now;
            OnDie = DeathAction.Destroy;
            KillAchievement = Achievement.None;
        }

        /// <summary>
        /// Creates a new DeathComponent which is dead at "age."
        /// </summary>
        /// <param name="age">The age, in seconds, at which this component will destroy its host object.</param>
        public DeathComponent(float age)
            : this()
        {
            // This is an age in seconds, not a countdown; the timer is set separately.
            this.DeathAge = age;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">The component to copy.</param>
        public DeathComponent(DeathComponent toCopy)
            : base(toCopy)
        {
            DeathAge = toCopy.DeathAge;
            DeathTimer = toCopy.DeathTimer;
            IsTimerRunning = toCopy.IsTimerRunning;
            CreateTime = toCopy.CreateTime;
            Age = toCopy.Age;
            OnDie = toCopy.OnDie;
            if (toCopy.EmitOnDeath != null)
                EmitOnDeath = new EmitterComponent(toCopy.EmitOnDeath);
            DeathScript = toCopy.DeathScript;
            KillAchievement = toCopy.KillAchievement;
            KillReward = toCopy.KillReward;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The age, in seconds, of the host entity.
        /// </summary>
        [Category("Aging")]
        [Description("Stores the current age, in seconds.")]
        [DefaultValue(0f)]
        public float Age
        {
            get
            {
                return _age;
            }
            set
            {
                _age = value;
            }
        }

        /// <summary>
        /// Null if the host entity is immortal, otherwise the age at which
        /// the entity expires.
        /// </summary>
        [DefaultValue(null)]
        [Description("The age, in seconds, at which to activate expiration.")]
        [Category("Aging")]
        public float? DeathAge
        {
            get
            {
                return _deathAge;
            }
            set
            {
                _deathAge = value;
            }
        }

        /// <summary>
        /// If not null, this value is subtracted from each frame, and when
        /// it reaches zero, the host entity expires.
        /// </summary>
        [DefaultValue(null)]
        [Description("An age-independent timer to activate expiration. Time is in seconds.")]
        [Category("Timer")]
        public float? DeathTimer
        {
            get
            {
                return _timer;
            }
            set
            {
                _timer = value;
            }
        }

        /// <summary>
        /// If true, the DeathTimer counts down. Otherwise, it doesn't.
        /// </summary>
        [Category("Timer")]
        [DefaultValue(false)]
        [Description("Whether the death timer is running.")]
        public bool IsTimerRunning
        {
            get
            {
                return _timerRunning;
            }
            set
            {
                _timerRunning = value;
            }
        }

        [Category("On Death")]
        [DefaultValue(DeathAction.Destroy)]
        [Description("What happens during expiration.")]
        public DeathAction OnDie
        {
            get
            {
                return _onDie;
            }
            set
            {
                _onDie = value;
            }
        }

        [Description("Script to run on the entity's death. this() is set to the Death Component.")]
        [Category("On Death")]
        public LuaRunner DeathScript
        {
            get
            {
                return scr_OnDeath;
            }
            set
            {
                scr_OnDeath = value;
            }
        }

        [Category("On Death")]
        public EmitterComponent EmitOnDeath
        {
            get
            {
                return emit;
            }
            set
            {
                emit = value;
            }
        }

        [Category("On Death")]
        [IgnoreDataMember]
        [Description("Name of the template emitted by the EmitOnDeath component.")]
        public string EmitOnDeathTemplate
        {
            get 
            {
                if (EmitOnDeath != null)
                    return EmitOnDeath.TemplateName;
                return string.Empty;
            }
            set 
            {
                // Null or empty text disposes the emitter and removes it. Any other text creates
                // an emitter on first use, with AddObjectSpeed off, and then sets its template.
                if (string.IsNullOrEmpty(value))
                {
                    if (EmitOnDeath != null)
                        EmitOnDeath.Dispose();
                    EmitOnDeath = null;
                }
                else
                {
                    if (EmitOnDeath == null)
                    {
                        EmitOnDeath = new EmitterComponent();
                        EmitOnDeath.TemplateName = value;
                        EmitOnDeath.AddObjectSpeed = false;
                    }
                    EmitOnDeath.TemplateName = value;
                }
            }
        }

        [Description("Achievement awarded to player that caused death when this entity is killed.")]
        [DefaultValue(Achievement.None)]
        [Category("Rewards")]
        public Achievement KillAchievement
        {
            get
            {
                return kAchieve;
            }
            set
            {
                kAchieve = value;
            }
        }

        [Category("Rewards")]
        [Description("Reward awarded to player that caused death when this entity is killed.")]
        public Reward KillReward
        {
            get
            {
                return kReward;
            }
            set
            {
                kReward = value;
            }
        }

        #endregion Properties

        #region Methods

        public override void Initialize(Entity owner)
        {
            base.Initialize(owner);

            CreateTime = Global.Now;
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();

            // Keeps the death emitter acting for the same entity as this component.
            if (EmitOnDeath != null)
                EmitOnDeath.Owner = Owner;
        }

        public void OnKilled(Entity killer)
        {
            // A null killer, a killer with no player, or an owner whose NetLocation is not Local
            // gives no award.
            if (killer != null)
            {
                Player killersPlayer = killer.Owner;
                if (killersPlayer != null && Owner.NetLocation == NetLocation.Local)
                {
                    // The killed entity's own player and the single-player level value are passed
                    // along with the achievement.
                    killersPlayer.Award(KillAchievement, Owner.Owner, Global.Level._singlePlayerLevel);
                    killersPlayer.Award(KillReward);
                }
            }
        }

        /// <summary>
        /// Ages the entity every frame.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // A disabled component stops aging and never expires from this method.
            if (Enabled)
            {
                // Age accumulates frame time in seconds, so it advances only while this component
                // updates.
                this.Age += Xel.DeltaTime;

                // An owner already marked dead by other code is expired here on its next update.
                if (Owner.status == EntityStatus.dead)
                    Expire();

                // Example: a DeathAge of 5 expires on the first frame whose accumulated Age
                // reaches 5 seconds or more.
                if (DeathAge != null)
                    if (this.Age >= DeathAge.Value)
                        Expire();

                // The timer counts down only while IsTimerRunning is true and a value is set.
                // Starting from 0.5 with 0.2 second frames it reads 0.3, then 0.1, then -0.1, and
                // it expires on the third frame.
                if (IsTimerRunning)
                {
                    if (DeathTimer != null)
                    {
                        DeathTimer -= Xel.DeltaTime;
                        if (DeathTimer.Value <= 0.0f)
                            Expire();
                    }
                }
            }
        }

        public void Die()
        {
            if (EmitOnDeath != null)
            {
                // Emit may return null, and in that case nothing is added to the global object
                // list.
                Entity e = EmitOnDeath.Emit(Owner);

                if (e != null)
                    Global.Objects.Add(e);
            }

            if (DeathScript != null && DeathScript.CanRun)
            {
                // The finally block pops the pushed context even when the script throws, which
                // keeps the Lua context stack balanced.
                LuaRunner.PushContextCaller(this, "death");
                try
                {
                    DeathScript.Run();
                }
                finally
                {
                    LuaRunner.PopContext();
                }
            }

            // Children die recursively before the owner's own status changes. Each child with a
            // DeathComponent emits, runs its script and, under its own OnDie, is marked destroyed.
            for (int i = 0; i < Owner.Objects.Count; i++)
            {
                DeathComponent child = Owner.Objects[i].GetComp<DeathComponent>();

                if (child != null)
                    child.Die();
            }


            switch (OnDie)
            {
                // Unknown OnDie values fall through to the same branch as Destroy, while None
                // leaves the status as it is.
                case DeathAction.Destroy:
                default:
                    Owner.status = EntityStatus.destroyed;
                    break;
                case DeathAction.None:
                    break;
            }
        }

        public void Expire()
        {
            // Normal path: an owner that is not yet dead is marked dead, and the check below runs
            // Die. Under the default OnDie, Die marks the owner destroyed, and the last check then
            // calls Owner.Destroy.
            if (Owner.status == EntityStatus.dead)
                Die();
            else
                Owner.status = EntityStatus.dead;

            if (Owner.status == EntityStatus.dead)
                Die();

            if (Owner.status == EntityStatus.destroyed)
                Owner.Destroy();
        }

        public override IEntityComponent Copy()
        {
            return new DeathComponent(this);
        }

        #endregion Methods
    }
}
