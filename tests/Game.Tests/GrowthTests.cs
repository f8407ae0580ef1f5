using System.Linq;
using GameNet.Protocol;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// hero growth (wings, equipment, gems, eggs, bag, skills, sprites, titles, sign-in, mail, friends)
	[Collection("game")]
	public class GrowthTests
	{
		readonly GameFixture g;
		public GrowthTests(GameFixture game) { g = game; }

		static LocalMng local => MonoSingleton<LocalMng>.Instance;
		static VocationData hero() => local.m_roleInfo.vocations[0];

		// the town on an account of this class (a test that spends has its own: its gold and items), every feature unlocked
		void enter(string account = "grower1")
		{
			if (!g.shown("UITownMain") || local.m_roleInfo.name != account)
			{
				g.toLogin();
				g.enterTown(account);
			}
			local.setGuideStep((GuideStep)312);
		}

		// the town as a role the server grew to level 10 (its own account)
		void enterGrown()
		{
			if (g.shown("UITownMain") && local.m_roleInfo.name != "grower10") g.toLogin();
			g.enterTownGrown("grower10", 10);
		}

		// the hero's wings with power, the VIP gate, a wing bought for 7 days (worn at once), then hidden
		[Fact]
		public void wingsListBuyWearAndHide()
		{
			enter("winger1");
			uint money = local.m_roleInfo.money.Value;
			g.run("click UITownMain/m_imgWing");
			g.waitShown("UITownWing/m_wingListScoreView/ItemWing(Clone)/title");
			Assert.Contains("天使之翼", g.label("UITownWing/m_wingListScoreView/ItemWing(Clone)/title"));
			Assert.Equal("VIP3", g.label("UITownWing/m_wingListScoreView/ItemWing(Clone)[1]/labelFlag"));
			Assert.Equal("翅膀战力90", g.label("UITownWing/m_txtPower"));

			g.run("click UITownWing/m_wingListScoreView/ItemWing(Clone)[1]");
			g.run("click UITownWing/m_btnGet");
			Assert.Equal("购买需要VIP3,是否前往提升", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnCancel");

			g.run("click UITownWing/m_wingListScoreView/ItemWing(Clone)");
			g.run("click UITownWing/m_btnGet");
			Assert.Equal("7天", g.label("UITownWing/buyPanel/m_wingBuyScoreView/ItemWingBuy(Clone)/txtDay"));
			// the day rows are one group: 30天 ticked unticks 7天, ticked again for the buy
			g.run("toggle UITownWing/buyPanel/m_wingBuyScoreView/ItemWingBuy(Clone)[1]/toggle");
			Assert.Contains("ItemWingBuy(Clone)/toggle = off", g.show());
			g.run("toggle UITownWing/buyPanel/m_wingBuyScoreView/ItemWingBuy(Clone)/toggle");
			g.run("click UITownWing/Btn_onClickBuyBtn");
			Wing wing = null;
			g.waitUntil(() => (wing = local.m_roleInfo.vocations[0].curWing) != null, 10f, "wing not worn");
			Assert.Equal(1001, wing.baseID);
			Assert.Equal(money - 5000, local.m_roleInfo.money.Value);
			g.waitUntil(() => g.label("UITownWing/m_wingListScoreView/ItemWing(Clone)/txtState").StartsWith("剩余:"), 10f, "time left not shown");

			g.run("toggle UITownWing/m_togHideWing");
			g.waitUntil(() => local.m_roleInfo.vocations[0].curWing.isHided, 10f, "wing not hidden");
			TownTests.close(g, "UITownWing");
		}
	
		// one piece strengthened (a missing stone bought first from the "not enough" box), then all at once with
		// the summary; the next level waits for the hero's level
		[Fact]
		public void equipmentStrengthenBuyStoneAndAll()
		{
			enter("smith1");
			g.run("click UITownMain/m_imgEquipStr");
			g.waitShown("UITownEquipStr/m_txtCostMoney");
			int part = hero().equips.FindIndex(e => e.level == 0);
			if (part < 0) { TownTests.close(g, "UITownEquipStr"); return; }
			g.run("click UITownEquipStr/m_equipSlots/EquipSlots" + (part + 1));
			g.waitUntil(() => local.getBagItemList() != null, 10f, "no bag");
			int stones = local.getBagItemCountByID(201001);
			if (stones == 0)
			{
				g.run("click UITownEquipStr/m_btnStrOK");
				Assert.Equal("强化石不足，是否前往购买？", g.label("UIMsgbox/m_labelContent"));
				g.run("click UIMsgbox/m_btnOK");
				g.waitShown("UIInputNum/Btn_add");
				for (int i = 1; i < 8; i++) g.run("click UIInputNum/Btn_add");
				g.run("click UIInputNum/Btn_ok");
				g.waitUntil(() => local.getBagItemCountByID(201001) == 8, 10f, "stones not bought");
				stones = 8;
			}
			uint money = local.m_roleInfo.money.Value;
			g.run("click UITownEquipStr/m_btnStrOK");
			g.waitUntil(() => hero().equips[part].level == 1 && local.getBagItemCountByID(201001) == stones - 1, 10f, "not strengthened");
			Assert.Equal(money - 100, local.m_roleInfo.money.Value);
			g.waitUntil(() => g.label("UITownEquipStr/m_txtWarning") == "需要人物等级达到[ff0000]2级后可强化!", 10f, "no level warning");

			int left = hero().equips.Count(e => e.baseID != 0 && e.level == 0);
			g.run("click UITownEquipStr/m_btnStrAllOK");
			g.waitUntil(() => g.label("UITownEquipStr/m_psf_strNum") != "", 10f, "no summary");
			int done = System.Math.Min(left, stones - 1);
			Assert.Equal("共强化[00ff00]" + done + "[-]次", g.label("UITownEquipStr/m_psf_strNum"));
			Assert.Equal((100 * done).ToString(), g.label("UITownEquipStr/m_psf_txtMoney"));
			TownTests.close(g, "UITownEquipStr");
		}
	
		// a skill a level up for its gold at the hero's level; one whose next level needs a higher level has its button
		// off and is refused when asked; a skill learnt for the first time shows over the skill screen, which stays
		[Fact]
		public void skillUpgradeAndItsLevelGate()
		{
			enterGrown();
			g.run("click UITownMain/m_imgSkill");
			g.waitShown("UITownSkill/m_labelName");
			int before = hero().skillIDs[1];
			SkillInfoTab next = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(before + 1);
			uint money = local.m_roleInfo.money.Value;
			g.run("click UITownSkill/m_btnUpgrade");
			g.waitUntil(() => hero().skillIDs[1] == before + 1, 10f, "skill not upgraded");
			g.waitUntil(() => g.label("UITownSkill/m_labelName") == next.name + " Lv." + next.level, 10f, "new level not shown");
			g.waitUntil(() => local.m_roleInfo.money == money - (uint)next.learnCost.Count, 10f, "gold not paid");

			int last = hero().skillIDs[4];
			SkillInfoTab locked = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(last + 1);
			g.run("click UITownSkill/m_skillIcons/SkillIcons4");
			Assert.Equal(string.Format("需要等级 {0}  消耗 {1}{2}", locked.learnLevel, locked.learnCost.Name, locked.learnCost.Count), g.label("UITownSkill/m_labelCost"));
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.UpgradeSkill, new ProtoInt { param = (int)hero().vocation, param2 = 4 });
			int unlearnt = hero().skillIDs[2];
			g.run("click UITownSkill/m_skillIcons/SkillIcons2");
			g.run("click UITownSkill/m_btnUpgrade");
			g.waitShown("UIUnlockSkill");
			// answered in turn: the locked one was refused before
			Assert.Equal(unlearnt + 1, hero().skillIDs[2]);
			Assert.Equal(last, hero().skillIDs[4]);
			g.waitUntil(() => !g.shown("UIUnlockSkill"), 10f, "new skill still shown");
			Assert.True(g.shown("UITownSkill"));
			TownTests.close(g, "UITownSkill");
		}

		// sign-in days, the mail list (a mail opened), the titles and the friends count as the game holds them
		[Fact]
		public void signInMailTitlesAndFriendsShowTheirData()
		{
			// its own role: asking the days signs none, the next day's cell signs today and claims its reward (1000 gold)
			if (g.shown("UITownMain") && local.m_roleInfo.name != "signer21") g.toLogin();
			g.enterTown("signer21");
			local.setGuideStep((GuideStep)312);
			// the town's red-dot check asks (LocalMng.requestSignIn, at most every 10 s): answered, still no day signed
			bool asked = false;
			LocalMng.OnSendLocalMsg heard = m => asked |= m.m_protoBody.cmd == CmdEnum.SignInInfo;
			local.regeditListener(heard);
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SignInInfo, new SignIn());
			g.waitUntil(() => asked, 10f, "days not answered");
			local.releaseListener(heard);
			g.run("click UITownMain/m_imgSignIn");
			g.waitShown("UITownSignIn/m_labelDays");
			Assert.Equal("本月已签到 0 天", g.label("UITownSignIn/m_labelDays"));
			string day1 = "UITownSignIn/m_gridRewards/ItemSignIn(Clone)";
			Assert.Equal("第 1 天", g.label(day1 + "/day"));
			// day 1 has no VIP double: no "V0双倍"
			Assert.DoesNotContain("V0双倍", g.show());
			uint money = local.m_roleInfo.money.Value;
			g.run("click " + day1);
			g.waitUntil(() => g.label("UITownSignIn/m_labelDays") == "本月已签到 1 天" && local.m_roleInfo.money == money + 1000, 5f, "day not signed");
			TownTests.close(g, "UITownSignIn");

			enter();
			g.run("click UITownMain/Btn_mail");
			g.waitShown("UITownMail/m_mailScrollView/ItemMail(Clone)/title");
			string title = g.label("UITownMail/m_mailScrollView/ItemMail(Clone)/title");
			Assert.Contains(local.getMailList().mails, m => m.title == title);
			g.run("click UITownMail/m_mailScrollView/ItemMail(Clone)");
			Assert.Equal(title, g.label("UITownMail/m_labelViewTitle"));
			TownTests.close(g, "UITownMail");

			g.run("click UITownMain/m_imgTitle");
			g.waitShown("UITownTitle/m_labelName");
			Assert.Equal("初出茅庐", g.label("UITownTitle/m_labelName"));
			TownTests.close(g, "UITownTitle");

			g.run("click UITownMain/m_imgSocial");
			g.waitShown("UITownSocial/m_labelFriendCount");
			Assert.Equal("好友 " + local.getSocialInfoCount(), g.label("UITownSocial/m_labelFriendCount"));
			TownTests.close(g, "UITownSocial");
		}
	
		// the first gem of a part opens at level 10; the second waits for level 30 (its button off); "upgrade all"
		// opens the first gem of every part and none of the others
		[Fact]
		public void gemUnlockAndItsLevelGate()
		{
			enterGrown();
			g.run("click UITownMain/m_imgGem");
			g.waitShown("UITownPlayer/m_gemStrPanel/m_gemStrStuff");
			Gem first = hero().gems.Find(gem => gem.index == 0 && gem.stage == 0);
			if (first != null)
			{
				g.run("click UITownPlayer/m_gemsPanel/Slots/Slot" + (int)first.equipPart);
				g.run("click UITownPlayer/m_gemStrPanel/Slots/Slot1");
				Assert.Equal("[00ff00]该宝石可解锁", g.label("UITownPlayer/m_gemStrPanel/m_gemStrStuff"));
				g.run("click UITownPlayer/m_gemStrPanel/m_gemStrBtnOk");
				g.waitUntil(() => hero().gems.Find(gem => gem.baseID == first.baseID).stage == 1, 10f, "gem not unlocked");
				g.waitUntil(() => MonoSingleton<Main>.Instance.m_uiRoot.transform.Find("eft_ui_jiesuo") != null, 5f, "no unlock effect");
			}
			for (int i = 0; i < 30; i++) Boot.frame();
			g.run("click UITownPlayer/m_gemStrPanel/Slots/Slot2");
			g.waitUntil(() => g.label("UITownPlayer/m_gemStrPanel/m_gemStrStuff") == "需要人物等级: [ff0000]30", 5f, "no level gate");
			int locked = hero().gems.Count(gem => gem.index == 0 && gem.stage == 0), effects = gemEffects();
			g.run("click UITownPlayer/m_btnGemStrAll");
			g.waitUntil(() => hero().gems.TrueForAll(gem => gem.index != 0 || gem.stage > 0), 10f, "first gems not all opened");
			g.waitUntil(() => gemEffects() == effects + locked, 5f, "no effect on each part");
			Assert.True(hero().gems.TrueForAll(gem => gem.index == 0 || gem.stage == 0));
			TownTests.close(g, "UITownPlayer");
		}

		// the effects played on the gem screen's slots
		static int gemEffects() => IBaseUI<UITownPlayer>.Instance.GetComponentsInChildren<UnityEngine.Transform>().Count(t => t.name == "eft_ui_xulie_4");

		// the egg board's stage (no egg's card) and an egg's card; without the egg's gem the card routes to how to get it
		[Fact]
		public void eggBoardAndHowToGetAnEgg()
		{
			enter();
			g.run("click UITownMain/m_imgEgg");
			g.waitShown("UITownEgg/m_txtStageName");
			Assert.Equal("[FF6600]贝黑莱特" + (local.localCurEggStage + 1) + "阶", g.label("UITownEgg/m_txtStageName"));
			Assert.DoesNotContain("/m_es_", g.show());
			g.run("click UITownEgg/m_btnEggs/BtnEggs1");
			g.waitShown("UITownEgg/m_eggShowPanel/General/m_es_txtTitle");
			Egg egg = local.m_roleInfo.eggs.Find(e => e.pos == 1);
			Assert.Contains(MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(egg.getEggData().ID).name, g.label("UITownEgg/m_eggShowPanel/General/m_es_txtTitle"));
			if (!egg.isEmbeded && local.getBagItemCountByID(egg.getEggData().ID) < egg.getEggData().Count)
			{
				g.run("click UITownEgg/m_eggShowPanel/General/m_es_btnHowToGet");
				g.waitShown("UIMsgbox/m_labelContent");
				Assert.EndsWith("不足，是否前往购买？", g.label("UIMsgbox/m_labelContent"));
				g.run("click UIMsgbox/m_btnCancel");
			}
			TownTests.close(g, "UITownEgg");
		}
	
		// a sprite bought from the whole list for its price, its skill's card shown; a level takes item 202001 for the
		// exp it needs, up to the role's level (then refused)
		[Fact]
		public void spriteBuyAndLevelUp()
		{
			enter("tamer1");
			g.m_server.grow("tamer1", 2);
			g.m_server.give("tamer1", 202001, 60);
			g.waitUntil(() => local.m_roleInfo.level == 2 && local.getBagItemCountByID(202001) == 60, 5f, "not grown, no 202001");
			g.run("click UITownMain/m_imgSprite");
			g.waitShown("UITownSprite/Btn_onClickTabAll");
			g.run("click UITownSprite/Btn_onClickTabAll");
			g.waitShown("UITownSprite/m_spriteScrollView/ItemSprite(Clone)/title");
			Assert.Equal("火灵", g.label("UITownSprite/m_labelName"));
			SpriteInfo sprite = local.getSpriteInfo(1);
			int level = sprite.isBuyed ? sprite.level : 0;
			uint money = local.m_roleInfo.money.Value;
			Assert.Equal(level == 0 ? "购  买" : "升  级", g.label("UITownSprite/m_labelOK"));
			g.run("click UITownSprite/Btn_onClickOK");
			g.waitUntil(() => g.label("UITownSprite/m_labelLevel") == "Lv." + (level + 1), 10f, "sprite not bought or upgraded");
			Assert.Equal("升  级", g.label("UITownSprite/m_labelOK"));
			if (level == 0) Assert.Equal(money - 1000, local.m_roleInfo.money.Value);
			Assert.Equal("火灵之息", g.label("UITownSprite/m_groupSkill/ItemSpriteSkill(Clone)/title"));
			Assert.Equal("[444444]精灵[ff0000]5级[-]后自动提升等级", g.label("UITownSprite/m_groupSkill/ItemSpriteSkill(Clone)/needStar"));

			g.run("click UITownSprite/Btn_onClickOK");
			g.waitUntil(() => g.label("UITownSprite/m_labelLevel") == "Lv.2" && local.getBagItemCountByID(202001) == 60 - (int)local.getSpriteLevelExp(1), 10f, "not levelled up for its exp");
			g.run("click UITownSprite/Btn_onClickOK");
			g.waitUntil(() => g.show().Contains("精灵等级不能超过人物等级"), 5f, "not refused at the role's level");
			TownTests.close(g, "UITownSprite");
		}
	
		// the first button shown whose path starts and ends so ("" if none)
		string firstButton(string start, string end)
		{
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(g.show(), "button (" + System.Text.RegularExpressions.Regex.Escape(start) + "[^\n]*" + System.Text.RegularExpressions.Regex.Escape(end) + ")\n");
			return m.Success ? m.Groups[1].Value : "";
		}

		// a recommended player added as a friend (the count goes up), then stamina given to a friend
		[Fact]
		public void friendAddAndGiftStamina()
		{
			enter();
			g.run("click UITownMain/m_imgSocial");
			g.waitShown("UITownSocial/m_labelFriendCount");
			int friends = local.getSocialInfoCount();
			g.run("click UITownSocial/Btn_onClickRecommend");
			string add = "";
			g.waitUntil(() => (add = firstButton("UITownSocial/m_groupRecommends/m_gridRecommends/", "/btnAddFriend")) != "", 10f, "no recommended player");
			g.run("click " + add);
			g.waitUntil(() => local.getSocialInfoCount() == friends + 1, 10f, "friend not added");
			g.waitUntil(() => g.label("UITownSocial/m_labelFriendCount") == "好友 " + (friends + 1), 10f, "count not shown");

			g.run("click UITownSocial/Btn_onClickFriends");
			int? gifts = local.m_roleInfo.presentFatigueCount;
			string present = "";
			g.waitUntil(() => (present = firstButton("UITownSocial/m_groupFriends/m_gridFriends/", "/btnPresent")) != "", 10f, "no friend shown");
			g.run("click " + present);
			g.waitUntil(() => local.m_roleInfo.presentFatigueCount != gifts, 10f, "stamina not given");
			// one grid at a time: the recommended players without the friends
			g.run("click UITownSocial/Btn_onClickRecommend");
			Assert.DoesNotContain("m_gridFriends", g.show());
			TownTests.close(g, "UITownSocial");
		}
	}
}
