namespace SOLVATOR
{
	// index into Quality.Names / Colors / Icons
	public enum ItemQuality
	{
		Normal = 0,
		Excel = 1,
		Polish = 2,
		Rare = 3,
		Epic = 4
	}
}
