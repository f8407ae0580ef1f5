// Stand-in for the game's servers: an item's attributes as the item table gives them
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
	}
}
