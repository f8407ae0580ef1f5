/*
 * Holds one VIP level's row, filled column by column by loadVipInfoTable.
 */
namespace SOLVATOR
{
	public class VipInfoTab
	{
		public int needRMB;
		public string powerDesc;
		public int buyCoinCount;
		public int buyFatigueCount;
		public int buyPVPCount;
		public bool vipMoneySweepMap;
		public int resetMapCount;
		public int resetLhmyCount;
		public bool vipMapLottery;
		public int storeNormalBuyCount;
	}	
}
