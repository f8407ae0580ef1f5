namespace SOLVATOR
{
	// store of a StoreInfoTab; the value is sent as ProtoInt.param2 of StoreRandomRefresh (guild 5, random shop 6)
	public enum StoreType
	{
		eNormal = 1,
		Normal = eNormal,
		eVipItem = 2,
		eCharge = 3,
		eGuildItem = 5,
		eRandomShop = 6,
		eLhmyItem = 7
	}
}
