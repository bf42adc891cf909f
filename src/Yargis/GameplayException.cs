/*
 * Defines an exception type for gameplay errors, offering the standard constructors plus one that
 * rebuilds it from serialized data.
 */
using System;

namespace Yargis
{
    [Serializable]
    public class GameplayException : Exception
    {
        public GameplayException()
        {
        }

        public GameplayException(string message) : base(message)
        {
        }

        public GameplayException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Runs when a serialized instance is rebuilt, letting the base class restore its message
        /// and inner exception from info.
        /// </summary>
        protected GameplayException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
