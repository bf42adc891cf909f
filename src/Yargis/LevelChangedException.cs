/*
 * Marks a gameplay error about a level change as a GameplayException subtype. It offers the usual
 * constructors, including the protected one that [Serializable] needs for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Yargis
{
    [Serializable]
    public class LevelChangedException : GameplayException
    {
        public LevelChangedException()
        { }

        public LevelChangedException(String message)
            : base(message)
        { }

        public LevelChangedException(String message, Exception innerException)
            : base(message, innerException)
        { }

        protected LevelChangedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
