/*
 * A mutable two-field value type that prints itself as a delimited pair.
 */
using br=Yargis.ByteReplace;

namespace Yargis
{
	public struct Pair<T1, T2>
	{
		public T1 Item1;
		public T2 Item2;

		public Pair(T1 a, T2 b)
		{
			Item1 = a;
			Item2 = b;
		}

		public override string ToString()
		{
			// A null item prints as a br.vc placeholder instead of throwing, and the whole pair is
			// wrapped in br.vc delimiters.
			return br.vc(1083380322) + (Item1 != null ? Item1.ToString() : br.vc(1083387438))
					+ br.vc(1083376198) + (Item2 != null ? Item2.ToString() : br.vc(1083387438)) + br.vc(1083380250);
		}
	}
}
