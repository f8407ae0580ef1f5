namespace SOLVATOR
{
	// leaderboard, 1..9: LocalMng keeps one own rank per type at [type - 1]
	public enum TopType
	{
		ePower = 1,
		ePVP,
		ePVP2,
		eMap,
		eLhmy,
		eWorldCupGuildReward
	}
}
