using SOLVATOR;
using SOLVATOR.Server;
using Xunit;

namespace Game.Tests
{
	// guilds: created for the script's diamonds, found and joined, their members and log, the
	// leader's settings, missions, shop and boss
	[Collection("game")]
	public class GuildTests
	{
		const string Guild = "UITownGuild/m_groupGuild/", Info = Guild + "m_groupGuildInfo/", Row = "UITownGuild/m_groupGuildList/m_groupGuildListScrollView/ItemGuild(Clone)/";
		readonly GameFixture g;
		public GuildTests(GameFixture game) { g = game; }

		static RoleInfo role => MonoSingleton<LocalMng>.Instance.m_roleInfo;
		static bool inGuild => role.guildMemberInfo?.guildID > 0;

		void openGuild()
		{
			g.run("click UITownMain/m_imgGuild");
			g.waitUntil(() => g.shown("UITownGuild/m_groupGuildList/m_groupGuildBtnCreate") || g.shown(Info + "m_groupGuildDesc"), 5f, "no guild screen");
		}

		// after a create or a join: in the guild of that name, its info shown (an update on the way leaves the list up:
		// closed, which shows the guild)
		void toGuild(string name)
		{
			g.waitUntil(() => inGuild, 5f, "no guild");
			if (!g.shown(Info + "m_groupGuildDesc")) g.run("click UITownGuild/Panel_base/Btn_close");
			g.waitUntil(() => g.label(Info + "m_groupGuildDesc").StartsWith("名称: " + name), 5f, "guild not shown");
		}

		// the guild list searched for the name: the first row is its guild
		void search(string name)
		{
			g.run("type UITownGuild/m_groupGuildList/m_groupGuildInputSearch " + name);
			g.run("click UITownGuild/m_groupGuildList/m_groupGuildBtnSearch");
			g.waitUntil(() => g.label(Row + "labelName").StartsWith(name), 5f, "guild not found");
		}

		// the create dialog opened from the list, the name typed, OK
		void create(string name)
		{
			g.run("click UITownGuild/m_groupGuildList/m_groupGuildBtnCreate");
			g.run("type UITownGuild/m_groupGuildCreate/m_groupGuildCreateInput " + name);
			g.run("click UITownGuild/m_groupGuildCreate/Btn_ok");
		}

		// guildlead2 at level 30 leading the guild Beta12 (created the first time), its info shown
		void leadGuild()
		{
			g.enterTownGrown("guildlead2", 30);
			openGuild();
			if (!inGuild)
			{
				g.m_server.grow("guildlead2", 30, 1000);
				g.waitUntil(() => role.vipMoney >= 1000, 5f, "no diamonds");
				create("Beta12");
			}
			toGuild("Beta12");
		}

		// too few diamonds: the way to buy them; with them the guild is made and shown
		[Fact]
		public void guildCreatedForDiamonds()
		{
			g.enterTownGrown("guildman1", 30);
			if (inGuild) return;
			openGuild();
			create("Alpha12");
			g.waitShown("UIMsgbox/m_btnCancel");
			Assert.Equal("[00ffff]钻石[-]不足，是否前往购买？", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnCancel");

			g.m_server.grow("guildman1", 30, 1000);
			g.waitUntil(() => role.vipMoney == 1000, 5f, "no diamonds");
			create("Alpha12");
			toGuild("Alpha12");
			Assert.StartsWith("名称: Alpha12\\n等级: 1\\n成员: 1/25\\n贡献: 0\\n排名: ", g.label(Info + "m_groupGuildDesc"));
			g.run("click UITownGuild/Panel_base/Btn_close");
		}

		// the join level, then leaving: the leader asks level 40; a level-30 role finds the guild by name and is
		// refused; at 40 it joins: both members listed, the join in the log; then it leaves
		[Fact]
		public void guildFoundJoinedAndLeft()
		{
			leadGuild();
			g.run("click " + Info + "Btn_setting");
			g.waitShown("UIPlayerMenu/Menu1");
			Assert.Equal("入会设置", g.label("UIPlayerMenu/Menu1/Label"));
			Assert.Equal("解散公会", g.label("UIPlayerMenu/Menu2/Label"));
			g.run("click UIPlayerMenu/Menu1");
			g.run("type UITownGuild/m_groupGuildJoinSetting/m_groupGuildJoinSettingInput 40");
			g.run("click UITownGuild/m_groupGuildJoinSetting/Btn_ok");
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.m_selfGuildInfo.needLevel == 40, 5f, "join level not set");

			g.enterTownGrown("guildjoin2", 30);
			openGuild();
			search("Beta");
			Assert.Equal("会长: guildlead2", g.label(Row + "labelManager"));
			Assert.Equal("加入条件: Lv.40", g.label(Row + "labelDesc"));
			Assert.Equal("人数: 1/25", g.label(Row + "labelCount"));
			g.run("click " + Row + "btnJoin");
			g.waitUntil(() => g.show().Contains("等级不足"), 5f, "no refusal");
			Assert.False(inGuild);
			g.run("click UITownGuild/Panel_base/Btn_close");

			g.enterTownGrown("guildjoin2", 40);
			openGuild();
			search("Beta");
			g.run("click " + Row + "btnJoin");
			toGuild("Beta12");
			Assert.StartsWith("名称: Beta12\\n等级: 1\\n成员: 2/25", g.label(Info + "m_groupGuildDesc"));
			string members = Info + "m_groupGuildMemberScrollView/m_groupGuildMemberGrid/ItemGuildMember(Clone)";
			Assert.Equal("[777777]guildlead2", g.label(members + "/labelName"));
			Assert.Equal("[00aa00]guildjoin2", g.label(members + "[1]/labelName"));
			Assert.Equal("退  出", g.label(Info + "Btn_setting/Label"));
			g.run("click " + Info + "Btn_msg");
			Assert.Equal("guildlead2 创建了公会\\nguildjoin2 加入了公会\\n", g.label("UITownGuild/m_groupGuildMsg/m_groupGuildMsgScrollView/m_groupGuildMsgLabel"));
			g.run("click UITownGuild/m_groupGuildMsg/Btn_close");

			g.run("click " + Info + "Btn_setting");
			g.waitShown("UIMsgbox/m_btnOK");
			Assert.Equal("确定要退出公会?", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => !inGuild && g.shown("UITownGuild/m_groupGuildList/m_groupGuildBtnCreate"), 5f, "not left");
			g.run("click UITownGuild/Panel_base/Btn_close");
		}

