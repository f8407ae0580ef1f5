namespace SOLVATOR
{
	// kind of a dbid, its bits 12..15 (Dbid.type)
	public enum DbidType
	{
		None = 0,
		Role = 1,
		Item = 2,
		Mail = 3,
		Guild = 4,
		Land = 5
	}
}
