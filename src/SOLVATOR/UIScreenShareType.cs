/*
 * Enum of screen share areas: full screen, left or right.
 */
namespace SOLVATOR
{
	public enum UIScreenShareType
	{
		FullScreen,
		Left,
		Right
	}
}
