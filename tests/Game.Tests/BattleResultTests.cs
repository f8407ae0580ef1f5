using System.Collections.Generic;
using GameNet.Protocol;
using SOLVATOR;
using SOLVATOR.Server;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// a fight's own screens (boss bar, hero switch, dungeon progress) and what follows a won map (the result
	// screens, flip cards, buffs, goods)
	[Collection("game")]
	public class BattleResultTests
	{
		readonly GameFixture g;
		public BattleResultTests(GameFixture game) { g = game; }

		LocalMng lm => MonoSingleton<LocalMng>.Instance;

		// the role of these fights: one hero (no third star where heroes alive count), level 40 (every fight open)
		const string Player = "fight13";

		// a map started as its town screen's start button does (the screens' own paths: DungeonTests, FightTests)
		void startMap(int mapID)
		{
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.BattleStart, new Map { baseID = mapID });
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == mapID && MonoSingleton<SceneCamera>.Instance.CtrlUnit != null && g.shown("UISkill"), 20f, "map " + mapID + " not entered");
		}

		// auto battle on, every enemy (made within a second) at 1 HP so that the first hits kill
		void autoAgainstWeakened()
		{
			g.run("wait 1");
			g.run("toggle UISkill/m_autoAttack");
			foreach (Unit enemy in MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.Monster)) enemy.FinalAttrSet.curHP = 1;
		}

		// the flip cards once dealt (their 10 s countdown running): the n-th picked, its item shown
		UILottery pickCard(int n)
		{
			g.waitUntil(() => g.label("UILottery/m_txtCountDown") == "00:09", 10f, "cards not dealt");
			g.run("click UILottery/Card" + n);
			g.waitShown("UILottery/m_btnOK");
			return IBaseUI<UILottery>.Instance;
		}

		// the boss map shows the boss's name and HP bars; a skill picks the nearest target; won, the map's three
		// conditions (beat the boss, the hero's HP above half, in time) are ticked on UISFightWin; OK back to the town
		[Fact]
		public void bossBarAndWinByConditions()
		{
			g.enterTownGrown(Player, 40);
			startMap(10201);
			g.waitUntil(() => g.label("UIAttackTarget/m_targetName") != "", 5f, "no boss bar");
			Assert.Equal("[FF9900]魔王", g.label("UIAttackTarget/m_targetName"));
			Assert.Equal("x1", g.label("UIAttackTarget/m_targetBarHPCountLabel"));
			Assert.Equal(1f, IBaseUI<UIAttackTarget>.Instance.GetComponent<UIWidget>().alpha);
			Assert.Null(IBaseUI<UIAttackTarget>.Instance.TargetUnit);
			g.run("click UISkill/m_btnSkill1");
			Assert.NotNull(IBaseUI<UIAttackTarget>.Instance.TargetUnit);

			autoAgainstWeakened();
			g.waitUntil(() => g.shown("UISFightWin/m_btnOK") && IBaseUI<UISFightWin>.Instance.m_star3SucFlag.gameObject.activeSelf, 60f, "not won");
			g.run("wait 0.5");
			// the score's digits are the conditions met: the boss beaten, in time; the HP one as the hero ended
			Unit hero = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			bool healthy = hero.FinalAttrSet.curHP * 2 > hero.FinalAttrSet.maxHP;
			Assert.Equal(healthy ? 111 : 101, lm.m_lastSFightScore);
			Assert.Equal(healthy, IBaseUI<UISFightWin>.Instance.m_star2SucFlag.gameObject.activeSelf);
			Assert.Equal("击败魔王", g.label("UISFightWin/m_star1Need"));
			Assert.Equal("目标血量大于50%", g.label("UISFightWin/m_star2Need"));
			Assert.Equal("120秒内通关", g.label("UISFightWin/m_star3Need"));
			// a level-40 win's exp: half of what LevelTable says the level needs
			g.waitUntil(() => g.label("UISFightWin/m_exp") == "80000", 10f, "the exp does not roll to 80000");
			g.run("click UISFightWin/m_btnOK");
			if (healthy)
			{
				pickCard(1);
				g.run("click UILottery/m_btnOK");
			}
			g.waitShown("UITownMain");

			// the boss beaten gained 屠魔者 (the first win 初出茅庐): in the got tab, worn, its power the role's
			int power = lm.m_roleInfo.power;
			g.run("click UITownMain/m_imgTitle");
			g.run("click UITownTitle/Btn_onClickTabGot");
			g.run("click UITownTitle/m_titleScrollView/ItemTitle(Clone)[1]/btnBG");
			Assert.Equal("屠魔者", g.label("UITownTitle/m_labelName"));
			g.run("click UITownTitle/Btn_onClickDress");
			g.waitUntil(() => lm.m_roleInfo.curTitle?.baseID == 2, 5f, "title not worn");
			Assert.Equal(power + lm.getTitlePower(MonoSingleton<ResTableMng>.Instance.getInfo<TitleInfoTab>(2)), lm.m_roleInfo.power);
			TownTests.close(g, "UITownTitle");
		}

		// the second hero (the fight guide's unlock) switched in, then cooling down 30 s (a click meanwhile does
		// nothing); both alive win the map's three stars; of the flip cards the picked one is turned (a second pick is not
		// taken without VIP, a paid re-draw is); OK back to the town
		[Fact]
		public void heroSwitchedAndThreeStarsFlipACard()
		{
			g.enterTownGrown("hero13", 5);
			lm.setGuideStepFight(GuideStepFight.eVoc2Unlock);
			g.waitUntil(() => lm.m_roleInfo.vocations.Count == 2, 5f, "no second hero");
			startMap(10101);
			Unit first = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			g.run("click UIChangeVoc/m_btn1");
			Unit second = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			Assert.Equal((uint)Vocation.assassin, second.m_playerData.vocation);
			Assert.False(first.gameObject.activeSelf);
			g.waitUntil(() => g.label("UIChangeVoc/m_labelCD1") == "30", 2f, "no cooldown");
			g.run("click UIChangeVoc/m_btn1");
			Assert.Equal(second, MonoSingleton<SceneCamera>.Instance.CtrlUnit);

			g.run("toggle UISkill/m_autoAttack");
			g.waitShown("UIWin/m_btnOK", 60f);
			Assert.Equal(3, lm.m_lastWinStarCount);
			g.run("click UIWin/m_btnOK");
			UILottery lottery = pickCard(2);
			Assert.False(lottery.m_imgLotteryBGs[1].enabled);
			g.run("click UILottery/Card3");
			g.sync();
			Assert.True(lottery.m_imgLotteryBGs[2].enabled);
			// the re-draw is paid (20 diamonds) and turns another card
			g.m_server.grow("hero13", 5, 20);
			g.waitUntil(() => lm.m_roleInfo.vipMoney >= 20, 5f, "no diamonds");
			uint diamonds = lm.m_roleInfo.vipMoney ?? 0;
			g.run("click UILottery/m_btnAgain");
			g.waitUntil(() => lm.m_roleInfo.vipMoney == diamonds - 20 && System.Array.FindAll(lottery.m_imgLotteryBGs, b => !b.enabled).Length == 2, 5f, "no paid re-draw");
			g.run("click UILottery/m_btnOK");
			g.waitShown("UITownMain");
		}

		// the wave dungeon counts its waves; the first cleared, the heroes fall in the second: UIWinEmzc shows
		// the one wave (no pass); OK back to the town
		[Fact]
		public void emzcWavesCountedAndResultShown()
		{
			g.enterTownGrown(Player, 40);
			startMap(40301);
			g.waitShown("UIEmzcProcess/m_remainWaves");
			Assert.Equal("当前波数: 1/3", g.label("UIEmzcProcess/m_remainWaves"));
			// once the second wave comes (or the third, if a blow under way cleared the second), the hero stops fighting, at 1 HP
			SOLVATOR.Scripts.CSMap_emzc emzc = (SOLVATOR.Scripts.CSMap_emzc)SOLVATOR.Scripts.CSMap_fight.s_me;
			Unit hero = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			DamageMng.OnUnitDamageResultFun seen = (d, r) =>
			{
				if (emzc.remainWave() > 2 || !hero.AIEnable) return;
				hero.AIEnable = false;
				hero.FinalAttrSet.curHP = 1;
			};
			MonoSingleton<DamageMng>.Instance.regeditDamageResultFun(seen);
			try
			{
				autoAgainstWeakened();
				g.waitUntil(() => emzc.remainWave() <= 2 && g.label("UIEmzcProcess/m_remainWaves") == "当前波数: " + (4 - emzc.remainWave()) + "/3", 30f, "no second wave");
				g.waitShown("UIWinEmzc/m_btnOK", 60f);
			}
			finally { MonoSingleton<DamageMng>.Instance.removeDamageResultFun(seen); }
			Assert.Equal((emzc.wholeWave() - emzc.remainWave()).ToString(), g.label("UIWinEmzc/m_wave"));
			Assert.Equal("no_pass", IBaseUI<UIWinEmzc>.Instance.m_imgFlag.spriteName);
			g.run("click UIWinEmzc/m_btnOK");
			g.waitShown("UITownMain");
		}

		// the dungeon counts its boxes and guards broken; won, two rounds of three goods: a count above the
		// offer's limit is cut to it, the bought one paid, the second round skipped, OK back to the town
		[Fact]
		public void dcmbProgressAndGoodsBought()
		{
			g.enterTownGrown(Player, 40);
			g.m_server.grow(Player, 40, 100);
			startMap(40201);
			g.waitShown("UIDcmbProcess/m_remainSmallBox");
			Assert.Equal("0/1", g.label("UIDcmbProcess/m_remainSmallBox"));
			Assert.Equal("暗黑守卫: 0/1", g.label("UIDcmbProcess/m_remainSmallBoss"));
			autoAgainstWeakened();
			g.waitUntil(() => g.label("UIDcmbProcess/m_remainSmallBox") == "1/1" && g.label("UIDcmbProcess/m_remainSmallBoss") == "暗黑守卫: 1/1", 30f, "not all broken");
			g.waitShown("UISFightWin/m_btnOK", 10f);
			g.run("click UISFightWin/m_btnOK");
			g.waitShown("UIMapDoneBuy/m_btnQuit");
			Assert.Equal("你还有[00ff00]2[-]次购买机会，购买一次自动刷新物品", g.label("UIMapDoneBuy/m_labelTip"));
			// every good offered has a count to buy (the amount box's maximum)
			Assert.All(lm.m_lastFightReward.buyStoreItems, item => Assert.True(item.remainCount > 0, item.baseID + " has none"));
			Assert.Equal("[45dd45]强化石[-]", g.label("UIMapDoneBuy/Card2/Txt_name"));
			uint diamonds = lm.m_roleInfo.vipMoney ?? 0;
			g.run("click UIMapDoneBuy/Card2");
			g.run("type UIInputNum/m_inputNum 99");
			Assert.Contains("input  UIInputNum/m_inputNum = 10\n", g.show());
			g.run("click UIInputNum/Btn_ok");
			g.waitUntil(() => lm.m_roleInfo.vipMoney == diamonds - 50, 5f, "not paid");
			Assert.Equal("你还有[00ff00]1[-]次购买机会，购买一次自动刷新物品", g.label("UIMapDoneBuy/m_labelTip"));
			g.run("click UIMapDoneBuy/m_btnQuit");
			Assert.Equal("[ff0000]购买次数已经用完", g.label("UIMapDoneBuy/m_labelTip"));
			g.run("click UIMapDoneBuy/m_btnOK");
			g.waitShown("UITownMain");
		}

		// a won Lhmy floor offers three buffs; the chosen one is answered (OK shown), a second choice is not sent
		[Fact]
		public void lhmyFloorBuffChosen()
		{
			g.enterTownGrown(Player, 40);
			startMap(30101);
			autoAgainstWeakened();
			g.waitShown("UISFightWin/m_btnOK", 60f);
			g.run("click UISFightWin/m_btnOK");
			g.waitShown("UIChooseBuff/Card3");
			Assert.Equal("2星评价获得2级BUFF", g.label("UIChooseBuff/m_labelTip"));
			string name = g.label("UIChooseBuff/Card2/Txt_name");
			Assert.Contains(name, new[] { "无敌", "霸体", "狂暴", "回复" });
			List<int> chosen = new List<int>();
			LocalMng.OnSendLocalMsg seen = m => { if (m.m_protoBody.cmd == CmdEnum.ChooseBuff) chosen.Add(((Map)m.GetProtoObj(typeof(Map))).buffSet); };
			lm.regeditListener(seen);
			try
			{
				g.run("click UIChooseBuff/Card2");
				g.run("click UIChooseBuff/Card3");
				g.waitShown("UIChooseBuff/m_btnOK");
				g.run("wait 0.5");
			}
			finally { lm.releaseListener(seen); }
			Assert.Single(chosen);
			Assert.Equal(name, MonoSingleton<ResTableMng>.Instance.getInfo<BuffInfoTab>(chosen[0]).name);
			g.run("click UIChooseBuff/m_btnOK");
			g.waitShown("UITownMain");
		}

		// in the guild's boss fight (a guild made for it) the boss has its five bars and the ranking lists the
		// role's own damage (green); fallen, the revive asks 10 diamonds (short: red, refused), the free one comes after
		// its countdown; fallen again, the player gives up back to the town
		[Fact]
		public void guildBossRankingReviveAndGiveUp()
		{
			// its own role, with no diamonds but those given here
			const string Owner = "bossman13";
			g.enterTownGrown(Owner, 40);
			g.m_server.grow(Owner, 40, 505);
			g.waitUntil(() => lm.m_roleInfo.vipMoney == 505, 5f, "no diamonds");
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildCreate, new GuildInfo { guildName = "Boss13" });
			g.waitUntil(() => lm.m_roleInfo.guildMemberInfo?.guildID > 0 && lm.m_roleInfo.vipMoney == 5, 5f, "no guild");
			// started at its open time (GuildTests)
			GameServer.setClock(new System.TimeSpan(20, 10, 0));
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildBossStart);
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == SceneMng.GuildBossSceneID && g.shown("UIGuildBossDamage"), 20f, "no boss fight");
			g.waitUntil(() => g.label("UIAttackTarget/m_targetBarHPCountLabel") == "x5", 5f, "no boss bars");
			g.run("toggle UISkill/m_autoAttack");
			g.waitUntil(() => g.label("UIGuildBossDamage/m_labelName") == "[00ff00]" + Owner + "\\n" && g.label("UIGuildBossDamage/m_labelDamage") != "[00ff00]0\\n", 20f, "no own damage ranked");
			Assert.Equal("[00ff00]1\\n", g.label("UIGuildBossDamage/m_labelRank"));

			Unit hero = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			hero.FinalAttrSet.curHP = 1;
			g.waitShown("UIWaitForReborn/Btn_ok", 20f);
			Assert.Equal("免费复活倒计时: [00ff00]10秒", g.label("UIWaitForReborn/m_freeCountDown"));
			Assert.Equal("[ff0000]10", g.label("UIWaitForReborn/m_costVipMoney"));
			g.run("click UIWaitForReborn/Btn_ok");
			g.waitUntil(() => g.show().Contains("钻石不足"), 5f, "no shortage told");
			Assert.True(hero.IsDie);
			g.waitUntil(() => !g.shown("UIWaitForReborn"), 15f, "no free revive");
			Assert.Equal(hero.FinalAttrSet.maxHP, hero.FinalAttrSet.curHP);

			hero.FinalAttrSet.curHP = 1;
			g.waitShown("UIWaitForReborn/Btn_quit", 20f);
			g.run("click UIWaitForReborn/Btn_quit");
			g.waitShown("UIMsgbox/m_btnOK");
			g.run("click UIMsgbox/m_btnOK");
			g.waitShown("UITownMain");
		}

		// an enemy territory attacked and taken: UIWinLandWar shows its gold and the message to its owner (edited);
		// OK takes the gold home
		[Fact]
		public void territoryTakenWithAMessage()
		{
			g.enterTownGrown(Player, 40);
			LandWarTests.atHour(g, 12);
			g.run("click UITownMain/m_imgLandWar");
			g.waitShown("UITownLandWar/m_groupSelfLand/Land1/mapName");
			g.run("toggle UITownLandWar/m_toggleAttackLand");
			g.waitUntil(() => IBaseUI<UITownLandWar>.Instance.m_attackLandItem.land != null, 5f, "no enemy land");
			g.run("click UITownLandWar/m_groupAttackLand/m_attackLandStartBtn");
			g.waitUntil(() => g.label("UITownLandWar/m_groupAttackLand/m_attackLandStartBtn/Label") == "攻打", 5f, "no blessing");
			g.run("click UITownLandWar/m_groupAttackLand/m_attackLandStartBtn");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == 50101 && g.shown("UISkill"), 20f, "land fight not entered");
			autoAgainstWeakened();
			g.waitShown("UIWinLandWar/m_btnOK", 30f);
			uint gold = uint.Parse(g.label("UIWinLandWar/m_money").Substring(1)), money = lm.m_roleInfo.money ?? 0;
			Assert.Contains("input  UIWinLandWar/m_inputMsg = " + gold + "金币我收下了哈~\n", g.show());
			g.run("type UIWinLandWar/m_inputMsg 你是傻逼");
			g.run("click UIWinLandWar/m_btnOK");
			g.waitShown("UITownMain");
			g.waitUntil(() => lm.m_roleInfo.money == money + gold, 5f, "no gold taken");
		}

		// in a fight the joystick walks the hero either way and the camera follows; the first table skill's effect flies
		// homing at its target, the camera shakes; the fourth (learnt as the skill screen does) zooms the camera in and
		// back; a killed monster carries its death effect, gone after its life
		[Fact]
		public void joystickWalksCameraFollowsEffectsShow()
		{
			g.enterTownGrown(Player, 40);
			if (lm.m_roleInfo.vocations[0].skillIDs[4] % 100 == 0)
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.UpgradeSkill, new ProtoInt { param = (int)lm.m_roleInfo.mainVocation, param2 = 4 });
			startMap(10101);
			Unit hero = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			SceneCamera cam = MonoSingleton<SceneCamera>.Instance;
			Vector3 from = hero.m_cachedTransform.position, camFrom = cam.m_cachedTransform.position;
			g.run("stick UIJoystick/m_wholeCollide 100 0 1");
			Vector3 walked = hero.m_cachedTransform.position - from;
			Assert.True(walked.magnitude > 3f && walked.x > 0f, "walked " + walked);
			Assert.True(Vector3.Distance(walked, cam.m_cachedTransform.position - camFrom) < 0.5f, "the camera stayed");
			Assert.False(IBaseUI<UIJoystick>.Instance.IsDraging);
			// the other way: the stick's direction from the compass, not the thumb's place on the pad
			hero.setPosition(from);
			g.run("stick UIJoystick/m_wholeCollide -100 0 1");
			walked = hero.m_cachedTransform.position - from;
			Assert.True(walked.magnitude > 3f && walked.x < 0f, "walked back " + walked);

			hero.setPosition(from);
			g.run("wait 1");
			g.run("click UISkill/m_btnSkill2");
			TraceMath flying = null;
			g.waitUntil(() => (flying = (TraceMath)System.Array.Find(Object.FindObjectsOfType(typeof(TraceMath)), t => true)) != null, 3f, "no skill effect");
			Assert.Equal("eft_skill_hit", flying.name);
			Assert.NotNull(flying.m_targetTrans.GetComponent<Unit>());
			g.waitUntil(() => cam.m_shakerObj.GetComponent<iTween>() != null, 1f, "the camera not shaken");
			float dis = hero.m_cameraDis;
			g.waitUntil(() => hero.getCurMotionHash() != MotionHash.SP1, 5f, "skill not over");
			g.run("click UISkill/m_btnSkill5");
			Assert.Equal(SkillIndex.SP4, hero.getLaseUseSkill());
			g.waitUntil(() => hero.m_cameraDis < dis / 2, 1f, "no zoom in");
			g.waitUntil(() => hero.m_cameraDis == dis, 2f, "no zoom back");

			autoAgainstWeakened();
			Unit dead = null;
			g.waitUntil(() => (dead = MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.Monster).Find(u => u.IsDie)) != null, 20f, "none killed");
			Transform effect = dead.m_cachedTransform.Find("eft_die_1");
			Assert.NotNull(effect);
			g.waitUntil(() => effect == null, 5f, "the death effect stayed");
			g.leaveFight();
		}

		// map 10102's scene hides a chest off the birth point, a trigger zone its script makes: the hero walked into it
		// finds it (the tip, the chest gone); the map won, its third star "find all chests" is ticked
		[Fact]
		public void heroWalksIntoChestAndFindsIt()
		{
			g.enterTownGrown(Player, 40);
			startMap(10102);
			GameObject chest = GameObject.Find("__treasure__/1");
			Assert.True(chest.activeSelf);
			g.run("stick UIJoystick/m_wholeCollide 100 0 2");
			Assert.False(chest.activeSelf, "not found at " + MonoSingleton<SceneCamera>.Instance.CtrlUnit.m_cachedTransform.position);
			Assert.Contains("找到宝箱 1/1", g.show());

			autoAgainstWeakened();
			g.waitUntil(() => g.shown("UISFightWin/m_btnOK") && IBaseUI<UISFightWin>.Instance.m_star3SucFlag.gameObject.activeSelf, 60f, "not won");
			Assert.Equal(111, lm.m_lastSFightScore);
			Assert.Equal("找到所有宝箱", g.label("UISFightWin/m_star3Need"));
			g.run("click UISFightWin/m_btnOK");
			pickCard(1);
			g.run("click UILottery/m_btnOK");
			g.waitShown("UITownMain");
		}
	}
}
