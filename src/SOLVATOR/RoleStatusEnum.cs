namespace SOLVATOR
{
	// bits of RoleInfo.status
	public enum RoleStatusEnum
	{
		Offline = 0,
		Online = 1
	}
}
