/*
 * Lists four account operations: Regedit, BindMail, ModifyPassword and FindPassword.
 */
namespace SOLVATOR
{
	public enum AccountMngHandle
	{
		Regedit,
		BindMail,
		ModifyPassword,
		FindPassword
	}
}
