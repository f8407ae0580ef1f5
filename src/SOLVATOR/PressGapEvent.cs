/*
 * Press gap events; the only member, None, is 0.
 */
namespace SOLVATOR
{
	public enum PressGapEvent
	{
		None
	}
}
