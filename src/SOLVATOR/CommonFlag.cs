/*
 * Aliases share the number of the entry they name. A switch can't list both names of one value,
 * and ToString of an aliased value may give any of its names.
 */
namespace SOLVATOR
{
	// CommonFlagData ids below MinItemID (100): currencies, attributes, map score conditions; eItem stands for ids >= 100
	public enum CommonFlag
	{
		eItem = 0,
		eCoin = 1,
		GOLD = eCoin,
		IRCoin = eCoin,
		Money = eCoin,
		CF_GoldDouble = eCoin,
		eIngot = 2,
		CF_DiamondDouble = eIngot,
		ePVPScore = 3,
		eExp = 4,
		eRMB = 5,
		eMoney = eRMB,
		eFatigue = 6,
		CF_FatigueDouble = eFatigue,
		eSpriteExp = 7,
		eGuildMoney = 8,
		guildBossReward = eGuildMoney,
		eCupRaceMoney = 9,
		eLhmyMoney = 10,
		eHP = 20,
		ePhy = 21,
		ePhyDef = 22,
		eHitRate = 23,
		eAvoidRate = 24,
		eCritRate = 25,
		eCritExtraDam = 26,
		eBreakDef = 27,
		eMember = 40,
		eBoss = 41,
		eTime = 42,
		TIMER = eTime,
		eTargetHP = 43,
		eTreasure = 44
	}
}
