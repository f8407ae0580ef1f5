// Stand-in for the game's servers: an item's attributes as the item table gives them, equipment worn from the bag
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		// Item.attrs (flag, value pairs) of ItemTable col 13 (flag:value;...), none for an item without them
		int[] attrsOf(int baseID)
		{
			string[] row = findRow("ItemTable", baseID);
			if (row == null || row.Length < 14 || !row[13].Contains(":"))
			{
				return null;
			}
			CommonFlagData[] datas = CommonFlagData.parseItemArray(row[13].Trim());
			int[] attrs = new int[datas.Length * 2];
			for (int i = 0; i < datas.Length; i++)
			{
				attrs[i * 2] = (int)datas[i].Flag;
				attrs[i * 2 + 1] = datas[i].Count;
			}
			return attrs;
		}

		// an equipment of the bag used: worn by the hero of its vocation if its level allows (ItemTable col 6), the one it
		// replaces goes to the bag
		void wear(Conn c, Player p, Item req)
		{
			Item item = p.m_bag.Find(it => it.dbid == req.dbid);
			VocationData voc = item == null ? null : getHero(p, (uint)(item.baseID / 10000 % 10));
			if (voc == null || int.Parse(findRow("ItemTable", item.baseID)[6].Trim()) > p.m_role.level)
			{
				c.tip(0, voc == null ? "无法装备" : "等级不足");
				return;
			}
			int part = item.baseID / 1000 % 10 - 1;
			Item worn = voc.equips[part];
			voc.equips[part] = item;
			p.m_bag.Remove(item);
			List<Item> changed = new List<Item> { new Item { dbid = item.dbid, baseID = item.baseID, curCount = 0 } };
			if (worn.baseID != 0)
			{
				p.m_bag.Add(worn);
				changed.Add(worn);
			}
			c.notice(NoticeEnum.VocationDataUpdate, voc);
			c.notice(NoticeEnum.BagItemUpdate, new ItemList { items = changed });
			c.send(CmdEnum.ItemUse, req);
		}
	}
}
