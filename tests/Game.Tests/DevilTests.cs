using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// devils (UITownDevil from the town menu): the collection and fight slots, summon, level, break through,
	// stars, attributes and skills, where to get the stuff, the stage-up and star-up popup
	[Collection("game")]
	public class DevilTests
	{
		readonly GameFixture g;
		public DevilTests(GameFixture game) { g = game; }

		static LocalMng local => MonoSingleton<LocalMng>.Instance;
		internal const string Card = "UITownDevil/List/View/ItemDevil";

		// the devil screen as the account's role at level 10 (its own devils), with the summon stones if given
		void open(string account, int stones)
		{
			if (g.shown("UITownMain") && local.m_roleInfo.name != account) g.toLogin();
			g.enterTownGrown(account, 10);
			if (stones > 0) g.m_server.give(account, 800001, stones);
			g.waitUntil(() => local.getBagItemCountByID(800001) >= stones, 5f, "no stones");
			g.run("click UITownMain/m_imgDevil");
			g.waitShown(Card + "/title");
		}

		// the devil's page, summoned there (its unlock box closed)
		internal static void summon(GameFixture g)
		{
			g.run("click " + Card);
			g.waitShown("UITownDevil/Info/Btn_upgrade");
			g.run("click UITownDevil/Info/Btn_upgrade");
			g.waitShown("UIUnlockVoc/m_btnClose");
			Assert.Equal("你解锁了魔灵[ffffff]炎魔", g.label("UIUnlockVoc/m_title"));
			g.run("click UIUnlockVoc/m_btnClose");
			g.waitUntil(() => g.label("UITownDevil/Info/Title") == "[ffffff]炎魔 Lv.1", 5f, "not summoned");
		}

		void close()
		{
			if (g.shown("UITownDevil/Info/Btn_upgrade")) g.run("click UITownDevil/Panel_base/Btn_close");
			TownTests.close(g, "UITownDevil");
		}

		// the cards and the fight slots (opened by level); a devil not owned can't fight, a summoned one dragged onto
		// the first slot fights beside the main hero
		[Fact]
		public void collectionAndFightSlots()
		{
			open("devil49", 10);
			Assert.Equal("[666666]炎魔", g.label(Card + "/title"));
			Assert.Equal("20级\\n解锁", g.label("UITownDevil/List/Slot2/Lock"));
			Assert.Equal("", g.label("UITownDevil/List/Slot1/Lock"));
			g.run("drag " + Card + "/Icon UITownDevil/List/Slot1/Icon");
			Assert.Contains("[ff0000]您还未拥有该魔灵", g.show());

			summon(g);
			g.run("click UITownDevil/Panel_base/Btn_close");
			g.waitUntil(() => g.label(Card + "/title") == "[ffffff]炎魔 Lv.1", 5f, "card not owned");
			int power = local.m_roleInfo.power;
			g.run("drag " + Card + "/Icon UITownDevil/List/Slot1/Icon");
			g.waitUntil(() => local.getFightDevilInfo(0)?.baseID == 1, 5f, "devil not fighting");
			g.waitUntil(() => IBaseUI<UITownDevil>.Instance.m_devilListSelectedIcons[0].spriteName == "devil1", 5f, "slot empty");
			Assert.False(g.shown("UIDragDropMng"));
			Assert.Equal(1, local.m_roleInfo.vocations[0].devilInfo.baseID);
			Assert.True(local.m_roleInfo.power > power + local.getDevilInfo(1).power);
			close();
		}

		// too few stones keep the summon off; summoned, levelled for gold up to the stage's last level, then
		// broken through for stage stuff (where to get it shown first): the popup shows the skill it unlocked; the level stops
		// at the role's
		[Fact]
		public void summonLevelUpBreakThroughAndItsPopup()
		{
			open("devil50", 0);
			g.run("click " + Card);
			g.waitShown("UITownDevil/Info/Btn_upgrade");
			Assert.Equal("0/10", g.label("UITownDevil/Info/Stuff/Bar/Count"));
			g.run("click UITownDevil/Info/Btn_upgrade");
			for (int i = 0; i < 10; i++) Boot.frame();
			Assert.Null(local.getDevilInfo(1));
			g.m_server.give("devil50", 800001, 10);
			g.waitUntil(() => g.label("UITownDevil/Info/Stuff/Bar/Count") == "10/10", 5f, "stones not counted");
			g.run("click UITownDevil/Panel_base/Btn_close");
			summon(g);

			g.m_server.give("devil50", (int)CommonFlag.eCoin, 40000);
			g.waitUntil(() => local.m_roleInfo.money >= 40000, 5f, "no gold");
			for (int level = 2; level <= 10; level++)
			{
				uint money = local.m_roleInfo.money.Value;
				Assert.Equal("[00ff00]" + 100 * level * level, g.label("UITownDevil/Info/Cost"));
				g.run("click UITownDevil/Info/Btn_upgrade");
				g.waitUntil(() => g.label("UITownDevil/Info/Title") == "[ffffff]炎魔 Lv." + level, 5f, "not levelled to " + level);
				Assert.Equal(money - 100 * level * level, local.m_roleInfo.money.Value);
			}
			Assert.Equal("突  破", g.label("UITownDevil/Info/Btn_upgrade/Label"));
			Assert.Equal("0/10", g.label("UITownDevil/Info/Stuff/Bar/Count"));
			g.run("click UITownDevil/Info/Stuff");
			g.waitShown("UIQuickObtain/Btn_go");
			Assert.Equal("魔王城门掉落", g.label("UIQuickObtain/m_labelObtain"));
			g.run("click UIQuickObtain/Panel_base/Btn_close");
			g.m_server.give("devil50", 202002, 10);
			g.waitUntil(() => g.label("UITownDevil/Info/Stuff/Bar/Count") == "10/10", 5f, "stage stuff not counted");
			g.run("click UITownDevil/Info/Btn_upgrade");
			g.waitShown("UIStageUp/Panel_base/Title");
			Assert.Equal("[45dd45]炎魔", g.label("UIStageUp/Panel_base/Title"));
			g.run("click UIStageUp/Panel_base/Skill/SkillIcon");
			Assert.Equal("炎魔之怒", g.label("UIStageUp/Panel_base/SkillView/Title"));
			Assert.Equal("Lv.1", g.label("UIStageUp/Panel_base/SkillView/Lv"));
			g.run("click UIStageUp/Panel_base/Btn_close");
			Assert.Equal(9201, local.getDevilInfo(1).skillIDs[1]);
			Assert.Equal(0, local.getBagItemCountByID(202002));
			Assert.Equal("[ff0000]不能超过人物等级", g.label("UITownDevil/Info/CostTip"));
			close();
		}

		// a star short of stones shows where to get them; with them the star rises, the popup shows the gains;
		// at two stars the super skill learns its next level for gold
		[Fact]
		public void raiseAStarWhereToGetStonesAndSuperSkill()
		{
			open("devil51", 10);
			summon(g);
			g.run("toggle UITownDevil/Info/Tabs/StarUp");
			g.waitShown("UITownDevil/Info/StarUp/Desc");
			Assert.Equal("[ffff00]1星 生命 +1000  [00ff00](角色攻击 +50)\\n[aaaaaa]2星 生命 +2000  (角色攻击 +100)\\n[aaaaaa]3星 生命 +3000  (角色攻击 +150)", g.label("UITownDevil/Info/StarUp/Desc"));
			Assert.Equal("消耗: [ff0000]0/20", g.label("UITownDevil/Info/StarUp/StuffCost"));
			g.run("click UITownDevil/Info/StarUp/Btn_ok");
			g.waitShown("UIQuickObtain/Btn_go");
			Assert.Equal("魔王城门掉落\\n轮回商店兑换", g.label("UIQuickObtain/m_labelObtain"));
			g.run("click UIQuickObtain/Btn_go");
			Assert.Contains("[ff0000]关卡未解锁", g.show());

			g.m_server.give("devil51", 800001, 20);
			g.waitUntil(() => g.label("UITownDevil/Info/StarUp/StuffCost") == "消耗: [00ff00]20/20", 5f, "stones not counted");
			g.run("click UITownDevil/Info/StarUp/Btn_ok");
			g.waitShown("UIStageUp/Panel_base/Attrs/Attr1");
			Assert.Equal("生命属性成长 [00ff00]2000", g.label("UIStageUp/Panel_base/Attrs/Attr1"));
			Assert.False(g.shown("UIStageUp/Panel_base/Skill"));
			g.run("click UIStageUp/Panel_base/Btn_close");
			Assert.Equal(2, local.getDevilInfo(1).star);

			g.run("toggle UITownDevil/Info/Tabs/SuperSkill");
			g.waitShown("UITownDevil/Info/Super/Cost");
			Assert.Equal("Lv.1 炎魔降临", g.label("UITownDevil/Info/Super/Name"));
			Assert.Equal("[00ff00]5000", g.label("UITownDevil/Info/Super/Cost"));
			uint money = local.m_roleInfo.money.Value;
			g.run("click UITownDevil/Info/Super/Btn_ok");
			g.waitUntil(() => g.label("UITownDevil/Info/Super/Name") == "Lv.2 炎魔降临", 5f, "super skill not learnt");
			Assert.Equal(money - 5000, local.m_roleInfo.money.Value);
			Assert.Equal("[00ff00]已经是最高级", g.label("UITownDevil/Info/Super/Need"));
			close();
		}

		// the attribute sheet; a skill waits for the devil's level (its message), then learns for gold; the super skill
		// waits for a star
		[Fact]
		public void attributesAndSkills()
		{
			open("devil52", 10);
			summon(g);
			Assert.Equal("[00ff00]1000\\n[00ff00]0\\n[00ff00]0\\n[00ff00]0\\n[00ff00]0\\n[00ff00]0.00%\\n[00ff00]0\\n[00ff00]0\\n[00ff00]0%\\n[ffff00]200\\n", g.label("UITownDevil/Info/Attr/View/Values"));
			g.run("toggle UITownDevil/Info/Tabs/SuperSkill");
			g.waitShown("UITownDevil/Info/Super/Need");
			Assert.Equal("[ff0000]需要魔灵2星", g.label("UITownDevil/Info/Super/Need"));

			g.run("toggle UITownDevil/Info/Tabs/Skill");
			string skill = "UITownDevil/Info/Skills/View/ItemDevilSkill(Clone)";
			g.waitShown(skill + "/needStuff");
			Assert.Equal("Lv.1", g.label(skill + "/level"));
			Assert.Equal("[333333]需要魔灵[aa0000]5[-]级", g.label(skill + "/needStuff"));
			Assert.Equal("Lv.0", g.label(skill + "[1]/level"));
			g.run("click " + skill + "[1]");
			Assert.Equal("[ff0000]未解锁", g.label("UITownDevil/Info/Skills/Detail/Lv"));
			g.run("click UITownDevil/Info/Skills/Detail/Btn_close");

			g.run("toggle UITownDevil/Info/Tabs/Attr");
			for (int level = 2; level <= 5; level++)
			{
				g.run("click UITownDevil/Info/Btn_upgrade");
				g.waitUntil(() => g.label("UITownDevil/Info/Title") == "[ffffff]炎魔 Lv." + level, 5f, "not levelled to " + level);
			}
			g.run("toggle UITownDevil/Info/Tabs/Skill");
			g.waitUntil(() => g.label(skill + "/needStuff") == "[333333]升级材料: [aa00aa]金币 [00aa00]x2000", 5f, "skill not learnable");
			uint money = local.m_roleInfo.money.Value;
			g.run("click " + skill + "/btnOK");
			g.waitUntil(() => g.label(skill + "/level") == "Lv.2", 5f, "skill not learnt");
			Assert.Equal(money - 2000, local.m_roleInfo.money.Value);
			close();
		}
	}
}
