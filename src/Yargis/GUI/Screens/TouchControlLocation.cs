/*
 * Touch control screen positions, where Left aliases Default as zero.
 */
namespace Yargis.GUI.Screens
{
	public enum TouchControlLocation
	{
		Default,
		Left = Default,
		Right,
		Top
	}
}
