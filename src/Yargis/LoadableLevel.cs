using System;
using System.IO;

namespace Yargis
{
	/// <summary>
	/// Represents a level.
	/// </summary>
    public abstract class LoadableLevel : IComparable<LoadableLevel>
	{
		private string displayName;

		private string fileName;
		private string sha;


        /// <summary>
        /// The name of this level, cleared of the path and excess file extension.
        /// </summary>
        public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		/// <summary>
		/// The name of the level's file.
		/// If it's not fully qualified, it's relative to the target path.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

        /// <summary>
        /// The SHA1 hash of this level's data.
        /// This will be calculated when equality tests are performed if it isn't calculated ahead of time.
        /// </summary>
		public string SHASum
		{
			get { return sha; }
			set { sha = value; }
		}


		protected LoadableLevel()
		{
		}

		protected LoadableLevel(LoadableLevel toCopy)
		{
			// The cached hash is copied too, so the copy compares equal to the original without
			// reading data again.
			DisplayName = toCopy.DisplayName;
			FileName = toCopy.FileName;
			SHASum = toCopy.SHASum;
		}

        protected LoadableLevel(string fileName)
		{
            DisplayName = FilterDisplayName(fileName);
            FileName = fileName;
		}

        /// <summary>
        /// Keeps the text after the last backslash, or after the last slash only when there is no
        /// backslash, then cuts at the first dot. "levels\Cave.v2.xml" gives "Cave", and "a\b/c.x"
        /// gives "b/c". A null name throws.
        /// </summary>
        internal static string FilterDisplayName(string name)
        {
            int sep = name.LastIndexOf('\\');
            if (sep == -1)
                sep = name.LastIndexOf('/');
            if (sep != -1)
                name = name.Substring(sep + 1);

            sep = name.IndexOf('.');
            if (sep != -1)
                name = name.Substring(0, sep);
            return name;
        }

        public static bool operator ==(LoadableLevel l1, LoadableLevel l2)
        {
            // Both null is equal. Only a null left side is unequal. A null right side goes to
            // Equals, which returns false for it.
            if (ReferenceEquals(l1, null))
            {
                return ReferenceEquals(l2, null);
            }
            return l1.Equals(l2);
        }

        public static bool operator !=(LoadableLevel l1, LoadableLevel l2)
        {
            return !(l1==l2);
        }

		/// <summary>
		/// Levels are equal by content hash, ignoring case. A missing hash is computed and stored
		/// as a side effect, which reads level data and can raise I/O errors.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is LoadableLevel)
			{
				LoadableLevel levelFile = (LoadableLevel)obj;
                if (this.SHASum != null && levelFile.SHASum != null)
                {
                    return this.SHASum.Equals(levelFile.SHASum, StringComparison.OrdinalIgnoreCase);
                }
                // They don't both have a SHASum, so calculate the missing one if possible.
                else if (this.SHASum != null)
                { // This level has a sha, but not the other one.
                    // CalculateSHA stores the hash on the other level, so this comparison changes
                    // its argument.
                    return (this.SHASum.Equals(levelFile.CalculateSHA(), StringComparison.OrdinalIgnoreCase));
                }
                else if (levelFile.SHASum != null)
                {
                    return (this.CalculateSHA().Equals(levelFile.SHASum, StringComparison.OrdinalIgnoreCase));
                }
                else // Neither had SHA's, so compare filenames directly.
                {
                    // Only when neither level has a hash does equality fall back to file name,
                    // ignoring case.
                    return (this.FileName.Equals(levelFile.FileName, StringComparison.OrdinalIgnoreCase));
                }
			}
			else
			{
				return false;
			}
		}

        public override int GetHashCode()
        {
            // Requires SHASum to be set; a level without a hash throws here, so call CalculateSHA
            // before using levels as hash keys.
            return SHASum.GetHashCode();
        }

		public override string ToString()
		{
			return DisplayName;
		}

		public int CompareTo(LoadableLevel other)
		{
			// Orders by display name, ignoring case. This is independent of Equals: two levels can
			// sort alike yet not be equal, and the reverse.
			return string.Compare(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase);
		}


        /// <summary>
        /// Gets the data for the level, as a string.
        /// </summary>
        /// <returns>A string containing all data in the level file to parse and load.</returns>
        public abstract string GetData();

        /// <summary>
        /// Gets the raw data (as a Stream) for this level.
        /// </summary>
        /// <returns>A Stream for the beginning of the level data.</returns>
        public abstract Stream GetDataStream();

        /// <summary>
        /// Calculates the SHA1 hash for this level, and stores it in this LoadableLevel's SHASum property.
        /// </summary>
        /// <returns>A string representing the SHA1 hash for this level.</returns>
        public abstract string CalculateSHA();
	}
}
