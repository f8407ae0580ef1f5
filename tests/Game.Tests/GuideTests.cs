using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the guide leads a new role step by step: stories, unlock showcases, pointers on the buttons, the screens opened
	[Collection("game")]
	public class GuideTests
	{
		readonly GameFixture g;
		public GuideTests(GameFixture game) { g = game; }

		static readonly FieldInfo s_tipTarget = typeof(UIGuideTip).GetField("m_targetWidget", BindingFlags.Instance | BindingFlags.NonPublic);

		// the host's path of an object (as `show` lists it)
		static string pathOf(Transform t) => Boot.path(MonoSingleton<Main>.Instance.m_uiRoot.transform, t);

		// a player doing what the guide shows: stories, showcases and fight results closed, a fight fought by auto battle,
		// the pointed object clicked (or the nearest one up that takes the click); true once the step is reached
		bool follow(RoleInfo role, int step, List<string> tips)
		{
			if (role.guideStep >= step) return true;
			string all = g.show();
			Match close = Regex.Match(all, @" (UIAnnouncement/Panel_base/Btn_close|UIGotItemTip/Panel_base/Btn_close|UIStory/m_nextBtn|UIUnlockVoc/m_btnClose|UILose/Btn_ok|UI\w*Win\w*/m_btnOK|UILottery/m_btnOK)\n");
			if (close.Success) { g.run("click " + close.Groups[1].Value); return false; }
			if (all.Contains(" UISkill/m_autoAttack = off\n")) { g.run("toggle UISkill/m_autoAttack"); return false; }
			UIWidget target = UIGuideTip.isSimpleShow() ? (UIWidget)s_tipTarget.GetValue(UIGuideTip.Instance) : null;
			Transform t = target == null ? null : target.cachedTransform;
			while (t != null && t.GetComponent<IBaseUIAction>() == null && !all.Contains(" " + pathOf(t) + "\n") && !all.Contains(" " + pathOf(t) + " = ")) t = t.parent;
			if (t == null || t.GetComponent<IBaseUIAction>() != null) return false;
			tips.Add(g.label("UIGuideTip/m_content"));
			g.run("click " + pathOf(t));
			// as a player waits for what the click asked of the server (a fight started...) before the next
			g.sync();
			return false;
		}

		// a new role taught every town guide step in turn, and the fight guide's heroes on the way: the levels each
		// step needs grown, the campaign maps the guide leads to in between fought, stories, unlock showcases and
		// pointers followed to the screens and buttons they name
		[Fact]
		public void newRoleIsLedThroughEveryGuideStep()
		{
			string account = "guide2";
			// another role to befriend
			g.enterTown();
			g.enterTown(account);
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			List<string> tips = new List<string>();
			foreach (int step in Enum.GetValues(typeof(GuideStep)).Cast<int>().Where(v => v > 0 && v != (int)GuideStep.eMapStarRewards).OrderBy(v => v))
			{
				if (role.level < step / 10)
				{
					// grown back in the town, a fight the last step started played out first and nothing left on the way
					g.waitUntil(() => g.shown("UITownMain") || follow(role, int.MaxValue, tips), 60, "not back in the town");
					g.sync();
					g.m_server.grow(account, step / 10, 0, false);
					g.waitUntil(() => role.level == step / 10, 5, "not grown");
				}
				if ((GuideStep)step == GuideStep.eDevil)
				{
					// a devil to drag into the fight list: summoned first, with the stones given
					g.m_server.give(account, 800001, 10);
					g.waitUntil(() => MonoSingleton<LocalMng>.Instance.getBagItemCountByID(800001) >= 10, 5, "no stones");
					g.waitUntil(() => UIGuideTip.isSimpleShow() && g.label("UIGuideTip/m_content").Contains("拖动图标") || follow(role, step, tips), 30, "no pointer for eDevil");
					DevilTests.summon(g);
					g.run("click UITownDevil/Panel_base/Btn_close");
					g.run("drag " + DevilTests.Card + "/Icon UITownDevil/List/Slot1/Icon");
				}
				g.waitUntil(() => follow(role, step, tips), 30, "guide stops before " + (GuideStep)step);
				tips.Clear();
			}
			Assert.Equal((int)GuideStepFight.eVoc3Unlock, role.guideStepFight);
			Assert.Equal(3, role.vocations.Count);
			g.enterTown(account);
		}
	}
}
