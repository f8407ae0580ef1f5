/*
 * Mission kinds, numbered in order from 1, each member one above the last, so eGiftCode is 14.
 */
namespace SOLVATOR
{
	public enum MissionType
	{
		eEveryDay = 1,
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
