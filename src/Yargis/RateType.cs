using System;
using System.Runtime.Serialization;

namespace Yargis
{
	/// <summary>Specifies what types of processing will be done in a system.</summary>
	[Flags]
	[DataContract]
	public enum RateType : uint
	{
		/// <summary>Specifies that a system will be operating every step in Logic, typically only seen in the action responses in the dialog system.</summary>
		Logic = 0x1,
		/// <summary>The system will be processing every frame in a RenderThread during the process event.</summary>
		Render = 0x2,
		/// <summary>
		/// The system will be processing every frame in a RenderThread during the input dispatch attempt event.
		/// </summary>
		Input = 0x04,
		/// <summary>
		/// Specifies for a system with rate types anyway, that the system shouldn't operate during save/load operations.
		/// </summary>
		IgnoreSaveLoad = 0x08,
		/// <summary>
		/// Specifies that messages will be distributed among entities and processed in the system during the Logic step.
		/// </summary>
		MessageDistribution = 0x10
	}

	/// <summary>Extensions to the rate types enumeration.</summary>
	public static class RateTypeExt
	{
		/// <summary>Determines if this type shares any flag with the other.</summary>
		/// <returns>True if (this &amp; comp) != 0.</returns>
		public static bool HasRateType(this RateType type, RateType comp)
		{
			// True when the two share at least one bit. For example, Logic | Render tested against
			// Render is true, while any type tested against 0 is always false.
			return ((type & comp) != 0);
		}
	}
}
