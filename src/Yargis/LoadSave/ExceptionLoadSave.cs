using System;
using System.Runtime.Serialization;

namespace Yargis.LoadSave
{
    /// <summary>
	/// The important game settings that were selected mismatch the ones stored in the save file.
    /// Some of this mismatch is caused when the save file itself is invalid or tampered with, 
    /// or the game updated in a significant way and has been released without save compatibility in mind.
    /// </summary>
	[Serializable]
	public class IncompatibleSaveFileException : Exception
	{
		/// <summary>
		/// The standard exception constructor set, so callers can add a message or wrap an inner
		/// exception.
		/// </summary>
		public IncompatibleSaveFileException() : base() { }
		public IncompatibleSaveFileException(string message) : base(message) { }
		public IncompatibleSaveFileException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		/// Serialization constructor, required so this exception can be deserialized, for example
		/// when it crosses an app domain boundary.
		/// </summary>
		protected IncompatibleSaveFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// A very bad exception that basically guarantees instability of the game.
	/// This must be treated carefully.
	/// </summary>
	[Serializable]
	public class InvalidGameStateException : Exception
	{
		public InvalidGameStateException() : base() { }
		public InvalidGameStateException(string message) : base(message) { }
		public InvalidGameStateException(string message, Exception innerException) : base(message, innerException) { }
		protected InvalidGameStateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// This is thrown when a save file or other accessory file goes MIA.
	/// </summary>
	[Serializable]
	public class MissingFileException : Exception
	{
		/// <summary>
		/// Loader throws this when the personal storage folder is not present.
		/// </summary>
		public MissingFileException() : base() { }
		public MissingFileException(string message) : base(message) { }
		public MissingFileException(string message, Exception innerException) : base(message, innerException) { }
		protected MissingFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
