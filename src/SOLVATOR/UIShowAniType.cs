/*
 * Enum of UI show animations: none, edge slides, scale or alpha.
 */
namespace SOLVATOR
{
	public enum UIShowAniType
	{
		None,
		Left,
		Right,
		Top,
		Bottom,
		CenterScale,
		Alpha
	}
}
