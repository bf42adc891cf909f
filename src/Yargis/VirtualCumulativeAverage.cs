/*
 * Keeps a running mean of float samples without storing them, either over every sample or over a
 * virtual window of bufferSize samples. In windowed mode each Add removes one bufferSize-th of the
 * current sum before adding the new value. Old values therefore decay gradually instead of
 * dropping out exactly.
 */
using System;
using System.Linq;

namespace Yargis
{
    public struct VirtualCumulativeAverage : ICumulativeAverage
    {
        #region Constructors

        public VirtualCumulativeAverage(float defaultVal)
        {
            // A bufferSize of -1 selects the unbounded mode; the default value counts as the first
            // sample.
            this.bufferSize = -1L;
            this.updateCount = 1L;
            this.mean = defaultVal;
            this.sum = defaultVal;
        }
        public VirtualCumulativeAverage(long bufferSize, float defaultVal)
        {
            this.bufferSize = bufferSize;
            this.updateCount = 1L;
            this.mean = defaultVal;

            // The window starts as if full of defaultVal: bufferSize 4 and default 2 give sum 8
            // and mean 2.
            if (bufferSize > 0L)
                this.sum = defaultVal * this.bufferSize;
            else
                this.sum = defaultVal;
        }

        #endregion

        #region Fields
        
        private long updateCount;
        private long bufferSize;

        private float sum;
        private float mean;

        #endregion

        #region Properties

        public long UpdateCount
        {
            get { return updateCount; }
        }
        public long Size
        {
            get
            {
                if (this.bufferSize == -1L || this.updateCount < this.bufferSize)
                    return this.updateCount;
                else
                    return this.bufferSize;
            }
            set
            {
            }
        }
        public float Sum
        {
            get { return sum; }
        }
        public float Mean
        {
            get { return mean; }
        }
        public float CurrentValue
        {
            get
            {
                return this.mean;
            }
            set
            {
                this.Add(value);
            }
        }

        #endregion

        #region Methods

        public void Add(float newValue)
        {
            // Rejected values throw before any field changes.
            if (float.IsNaN(newValue) || float.IsInfinity(newValue))
                throw new ArgumentException("Value is not a number.", "newValue");
            // Windowed example, bufferSize 4 and sum 8: adding 6 gives 8 - 2 + 6 = 12 and mean 3.
            // Unbounded example, default 2: adding 6 gives sum 8 over two updates, mean 4.
            if (this.bufferSize > 0L)
                this.sum -= this.Sum / this.bufferSize;
            this.sum += newValue;
            this.updateCount += 1L;
            this.mean = this.Sum / (this.bufferSize > 0L ? this.bufferSize : this.Size);
        }

        #endregion

        #region Implicit Conversions

        /// <summary>
        /// Converts from a VirtualCumulativeAverage to its mean.
        /// </summary>
        /// <param name="avg">The source average to convert.</param>
        /// <returns>The mean of the average.</returns>
        public static implicit operator float(VirtualCumulativeAverage avg)
        {
            return avg.Mean;
        }

        #endregion
    }
}
