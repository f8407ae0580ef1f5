using System;
using SOLVATOR;
using SOLVATOR.Server;
using Xunit;

namespace Game.Tests
{
	// territories: my lands and their chests, an enemy land found, blessed and attacked, the
	// defence records of its owner
	[Collection("game")]
	public class LandWarTests
	{
		readonly GameFixture g;
		public LandWarTests(GameFixture game) { g = game; }

		void openLandWar()
		{
			g.run("click UITownMain/m_imgLandWar");
			g.waitShown("UITownLandWar/m_groupSelfLand/Land1/mapName");
		}

		// the server's clock moved on to the hour of the day, and the client told by its next heartbeat
		public static void atHour(GameFixture g, int hour)
		{
			GameServer.setClock(new TimeSpan(hour, 0, 0));
			g.waitUntil(() => MonoSingleton<NetMng>.Instance.CurServerDaySeconds / 3600 == hour, 20f, "clock not set");
		}

		// two lands at level 30 (the third waits for VIP3); a new land's chest opens for its gold, then counts down
		[Fact]
		public void myTerritoriesAndTheirChest()
		{
			g.enterTownGrown("landwar1", 37);
			openLandWar();
			g.waitShown("UITownLandWar/m_groupSelfLand/Land2/mapName");
			Assert.False(g.shown("UITownLandWar/m_groupSelfLand/Land3/mapName"));
			Assert.Equal("VIP3\\n开启", g.label("UITownLandWar/m_groupSelfLand/Lock3"));
			g.run("click UITownLandWar/m_groupSelfLand/Land1");
			Assert.Equal("3000/小时", g.label("UITownLandWar/m_landViewPanel/m_landViewProductSpeed"));
			Assert.Equal("[00ff00]可开启", g.label("UITownLandWar/m_landViewPanel/m_landViewBoxOpenTime"));
			uint money = MonoSingleton<LocalMng>.Instance.m_roleInfo.money ?? 0;
			g.run("click UITownLandWar/m_landViewPanel/m_landViewOpenBtn");
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.m_roleInfo.money >= money + 100, 5f, "no gold from the chest");
			g.waitUntil(() => g.label("UITownLandWar/m_landViewPanel/m_landViewBoxOpenTime").EndsWith("后可开启"), 5f, "no countdown");
			Assert.False(IBaseUI<UITownLandWar>.Instance.m_landViewOpenBtn.isEnabled);
			g.run("click UITownLandWar/m_landViewPanel/Btn_close");
			g.run("click UITownLandWar/Panel_base/Btn_close");
		}

		// the enemy nearest in level is found, a blessing drawn, the attack started and lost; a second one won takes
		// the gold the panel offered; its owner reads that it held, then lost that gold
		[Fact]
		public void attackedTerritoryIsInItsOwnersRecords()
		{
			const string Attack = "UITownLandWar/m_groupAttackLand/";
			g.enterTownGrown("landwar1", 37);
			// gold enough for whatever its land made meanwhile
			g.m_server.give("landwar1", (int)CommonFlag.eCoin, 1000000);
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.m_roleInfo.money >= 1000000, 5f, "no gold");
			uint owned = MonoSingleton<LocalMng>.Instance.m_roleInfo.money ?? 0;
			g.enterTownGrown("landwar2", 37);
			// no war from 23:00 to 8:00
			atHour(g, 2);
			openLandWar();
			g.run("toggle UITownLandWar/m_toggleAttackLand");
			Assert.True(g.shown("UITownLandWar/m_groupPauseWar/Label"));
			Assert.False(g.shown("UITownLandWar/m_groupAttackLand/m_attackLandStartBtn"));
			g.run("click UITownLandWar/Panel_base/Btn_close");
			atHour(g, 12);
			openLandWar();
			g.run("toggle UITownLandWar/m_toggleAttackLand");
			g.waitUntil(() => g.label("UITownLandWar/m_groupAttackLand/m_attackLandItem/mapName").Contains("landwar1"), 5f, "no enemy land");
			Assert.Equal("[00ff00]3/3", g.label("UITownLandWar/m_remainCount"));
			Assert.Equal("抽取\\n祝福", g.label("UITownLandWar/m_groupAttackLand/m_attackLandStartBtn/Label"));
			g.run("click UITownLandWar/m_groupAttackLand/m_attackLandStartBtn");
			g.waitUntil(() => g.label("UITownLandWar/m_groupAttackLand/m_attackLandStartBtn/Label") == "攻打", 5f, "no blessing");
			Assert.NotEqual("", g.label("UITownLandWar/m_groupAttackLand/m_attackLandBuffName"));
			g.run("click UITownLandWar/m_groupAttackLand/m_attackLandStartBtn");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == 50101 && g.shown("UISkill"), 20f, "land fight not entered");
			// the fight lost, as its script ends it
			MonoSingleton<LocalMng>.Instance.loseLandWar();
			g.waitShown("UILose/Btn_ok");
			g.run("click UILose/Btn_ok");
			g.waitShown("UITownMain");
			Assert.Equal(2, (int)MonoSingleton<LocalMng>.Instance.m_roleInfo.landRemainAttackCount);

			openLandWar();
			g.run("toggle UITownLandWar/m_toggleAttackLand");
			g.waitUntil(() => g.label(Attack + "m_attackLandItem/mapName").Contains("landwar1") && g.label(Attack + "m_attackLandStartBtn/Label") == "攻打", 5f, "no blessed land");
			int offered = int.Parse(g.label(Attack + "m_attackLandItem/money"));
			g.run("click " + Attack + "m_attackLandStartBtn");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == 50101 && g.shown("UISkill"), 20f, "land fight not entered");
			MonoSingleton<LocalMng>.Instance.winLandWar();
			g.waitShown("UIWinLandWar/m_btnOK");
			// the panel's gold as it was at the start (it grows by the minute)
			int gold = int.Parse(g.label("UIWinLandWar/m_money").Substring(1));
			Assert.InRange(gold, offered, offered + 50);
			g.run("click UIWinLandWar/m_btnOK");
			g.waitShown("UITownMain");

			g.enterTown("landwar1");
			Assert.Equal(owned - (uint)gold, MonoSingleton<LocalMng>.Instance.m_roleInfo.money);
			openLandWar();
			g.run("click UITownLandWar/Btn_record");
			string row = "UITownLandWar/m_landWarRecordPanel/m_landWarRecordScrollView/ItemLandWarRecord(Clone)";
			g.waitShown(row + "[1]/labelRecord");
			Assert.Contains("landwar2[-]挑战了你\\n你失去了", g.label(row + "/labelRecord"));
			Assert.Equal("[aa0000]" + gold, g.label(row + "/vipMoney"));
			Assert.Contains("landwar2[-]挑战了你\\n你防守胜利了", g.label(row + "[1]/labelRecord"));
			Assert.Equal("[00ff00]胜利", g.label(row + "[1]/title"));
			g.run("click UITownLandWar/m_landWarRecordPanel/Btn_close");
			g.run("click UITownLandWar/Panel_base/Btn_close");
		}
	}
}
