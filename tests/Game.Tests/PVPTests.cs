using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the war temple's two arena ladders (opponent cards, the arena fight, its record row)
	// and its World Cup (register, bracket and week, worship, matches, guild score ranking and prizes)
	[Collection("game")]
	public class PVPTests
	{
		readonly GameFixture g;
		public PVPTests(GameFixture game) { g = game; }

		static LocalMng lm => MonoSingleton<LocalMng>.Instance;

		void openTemple(string account)
		{
			g.enterTownGrown(account, 40);
			g.run("click UITownMain/m_imgPVP");
			g.waitShown("UITownPVP/m_groupModePanel/m_btnMode1");
		}

		// a card shows its rank on the ladder, its photo opens the player's menu, its OK button starts the arena fight. Lost,
		// the record row says so; won (a new role, made after pvpman1: ranked below the first card), the role takes the
		// card's rank, its best, the row says so and the ranking (full the first time it opens) lists it there
		[Theory]
		[InlineData(1, 201, "pvprank1")]
		[InlineData(2, 202, "pvpman1")]
		public void opponentCardStartsTheArenaFight(int mode, int sceneID, string account)
		{
			bool win = account == "pvprank1";
			if (win) g.enterTown("pvpman1");
			openTemple(account);
			g.run("click UITownPVP/m_groupModePanel/m_btnMode" + mode);
			string card = "UITownPVP/m_groupFightPanel/PvpTargets1";
			g.waitUntil(() => g.label(card + "/labelName") != "" && g.label("UITownPVP/m_labelRank") != "最高排名: 0", 5f, "no opponent");
			uint rank = IBaseUI<UITownPVP>.Instance.m_pvpTargets[0].pvpTopInfo.rank;
			Assert.Equal("排名: " + rank, g.label(card + "/labelRank"));
			Assert.StartsWith("战斗力: ", g.label(card + "/labelPower"));
			Assert.True(!win || rank < lm.m_roleInfo.pvpMaxRank, rank + " not above " + lm.m_roleInfo.pvpMaxRank);
			g.run("click " + card + "/photo");
			g.waitShown("UIPlayerMenu");
			TownTests.close(g, "UIPlayerMenu");
			g.run("click " + card + "/btnOK");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == sceneID && g.shown("UIRightTop/Btn_home"), 20f, "arena not entered");
			if (win) g.run("toggle UISkill/m_autoAttack");
			// the losing side's units (each as it comes in) at 1 HP: the other side's first hits win
			g.waitUntil(() =>
			{
				foreach (Unit unit in MonoSingleton<UnitMng>.Instance.getUnitsByCamp(win ? CampType.People2 : CampType.People) ?? new System.Collections.Generic.List<Unit>())
					if (unit.FinalAttrSet.curHP > 1) unit.FinalAttrSet.curHP = 1;
				return g.shown(win ? "UIWinPVP/m_btnOK" : "UILose/Btn_ok");
			}, 30f, "arena not ended");
			g.run(win ? "click UIWinPVP/m_btnOK" : "click UILose/Btn_ok");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == SceneMng.TownSceneID && g.shown("UITownMain"), 20f, "town not reached");

			g.run("click UITownMain/m_imgPVP");
			g.waitShown("UITownPVP/m_groupModePanel/m_btnMode" + mode);
			g.run("click UITownPVP/m_groupModePanel/m_btnMode" + mode);
			g.run("click UITownPVP/Btn_onOpenRecord");
			string row = "UITownPVP/m_pvpRecordPanel/ItemPVPRecord(Clone)";
			g.waitUntil(() => g.label(row + "/title") != "", 5f, "no record row");
			Assert.Equal(win ? "[00ff00]胜利" : "[ff0000]失败", g.label(row + "/title"));
			Assert.Contains("，你挑战了[00aaaa]", g.label(row + "/labelRecord"));
			Assert.EndsWith(win ? "\\n你胜利了，排名上升至[008800]" + rank : "\\n你失败了", g.label(row + "/labelRecord"));
			if (win)
			{
				Assert.Equal("最高排名: " + rank, g.label("UITownPVP/m_labelRank"));
				g.run("click UITownPVP/Btn_onOpenTop");
				g.waitUntil(() => System.Array.Exists(IBaseUI<UITownPVP>.Instance.m_pvpTopPanel.GetComponentsInChildren<ItemTop>(), r => r.topInfo.name == account && r.rank.text == "第 " + rank + " 名"), 5f, "not ranked " + rank);
			}
			g.run("click UITownPVP/Panel_base/Btn_close");
		}

		// the World Cup screen of the account's role, its bracket from the server
		void openCup(string account)
		{
			openTemple(account);
			g.run("click UITownPVP/m_groupModePanel/m_btnMode3");
			g.waitShown("UITownWorldCup/m_btnRegister");
		}

		// a lone registered role waits in the bracket; a second one plays it (the first wins on equal power): the
		// names, the winner's red lines up to the centre, the week's six days. The other worships once (the button then off)
		// for 1000 gold. Its own match lost, and the bracket's first match from the winner's side. The champion's
		// guild first on the guild score ranking (16 points, the first prize), the four prize tiers
		[Fact]
		public void twoRegisteredPlayTheCup()
		{
			openTemple("cupman1");
			g.run("click UITownMain/m_imgGuild");
			g.waitShown("UITownGuild/m_groupGuildList/m_groupGuildBtnCreate");
			g.m_server.grow("cupman1", 40, 1000);
			g.waitUntil(() => lm.m_roleInfo.vipMoney >= 1000, 5f, "no diamonds");
			g.run("click UITownGuild/m_groupGuildList/m_groupGuildBtnCreate");
			g.run("type UITownGuild/m_groupGuildCreate/m_groupGuildCreateInput 杯赛公会");
			g.run("click UITownGuild/m_groupGuildCreate/Btn_ok");
			g.waitUntil(() => lm.m_roleInfo.guildMemberInfo?.guildID > 0, 5f, "no guild");
			openCup("cupman1");
			g.run("click UITownWorldCup/m_btnRegister");
			g.waitUntil(() => g.label("UITownWorldCup/Names/Name1") == "cupman1", 5f, "not in the bracket");
			Assert.Contains(": [00ff00]报名成功\n", g.show());
			Assert.Equal("已报名", g.label("UITownWorldCup/m_txtRegistered"));
			Assert.Equal("[ff0000]未决出", g.label("UITownWorldCup/m_txtLastChampion"));
			Assert.Equal("周一20:00", g.label("UITownWorldCup/Week/Day1"));
			Assert.Equal("周五21:00", g.label("UITownWorldCup/Week/Day6"));

			openCup("pvpman1");
			g.run("click UITownWorldCup/m_btnRegister");
			g.waitUntil(() => g.label("UITownWorldCup/m_txtLastChampion") == "[ff8c00]cupman1", 5f, "no champion");
			UITownWorldCup cup = UITownWorldCup.Instance;
			Assert.Equal("pvpman1", g.label("UITownWorldCup/Names/Name2"));
			Assert.Equal("cupman1", g.label("UITownWorldCup/m_txtCenterName"));
			Assert.Equal(Color.red, cup.m_imgline16s[0].color);
			Assert.Equal(Color.white, cup.m_imgline16s[1].color);
			Assert.Equal(Color.red, cup.m_imgline2s[0].color);

			uint gold = lm.m_roleInfo.money ?? 0;
			g.run("click UITownWorldCup/m_btnWorship");
			g.waitUntil(() => !cup.m_btnWorship.isEnabled && lm.m_roleInfo.money == gold + 1000, 5f, "not worshipped");

			string row = "UITownWorldCup/m_objMyZhanKuang/m_ScrollView/Row1";
			g.run("click UITownWorldCup/Btn_myZhankuang");
			g.waitUntil(() => g.label(row + "/m_myName") == "pvpman1", 5f, "no own match");
			Assert.Equal("[FF7F50]16强赛", g.label(row + "/m_recordName"));
			Assert.Equal("cupman1", g.label(row + "/m_enemyName"));
			Assert.Equal("shibai", cup.m_myZhankuang[0].m_myVsResult.spriteName);
			g.run("click UITownWorldCup/Watch/W81");
			g.waitUntil(() => g.label(row + "/m_myName") == "cupman1", 5f, "no bracket match");
			Assert.Equal("shengli", cup.m_myZhankuang[0].m_myVsResult.spriteName);
			g.run("click UITownWorldCup/m_objMyZhanKuang/Btn_close");

			string rank = "UITownWorldCup/m_objGuildReward/m_guildRankView/Row1";
			g.run("click UITownWorldCup/Btn_score");
			g.waitUntil(() => g.label(rank + "/labelName") == "[404040]杯赛公会", 5f, "guild not ranked");
			Assert.Equal("第1名", g.label(rank + "/rank"));
			Assert.Equal("16", g.label(rank + "/labelScore"));
			Assert.Equal("1000", g.label(rank + "/labelReward"));
			g.run("click UITownWorldCup/m_objGuildReward/Btn_close");
			g.run("click UITownWorldCup/Btn_reward");
			Assert.Equal(2, cup.m_objRewardParents[0].childCount);
			Assert.Equal(2, cup.m_objRewardParents[3].childCount);
			g.run("click UITownWorldCup/Panel_base/Btn_close");
		}
	}
}
