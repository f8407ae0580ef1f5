namespace SOLVATOR
{
	public enum MissionType
	{
		None = 0,
		eEveryDay,
		eStartDayGift,
		eLevelGift,
		eOnlineGift,
		eVipGift,
		eSingleChargeGift,
		eTotalChargeGift,
		eGrowFundGift,
		eTotalCostGift,
		eDevilLottery,
		eTotalDevilLotteryGift,
		eMonthVIP,
		eAllLifeVIP,
		eGiftCode
	}
}
