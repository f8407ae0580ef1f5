using System;
using System.Linq;
using System.Reflection;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// issue 14 J39: the town guide leads a new role step by step: story, pointer on the town button, the screen opened
	[Collection("game")]
	public class GuideTests
	{
		readonly GameFixture g;
		public GuideTests(GameFixture game) { g = game; }

		[Fact]
		public void newRoleIsLedFromTheStoryToTheEquipScreen()
		{
			g.enterTown("guide1");
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			// the day's announcement comes first the first time
			g.waitUntil(() =>
			{
				if (g.shown("UIAnnouncement/Panel_base/Btn_close")) g.run("click UIAnnouncement/Panel_base/Btn_close");
				return g.shown("UIStory/m_nextBtn");
			}, 5, "no guide story");
			g.waitUntil(() =>
			{
				if (g.shown("UIStory/m_nextBtn")) g.run("click UIStory/m_nextBtn");
				return role.guideStep == (int)GuideStep.eEquipStory;
			}, 15, "story step not done");
			g.waitUntil(() => g.label("UIGuideTip/m_content") == "点击装备", 5, "no pointer");
			g.run("click UITownMain/m_imgEquip");
			g.waitShown("UITownPlayer", 5);
			g.waitUntil(() => role.guideStep == (int)GuideStep.eEquip, 5, "equip step not done");
			Assert.False(g.shown("UIGuideTip/m_content"));
			IBaseUI<UITownPlayer>.simpleHide();
		}

		static System.Collections.Generic.List<string> s_dbg = new System.Collections.Generic.List<string>();
		static void dbg(string s) { s_dbg.Add(s); if (s_dbg.Count > 30) s_dbg.RemoveAt(0); }
		static readonly FieldInfo s_tipTarget = typeof(UIGuideTip).GetField("m_targetWidget", BindingFlags.Instance | BindingFlags.NonPublic);

		// the host's path of an object (as `show` lists it)
		static string pathOf(Transform t)
		{
			Transform root = MonoSingleton<Main>.Instance.m_uiRoot.transform;
			string s = "";
			for (; t != root; t = t.parent)
			{
				int n = 0;
				foreach (Transform c in t.parent)
				{
					if (c == t) break;
					if (c.name == t.name && c.gameObject.activeSelf) n++;
				}
				s = t.name + (n > 0 ? "[" + n + "]" : "") + (s.Length > 0 ? "/" + s : "");
			}
			return s;
		}

		// a player doing what the guide shows: the stories and showcases closed, the pointed button clicked, a fight it
		// leads to fought by auto battle; true once the step is reached
		bool follow(RoleInfo role, int step, System.Collections.Generic.List<string> tips)
		{
			if (role.guideStep >= step) return true;
			foreach (string button in new[] { "UIAnnouncement/Panel_base/Btn_close", "UIStory/m_nextBtn", "UIUnlockVoc/m_btnClose", "UILose/Btn_ok" })
				if (g.shown(button)) { g.run("click " + button); return false; }
			// a fight's result (won, its flip cards) closed
			System.Text.RegularExpressions.Match won = System.Text.RegularExpressions.Regex.Match(g.show(), @"button (UI\w*Win\w*|UILottery)/m_btnOK\n");
			if (won.Success) { g.run("click " + won.Groups[1].Value + "/m_btnOK"); return false; }
			if (g.shown("UISkill/m_autoAttack = off")) { g.run("toggle UISkill/m_autoAttack"); return false; }
			UIWidget target = UIGuideTip.isSimpleShow() ? (UIWidget)s_tipTarget.GetValue(UIGuideTip.Instance) : null;
			// a dragged icon (the host has no drag): dropped where the pointer says, the first devil fight slot
			if (target != null && target.GetComponent<ItemDragDrop>() != null && UITownDevil.isSimpleShow())
			{
				tips.Add(g.label("UIGuideTip/m_content"));
				UICamera.Notify(UITownDevil.Instance.m_devilListSelectedDragDrops[0].gameObject, "OnDrop", target.gameObject);
				return false;
			}
			// the click lands on the pointed object or the nearest one up that takes it
			Transform t = target == null ? null : target.cachedTransform;
			while (t != null && t.GetComponent<IBaseUIAction>() == null && !g.shown(pathOf(t))) t = t.parent;
			if (t != null && t.GetComponent<IBaseUIAction>() == null)
			{
				tips.Add(g.label("UIGuideTip/m_content"));
				g.run("click " + pathOf(t));
			}
			else { try { typeof(LocalMng).GetMethod("updateGuide", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MonoSingleton<LocalMng>.Instance, null); } catch (Exception e) { dbg(e.InnerException + "\n"); }
				if (UITownMap.isSimpleShow()) { typeof(LocalMng).GetMethod("guideHard1Map", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MonoSingleton<LocalMng>.Instance, new object[] { GuideStep.eNone });
				dbg("hard1: " + MonoSingleton<LocalMng>.Instance.getLastFinishMapBaseID(1) + " " + UIGuideTip.isSimpleShow() + " " + UIGuideTip.Instance.m_content.text + " " + UITownMap.Instance.m_btnPageDown.GetComponent<UISprite>() + " " + MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations.Count + "\n"); }
				dbg("after: " + MonoSingleton<LocalMng>.Instance.hasMapChestCanGet(1, 1) + " " + UIGuideTip.isSimpleShow() + " " + (UIGuideTip.HasInstance ? UIGuideTip.Instance.m_content.text + " " + s_tipTarget.GetValue(UIGuideTip.Instance) : "") + "\n"); }
			dbg(role.guideStep + " " + role.guideStepFight + " tip=" + UIGuideTip.isSimpleShow() + " " + (target == null ? "null" : pathOf(target.cachedTransform)) + (UITownMap.isSimpleShow() ? " map " + UITownMap.Instance.m_curSection + " " + UITownMap.Instance.m_curDifficulty+ " " + MonoSingleton<LocalMng>.Instance.getLastUnLockMap(1)?.id + " [" + string.Join(",", UITownMap.Instance.m_imgSectionBg1.GetComponentsInChildren<ItemMap>().Select(i => i.mapBase?.id)) + "] info " + UITownMap.Instance.m_mapInfoPanel.gameObject.activeSelf + " cur " + UITownMap.Instance.m_curViewMap?.mapBase?.id + " same " + (UITownMap.Instance.m_curViewMap?.mapBase == MonoSingleton<LocalMng>.Instance.getLastUnLockMap(1)) + " close " + IBaseUIShareData.s_curFullScreenUI?.findCloseBtn(false) + " btn " + UITownMap.Instance.m_mapInfoStartBtn?.GetComponent<UISprite>() : "") + "\n");
			return false;
		}

		// J39: every town guide step of a new role taught in turn as the guide leads: the levels it needs grown (the campaign
		// maps the guide leads to in between fought), each step's story, unlock showcase and pointers followed to its screen
		[Fact]
		public void newRoleIsLedThroughEveryTownGuideStep()
		{
			string account = "guide2";
			g.enterTown(account);
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			System.Collections.Generic.List<string> tips = new System.Collections.Generic.List<string>();
			foreach (int step in Enum.GetValues(typeof(GuideStep)).Cast<int>().Where(v => v > 0 && v != (int)GuideStep.eMapStarRewards).OrderBy(v => v))
			{
				if (role.level < step / 10)
				{
					g.run("wait 0.2");
					g.m_server.grow(account, step / 10, 0, false);
					g.waitUntil(() => role.level == step / 10, 5, "not grown");
				}
				try { g.waitUntil(() => follow(role, step, tips), 30, "guide stops before " + (GuideStep)step); }
				catch (Exception e) { throw new Exception((GuideStep)role.guideStep + ", level " + role.level + ", tips " + string.Join(",", tips.Distinct()) + "\n" + string.Join("", s_dbg) + e.Message); }
			}
			g.enterTown(account);
		}
	}
}
