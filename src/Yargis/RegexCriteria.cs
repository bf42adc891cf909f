using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Yargis
{
	/// <summary>Matches on a property which matches a regular expression.</summary>
	[CriteriaDescriptor("Regex",
		"Matches when a property on the target matches a regular expression.")]
	public class RegexCriteria<SelectionType> : ICriteria<SelectionType>
	{
		/// <summary>
		/// Built on first use and discarded when Pattern or RegexOptions change. PropertyName does
		/// not affect it, so changing that keeps the cached regex.
		/// </summary>
		protected Regex CachedRegex;

		string pPattern;
		RegexOptions rOps;
		string pPropertyName;

		/// <summary>Default constructor, Name.</summary>
		public RegexCriteria()
		: this(string.Empty, "Name", RegexOptions.None)
		{
		}

		/// <summary>Copy criteria.</summary>
		public RegexCriteria(RegexCriteria<SelectionType> toCopy)
		: base(toCopy)
		{
			Pattern = toCopy.Pattern;
			PropertyName = toCopy.PropertyName;
			RegexOptions = toCopy.RegexOptions;
		}

		/// <summary>Creates criteria from a Regex pattern, a prop name to compare, and options</summary>
		public RegexCriteria(string pattern, string property, RegexOptions ops)
		{
			Pattern = pattern;
			PropertyName = property;
			RegexOptions = ops;
		}

		/// <summary>Creates criteria from a Regex pattern, a prop name to compare</summary>
		public RegexCriteria(string pattern, string property)
			: this(pattern, property, RegexOptions.None)
		{
		}

		/// <summary>Creates criteria from a Regex pattern that searches the Name property</summary>
		public RegexCriteria(string pattern)
			: this(pattern, "Name", RegexOptions.None)
		{
		}

		/// <summary>The Regex pattern</summary>
		[System.ComponentModel.Description("The pattern to search for.")]
		public string Pattern { get { return pPattern; } set { pPattern = value; CachedRegex = null; } }

		/// <summary>Options passed to the Regex constructor</summary>
		[System.ComponentModel.Description("Search options.")]
		public RegexOptions RegexOptions { get { return rOps; } set { rOps = value; CachedRegex = null; } }

		/// <summary>The string property matched with the pattern</summary>
		[System.ComponentModel.Description("Which property on the target to check against the pattern.")]
		public string PropertyName { get { return pPropertyName; } set { pPropertyName = value; } }

		public override ICriteria<SelectionType> Copy()
		{
			return new RegexCriteria<SelectionType>(this);
		}

		protected override bool Matches(SelectionType obj)
		{
			if (obj == null)
				return false;

			// Only a public property whose type is string is found. A property with that name but
			// another type gives null and no match.
			PropertyInfo pInfo = obj.GetType().GetProperty(PropertyName, typeof(string));

			if (pInfo != null)
			{

				string propertyValue = (string)pInfo.GetValue(obj, null);

				// A null value returns false before any regex is built.
				if (propertyValue != null)
				{
					// An invalid pattern raises its error here, on the first evaluation, rather
					// than when Pattern is set.
					if (CachedRegex == null)
						CachedRegex = new Regex(Pattern, RegexOptions);

					return CachedRegex.IsMatch(propertyValue);
				}
			}

			return false;
		}
	}
}
