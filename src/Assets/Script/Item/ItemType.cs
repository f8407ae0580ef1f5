namespace SOLVATOR
{
	// item kind: id / 100000 (refresh ticket 205001 is Stuff, devil star stuff 800000 + id is DevilStone)
	public enum ItemType
	{
		None = 0,
		Equip = 1,
		Stuff = 2,
		Medicine = 3,
		Gem = 4,
		GiftPack = 5,
		Debris = 6,
		EquipChip = 7,
		DevilStone = 8,
		Devil = 9,
		Fashion = 10
	}
}
