namespace SOLVATOR
{
	// a unit's camp, one bit each: masks of camps select targets
	[System.Flags]
	public enum CampType
	{
		People = 1 << 0,
		People2 = 1 << 1,
		Monster = 1 << 2,
		Neutral = 1 << 3,
		Box = 1 << 4,
		Camp = 1 << 5,
		Html = 1 << 6,
		Drop = 1 << 7,
		All = 0xffff,
	}
}
