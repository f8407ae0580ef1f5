using System.Collections.Generic;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// the quick obtain and buy-lottery screens from their callers; equipment synthesis and recycling
	[Collection("game")]
	public class MergeTests
	{
		readonly GameFixture g;
		public MergeTests(GameFixture game) { g = game; }

		static LocalMng local => MonoSingleton<LocalMng>.Instance;

		// the town on the test's own account (its bag is its own), every feature unlocked, with the items the server gave it
		void enter(string account, params int[] items)
		{
			if (g.shown("UITownMain") && local.m_roleInfo.name != account) g.toLogin();
			g.enterTown(account);
			local.setGuideStep((GuideStep)312);
			Dictionary<int, int> want = new Dictionary<int, int>();
			foreach (int id in items)
			{
				want[id] = (want.ContainsKey(id) ? want[id] : local.getBagItemCountByID(id)) + 1;
				g.m_server.give(account, id, 1);
			}
			g.waitUntil(() => new List<int>(want.Keys).TrueForAll(id => local.getBagItemCountByID(id) == want[id]), 10f, "items not given");
		}

		// UIQuickObtain: strengthening all without a stone opens where to get it; go leads to the map that drops it,
		// buy to the store
		[Fact]
		public void lackingStoneOpensQuickObtainToItsMapOrTheStore()
		{
			enter("obtainer6");
			g.run("click UITownMain/m_imgEquipStr");
			g.waitShown("UITownEquipStr/m_btnStrAllOK");
			g.run("click UITownEquipStr/m_btnStrAllOK");
			g.waitShown("UIQuickObtain/Btn_go", 5f);
			Assert.Equal("[45dd45]强化石[-]", g.label("UIQuickObtain/m_labelName"));
			Assert.Equal("关卡掉落", g.label("UIQuickObtain/m_labelObtain"));
			g.run("click UIQuickObtain/Btn_go");
			g.waitShown("UITownMap/m_mapInfoPanel/Btn_start", 5f);
			Assert.Equal(10101, UITownMap.Instance.m_curViewMap.mapBase.id);
			TownTests.close(g, "UITownMap");

			g.run("click UITownMain/m_imgEquipStr");
			g.waitShown("UITownEquipStr/m_btnStrAllOK");
			g.run("click UITownEquipStr/m_btnStrAllOK");
			g.waitShown("UIQuickObtain/Btn_buy", 5f);
			g.run("click UIQuickObtain/Btn_buy");
			g.waitShown("UITownStore", 5f);
			TownTests.close(g, "UITownStore");
			TownTests.close(g, "UITownEquipStr");
		}

		// a suit piece made from its costs (ExchangeTable); one stone short the cost shows red and the button is off
		[Fact]
		public void mergeMakesTheSuitPieceFromItsCosts()
		{
			enter("merger6", 711001, 201001, 201001, 201001, 201001);
			int made = local.getBagItemCountByID(711002), stones = local.getBagItemCountByID(201001);
			g.run("click UITownMain/m_imgMerge");
			g.waitShown("UITownMerge/m_labelName", 10f);
			Assert.Equal("精良铁剑", g.label("UITownMerge/m_labelName"));
			if (stones < 5)
			{
				Assert.Contains("强化石 [ff0000]" + stones + "/5[-]", g.label("UITownMerge/m_labelCost"));
				Assert.False(UITownMerge.Instance.m_btnMerge.isEnabled);
				g.m_server.give("merger6", 201001, 5 - stones);
				g.waitUntil(() => UITownMerge.Instance.m_btnMerge.isEnabled, 10f, "not enough after the stone came");
			}
			g.run("click UITownMerge/m_btnMerge");
			g.waitUntil(() => local.getBagItemCountByID(711002) == made + 1, 10f, "nothing made");
			Assert.Equal(0, local.getBagItemCountByID(711001));
			Assert.Equal(System.Math.Max(stones, 5) - 5, local.getBagItemCountByID(201001));
			g.waitUntil(() => g.label("UITownMerge/m_labelCost").StartsWith("铁剑 [ff0000]0/1[-]"), 10f, "costs not refreshed");
			TownTests.close(g, "UITownMerge");
		}

		// the bag's equipment put into the recycle list shows what it resolves into, recycled the bag loses it and gains
		// that; nothing chosen the button is off, smart put-in leaves the stronger piece, which asks first
		[Fact]
		public void recycleGivesWhatTheEquipmentResolvesInto()
		{
			enter("recycler6", 712001, 711002);
			uint money = local.m_roleInfo.money.Value;
			int stones = local.getBagItemCountByID(201001), strong = local.getBagItemCountByID(201002);
			g.run("click UITownMain/m_imgRecover");
			g.waitShown("UITownRecover/m_bagItemsPanel/m_scrollView/ItemSlot(Clone)[1]", 10f);
			Assert.False(UITownRecover.Instance.m_btnOK.isEnabled);
			// 皮甲 as worn (50 gold, quality 0): its quality + 1 stones and quality strong stones
			g.run("click UITownRecover/m_btnSmartPut");
			Assert.Equal(": x50", g.label("UITownRecover/m_resultNums/ResultNums1"));
			Assert.Equal(": x1", g.label("UITownRecover/m_resultNums/ResultNums2"));
			// 精良铁剑 (200 gold, quality 2), stronger than the worn 铁剑
			g.run("click UITownRecover/m_bagItemsPanel/m_scrollView/ItemSlot(Clone)");
			Assert.Equal("确定将[0088ff]精良铁剑[-]放入回收栏中?\\n[ff0000](该装备比穿戴装备战力高)", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			Assert.Equal(": x250", g.label("UITownRecover/m_resultNums/ResultNums1"));
			Assert.Equal(": x4", g.label("UITownRecover/m_resultNums/ResultNums2"));
			Assert.Equal(": x2", g.label("UITownRecover/m_resultNums/ResultNums3"));
			g.run("click UITownRecover/m_btnOK");
			g.waitUntil(() => local.getBagItemCountByID(711002) == 0 && local.getBagItemCountByID(201002) == strong + 2, 10f, "not recycled");
			Assert.Equal(0, local.getBagItemCountByID(712001));
			Assert.Equal(stones + 4, local.getBagItemCountByID(201001));
			Assert.Equal(money + 250, local.m_roleInfo.money.Value);
			Assert.False(g.shown("UITownRecover/m_recoverItemsPanel/m_scrollView/ItemSlot(Clone)"));
			TownTests.close(g, "UITownRecover");
		}

		// UIMapDoneBuyLottery: an elite map won (two stars: no flip card) offers the day's draws; one bought for its
		// diamonds, OK goes back to the town
		[Fact]
		public void eliteMapWinOffersDrawsToBuy()
		{
			g.enterTownGrown("elite6", 10);
			g.run("click UITownMain/m_imgMap");
			g.waitShown("UITownMap/m_toggleDifficulty2");
			g.run("click UITownMap/m_toggleDifficulty2");
			g.waitUntil(() =>
			{
				g.run("click UITownMap/m_imgSectionBg1/ItemMap(Clone)");
				return UITownMap.Instance.m_curViewMap.mapBase.id == 20101;
			}, 5f, "no elite map");
			g.run("click UITownMap/m_mapInfoPanel/Btn_start");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == 20101 && g.shown("UISkill"), 20f, "fight not started");
			g.run("toggle UISkill/m_autoAttack");
			// the monsters worn down to 1 HP as they come, so that the first hits win
			g.waitUntil(() =>
			{
				foreach (Unit monster in MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.Monster) ?? new List<Unit>())
					if (!monster.IsDie) monster.FinalAttrSet.curHP = System.Math.Min(monster.FinalAttrSet.curHP, 1);
				return g.shown("UISFightWin/m_btnOK");
			}, 30f, "map not won");
			g.run("click UISFightWin/m_btnOK");
			g.waitShown("UIMapDoneBuyLottery/Slot1", 5f);
			Assert.Equal("[00ffff]10", g.label("UIMapDoneBuyLottery/Slot1/Txt_money"));
			uint diamonds = local.m_roleInfo.vipMoney.Value;
			int strong = local.getBagItemCountByID(201002);
			g.run("click UIMapDoneBuyLottery/Slot1");
			g.waitUntil(() => local.getBagItemCountByID(201002) == strong + 1, 10f, "draw not bought");
			Assert.Equal(diamonds - 10, local.m_roleInfo.vipMoney.Value);
			Assert.False(g.shown("UIMapDoneBuyLottery/Slot1"));
			g.run("click UIMapDoneBuyLottery/Btn_ok");
			g.waitShown("UITownMain");
		}
	}
}
