/*
 * A list of objectives that is keyed by name in practice, since every lookup goes through
 * Objective.Equals or Name. SetValue and AddValue merge an incoming objective into its matching
 * entry, or append it when there is no match. A list changed only through them therefore holds at
 * most one entry per name.
 */
using System;
using System.Collections.Generic;
using System.Text;

using br=Yargis.ByteReplace;

namespace Yargis
{
	public class ObjectiveList : System.Collections.Generic.List<Objective>
	{
		public ObjectiveList() : base()
		{
		}

		public ObjectiveList(IEnumerable<Objective> e) : base(e)
		{
		}

		/// <summary>
		/// Overwrites only the CurrentValue of the first match, so the incoming objective's other
		/// settings are dropped. With no match, the incoming instance itself is added, not a copy
		/// of it.
		/// </summary>
		public void SetValue(Objective o)
		{
			Boolean found = false;
			for(int i=0; i<Count && !found; i++)
			{
				if(this[i].Equals(o))
				{
					Objective existing = this[i];
					existing.CurrentValue = o.CurrentValue;
					found = true;
				}
			}
			if(!found)
				Add(o);
		}

		/// <summary>
		/// Works like SetValue but adds the values: an entry at 3 given an objective at 2 ends at
		/// 5.
		/// </summary>
		public void AddValue(Objective o)
		{
			Boolean found = false;
			for(int i=0; i<Count && !found; i++)
			{
				if(this[i].Equals(o))
				{
					Objective existing = this[i];
					existing.CurrentValue += o.CurrentValue;
					found = true;
				}
			}
			if(!found)
				Add(o);
		}

		public Objective GetObjectiveByName(String Name)
		{
			for(int i=0;i<Count;i++)
				if(this[i].Name == Name)
					return this[i];
			return null;
		}

		public Objective GetObjectiveByObjective(Objective o)
		{
			for(int i=0;i<Count;i++)
				if(this[i].Equals(o))
					return this[i];
			return null;
		}

		/// <summary> Sets all scoring objectives to this maximum score. </summary>
		/// <param name="score"> Maximum score. </param>
		public void SetMaxScore(Int32 score)
		{
			for(int i=0; i<Count; ++i)
				if(this[i].IsScoring)
					this[i].MaxValue = score;
		}

		/// <summary>
		/// Removes and returns the highest-valued objective that has a scoreboard column, keeping
		/// the earliest one on ties. With no such objective, null is returned. Calling it
		/// repeatedly yields the column objectives in descending value order.
		/// </summary>
		public Objective RemoveTop()
		{
			Objective top = null;

			for(int i=0; i<Count; ++i)
			{
				if(this[i].ShowInColumns())
				{
					if(top == null || this[i].CurrentValue > top.CurrentValue)
						top = this[i];
				}
			}

			Remove(top);
			return top;
		}

		/// <summary>
		/// Joins each name and value with a br.vc separator, and puts a br.vc delimiter between
		/// entries but not after the last one.
		/// </summary>
		public override String ToString()
		{
			StringBuilder ret = new StringBuilder();
			for(int i=0; i<Count; ++i)
			{
				ret.Append(this[i].Name+br.vc(1083421394)+this[i].CurrentValue);
				if(i<Count-1)
					ret.Append(br.vc(1083421386));
			}
			return ret.ToString();
		}
	}
}
