namespace SOLVATOR
{
	// what a damage did to a unit (DamageResult.resultType); Normal is a plain hit, the same as Damage
	public enum DamageResultType
	{
		Fall,
		CampInvalid,
		CantAttacked,
		Miss,
		Damage,
		Normal = Damage,
		ZeroDamage,
		CritDamage,
		Kill,
		CritKill,
		Recover,
		DieAlready,
		KillerHide,
	}
}
