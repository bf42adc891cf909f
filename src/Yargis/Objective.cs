/*
 * Describes one game objective: its names, how it shows in the objectives list and on the
 * scoreboard, whether it scores or ends the game, and its current and target values. Identity
 * rests on Name alone. Equals and GetHashCode both use it, and Equals also accepts a plain string,
 * which lets a list match an objective by name. The copy constructor copies every field, so a
 * template objective can be cloned before its CurrentValue changes. The attributes on each
 * property give a property editor its grouping, help text and defaults.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

using br=Yargis.ByteReplace;

namespace Yargis
{
	public class Objective
	{
		/// <summary>
		/// These defaults match the DefaultValue attributes below. Every new objective starts with
		/// the same br.vc name, so objectives must be renamed before Equals can tell them apart.
		/// </summary>
		public Objective()
		{
			Name = br.vc(1083421202);
			ColumnName = String.Empty;
			this.ColumnDisplayMode = Yargis.ColumnDisplayMode.Integer;
			ColumnCompleteText = String.Empty;
			ColumnUncompleteText = String.Empty;
			ObjectiveDisplayName = String.Empty;
			IsNegative = false;
			IsScoring = false;
			HasPrefix = true;
			MaxValue = 1;
			CurrentValue = 0;
		}

		/// <summary>
		/// Copies every field one by one. Strings are immutable, so sharing them with the source
		/// needs no deeper copy.
		/// </summary>
		public Objective(Objective o)
		{
			Name = o.Name;
			ColumnName = o.ColumnName;
			this.ColumnDisplayMode = o.ColumnDisplayMode;
			ColumnCompleteText = o.ColumnCompleteText;
			ColumnUncompleteText = o.ColumnUncompleteText;
			ObjectiveDisplayName = o.ObjectiveDisplayName;
			IsNegative = o.IsNegative;
			IsScoring = o.IsScoring;
			HasPrefix = o.HasPrefix;
			MaxValue = o.MaxValue;
			CurrentValue = o.CurrentValue;
		}

		private String name;
		[Description("Primary key name for this objective (not shown to player.)")]
		[Category("Name (Primary Key)")]
		public String Name { get { return name; } set { name = value; } }

		private String columnName;
		[Description("The name of the column to add to the scoreboard for this objective (or blank to not show on the scoreboard.)")]
		[Category("Column display")]
		public String ColumnName { get { return columnName; } set { columnName = value; } }

		private ColumnDisplayMode columnDisplayMode;
		[Category("Column display")]
		[Description("How the current value for this objective will be formatted when shown on the scoreboard.")]
		[DefaultValue(ColumnDisplayMode.Integer)]
		public ColumnDisplayMode ColumnDisplayMode { get { return columnDisplayMode; } set { columnDisplayMode = value; } }

		private String columnCompleteText;
		[Category("Column display")]
		[Description("Text shown (when ColumnDisplayMode is Text) for the objective, when complete.")]
		[DefaultValue("")]
		public String ColumnCompleteText { get { return columnCompleteText; } set { columnCompleteText = value; } }

		private String columnUncompleteText;
		[DefaultValue("")]
		[Description("Text shown (when ColumnDisplayMode is Text) for the objective, when incomplete.")]
		[Category("Column display")]
		public String ColumnUncompleteText { get { return columnUncompleteText; } set { columnUncompleteText = value; } }

		private String objectiveDisplayName;
		[EditorMultiLineString]
		[Description("The text displayed in the objectives list in the top left (or blank to not show on the objective list.)")]
		[Category("Objective display")]
		[DefaultValue("")]
		public String ObjectiveDisplayName { get { return objectiveDisplayName; } set { objectiveDisplayName = value; } }

		private Boolean hasPrefix;
		[DefaultValue(true)]
		[Category("Objective display")]
		[Description("Controls whether this objective has [Completed], [Optional], or other prefix tags when displayed.")]
		public Boolean HasPrefix { get { return hasPrefix; } set { hasPrefix = value; } }

		private Boolean isNegative;
		[DefaultValue(false)]
		[Description("If true, completion of this objective causes the game to end (as failed) immediately.")]
		[Category("Scoring")]
		public Boolean IsNegative { get { return isNegative; } set { isNegative = value; } }

		private Boolean isScoring;
		[Category("Scoring")]
		[DefaultValue(false)]
		[Description("Controls whether this objective is used for scoring, or only as a counter/for display.")]
		public Boolean IsScoring { get { return isScoring; } set { isScoring = value; } }

		private int maxValue;
		[DefaultValue(1)]
		[Category("Scoring values/limits")]
		[Description("The value this objective must reach to be completed.")]
		public int MaxValue { get { return maxValue; } set { maxValue = value; } }

		private int currentValue;
		[Category("Scoring values/limits")]
		[Description("Controls starting value for this objective.")]
		[DefaultValue(0)]
		public int CurrentValue { get { return currentValue; } set { currentValue = value; } }

		public Boolean IsComplete()
		{
			// An objective is complete once CurrentValue reaches or passes MaxValue. If MaxValue
			// is 0 or less, an objective that starts at 0 is already complete.
			return (CurrentValue >= MaxValue);
		}

		public Boolean ShowInObjectivesList()
		{
			return (!String.IsNullOrEmpty(ObjectiveDisplayName));
		}

		public Boolean ShowInColumns()
		{
			return (!String.IsNullOrEmpty(ColumnName));
		}

		/// <summary>
		/// A Text-mode column shows fixed text instead of a number, so it stays out of the scores
		/// list while still appearing as a column.
		/// </summary>
		public Boolean ShowInScoresList()
		{
			return (ShowInColumns() && (this.ColumnDisplayMode != ColumnDisplayMode.Text));
		}

		public String GetColumnDisplayValue()
		{
			// Formats CurrentValue according to ColumnDisplayMode; any mode not handled below
			// throws.
			switch(this.ColumnDisplayMode)
			{
				case ColumnDisplayMode.Integer:
					return (CurrentValue.ToString());
				case ColumnDisplayMode.Money:
					// Puts a br.vc prefix in front of the raw integer, with no separators or
					// decimals.
					return (br.vc(1083380570) + CurrentValue);
				case ColumnDisplayMode.Text:
					// Chooses between the two configured strings according to IsComplete.
					return ((!IsComplete()) ? ColumnUncompleteText : ColumnCompleteText);
				case ColumnDisplayMode.Percent:
					// Gives the percentage of MaxValue rounded to two places, followed by a br.vc
					// suffix: 1 of 3 gives 33.33. The division is done in float, so a MaxValue of
					// 0 yields infinity or NaN rather than an exception.
					return (Math.Round((double)((CurrentValue*100.0f)/MaxValue), 2)+br.vc(1083380898));
				default:
					throw new NotImplementedException(br.vc(1083421190));
			}
		}

		public override String ToString()
		{
			return Name;
		}

		/// <summary>
		/// Hashes by Name to stay consistent with Equals; a null Name falls back to the object's
		/// default hash.
		/// </summary>
		public override int GetHashCode()
		{
			if(Name != null)
				return Name.GetHashCode();
			return base.GetHashCode();
		}

		/// <summary>
		/// Two objectives are equal when their names match. A string is compared with Name
		/// directly, which is how ObjectiveList can find entries by name. Any other object falls
		/// back to the default equality.
		/// </summary>
		public override Boolean Equals(Object obj)
		{
			Objective mObj = obj as Objective;
			if(mObj != null)
				return (mObj.Name == Name);
			else
			{
				System.String sObj = obj as System.String;
				if(sObj != null)
					return (sObj == Name);
			}
			return base.Equals(obj);
		}
	}
}
