using GameNet.Protocol;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// rankings, daily missions and the activity gifts
	[Collection("game")]
	public class TownListsTests
	{
		readonly GameFixture g;
		public TownListsTests(GameFixture game) { g = game; }

		static LocalMng lm => MonoSingleton<LocalMng>.Instance;

		// the ranking rows by tab, the own rank above them
		[Fact]
		public void rankingsListPlayersByTabWithTheOwnRank()
		{
			TownTests.enterOwn(g);
			g.run("click UITownMain/m_imgTop");
			g.waitUntil(() => g.label("UITownTop/m_myRank").StartsWith("当前排名") && g.show().Contains("ItemTop(Clone)/labelName"), 5f, "ranking not listed");
			TopInfo self = lm.getSelfTopInfo(TopType.ePower);
			Assert.NotNull(self);
			Assert.Contains(self.rank.ToString(), g.label("UITownTop/m_myRank"));
			Assert.Contains("第 1 名", g.label("UITownTop/m_topScrollView/ItemTop(Clone)/rank"));
			TopPage page = lm.getTopPage(TopType.ePower, 1);
			Assert.Contains(page.topInfos[0].name, g.label("UITownTop/m_topScrollView/ItemTop(Clone)/labelName"));
			// a row's photo opens that player's menu
			g.run("click UITownTop/m_topScrollView/ItemTop(Clone)/photo");
			g.waitShown("UIPlayerMenu");
			Assert.Equal(page.topInfos[0].name, IBaseUI<UIPlayerMenu>.Instance.m_labelTitle.text);
			TownTests.close(g, "UIPlayerMenu");
			g.run("toggle UITownTop/m_toggleMap");
			g.waitUntil(() => lm.getTopPage(TopType.eMap, 1) != null && lm.getTopPage(TopType.eMap, 1).topInfos != null, 5f, "map ranking not received");
			Assert.Equal("on", g.show().Contains("toggle UITownTop/m_toggleMap = on") ? "on" : "off");
			TownTests.close(g, "UITownTop");
		}

		// a full page of ranks ends with a "more" row that turns to the next page; there one leads back
		[Fact]
		public void moreRowsTurnTheRankingPages()
		{
			for (int i = 1; i <= 10; i++) g.enterTown("ranked" + i);
			TownTests.enterOwn(g);
			g.run("click UITownMain/m_imgTop");
			string list = "UITownTop/m_topScrollView/";
			g.waitUntil(() => g.label(list + "ItemTop(Clone)/rank").Contains("第 1 名"), 5f, "ranking not listed");
			g.run("click " + list + "ItemMore(Clone)");
			g.waitUntil(() => g.label(list + "ItemTop(Clone)/rank").Contains("第 11 名"), 5f, "next page not listed");
			// the "more" row back up comes after the one down (shown while a third page follows)
			g.run("click " + list + "ItemMore(Clone)" + (g.shown(list + "ItemMore(Clone)[1]") ? "[1]" : ""));
			g.waitUntil(() => g.label(list + "ItemTop(Clone)/rank").Contains("第 1 名"), 5f, "first page not listed again");
			TownTests.close(g, "UITownTop");
		}

		// its own role, so its wins are the ones counted here
		[Fact]
		public void dailyMissionShowsItsProgressAndItsScriptLeadsToTheTask()
		{
			g.enterTown("mission10");
			lm.setGuideStep((GuideStep)312);
			g.run("click UITownMain/m_imgMission");
			string row = "UITownMission/m_missionScrollView/ItemMission(Clone)";
			g.waitUntil(() => lm.getMission(1) != null && g.label(row + "/labelName") == "每日挑战", 5f, "missions not listed");
			int wins = lm.getMission(1).complete;
			Assert.Contains("每天赢得3场战斗 [cc0000](" + wins + "/3)", g.label(row + "/labelDesc"));
			Assert.Equal("前往", g.label(row + "/btnLabel"));
			// not done yet: "前往" runs its guide script, which leads to the task (the map)
			g.run("click " + row + "/btnOK");
			g.waitShown("UITownMap/m_imgSectionBg1/ItemMap(Clone)", 10f);
			if (g.shown("UITownMission")) TownTests.close(g, "UITownMission");
			// a map won there counts in the same session
			g.run("click UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownMap/m_mapInfoPanel/Btn_start");
			g.waitShown("UISkill");
			g.run("toggle UISkill/m_autoAttack");
			g.waitShown("UIWin/m_btnOK", 30f);
			g.leaveFight();
			g.run("click UITownMain/m_imgMission");
			g.waitUntil(() => g.label(row + "/labelDesc").Contains("(" + (wins + 1) + "/3)"), 5f, "win not counted");
			TownTests.close(g, "UITownMission");
		}

		[Fact]
		public void onlineGiftIsClaimedOnceFromTheActivities()
		{
			TownTests.enterOwn(g);
			g.run("click UITownMain/m_imgActivity");
			g.waitUntil(() => g.show().Contains("labelModel2: 在线奖励") && lm.getMission(4) != null, 5f, "gifts not listed");
			string row = "UITownActivity/List/ItemActivity(Clone)[2]";
			Assert.Equal("在线奖励", g.label(row + "/labelModel2"));
			Mission gift = lm.getMission(4);
			if (!gift.isFinish)
			{
				uint money = lm.m_roleInfo.money ?? 0;
				g.run("click " + row + "/btnOK");
				g.waitUntil(() => lm.getMission(4).isFinish, 5f, "gift not claimed");
				g.waitUntil(() => lm.m_roleInfo.money == money + 500, 5f, "gift gold not got");
			}
			g.waitUntil(() => !g.shown(row + "/btnOK"), 5f, "gift not shown claimed");
			// the level gift is not reached at level 1: its button claims nothing
			Mission level = lm.getMission(3);
			g.run("click UITownActivity/List/ItemActivity(Clone)[1]/btnOK");
			g.run("wait 0.5");
			Assert.False(lm.getMission(3).isFinish);
			if (g.shown("UIGotItemTip")) TownTests.close(g, "UIGotItemTip");
			TownTests.close(g, "UITownActivity");
		}
	}
}
