/*
 * A role's sex; None is the enum's default zero value.
 */
namespace SOLVATOR
{
	public enum Sex
	{
		None,
		Boy,
		Girl
	}
}
