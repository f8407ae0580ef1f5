/*
 * Login display kinds; the only one is eManualEnter, at 0.
 */
namespace SOLVATOR
{
	public enum PlatformLoginShowType
	{
		eManualEnter = 0
	}
}
