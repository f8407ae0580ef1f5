using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// the town's dungeons (Emzc waves, Dcmb boss, Flzd co-op with comrades) from their NPC to the fight
	[Collection("game")]
	public class DungeonTests
	{
		readonly GameFixture g;
		public DungeonTests(GameFixture game) { g = game; }

		void waitScene(int sceneID) => g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == sceneID && g.shown("UISkill"), 20f, "scene " + sceneID + " not entered");

		// today's gate (by weekday), its stage with waves, tries and rewards, then the wave fight
		[Fact]
		public void emzcGateStageStartsTheWaveFight()
		{
			g.enterTownGrown("dungeon1", 40);
			g.run("click UITownMain/m_imgEmzc");
			g.waitShown("UITownEmzc/m_groupLogoPanel/m_logoLeftBtn");
			bool left = IBaseUI<UITownEmzc>.Instance.m_logoLeftBtn.isEnabled;
			g.run("click UITownEmzc/m_groupLogoPanel/" + (left ? "m_logoLeftBtn" : "m_logoRightBtn"));
			int mapID = left ? 40401 : 40301;
			Assert.Equal("关卡波数: [00ff00]" + (left ? 5 : 3) + "波", g.label("UITownEmzc/m_groupEmzcInfoList/m_labelWaves"));
			Assert.Equal("[00ff00]1/1", g.label("UITownEmzc/m_groupEmzcInfoList/m_remainCount"));
			g.run("click UITownEmzc/m_groupEmzcInfoList/m_btnStart");
			waitScene(mapID);
			g.leaveFight();
		}

		// the dungeons swipe (the highest open first); the one above the role's level refused, the open one starts
		[Fact]
		public void dcmbSwipedDungeonStarts()
		{
			g.enterTownGrown("dungeon3", 15);
			g.run("click UITownMain/m_imgDcmb");
			g.waitShown("UITownDcmb");
			// the dungeons' map list in (its arrival redraws the screen, which ends a swipe)
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.getMapList(4, 2) != null, 5f, "no dungeon maps");
			Assert.Equal("挑战等级: [00ff00]10级[-]\\n时间限制: [ffff00]3分钟", g.label("UITownDcmb/m_labelLimit"));
			g.run("click UITownDcmb/m_btnPageDown");
			g.waitUntil(() => !g.shown("UITownDcmb/m_btnPageDown"), 5f, "no swipe");
			Assert.Contains("地城冒险(精英)", g.label("UITownDcmb/m_labelTitle"));
			g.run("click UITownDcmb/m_btnStart");
			g.waitUntil(() => g.show().Contains("等级不足20级"), 5f, "not refused");
			Assert.True(MonoSingleton<SceneMng>.Instance.isTownScene);
			g.run("click UITownDcmb/m_btnPageUp");
			g.waitUntil(() => !g.shown("UITownDcmb/m_btnPageUp"), 5f, "no swipe");
			g.run("click UITownDcmb/m_btnStart");
			waitScene(40201);
			g.leaveFight();
		}

		// a locked difficulty says so; a comrade invited (the button turns to cancel), too few asked to confirm,
		// the fight starts with the comrade's role fetched; won, the day's one try is used: the next start refused
		[Fact]
		public void flzdStartsWithAnInvitedComrade()
		{
			g.enterTown("dungeon2");
			g.enterTownGrown("dungeon1", 40);
			g.run("click UITownMain/m_imgFlzd");
			g.waitShown("UITownFlzd/m_toggleStar1");
			g.run("toggle UITownFlzd/m_toggleStar2");
			Assert.Contains("[ff0000]请先通关1星难度", g.show());
			// the first comrade listed (as many others as one reply holds: dungeon2 when run alone)
			string row = "UITownFlzd/m_flzdListScrollView/ItemFlzd(Clone)";
			g.waitShown(row + "/labelName");
			string comrade = g.label(row + "/labelName");
			g.run("click " + row + "/btnInvite");
			Assert.Equal("[ffaa00]取 消", g.label(row + "/labelInvite"));
			g.run("click UITownFlzd/Btn_start");
			Assert.Contains("战友不足", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			waitScene(40501);
			Assert.Equal(comrade, "[004488]" + MonoSingleton<LocalMng>.Instance.m_lastFlzdInviteArms1.formatName);
			// won as its script ends it
			MonoSingleton<LocalMng>.Instance.winMap(60, 1, 0, 0, null, null);
			g.waitShown("UIWin/m_btnOK");
			g.run("click UIWin/m_btnOK");
			g.waitShown("UITownMain");
			g.run("click UITownMain/m_imgFlzd");
			g.waitUntil(() => g.label("UITownFlzd/m_labelRemainCount") == "进入次数: [ff0000]0/1", 5f, "no try used");
			g.run("click UITownFlzd/Btn_start");
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => g.show().Contains("今日进入次数已用完"), 5f, "not refused");
			Assert.True(MonoSingleton<SceneMng>.Instance.isTownScene);
		}
	}
}