		// a notice with a filtered word is refused, another one shown; then the leader disbands the guild
		[Fact]
		public void guildNoticeSetThenDisbanded()
		{
			leadGuild();
			Assert.Equal("欢迎加入", g.label(Info + "m_groupGuildPublic"));
			g.run("click " + Info + "m_groupGuildPublicModify");
			g.run("type UITownGuild/m_groupGuildModifyPublic/m_groupGuildModifyPublicInput 傻逼勿进");
			g.run("click UITownGuild/m_groupGuildModifyPublic/Btn_ok");
			Assert.Contains("[ff0000]含有非法内容", g.show());
			g.run("type UITownGuild/m_groupGuildModifyPublic/m_groupGuildModifyPublicInput 每晚八点打首领");
			g.run("click UITownGuild/m_groupGuildModifyPublic/Btn_ok");
			g.waitUntil(() => g.label(Info + "m_groupGuildPublic") == "每晚八点打首领", 5f, "notice not shown");
			Assert.False(g.shown("UITownGuild/m_groupGuildModifyPublic/Btn_ok"));

			g.run("click " + Info + "Btn_setting");
			g.waitShown("UIPlayerMenu/Menu2");
			g.run("click UIPlayerMenu/Menu2");
			g.waitShown("UIMsgbox/m_btnOK");
			Assert.Equal("确定要解散公会?", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => !inGuild && g.shown("UITownGuild/m_groupGuildList/m_groupGuildBtnCreate"), 5f, "not disbanded");
			g.run("click UITownGuild/Panel_base/Btn_close");
		}

		// three gold donations a day, each a guild money and a contribution, then the count is spent (red, the button
		// off); the dungeon mission starts its map
		[Fact]
		public void guildMissionsDonateAndFight()
		{
			leadGuild();
			int present = role.guildMemberInfo.selfWholePresent;
			uint money = role.money ?? 0, guildMoney = role.guildMoney ?? 0;
			g.run("toggle " + Guild + "m_toggleMission");
			string rows = Guild + "m_groupGuildMission/m_groupGuildMissionScrollView/ItemGuildMission(Clone)";
			g.waitUntil(() => g.label(rows + "/labelName") == "公会捐献", 5f, "no donation");
			Assert.Equal("[00bb00]x2000", g.label(rows + "/costNum"));
			for (int left = 2; left >= 0; left--)
			{
				g.run("click " + rows + "/btnOK");
				string count = "[333333]次数: " + (left > 0 ? "[00bb00]" : "[cc0000]") + left + "/3";
				g.waitUntil(() => g.label(rows + "/remainCount") == count || g.label(rows + "[1]/remainCount") == count, 5f, "not donated");
			}
			Assert.Equal("地城冒险", g.label(rows + "/labelName"));
			Assert.False(IBaseUI<UITownGuild>.Instance.GetComponentsInChildren<ItemGuildMission>()[1].btnOK.isEnabled);
			Assert.Equal(money - 6000, role.money);
			Assert.Equal(guildMoney + 3, role.guildMoney);
			Assert.Equal(present + 3, role.guildMemberInfo.selfWholePresent);

			g.run("click " + rows + "/btnOK");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == 40201, 10f, "no dungeon");
			g.leaveFight();
		}

