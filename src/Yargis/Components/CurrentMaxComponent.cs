/*
 * Keeps a float value bounded by a maximum that can grow with the entity's child objects. Max
 * starts from the stored base maximum and, in summary mode, adds the values of child components
 * named by AddToMax. Change clamps the value into zero to that Max, and Percent, DifferenceFromMax
 * and Restore all read the computed Max. Only the base maximum is serialized, and network sync
 * sends the current value as invariant text.
 */
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Stores a current value together with a maximum value.
    /// </summary>
    [ComponentDescriptor(
        ComponentCategory = ComponentCategory.Gameplay,
        FriendlyName = "Current Max",
        Description = "Stores a current value and a maximum value.")]
    public class CurrentMaxComponent : ValueComponent<float>, INetworkAbsoluteComponent
    {
        #region Instance Variables

        public const string ADD_TO_MAX = "AddToMax";

        private string _addToMaxSourceName;

        private string _addToMax;

        protected float _max;

        public bool UseSummaryMax = true;

        public bool AddCustomToSummary = true;

        #endregion Instance Variables

        #region Constructors

        public CurrentMaxComponent()
            : base()
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">The component to copy.</param>
        public CurrentMaxComponent(CurrentMaxComponent toCopy)
            : base(toCopy)
        {
            _max = toCopy._max;
            AddCustomToSummary = toCopy.AddCustomToSummary;
            UseSummaryMax = toCopy.UseSummaryMax;
        }

        public CurrentMaxComponent(string name)
            : base(name)
        {
        }

        public CurrentMaxComponent(string name, float maximum)
            : base(name)
        {
            _max = maximum;
        }

        public CurrentMaxComponent(string name, float current, float maximum)
            : this(name, maximum)
        {
            // Writes the field directly, so nothing is clamped against the maximum here.
            _value = current;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Name of the components on child objects whose values are added to the maximum.
        /// </summary>
        [Browsable(false)]
        public string AddToMax
        {
            // The name is cached and rebuilt only when Name changes; a component named Shield
            // yields AddToMaxShield.
            get
            {
                if (_addToMax == null || _addToMaxSourceName != Name)
                {
                    _addToMax = ADD_TO_MAX + Name;
                    _addToMaxSourceName = Name;
                }
                return _addToMax;
            }
        }

        [IgnoreDataMember]
        [Browsable(false)]
        public virtual float Current
        {
            get
            {
                return Value;
            }
            set
            {
                Value = value;
            }
        }

        public override float Change
        {
            set
            {
                base.Change = value;
                // After the base setter applies the change, the stored value is clamped into
                // 0..Max. With Max 100, a result of 120 becomes 100 and one of -5 becomes 0.
                _value = MathHelper.Clamp(_value, 0f, Max);
            }
        }

        /// <summary>
        /// This is the raw base maximum without child additions. Max itself is ignored as a data
        /// member, so this is the value that persists.
        /// </summary>
        [Browsable(false)]
        public float MaxSerialized
        {
            get
            {
                return _max;
            }
            set
            {
                _max = value;
            }
        }

        [IgnoreDataMember]
        public virtual float Max
        {
            get
            {
                float result = _max;
                // Example: a base of 100 and two children with AddToMax values 20 and 30 give 150.
                // With AddCustomToSummary false the base is dropped and the result is 50. With no
                // owner only the base, or zero, is returned.
                if (UseSummaryMax)
                {
                    if (!AddCustomToSummary)
                        result = 0f;

                    if (Owner == null)
                        return result;

                    for (int i = 0; i < Owner.Objects.Count; i++)
                    {
                        ValueComponent<float> addition = Owner.Objects[i].Components.Get<ValueComponent<float>>(AddToMax);
                        if (addition != null)
                            result += addition.Value;
                    }
                }
                return result;
            }
            set
            {
                _max = value;
            }
        }

        [Description("How much of the maximum remains (between 0.0 and 1.0).")]
        [IgnoreDataMember]
        public float Percent
        {
            get
            {
                // With Max at zero the float division gives infinity or NaN instead of throwing.
                return Current / Max;
            }
            set
            {
                Current = value * Max;
            }
        }

        public float DifferenceFromMax
        {
            get
            {
                return Max - Current;
            }
        }

        #endregion Properties

        #region Methods

        public override IEntityComponent Copy()
        {
            return new CurrentMaxComponent(this);
        }

        public void Restore()
        {
            // Fills back up to the computed Max, so child additions are included.
            UnModifiedValue = Max;
        }

        public string GetDisplayMax()
        {
            return ShowAsFormatExt.FormatValue<float>(ShowAs, Max);
        }

        public string GetNetAbsolute()
        {
            // Invariant culture keeps the decimal separator the same on every machine.
            // SetNetAbsolute parses with the same culture and throws on malformed text.
            return Current.ToString(NumberFormatInfo.InvariantInfo);
        }

        public void SetNetAbsolute(string serialized)
        {
            Current = float.Parse(serialized, NumberFormatInfo.InvariantInfo);
        }

        #endregion Methods
    }
}
