/*
 * Keeps key–value tuples sorted ascending by key, and skips adding any value already present under
 * any key.
 */
namespace Yargis
{
    using System;
    using System.Collections.Generic;
    

    internal sealed class TupleList<T1, T2> : List<Tuple<T1, T2>> where T1 : IComparable<T1>
	{
        public TupleList()
            : base()
        { }

		public void Add(T1 key, T2 value)
		{

            int index = 0;
            bool foundIndex = false;
            // The loop scans the whole list even after the slot is found, to catch a duplicate
            // value anywhere. For example, keys [1,3,5] plus a 3 insert at index 1, before the
            // existing 3.
            for(int i=0; i<this.Count; i++)
            {
                if (!foundIndex)
                {
                    index = i;
                    if (this[i].Item1.CompareTo(key) >= 0)
                        foundIndex = true;
                }

                if (this[i].Item2.Equals(value))
                    return;
            }

            if (!foundIndex)
                index = this.Count;

            Insert(index, new Tuple<T1, T2>(key, value));
            return;
		}
	}
}
