using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace Yargis
{
    /// <summary>
    /// Holds data about rules for games
    /// </summary>
    [Newtonsoft.Json.JsonNoToString]
    public class GameRules : ICopyable<GameRules>
    {
        /// <summary>
        /// Valid scale factor selections
        /// </summary>
        public static readonly Tuple<string, float>[] SCALES = new Tuple<string, float>[]
        {
            new Tuple<string,float>("Microscopic Size (-2\x00D7 zoom)", -1f), // force zoom-in, level is too small for viewscreen at around -2.2x zoom
            new Tuple<string,float>("Smallest (0.75\x00D7)", 0.75f),
            new Tuple<string,float>("Normal (1\x00D7)", 1f),
            new Tuple<string,float>("Larger (1.25\x00D7)", 1.25f),
            new Tuple<string,float>("Largest (1.5\x00D7)", 1.5f)
        };

        /// <summary>
        /// These field defaults are overwritten by every constructor. RoundsPerGame's declared
        /// default of 2 does not match the value of 1 that is actually used.
        /// </summary>
        private bool absRounds = true;
        private int rounds = 1;
        private int? score = null;
        private bool ffire = false;
        private TimeSpan? time = null;
        private bool roundLimit = false;
        private float damageRatio = 1f;
        private float massRatio = 1f;
        private float scaleFactor = 1f;
        private bool disableRescaling = false;
        private bool clearGameAfterRound = true;

        /// <summary>
        /// Gets or sets a value indicating whether rounds indicate how long the game lasts, or each one counts to a certain score.
        /// </summary>
        /// <value>
        /// <c>true</c> if rounds indicate how long the game lasts; <c>false</c> if each one to a certain score.
        /// </value>
        [System.ComponentModel.Description("If true, the game will last the number of rounds specified. If false, the game will last until one team wins the number of rounds specified.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AbsoluteRounds
        {
            get { return absRounds; }
            set { absRounds = value; }
        }

        /// <summary>
        /// Gets or sets the amount of rounds in a game.
        /// </summary>
        /// <value>The amount of rounds in a game.</value>
        [System.ComponentModel.Description("How many rounds are completed to end the game.")]
        [System.ComponentModel.DefaultValue(2)]
        public int RoundsPerGame
        {
            get { return rounds; }
            set { rounds = value; }
        }

        /// <summary>
        /// Gets or sets the required score to win a round.
        /// </summary>
        /// <value>The required score to win a round. May be null.</value>
        [System.ComponentModel.DefaultValue(null)]
        [System.ComponentModel.Description("How many times an objective must be completed to end a round. (Blank to not use)")]
        public int? ScorePerRound
        {
            get { return score; }
            set { score = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not friendly fire is enabled. Not enforced by rules on the server.
        /// </summary>
        /// <value>set to true if friendly fire was enabled.</value>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Whether players can damage other players on the same team.")]
        public bool FriendlyFire
        {
            get { return ffire; }
            set { ffire = value; }
        }

        /// <summary>
        /// Gets or sets the time limit.
        /// </summary>
        /// <value>The time limit. May be null.</value>
        [System.ComponentModel.Description("The longest a round or the game is allowed to last. May be blank. (see RoundTimeLimit)")]
        [System.ComponentModel.DefaultValue(null)]
        public TimeSpan? TimeLimit
        {
            get { return time; }
            set{ time = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether TimeLimit is per round or for the game.
        /// </summary>
        /// <value>
        /// <c>true</c> if TimeLimit is per round; otherwise, <c>false</c> for the entire game.
        /// </value>
        [System.ComponentModel.Description("If true, each round will be limited to the specified time. If false, the game as a whole will be limited to the specified time. (see TimeLimit)")]
        public bool RoundTimeLimit
        {
            get { return roundLimit; }
            set { roundLimit = value; }
        }

        /// <summary>
        /// Gets or sets the damage ratio.
        /// </summary>
        /// <value>The damage ratio.</value>
        [System.ComponentModel.DefaultValue(1f)]
        [System.ComponentModel.Description("Multiplier for all HP changes")]
        public float DamageRatio
        {
            get { return damageRatio; }
            set { damageRatio = value; }
        }

        /// <summary>
        /// Gets or sets the mass ratio.
        /// </summary>
        /// <value>The mass ratio.</value>
        [System.ComponentModel.Description("Multiplier for mass & gravity")]
        [System.ComponentModel.DefaultValue(1f)]
        public float MassRatio
        {
            get { return massRatio; }
            set { massRatio = value; }
        }

        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        /// <value>The scale factor.</value>
        [System.ComponentModel.DefaultValue(1f)]
        [System.ComponentModel.Description("Scaling factor for all locations in the level. Certain things, like zone sizes, are also scaled along with it. Use only -1.00, 0.75, 1.00, 1.25, or 1.50.")]
        public float ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether abitrary scaling factors are forbidden.
        /// </summary>
        /// <value>
        /// if set to <c>true</c>, custom (client-side) scaling factors are reset to the scale factor specified here.
        /// </value>
        [System.ComponentModel.Description("If true, players cannot select the levels scale factor from the multiplayer setup screen.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ForbidScaling
        {
            get { return disableRescaling; }
            set { disableRescaling = value; }
        }

        /// <summary>
        /// Gets or sets whether the game state is destroyed after each round.
        /// </summary>
        /// <value>
        /// if set to <c>true</c>, all of the previous game state is destroyed after each round, and the game is reloaded.
        /// </value>
        [System.ComponentModel.Description("If true, all objects will be cleared from the session and the level will be reloaded between rounds. Set to false to persist changes from one round to the next.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ResetAfterRound
        {
            get { return clearGameAfterRound; }
            set { clearGameAfterRound = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameRules"/> class.
        /// </summary>
        public GameRules()
            : this(1, true, null, null, false,
            false, 1f, 1f, 1f, false, true)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="GameRules"/> class by copying the specified rules.
        /// </summary>
        public GameRules(GameRules toCopy)
        {
            // Must list every property. A property left out here falls back to its field default
            // in the copy.
            this.RoundsPerGame = toCopy.RoundsPerGame;
            this.AbsoluteRounds = toCopy.AbsoluteRounds;
            this.ScorePerRound = toCopy.ScorePerRound;
            this.TimeLimit = toCopy.TimeLimit;
            this.RoundTimeLimit = toCopy.RoundTimeLimit;
            this.FriendlyFire = toCopy.FriendlyFire;
            this.DamageRatio = toCopy.DamageRatio;
            this.MassRatio = toCopy.MassRatio;
            this.ScaleFactor = toCopy.ScaleFactor;
            this.ForbidScaling = toCopy.ForbidScaling;
            this.ResetAfterRound = toCopy.ResetAfterRound;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameRules"/> class with the specified options.
        /// </summary>
        /// <param name="rounds">the max number of rounds to play.</param>
        /// <param name="absRounds">whether to play a maximum number of rounds, or play until one side achieves the number of rounds.</param>
        /// <param name="maxScore">the maximum score required to win each round.</param>
        /// <param name="timeLimit">the maximum time limit to play. Null to have no limit.</param>
        /// <param name="roundTimeLimit">if set to <c>true</c>, timeLimit is interpreted as the max time limit for each round. If set to <c>false</c>, timeLimit is the max time length of the entire game.</param>
        /// <param name="friendlyFire">if set to <c>true</c> players can shoot each other on the same team.</param>
        public GameRules(int rounds, bool absRounds, int? maxScore, TimeSpan? timeLimit,
            bool roundTimeLimit, bool friendlyFire)
        {
            this.RoundsPerGame = rounds;
            this.AbsoluteRounds = absRounds;
            this.ScorePerRound = maxScore;
            this.TimeLimit = timeLimit;
            this.RoundTimeLimit = roundTimeLimit;
            this.FriendlyFire = friendlyFire;
            this.DamageRatio = 1;
            this.MassRatio = 1;
            this.ScaleFactor = 1;
            this.ForbidScaling = false;
            this.ResetAfterRound = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GameRules"/> class with the specified options.
        /// </summary>
        /// <param name="rounds">the max number of rounds to play.</param>
        /// <param name="absRounds">whether to play a maximum number of rounds, or play until one side achieves the number of rounds.</param>
        /// <param name="maxScore">the maximum score required to win each round.</param>
        /// <param name="timeLimit">the maximum time limit to play. Null to have no limit.</param>
        /// <param name="roundTimeLimit">if set to <c>true</c>, timeLimit is interpreted as the max time limit for each round. If set to <c>false</c>, timeLimit is the max time length of the entire game.</param>
        /// <param name="friendlyFire">if set to <c>true</c> players can shoot each other on the same team.</param>
        /// <param name="damageRatio">the mulitplier for damage</param>
        /// <param name="massRatio">the multiplier for masses</param>
        public GameRules(int rounds, bool absRounds, int? maxScore, TimeSpan? timeLimit,
            bool roundTimeLimit, bool friendlyFire, float damageRatio, float massRatio,
            float scaleFactor, bool forbidScaling, bool resetAfterRound)
        {
            this.RoundsPerGame = rounds;
            this.AbsoluteRounds = absRounds;
            this.ScorePerRound = maxScore;
            this.TimeLimit = timeLimit;
            this.RoundTimeLimit = roundTimeLimit;
            this.FriendlyFire = friendlyFire;
            this.DamageRatio = damageRatio;
            this.MassRatio = massRatio;
            this.ScaleFactor = scaleFactor;
            this.ForbidScaling = forbidScaling;
            this.ResetAfterRound = resetAfterRound;
        }

        /// <summary>
        /// Creates new <see cref="GameRules"/> with a time limit and no rounds.
        /// </summary>
        public static GameRules TimeLimitedContinuous(TimeSpan timeLimit, bool friendlyFire)
        {
            // int.MaxValue as a score means no round is ever won on score, so only the time limit
            // ends play. Repair would later clamp it to 1.
            return new GameRules(1, true, int.MaxValue, timeLimit, false, friendlyFire);
        }

        /// <summary>
        /// The default rules.
        /// </summary>
        public static GameRules Default
        {
            // A new instance on every get, so changing it never changes the default.
            get { return RoundsAbsolute(1, null, false); }
        }

        /// <summary>
        /// Creates new <see cref="GameRules"/> with only a score limit.
        /// </summary>
        public static GameRules RoundsAbsolute(int rounds, int? score, bool friendlyFire)
        {
            return new GameRules(rounds, true, score, null, false, friendlyFire);
        }

        /// <summary>
        /// Enforces limits on all of the values here to prevent server crashing.
        /// </summary>
        public void Repair()
        {
            // Out-of-range values are reset to 1, not clamped to the nearest limit. Example: 1500
            // rounds becomes 1.
            if (this.RoundsPerGame < 1 || this.RoundsPerGame > 999)
            {
                this.RoundsPerGame = 1;
            }
            // A null score means no score limit and is left as is.
            if (this.ScorePerRound.HasValue && (this.ScorePerRound < 1 || this.ScorePerRound > 999))
            {
                this.ScorePerRound = 1;
            }
            // Only exact zero is replaced. Negative values, including -1 for forced zoom, and
            // values outside SCALES are kept.
            if (this.ScaleFactor == 0)
            {
                this.ScaleFactor = 1f;
            }
        }

        /// <summary>
        /// Creates a new object that is a copy of this GameRules.
        /// </summary>
        public GameRules Copy()
        {
            return new GameRules(this);
        }
    }
}
