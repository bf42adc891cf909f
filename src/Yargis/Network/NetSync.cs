/*
 * Four sync levels, numbered zero to three in declared order.
 */
namespace Yargis.Network
{
	public enum NetSync
	{
		None,
		Rarely,
		Ocassionally,
		Often
	}
}
