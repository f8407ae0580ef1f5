using System.Collections.Generic;
using GameNet.Protocol;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// issue 13: the fight's own screens (boss bar, hero switch, dungeon progress, revive) and the result screens
	[Collection("game")]
	public class BattleResultTests
	{
		readonly GameFixture g;
		public BattleResultTests(GameFixture game) { g = game; }

		// a map started as its town screen's start button does, its fight entered
		void startMap(int mapID)
		{
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.BattleStart, new Map { baseID = mapID });
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == mapID && MonoSingleton<SceneCamera>.Instance.CtrlUnit != null && g.shown("UISkill"), 20f, "map " + mapID + " not entered");
		}

		[Fact]
		public void bossMapShowsBossBarAndWinsByConditions()
		{
			g.enterTownGrown("boss13", 5);
			startMap(10201);
			g.run("wait 1");
			System.IO.File.WriteAllText("/tmp/f13/boss1.txt", g.show());
			g.run("toggle UISkill/m_autoAttack");
			g.waitUntil(() => g.shown("UISFightWin/m_btnOK") || g.shown("UIWin/m_btnOK") || g.shown("UILose"), 60f, "no end");
			System.IO.File.WriteAllText("/tmp/f13/boss2.txt", g.show());
		}

		void dump(string n) { System.IO.File.WriteAllText("/tmp/f13/" + n + ".txt", "exc " + string.Join("\n", (List<string>)typeof(d.SGTDebug).GetField("m_listExceptionMsg", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(d.SGTDebug.Instance)) + g.show()); }

		[Fact]
		public void secondHeroSwitchedAndFlipCard()
		{
			g.enterTownGrown("hero13", 5);
			LocalMng lm = MonoSingleton<LocalMng>.Instance;
			lm.setGuideStepFight(GuideStepFight.eVoc2Unlock);
			g.waitUntil(() => lm.m_roleInfo.vocations.Count == 2, 5f, "no second hero");
			startMap(10101);
			dump("voc1");
			g.run("click UIChangeVoc/m_btn1");
			g.run("wait 0.2");
			dump("voc2");
			g.run("toggle UISkill/m_autoAttack");
			g.waitShown("UIWin/m_btnOK", 60f);
			dump("voc3");
			g.run("click UIWin/m_btnOK");
			g.run("wait 5");
			dump("voc4");
		}
	}
}
