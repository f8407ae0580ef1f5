using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR.Scripts
{
	// game configuration: VIP and activity costs, limits and times
	public class CSVipCfg
	{
		public const int BaseFullFatigue = 100;
		public const int FatigueUpdateSecs = 360;
		public const int SweepLhmyIngot = 10;
		public const int MapLotteryAgainIngot = 20;
		public const int GuildCreateIngot = 500;
		public const int Land2NeedLevel = 30;
		public const int Land3NeedVip = 3;
		public const int FlzdMapCount = 3; // one map per star

		private static RoleInfo Role { get { return MonoSingleton<LocalMng>.Instance.m_roleInfo; } }

		// the gold and fatigue goods: rows of no store tab (storeType 0), bought by their own screens
		private static int vipStoreID(CommonFlag flag)
		{
			foreach (StoreInfoTab tab in MonoSingleton<ResTableMng>.Instance.getTable<StoreInfoTab>().Values)
				if (tab.storeType == 0 && tab.itemID == (int)flag)
					return tab.id;
			return 0;
		}

		public static int getBuyCoinStoreID() { return vipStoreID(CommonFlag.eCoin); }

		public static int getBuyFatigueStoreID() { return vipStoreID(CommonFlag.eFatigue); }

		// the debris item that stands for any other debris: the first one of the table
		public static int getUniversalFragmentID()
		{
			int ret = int.MaxValue;
			foreach (ItemInfoTab tab in MonoSingleton<ResTableMng>.Instance.getTable<ItemInfoTab>().Values)
				if (tab.type == ItemType.Debris && tab.id < ret)
					ret = tab.id;
			return ret;
		}

		public static int getFullFatigue() { return BaseFullFatigue + Role.level; }

		public static int getFatigueUpdateSecs() { return FatigueUpdateSecs; }

		public static int getSweepLhmyNeed() { return SweepLhmyIngot; }

		public static int getMapLotteryAgainNeed() { return MapLotteryAgainIngot; }

		public static int getGuildCreateNeed() { return GuildCreateIngot; }

		public static int getLand2NeedLevel() { return Land2NeedLevel; }

		public static int getLand3NeedVip() { return Land3NeedVip; }

		// ingots to refresh a random shop
		public static int getRandomShopRefreshCost(StoreType type)
		{
			switch (type)
			{
				case StoreType.eGuildItem: return 10;
				case StoreType.eLhmyItem: return 15;
				default: return 20;
			}
		}

		public static CommonFlagData getLandRefreshCost(int refreshCount)
		{
			return new CommonFlagData(CommonFlag.eIngot, refreshCount <= 1 ? 0 : 5 * (refreshCount - 1));
		}

		public static int getLandProductCoinOneHour(int needLevel, ItemQuality quality)
		{
			return needLevel * 100 * (1 + (int)quality);
		}

		public static int getDevilStarUpCostCount(int nextStar) { return 10 * nextStar; }

		public static int getDevilLevelUpCostCount(int nextLevel) { return 100 * nextLevel * nextLevel; }

		public static int getDevilStageUpCostCount(int nextStage) { return 5 * nextStage; }

		// stage stuff: the stuff item of that level
		public static int getDevilStageUpStuffID(int nextStage)
		{
			foreach (ItemInfoTab tab in MonoSingleton<ResTableMng>.Instance.getTable<ItemInfoTab>().Values)
				if (tab.type == ItemType.Stuff && tab.level == nextStage)
					return tab.id;
			return 0;
		}

		// the flzd maps come in triples (one per star) of rising level: the last triple open at the level
		public static int getFlzdStartMapID(int level)
		{
			int ret = SceneInfoTab.getMapID(4, 5, 1);
			for (int id = ret; MonoSingleton<ResTableMng>.Instance.hasKey<SceneInfoTab>(id); id += FlzdMapCount)
			{
				if (MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(id).needLevel > level)
					break;
				ret = id;
			}
			return ret;
		}

		public static int getFlzdMapShowLevel(int needLevel) { return needLevel + 5; }

		public static string[] getGuildBossWarOpenTime() { return new string[] { "12:00-12:30", "20:00-20:30" }; }

		// groups "-", a group's steps ";", a step "day:hour:minute?progress" (six steps a week: the slider's dots)
		public static string getWorldCupDayConfig()
		{
			return "1:20:00?0;1:21:00?0.2;3:20:00?0.4;3:21:00?0.6;5:20:00?0.8;5:21:00?1";
		}

		public static int[] getWCGuildRankScore()
		{
			List<int> ret = new List<int>();
			foreach (WorldCupGuildRankTab tab in MonoSingleton<ResTableMng>.Instance.getTable<WorldCupGuildRankTab>().Values)
				ret.Add(tab.reward);
			return ret.ToArray();
		}

		public static string getWorldCupDesc()
		{
			return "每周一、三、五20:00开赛，按公会成员的积分排名发放奖励。";
		}
	}
}
