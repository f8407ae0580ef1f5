/*
 * Sign-in states pinned to 0, 1 and 2; Nosign is the default.
 */
namespace SOLVATOR
{
	public enum SignInGetFlag
	{
		SignInGetFlag_Nosign = 0,
		SignInGetFlag_Unget = 1,
		SignInGetFlag_Geted = 2
	}
}
