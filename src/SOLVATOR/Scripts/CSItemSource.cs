/*
 * Each per-part method calls source, which scans the whole item table for equipment of that part
 * and the vocation, keeping the lowest level above the current item's; it returns a new Item
 * holding only that base id, or the current item when none is higher.
 */
namespace SOLVATOR.Scripts
{
	// the equipment to get next for a part (its table entry tells where it drops): the lowest one above the worn one
	public class CSItemSource
	{
		public static Item weapon(VocationData voc, Item cur) { return source(EquipPart.Weapon, voc, cur); }
		public static Item armor(VocationData voc, Item cur) { return source(EquipPart.Armor, voc, cur); }
		public static Item pants(VocationData voc, Item cur) { return source(EquipPart.Pants, voc, cur); }
		public static Item helmet(VocationData voc, Item cur) { return source(EquipPart.Helmet, voc, cur); }
		public static Item shoe(VocationData voc, Item cur) { return source(EquipPart.Shoe, voc, cur); }
		public static Item ring(VocationData voc, Item cur) { return source(EquipPart.Ring, voc, cur); }
		public static Item earring(VocationData voc, Item cur) { return source(EquipPart.Earring, voc, cur); }
		public static Item jewelry(VocationData voc, Item cur) { return source(EquipPart.Jewelry, voc, cur); }

		private static Item source(EquipPart part, VocationData voc, Item cur)
		{
			// No current item counts as level 0, so the lowest-level piece of the part is chosen.
			int curLevel = cur == null ? 0 : MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(cur.baseID).level;
			ItemInfoTab best = null;
			foreach (ItemInfoTab tab in MonoSingleton<ResTableMng>.Instance.getTable<ItemInfoTab>().Values)
			{
				// Both comparisons are strict, so among equal lowest levels the first one in table
				// order stays. Example: worn level 10 and table levels 5, 20, 15 give 15.
				if (tab.type == ItemType.Equip && tab.equipPart == part && tab.needVocation == (Vocation)voc.vocation
					&& tab.level > curLevel && (best == null || tab.level < best.level))
					best = tab;
			}
			if (best == null)
				return cur;
			Item item = new Item();
			item.baseID = best.id;
			return item;
		}
	}
}
