namespace SOLVATOR
{
	// column of the weapon/armor table (CSWeaponArmor)
	public enum UnitArmorType
	{
		None,
		Light,
		Mid,
		Heavy,
		Wall,
		Hero,
		DevilBlue,
		DevilPurple,
		DevilOrange,
	}
}
