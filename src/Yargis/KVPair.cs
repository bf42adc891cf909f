using System;

namespace Yargis
{
    /// <summary>
    /// Key-value pair.
    /// </summary>
    /// <typeparam name="TKey">Type of key</typeparam>
    /// <typeparam name="TValue">Type of value</typeparam>
    public struct KVPair<TKey, TValue>
    {
        /// <summary>
        /// Key of the pair.
        /// </summary>
        public TKey Key;
        /// <summary>
        /// Value of the pair.
        /// </summary>
        public TValue Value;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="k">Key</param>
        /// <param name="v">Value</param>
        public KVPair(TKey k, TValue v)
        {
            // Every field of a struct must be assigned before its constructor returns.
            Key = k;
            Value = v;
        }

        /// <summary>
        /// String representation of pair.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Value prints as an empty string. Key is not checked, so a null reference-type
            // key throws NullReferenceException.
            return "[" + Key.ToString() + ", " + (Value != null ? Value.ToString() : String.Empty) + "]";
        }
    }
}
