using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// the Lhmy floors: resets wait for VIP1; the first floor inspected and started; a VIP1 role's floors
	// reset and swept back; its score ranked; the Lhmy shop
	[Collection("game")]
	public class LhmyTests
	{
		readonly GameFixture g;
		public LhmyTests(GameFixture game) { g = game; }

		static LocalMng lm => MonoSingleton<LocalMng>.Instance;

		// the account's role at VIP1 with the three floors won, the Lhmy screen open
		void openPassed(string account)
		{
			g.enterTownGrown(account, 40);
			g.m_server.passLhmy(account, 1, 30103);
			g.waitUntil(() => lm.m_roleInfo.vip == 1 && lm.getLastHistoryFinishMapBaseID(3) == 30103, 5f, "floors not passed");
			g.run("click UITownMain/m_imgLhmy");
			g.waitShown("UITownLhmy/m_imgSectionBg1/ItemMap(Clone)");
		}

		[Fact]
		public void firstFloorStarts()
		{
			g.enterTownGrown("dungeon1", 40);
			g.run("click UITownMain/m_imgLhmy");
			g.waitShown("UITownLhmy/m_imgSectionBg1/ItemMap(Clone)");
			Assert.Equal("[dd66ff]梦魇 第一章[-]", g.label("UITownLhmy/m_labelSectionName"));
			Assert.Equal("达到[ff0000]VIP1[-], 可以开启重置", g.label("UITownLhmy/m_labelResetCount"));
			g.run("click UITownLhmy/m_imgSectionBg1/ItemMap(Clone)");
			Assert.Equal("梦魇森林", g.label("UITownLhmy/m_mapInfoPanel/m_mapInfoTitle"));
			g.run("click UITownLhmy/m_mapInfoPanel/m_mapInfoStartBtn");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == 30101 && g.shown("UISkill"), 20f, "Lhmy floor not entered");
			g.leaveFight();
		}

		// nothing to sweep on the best floor; reset (asked first) to floor 1, the day's one reset used; the sweep
		// then wins the three floors back for 10 diamonds each (10 Lhmy money each), a row a floor and the end row; nothing
		// left to sweep
		[Fact]
		public void resetThenSweepBackToTheBestFloor()
		{
			openPassed("pvpman1");
			UITownLhmy ui = UITownLhmy.Instance;
			g.waitUntil(() => g.label("UITownLhmy/m_labelResetCount") == "今日剩余重置次数: [00ff00]1", 5f, "no reset");
			Assert.False(ui.m_btnSweep.isEnabled);
			g.run("click UITownLhmy/m_btnReset");
			Assert.Equal("重置后将从一层重新开始，\\n确定要重置？", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => g.label("UITownLhmy/m_labelResetCount") == "今日剩余重置次数: [ff0000]0" && ui.m_btnSweep.isEnabled, 5f, "not reset");
			Assert.False(ui.m_btnReset.isEnabled);
			Assert.Equal(0, lm.getLastFinishMapBaseID(3));

			uint diamonds = lm.m_roleInfo.vipMoney ?? 0, money = lm.m_roleInfo.lhmyMoney ?? 0;
			g.run("click UITownLhmy/m_btnSweep");
			Assert.Equal("[dd66ff]梦魇 第一章[-]: 可扫荡[00ff00]3[-]关", g.label("UITownLhmy/m_sweepPanel/m_sweepTitle"));
			Assert.Equal("[00ff00]30[-] （每关钻石10）", g.label("UITownLhmy/m_sweepPanel/m_sweepCost"));
			g.run("click UITownLhmy/m_sweepPanel/m_sweepOkBtn");
			string rows = "UITownLhmy/m_sweepPanel/m_sweepResultPanel/ItemSweepReward(Clone)";
			g.waitUntil(() => g.label(rows + "[3]/title") == "扫荡结束!", 10f, "sweep not ended");
			Assert.Equal("第1战", g.label(rows + "/title"));
			Assert.Equal("第3战", g.label(rows + "[2]/title"));
			Assert.Equal(diamonds - 30, lm.m_roleInfo.vipMoney);
			Assert.Equal(money + 30, lm.m_roleInfo.lhmyMoney);
			Assert.Equal("[00ff00]" + (money + 30), g.label("UITownLhmy/m_lhmyMoney"));
			Assert.Equal(30103, lm.getLastFinishMapBaseID(3));
			Assert.False(ui.m_btnSweep.isEnabled);
			g.waitShown("UITownLhmy/m_sweepPanel/m_sweepCloseBtn");
			g.run("click UITownLhmy/m_sweepPanel/m_sweepCloseBtn");
			g.run("click UITownLhmy/Panel_base/Btn_close");
		}

		// the floors' stars are the Lhmy score, the role ranked with it; the shop's goods in Lhmy money: a role
		// without any sees the price red; a refresh (asked first) costs 15 diamonds
		[Fact]
		public void rankingAndShop()
		{
			openPassed("pvpman1");
			g.waitUntil(() => g.label("UITownLhmy/m_labelMaxScore") == "本周最高积分: [00ff00]9[-]\\n历史最高关数: [00ff00]3[-]", 5f, "no score");
			g.run("click UITownLhmy/Btn_onOpenTop");
			g.waitUntil(() => g.show().Contains("/labelName: [00aa00]pvpman1\n"), 5f, "not ranked");
			Assert.Contains("/labelPower: 积分: 9\n", g.show());
			g.run("click UITownLhmy/m_topPanel/Btn_close");
			g.run("click UITownLhmy/Panel_base/Btn_close");

			// a role with no Lhmy floor won
			g.enterTownGrown("dungeon1", 40);
			g.run("click UITownMain/m_imgLhmy");
			g.waitShown("UITownLhmy/Btn_onOpenStore");
			g.run("click UITownLhmy/Btn_onOpenStore");
			string row = "UITownLhmy/m_lhmyStorePanel/m_lhmyStoreScrollView/ItemStore(Clone)";
			g.waitUntil(() => g.label(row + "/labelName") == "炎魔魂石", 5f, "no Lhmy goods");
			Assert.Equal("[00ff00]0", g.label("UITownLhmy/m_lhmyStorePanel/m_lhmyStoreMoney"));
			g.run("click " + row + "/btnOK");
			g.waitUntil(() => g.label("UIInputNum/m_labelWholePrice") == "[ff0000]20", 5f, "price not red");
			g.run("click UIInputNum/Panel_base/Btn_close");
			uint diamonds = lm.m_roleInfo.vipMoney ?? 0;
			g.run("click UITownLhmy/m_lhmyStorePanel/Btn_refresh");
			Assert.StartsWith("确定要刷新商店吗？\\n需要消耗[00ff00]15钻石", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => lm.m_roleInfo.vipMoney == diamonds - 15, 5f, "not refreshed");
			g.run("click UITownLhmy/m_lhmyStorePanel/Btn_close");
			g.run("click UITownLhmy/Panel_base/Btn_close");
		}
	}
}
