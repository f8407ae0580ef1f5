/*
 * Shadow drawing modes; Static is the default zero value.
 */
namespace SOLVATOR
{
	public enum ShadowType
	{
		Static,
		Projector,
		RealTime,
	}
}
