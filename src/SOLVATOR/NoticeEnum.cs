/*
 * Kinds of notice in NoticeRet.type, from Msg (0) to StoreUpdate (8).
 */
namespace SOLVATOR
{
	public enum NoticeEnum
	{
		Msg,
		Kick,
		RoleInfoUpdate,
		VocationDataUpdate,
		BagItemUpdate,
		MapUpdate,
		MailUpdate,
		MissionUpdate,
		StoreUpdate
	}
}
