/*
 * Filters sequences of SelectionType with a list of ICriteria that an item must all pass. Matches,
 * First and Last test each item against every criterion in list order and stop at the first one
 * that fails. All instead narrows the whole list through each criterion's own All. Setting User
 * passes the same value to every criterion, so it must come after the criteria are added. The
 * extension methods fall back to plain LINQ when no selector is given.
 */
using br=Yargis.ByteReplace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Yargis;

namespace Yargis
{
	public class Selector<SelectionType>
	{
		protected SelectionType _user;

		private List<ICriteria<SelectionType>> criteria;

		public List<ICriteria<SelectionType>> Criteria
		{
			get
			{
				return criteria;
			}
			set
			{
				criteria = value;
			}
		}

		[IgnoreDataMember]
		public SelectionType User
		{
			get
			{
				return _user;
			}
			set
			{
				_user = value;
				// Criteria added after this setter runs do not receive the value.
				for (int i = 0; i < Criteria.Count; i++)
				{
					Criteria[i].User = value;
				}
			}
		}

		/// <summary>
		/// Wraps Matches as a delegate so the selector can be passed to APIs that take a Predicate,
		/// such as List.FindAll.
		/// </summary>
		public Predicate<SelectionType> Predicate
		{
			get
			{
				return MatchesPredicate;
			}
		}

		public Selector()
		{
			Criteria = new List<ICriteria<SelectionType>>();
		}

		/// <summary>
		/// Calls Copy on each criterion to fill a separate list; the copy does not take over _user.
		/// </summary>
		public Selector(Selector<SelectionType> toCopy)
		{
			Criteria = new List<ICriteria<SelectionType>>(toCopy.Criteria.Count);
			for (int i = 0; i < toCopy.Criteria.Count; i++)
			{
				Criteria.Add(toCopy.Criteria[i].Copy());
			}
		}

		public Selector(params ICriteria<SelectionType>[] criteria)
		{
			Criteria = new List<ICriteria<SelectionType>>(criteria);
		}

		public void Add(params ICriteria<SelectionType>[] crit)
		{
			Criteria.AddRange(crit);
		}

		/// <summary>
		/// Adds the other selectors' criterion objects themselves, so both selectors then share
		/// those instances.
		/// </summary>
		public void Add(params Selector<SelectionType>[] selector)
		{
			for (int i = 0; i < selector.Length; i++)
			{
				Criteria.AddRange(selector[i].Criteria);
			}
		}

		/// <summary>
		/// All criteria are ANDed together. A null or empty list matches everything.
		/// </summary>
		public bool Matches(SelectionType obj)
		{
			bool result = true;
			if (Criteria != null && Criteria.Count > 0)
			{
				for (int i = 0; i < Criteria.Count; i++)
				{
					if (!Criteria[i].IsMatch(obj))
					{
						result = false;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns default when nothing matches, so a matching item equal to default cannot be told
		/// apart from no match.
		/// </summary>
		public SelectionType First(IEnumerable<SelectionType> list)
		{
			foreach (SelectionType current in list)
			{
				bool matches = true;
				for (int i = 0; i < Criteria.Count; i++)
				{
					if (!Criteria[i].IsMatch(current))
					{
						matches = false;
						break;
					}
				}
				if (matches)
				{
					return current;
				}
			}
			return default(SelectionType);
		}

		/// <summary>
		/// Walks the whole sequence and keeps overwriting result, so the last match wins. With no
		/// match the result is default.
		/// </summary>
		public SelectionType Last(IEnumerable<SelectionType> list)
		{
			SelectionType result = default(SelectionType);
			foreach (SelectionType current in list)
			{
				bool matches = true;
				for (int i = 0; i < Criteria.Count; i++)
				{
					if (!Criteria[i].IsMatch(current))
					{
						matches = false;
						break;
					}
				}
				if (matches)
				{
					result = current;
				}
			}
			return result;
		}

		public List<SelectionType> All(IEnumerable<SelectionType> list)
		{
			// Works on a copy made by ToList. Each criterion then filters the previous criterion's
			// output, so the number of items can only stay the same or shrink from step to step.
			List<SelectionType> result = list.ToList();
			for (int i = 0; i < Criteria.Count; i++)
			{
				result = Criteria[i].All(result);
			}
			return result;
		}

		public override string ToString()
		{
			return string.Format(br.vc(1083427427), Criteria.Count, typeof(SelectionType).Name);
		}

		private bool MatchesPredicate(SelectionType o)
		{
			return Matches(o);
		}
	}
	public static class SelectorExtensions
	{
		public static T FirstSel<T>(this IEnumerable<T> list, Selector<T> sel)
		{
			if (sel != null)
			{
				return sel.First(list);
			}
			return list.FirstOrDefault();
		}

		public static T LastSel<T>(this IEnumerable<T> list, Selector<T> sel)
		{
			if (sel != null)
			{
				return sel.Last(list);
			}
			return list.LastOrDefault();
		}

		public static List<T> AllSel<T>(this IEnumerable<T> list, Selector<T> sel)
		{
			if (sel != null)
			{
				return sel.All(list);
			}
			return list.ToList();
		}
	}
}
