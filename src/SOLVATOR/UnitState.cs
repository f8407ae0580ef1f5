namespace SOLVATOR
{
	// buff states of a unit, one bit each (BuffInfoTab: 1 << group); a lower bit takes effect first
	[System.Flags]
	public enum UnitState : long
	{
		None = 0,
		Normal = 0,
		StoneInv = 1L << 0,
		Stone = 1L << 1,
		Invincible = 1L << 2,
		Dizzi = 1L << 3,
		Strong = 1L << 4,
		RigidBody = 1L << 5,
		NoAtkInv = 1L << 6,
		StealthInv = 1L << 7,
		KillerHide = 1L << 8,
		NoBlock = 1L << 9,
		IgnoreCollide = 1L << 10,
		Clone = 1L << 11,
		Reflection = 1L << 12,
		Rage = 1L << 13,
		RageHP = 1L << 14,
		RagePhyDef = 1L << 15,
		Recover = 1L << 16,
		Dead = 1L << 17,
	}
}
