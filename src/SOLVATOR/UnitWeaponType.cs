namespace SOLVATOR
{
	// row of the weapon/armor table (CSWeaponArmor, 5 rows): Chaos hits every armor alike, rows 2-4 are set by number from scripts
	public enum UnitWeaponType
	{
		Chaos = 0,
		Unarmed = 1,
	}
}
