using XEL.GUI;
using CoreClasses;
using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// Represents a numerical upgrade pattern. Has a maximum number of upgrades, and a price (cost scalar) per upgrade.
    /// This will "modify" the values of components that contain it as an interceptor with numerical upgrades, adding or multiplying them.
    /// </summary>
    [ComponentDescriptor(ComponentCategory.Gameplay, "Upgrade Pattern",
    "Manages upgrades on properties and applies upgrades.")]
    public class UpgradePattern : InterceptorComponent<Scalar>
    {
        /// <summary>
        /// Creates a new UpgradePattern instance.
        /// </summary>
        public UpgradePattern() 
            : this(null, null) 
        { }

        /// <summary>
        /// Creates a new UpgradePattern of the given name and on the given value to change numerically.
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="valueSel">selects the one value, or <i>multiple values</i> to change numerically</param>
        public UpgradePattern(string name, ComponentSelector valueSel) : base(name)
        {
            ValueSelector = valueSel;
            // The pattern acts as a get interceptor by default, so it scales values as they are
            // read rather than as they are stored.
            IsGetter = true; // default initial setup
            IgnoreAsProperty = true; // default to ignore this for displaying in player setup.
        }

        /// <summary>
        /// Creates a new UpgradePattern
        /// </summary>
        /// <param name="name"></param>
        /// <param name="valueSel">selects the one value(or multiple, if a subclass uses multiple) to change numerically</param>
        /// <param name="modifier">the modification to apply</param>
        /// <param name="numLevels">the number of levels to allow</param>
        /// <param name="initPrice">the initial price of the first upgrade</param>
        /// <param name="priceIncreasePerLevel">how much the price increases for each additional upgrade, as a scalar</param>
        public UpgradePattern(string name, ComponentSelector valueSel, Scalar modifier, int numLevels, decimal initPrice, Scalar priceIncreasePerLevel)
            : this(name, valueSel)
        {
            Modifier = modifier;
            NumberAllowed = numLevels;
            InitialPrice = initPrice;
            PriceIncrease = priceIncreasePerLevel;
        }

        /// <summary>
        /// Creates a new UpgradePattern
        /// </summary>
        /// <param name="name"></param>
        /// <param name="valueSel">selects the one value(or multiple, if a subclass uses multiple) to change numerically</param>
        /// <param name="modifier">the modification to apply</param>
        /// <param name="numLevels">the number of levels to allow</param>
        /// <param name="initPrice">the initial price of the first upgrade</param>
        /// <param name="priceIncreasePerLevel">how much the price increases for each additional upgrade, as a scalar</param>
        /// <param name="cLv">the initial upgrade level</param>
        public UpgradePattern(string name, ComponentSelector valueSel, Scalar modifier, int numLevels, decimal initPrice, Scalar priceIncreasePerLevel, int cLv)
            : this(name, valueSel, modifier, numLevels, initPrice, priceIncreasePerLevel)
        {
            CurrentLevel = cLv;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="toCopy"></param>
        public UpgradePattern(UpgradePattern toCopy) : base(toCopy)
        {
            NumberAllowed = toCopy.NumberAllowed;
            InitialPrice = toCopy.InitialPrice;
            PriceIncrease = toCopy.PriceIncrease;
            CurrentLevel = toCopy.CurrentLevel;
        }

        /// <summary>
        /// The maximum number of upgrades.
        /// </summary>
        public int NumberAllowed { get; set; }
        
        /// <summary>
        /// Initial price of the upgrade
        /// </summary>
        public decimal InitialPrice { get; set; }

        /// <summary>
        /// The modification to apply (used for each level)
        /// </summary>
        public Scalar Modifier { get { return UnModifiedValue; } set { UnModifiedValue = value; } }

        /// <summary>
        /// Reading Value gives the compounded modifier for CurrentLevel, while writing Value sets
        /// the per-level base Modifier, so a value written is not what is read back.
        /// </summary>
        public override Scalar Value { get { return CurrentModifier;  } set { Modifier = value; } }

        /// <summary>
        /// How much to increase the price each upgrade.
        /// </summary>
        public Scalar PriceIncrease { get; set; }

        /// <summary>
        /// CurrentLevel is not clamped; ModifierAt and PriceAt cap their loops at NumberAllowed
        /// instead.
        /// </summary>
        int _currentLevel;
        /// <summary>
        /// the current upgrade level 0 - <see cref="NumberAllowed"/>
        /// </summary>
        public int CurrentLevel 
        {
            get { return _currentLevel; }
            set { _currentLevel = value; }
        }


        /// <summary>
        /// the current modifier
        /// </summary>
        public Scalar CurrentModifier { get { return ModifierAt(CurrentLevel); } }

        /// <summary>
        /// Gets the modifier at the given level.
        /// </summary>
        /// <param name="level">the level, 0 is the initial level, NumberAllowed is the max)</param>
        /// <returns>a new Scalar</returns>
        public Scalar ModifierAt(int level)
        {
            // Level 0 already applies Modifier once, and each further level compounds it: percents
            // multiply and offsets add. For example, Percent 1.1 and Offset 2 at level 2 give
            // Percent 1.331 and Offset 6.
            Scalar currentModifier = Modifier;
            for (int i = 0; i < level && i < NumberAllowed; i++)
            {
                currentModifier = new Scalar(
                    Modifier.Percent * currentModifier.Percent,
                    currentModifier.Offset  + Modifier.Offset);
            }
            return currentModifier;
        }
        /// <summary>
        /// Gets the price at the given level
        /// </summary>
        /// <param name="level">the level, 0 is the initial level, NumberAllowed is the max</param>
        /// <returns>a decimal value</returns>
        public decimal PriceAt(int level)
        {
            decimal currentPrice = InitialPrice;
            // Each step passes the previous price through PriceIncrease using a float round trip,
            // so large or precise prices can lose decimal digits.
            for (int i = 0; i < level && i < NumberAllowed; i++)
            {
                currentPrice = (decimal)PriceIncrease.ToFloat((float)currentPrice);
            }
            return currentPrice;
        }
        /// <summary>
        /// Gets the total price spent at the given level
        /// </summary>
        /// <param name="level">the level, 0 is the initial level, NumberAllowed is the max</param>
        /// <returns></returns>
        public decimal TotalPriceAt(int level)
        {
            decimal totalPrice = 0M;
            // Sums the prices of levels 0 through level-1, capped at NumberAllowed.
            for (int i = 0; i < level && i < NumberAllowed; i++)
            {
                totalPrice += PriceAt(i);
            }
            return totalPrice;
        }


        /// <summary>
        /// Upgrades to the next level if the given player has enough money
        /// </summary>
        /// <param name="p">the player to upgrade</param>
        /// <returns><b>true</b> if upgraded, <b>false</b> if not.</returns>
        public bool Upgrade(Player p)
        {
            // The charge is the price of the level being entered. For example, going from level 0
            // to 1 costs PriceAt(1), not InitialPrice.
            decimal nextPrice = PriceAt(CurrentLevel + 1);
            // Nothing here checks CurrentLevel against NumberAllowed. Past the cap, PriceAt stops
            // growing, so further purchases keep charging the capped price.
            if (p.Money >= nextPrice)
            {
                p.Money -= nextPrice;
                CurrentLevel++;
                return true;
            }
            return false;
        }

        public override object Operate(object otherVal)
        {
            // Assumes the intercepted value is a float; any other boxed type throws when cast.
            return Value.ToFloat((float)otherVal);
        }

        public override IEntityComponent Copy()
        {
            return new UpgradePattern(this);
        }
    }
}
