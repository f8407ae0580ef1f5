namespace SOLVATOR
{
	// equipment slot: digit 4 of an equipment id (id / 1000 % 10); equips[part - Weapon]
	public enum EquipPart
	{
		None = 0,
		Weapon = 1,
		weapon = Weapon,
		Armor = 2,
		Pants = 3,
		Helmet = 4,
		Shoe = 5,
		Ring = 6,
		Earring = 7,
		Jewelry = 8
	}
}
