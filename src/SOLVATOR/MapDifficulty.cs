namespace SOLVATOR
{
	// map difficulty: digit 5 of a map id (id / 10000)
	public enum MapDifficulty
	{
		Normal = 1,
		Elite = 2
	}
}
