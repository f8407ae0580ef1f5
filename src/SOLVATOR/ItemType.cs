namespace SOLVATOR
{
	// item kind: id / 100000, as UITownPlayer's bag filters mask it (refresh ticket 205001 is Stuff, devil star stuff 800000 + id is DevilStone)
	public enum ItemType
	{
		None = 0,
		Medicine = 1,
		Stuff = 2,
		Gem = 3,
		GiftPack = 4,
		Debris = 5,
		EquipChip = 6,
		Equip = 7,
		DevilStone = 8,
		Devil = 9,
		Fashion = 10
	}
}
