using System.Collections.Generic;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// campaign maps from the town map screen, the fight itself and its results
	[Collection("game")]
	public class FightTests
	{
		readonly GameFixture m_game;
		public FightTests(GameFixture game) { m_game = game; }

		// the town's campaign screen: the first map of the current section started
		void startFirstMap(string account = "tester1")
		{
			GameFixture g = m_game;
			g.enterTown(account);
			g.run("click UITownMain/m_imgMap");
			g.waitShown("UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			int map = UITownMap.Instance.m_curViewMap.mapBase.id;
			g.run("click UITownMap/m_mapInfoPanel/Btn_start");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == map && MonoSingleton<SceneCamera>.Instance.CtrlUnit != null && g.shown("UISkill"), 20f, "fight not started");
		}

		// a unit made by UnitGenerator moves, uses its skill, the damage reaches the monsters through DamageMng
		// and UnitMng, shows its number, and the monster dies at 0 HP
		[Fact]
		public void heroMovesUsesSkillAndKillsMonsters()
		{
			GameFixture g = m_game;
			startFirstMap();
			Unit hero = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			// over their heads (a pooled widget off the screen is not) the hero its HP bar and the role's name, the monsters theirs
			System.Func<Component, bool> over = w => w.name.EndsWith("(Clone)") && w.transform.localPosition.x != 9999f;
			g.waitUntil(() => System.Array.Exists(IBaseUI<UIFloatMng>.Instance.GetComponentsInChildren<UILabel>(), l => over(l) && l.text == "[00ddff]" + MonoSingleton<LocalMng>.Instance.m_roleInfo.name)
				&& System.Array.FindAll(IBaseUI<UIFloatMng>.Instance.GetComponentsInChildren<UISlider>(), s => over(s)).Length > 1, 2f, "no overheads");
			List<DamageResult> results = new List<DamageResult>();
			List<SkillIndex> used = new List<SkillIndex>();
			DamageMng.OnUnitDamageResultFun seen = (d, r) => { if (d.m_srcUnit == hero) results.Add(r); };
			MonoSingleton<DamageMng>.Instance.regeditDamageResultFun(seen);
			try
			{
				// the monsters wear the last armor type, the weapon/armor table's last column
				foreach (Unit monster in MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.Monster)) monster.m_armorType = UnitArmorType.DevilOrange;
				Vector3 start = hero.m_cachedTransform.localPosition + new Vector3(8f, 0f, 0f);
				hero.setPosition(start);
				hero.AIEnable = true;
				g.waitUntil(() =>
				{
					if (hero.getLaseUseSkill() != SkillIndex.None && !used.Contains(hero.getLaseUseSkill())) used.Add(hero.getLaseUseSkill());
					return results.Exists(r => r.resultType == DamageResultType.Kill || r.resultType == DamageResultType.CritKill);
				}, 20f, "no monster killed");
				Assert.True(Vector3.Distance(start, hero.m_cachedTransform.localPosition) > 1f, "the hero did not move");
				Assert.Contains(SkillIndex.SP1, used);
				DamageResult kill = results.Find(r => r.resultType == DamageResultType.Kill || r.resultType == DamageResultType.CritKill);
				Assert.True(kill.damageUnit.IsDie);
				Assert.Equal(0, kill.damageUnit.FinalAttrSet.curHP);
				Assert.Contains("\n  label  UIFloatMng/", g.show());

				// an enemy left, the arrow shows the way to it from afar, and goes once the hero stands there
				Unit next = MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.Monster).Find(u => !u.IsDie);
				next.AIEnable = hero.AIEnable = false;
				next.stopMove();
				UIWidget arrow = IBaseUI<UIGo>.Instance.GetComponent<UIWidget>();
				hero.setPosition(next.m_cachedTransform.localPosition + new Vector3(10f, 0f, 0f));
				g.run("wait 0.1");
				Assert.Equal(1f, arrow.alpha);
				Assert.True(IBaseUI<UIGo>.Instance.m_anchorTrans.up.x < -0.9f, "points " + IBaseUI<UIGo>.Instance.m_anchorTrans.up);
				hero.setPosition(next.m_cachedTransform.localPosition);
				g.run("wait 0.1");
				Assert.Equal(0f, arrow.alpha);
				next.AIEnable = hero.AIEnable = true;
			}
			finally { MonoSingleton<DamageMng>.Instance.removeDamageResultFun(seen); }
			g.waitShown("UIWin/m_btnOK");
			g.leaveFight();
		}

		// the map's objective and clock shown, the first map won in time by auto battle (3 stars: within
		// both its time limits), its time limits on UIWin; back in town the map keeps its stars and the next map is open;
		// the next section's map stays locked
		[Fact]
		public void campaignMapWonKeepsStarsAndOpensTheNext()
		{
			GameFixture g = m_game;
			LocalMng lm = MonoSingleton<LocalMng>.Instance;
			startFirstMap();
			Assert.Equal("击败所有怪物", g.label("UIMapTarget/m_txtTarget"));
			Assert.StartsWith("[eeff00]挑战时间", g.label("UITime/m_normalTime"));
			g.run("toggle UISkill/m_autoAttack");
			g.waitShown("UIWin/m_btnOK", 30f);
			Assert.Equal(3, lm.m_lastWinStarCount);
			Assert.Equal("3:00", g.label("UIWin/m_star2Need"));
			Assert.Equal("2:00", g.label("UIWin/m_star3Need"));
			g.waitUntil(() => g.label("UIWin/m_money") == "500", 10f, "the gold does not roll to 500");
			g.leaveFight();

			Map won = lm.getMapList(1, 1).maps.Find(m => m.baseID == 10101);
			Assert.Equal(3, won.starCount);
			Assert.True(lm.isMapUnlock(10102));
			g.run("click UITownMain/m_imgMap");
			g.waitShown("UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			Assert.NotEqual("0", g.label("UITownMap/m_labelStar"));
			g.run("click UITownMap/m_btnPageDown");
			g.run("wait 0.1");
			g.run("click UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			Assert.True(g.show().Contains("关卡未解锁"), g.show());
			g.run("click UITownMap/Panel_base/Btn_close");
		}

		// auto battle off at first, the skill bar's first table skill hits (its cooldown seconds shown, the combo counted);
		// clicked again while cooling down it gives the normal attack; home asks first, then leaves to the town
		[Fact]
		public void skillBarHitsCoolsDownAndHomeLeaves()
		{
			GameFixture g = m_game;
			startFirstMap();
			Unit hero = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			Assert.False(hero.AIEnable);
			g.run("click UISkill/m_btnSkill2");
			Assert.Equal(SkillIndex.SP1, hero.getLaseUseSkill());
			g.waitUntil(() => g.label("UICombo/m_labelCount") != "", 5f, "no combo counted");
			Assert.Equal("4", g.label("UISkill/m_labelSkill2"));
			g.waitUntil(() => hero.getCurMotionHash() != MotionHash.SP1, 5f, "skill not over");
			g.run("click UISkill/m_btnSkill2");
			Assert.Equal(SkillIndex.NormalAttack, hero.getLaseUseSkill());

			g.run("click UIRightTop/Btn_home");
			g.waitShown("UIMsgbox/m_btnOK");
			g.run("click UIMsgbox/m_btnOK");
			g.waitShown("UITownMain");
		}

		// every hero down at 1 HP (auto battle off) loses the map; UILose's skill button leads back to the town to
		// open the skill screen
		[Fact]
		public void allHeroesDownLosesAndLeadsToSkills()
		{
			GameFixture g = m_game;
			startFirstMap("loser13");
			foreach (Vocation voc in new[] { Vocation.warrior, Vocation.assassin, Vocation.magician })
			{
				Unit unit = SOLVATOR.Scripts.CSMap_fight.s_me.getVocUnit(voc);
				if (unit != null) unit.FinalAttrSet.curHP = 1;
			}
			g.waitShown("UILose/Btn_skill", 30f);
			g.run("click UILose/Btn_skill");
			g.waitShown("UITownMain");
			// a level-1 role: the skill screen's own lock tells when it opens
			g.waitUntil(() => g.show().Contains("4级并完成前置引导后开放"), 10f, "no skill screen lock shown");
		}

		// the arena's first opponent fought (auto battle) after the count down (the opponent's heroes led by AI) and beaten: UIWinPVP's arena points,
		// one of the day's fights spent, OK back to the town
		[Fact]
		public void arenaFightWonShowsPointsAndReturns()
		{
			GameFixture g = m_game;
			g.enterTownGrown("arena13", 20);
			uint remain = MonoSingleton<LocalMng>.Instance.m_roleInfo.pvpRemainCount ?? 0;
			g.run("click UITownMain/m_imgPVP");
			g.waitShown("UITownPVP/m_groupModePanel/m_btnMode1");
			g.run("click UITownPVP/m_groupModePanel/m_btnMode1");
			g.waitShown("UITownPVP/m_groupFightPanel/PvpTargets1/labelName");
			g.run("click UITownPVP/m_groupFightPanel/PvpTargets1");
			g.waitShown("UICountDown");
			Assert.True(Unit.s_aiPauseAllUnits);
			// the opponent is the role's own copy: worn down to 1 HP so that the first hits win
			List<Unit> enemies = MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.People2);
			Assert.NotEmpty(enemies);
			foreach (Unit enemy in enemies) enemy.FinalAttrSet.curHP = 1;
			g.run("toggle UISkill/m_autoAttack");
			g.waitShown("UIWinPVP/m_btnOK", 30f);
			Assert.Equal("10", g.label("UIWinPVP/m_pvpScore"));
			Assert.Equal(remain - 1, MonoSingleton<LocalMng>.Instance.m_roleInfo.pvpRemainCount);
			g.run("click UIWinPVP/m_btnOK");
			g.waitShown("UITownMain");
		}
	}
}
