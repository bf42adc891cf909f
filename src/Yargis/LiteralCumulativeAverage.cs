using System;
using System.Collections.Generic;
using System.Linq;
using XEL;


namespace Yargis
{
	/// <summary>
	/// A wrapper for a float List that exposes various stats without having to use extension
	/// methods all the time.
	/// Also, functions as an average where the value equals the current average.
	/// </summary>
	public struct LiteralCumulativeAverage : ICumulativeAverage
	{
		/// <summary>
		/// Copies of this struct share the same baseList but each keeps its own updateCount, so
		/// adding through one copy changes the other's buffer without changing its count.
		/// </summary>
		private List<float> baseList;
		private long updateCount;
		private long bufferSize;

		/// <summary>
		/// Creates a new LiteralCumulativeAverage with a size of bufferSize and 0 elements in the buffer.
		/// </summary>
		/// <param name="bufferSize">
		/// Specifies the amount of values to pull from when calculating the averages.
		/// If it's set to -1 then it will go off history since level start.
		/// </param>
		public LiteralCumulativeAverage(long bufferSize)
		{
			this.bufferSize = bufferSize;
			this.updateCount = 0;
            baseList = new List<float>();
		}

		/// <summary>
		/// The default value counts as one update, so Size is 1 from the start and the default is
		/// the first value dropped once the buffer fills.
		/// </summary>
		public LiteralCumulativeAverage(long bufferSize, float defaultVal)
		{
			this.bufferSize = bufferSize;
			this.updateCount = 1;
			baseList = new List<float>();
			baseList.Add(defaultVal);
		}

		/// <summary>
		/// The internal float buffer.
		/// Do not directly modify.
		/// </summary>
		public List<float> Buffer
		{
			// Returns a copy, so changes to the returned list never reach the average.
			get { return new List<float>(baseList); }
		}

		/// <summary>
		/// The count of updates that has ever occured on this average.
		/// </summary>
		public long UpdateCount
		{
			get { return updateCount; }
		}

		/// <summary>
		/// The valid size of the average.
		/// Valid values for the size and buffer is the same. (-1, or 1+.)
		/// Size is essentially bufferSize, capped at totalUpdates (UpdateCount.)
		/// If bufferSize is -1, then this returns total updates made.
		/// </summary>
		public long Size
		{
			get
			{
				// With bufferSize 5, Size is 3 after 3 updates and 5 after 8 updates; -1 never
				// caps it.
				if (bufferSize == -1 || updateCount < bufferSize)
				{
					return updateCount;
				}
				else
				{
					return bufferSize;
				}
			}
			set
			{
				// Size really is a read-only value.
			}
		}


		/// <summary>
		/// The sum of the errors.
		/// </summary>
		public float Sum
		{
			get { return baseList.Sum(); }
		}

		/// <summary>
		/// The mean of the error.
		/// </summary>
		public float Mean
		{
			get { return baseList.Mean(); }
		}

		/// <summary>
		/// The geometric mean of the error.
		/// </summary>
		public float GeoMean
		{
			get { return baseList.GeometricMean(); }
		}

		/// <summary>
		/// The harmonic mean of the error.
		/// </summary>
		public float HarmMean
		{
			get { return baseList.HarmonicMean(); }
		}

		/// <summary>
		/// The median of the error.
		/// </summary>
		public float Median
		{
			get { return baseList.Median(); }
		}

		/// <summary>
		/// The mode of the error.
		/// </summary>
		public float Mode
		{
			get { return baseList.Mode(); }
		}

		/// <summary>
		/// Adds a value to the buffer.
		/// </summary>
		/// <param name="newValue"></param>
		public void Add(float newValue)
		{
            // Rejected before it is stored, because one NaN or infinity would spoil Sum and Mean
            // for as long as it stayed in the buffer.
            if (float.IsNaN(newValue) || float.IsInfinity(newValue))
            {
                throw new ArgumentException("Attempted to update an average with an infinity or NaN value.", "newValue");
            }
			baseList.Add(newValue);
			updateCount++;

			StripBuffer();
		}


		/// <summary>
		/// Trims baseList down to Size.
		/// </summary>
		private void StripBuffer()
		{
			// Drops the oldest values from the front. With bufferSize 3 and 4 stored values, the
			// first one is removed.
			if (baseList.Count > Size)
			{
				baseList.RemoveRange(0, (int)(baseList.Count - Size));
			}
		}


		/// <summary>
		/// Returns the mean of the current error.
		/// </summary>
		/// <param name="avg"></param>
		/// <returns></returns>
		public static implicit operator float(LiteralCumulativeAverage avg)
		{
			// Converts to the mean of the buffered values only, not of every update ever made.
			return avg.Mean;
		}
	}
}