		// too little guild money: the price red; with it a gem is bought; the shop refreshed for diamonds
		[Fact]
		public void guildShopBuysAndRefreshes()
		{
			leadGuild();
			g.run("toggle " + Guild + "m_toggleShop");
			string row = Guild + "m_groupGuildShop/m_groupGuildShopScrollView/ItemStore(Clone)/";
			g.waitUntil(() => g.label(row + "labelName") == "一级宝石", 5f, "no shop");
			if (role.guildMoney < 50)
			{
				g.run("click " + row + "btnOK");
				Assert.Equal("[ff0000]50", g.label("UIInputNum/m_labelWholePrice"));
				g.run("click UIInputNum/Panel_base/Btn_close");
			}
			g.m_server.give("guildlead2", (int)CommonFlag.eGuildMoney, 50);
			uint guildMoney = (role.guildMoney ?? 0) + 50, diamonds = role.vipMoney ?? 0;
			int gems = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(301001);
			g.waitUntil(() => g.label(Guild + "m_groupGuildShop/m_groupGuildShopMoney").EndsWith(guildMoney.ToString()), 5f, "no guild money");
			g.run("click " + row + "btnOK");
			Assert.Equal("50", g.label("UIInputNum/m_labelWholePrice"));
			g.run("click UIInputNum/Btn_ok");
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.getBagItemCountByID(301001) == gems + 1, 5f, "no gem");
			Assert.Equal(guildMoney - 50, role.guildMoney);
			g.waitUntil(() => g.label(row + "labelRemain") == "[333333]今日可购买: [009900]4/5", 5f, "count not shown");

			g.run("click " + Guild + "m_groupGuildShop/Btn_refresh");
			g.waitShown("UIMsgbox/m_btnOK");
			Assert.StartsWith("确定要刷新商店吗？\\n需要消耗[00ff00]10钻石", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => g.label(row + "labelRemain") == "[333333]今日可购买: [009900]5/5", 5f, "not refreshed");
			Assert.Equal(diamonds - 10, role.vipMoney);
			g.run("click UITownGuild/Panel_base/Btn_close");
		}

		// the open times and the reward tables; the boss war refused after its open time (the server's clock set), started
		// at it and left counts one attendance in the ranking
		[Fact]
		public void guildBossRankingRewardsAndStart()
		{
			leadGuild();
			string boss = Guild + "m_groupGuildBoss/", reward = boss + "m_panelGuildBossReward/";
			g.run("toggle " + Guild + "m_toggleBoss");
			Assert.Equal("开启时间:\\n12:00-12:30\\n20:00-20:30\\n", g.label(boss + "m_bossWarOpenTimeDesc"));
			g.run("click " + boss + "Btn_reward");
			Assert.Equal("20", g.label(reward + "m_bossTotalReward/ItemBossReward(Clone)[2]/txtPersonNum"));
			Assert.Equal("150%", g.label(reward + "m_bossTotalReward/ItemBossReward(Clone)[2]/txtPercentReward"));
			Assert.Equal("第2名", g.label(reward + "m_bossTopRewardView/ItemBossTopReward(Clone)[1]/txtRank"));
			Assert.Equal("8000", g.label(reward + "m_bossTopRewardView/ItemBossTopReward(Clone)[1]/txtBaseReward"));
			g.run("click " + reward + "Btn_close");

			GameServer.setClock(new System.TimeSpan(12, 40, 0));
			g.run("click " + boss + "Btn_start");
			g.waitUntil(() => g.show().Contains("公会BOSS战未到开启时间"), 5f, "not refused");
			GameServer.setClock(new System.TimeSpan(12, 0, 0));
			g.run("click " + boss + "Btn_start");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == SceneMng.GuildBossSceneID, 10f, "no boss war");
			g.leaveFight();
			// the ranking is asked for at most every 5 s: the tabs shown again until it comes
			openGuild();
			g.waitUntil(() =>
			{
				g.run("toggle " + Guild + "m_toggleInfo");
				g.run("toggle " + Guild + "m_toggleBoss");
				return g.label(boss + "m_bossDamageListScoreView/ItemBossDamage(Clone)/labelName") == "[00aa00]guildlead2";
			}, 10f, "not ranked");
			Assert.Equal("第1名", g.label(boss + "m_bossDamageListScoreView/ItemBossDamage(Clone)/rank"));
			Assert.StartsWith("参战人次1\\n还差[ff0000]4[-]人次", g.label(boss + "m_bossTotalPerson"));
			g.run("click UITownGuild/Panel_base/Btn_close");
		}
	}
}
