using GameNet.Protocol;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// the town HUD, its menu, the NPCs and the "not enough" routes
	[Collection("game")]
	public class TownTests
	{
		readonly GameFixture g;
		public TownTests(GameFixture game) { g = game; }

		// the town with every feature unlocked: the guide step past the last one, as the guide sets it (stops the guide too)
		public static void enterUnlocked(GameFixture g)
		{
			g.enterTown();
			MonoSingleton<LocalMng>.Instance.setGuideStep((GuideStep)312);
		}

		// the town as this issue's own player (its diamonds and buys are its own), every feature unlocked
		public static void enterOwn(GameFixture g)
		{
			if (g.shown("UITownMain") && MonoSingleton<LocalMng>.Instance.m_roleInfo.name != "jobs10") g.toLogin();
			g.enterTown("jobs10");
			MonoSingleton<LocalMng>.Instance.setGuideStep((GuideStep)312);
		}

		// a screen closed by its close button when it has one, as a player does
		public static void close(GameFixture g, string screen)
		{
			if (g.shown(screen + "/Panel_base/Btn_close")) g.run("click " + screen + "/Panel_base/Btn_close");
			else if (g.shown(screen)) MonoSingleton<Main>.Instance.m_uiRoot.transform.Find(screen).GetComponent<IBaseUIAction>().hide();
			g.waitUntil(() => !g.shown(screen), 5f, screen + " still shown");
		}

		[Fact]
		public void hudShowsTheRoleAndLocksFeaturesByGuideStep()
		{
			enterOwn(g);
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			int full = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFullFatigue");
			Assert.Equal("Lv." + role.level, g.label("UITownMain/m_labelLv"));
			Assert.Equal(role.fatigueSimulation + "/" + full, g.label("UITownMain/m_labelFatigue"));
			Assert.Equal(role.power.ToString(), g.label("UITownMain/m_labelPower"));
			UITownMain hud = IBaseUI<UITownMain>.Instance;
			Assert.False(hud.m_imgTopLock.gameObject.activeSelf);
			// the mission red dot follows the missions the server reports
			Assert.Equal(MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eEveryDay), hud.m_imgMissionFlag.gameObject.activeSelf);

			// rankings open at guide step 120: before it the lock shows and the menu says so
			MonoSingleton<LocalMng>.Instance.setGuideStep((GuideStep)110);
			Assert.True(hud.m_imgTopLock.gameObject.activeSelf);
			Assert.False(hud.m_imgMissionLock.gameObject.activeSelf);
			g.run("click UITownMain/m_imgTop");
			Assert.Contains("12级并完成前置引导后开放", g.show());
			Assert.False(g.shown("UITownTop"));
			MonoSingleton<LocalMng>.Instance.setGuideStep((GuideStep)312);
			Assert.False(hud.m_imgTopLock.gameObject.activeSelf);
		}

		[Fact]
		public void menuOpensEachFeatureScreen()
		{
			enterOwn(g);
			string[,] menu =
			{
				{ "m_btnHome", "UITownSystem" }, { "Btn_mail", "UITownMail" }, { "m_imgSocial", "UITownSocial" }, { "Btn_vip", "UITownVIP" },
				{ "m_imgTop", "UITownTop" }, { "m_imgEquipStr", "UITownEquipStr" }, { "m_imgEgg", "UITownEgg" }, { "m_imgSkill", "UITownSkill" },
				{ "m_imgSprite", "UITownSprite" }, { "m_imgDevil", "UITownDevil" }, { "m_imgMission", "UITownMission" }, { "Btn_store", "UITownStore" },
				{ "m_imgLottery", "UITownLottery" }, { "m_btnFirstCharge", "UITownFirstCharge" }, { "m_imgSignIn", "UITownSignIn" },
				{ "m_imgActivity", "UITownActivity" }, { "m_imgGuild", "UITownGuild" }, { "m_imgTitle", "UITownTitle" }, { "m_imgWing", "UITownWing" },
				{ "Btn_buyCoin", "UIBuyCoin" }, { "Btn_charge", "UITownStore" }, { "Btn_bag", "UITownPlayer" }, { "m_imgGem", "UITownPlayer" },
			};
			for (int i = 0; i < menu.GetLength(0); i++)
			{
				g.run("click UITownMain/" + menu[i, 0]);
				g.waitShown(menu[i, 1], 5f);
				close(g, menu[i, 1]);
			}
		}

		[Fact]
		public void npcIconWalksTheHeroThereThenOpensItsScreen()
		{
			enterOwn(g);
			string[,] npcs =
			{
				{ "RandomShop", "UITownRandomShop" }, { "PVP", "UITownPVP" }, { "Dcmb", "UITownDcmb" }, { "Emzc", "UITownEmzc" },
				{ "LandWar", "UITownLandWar" }, { "Flzd", "UITownFlzd" }, { "Recover", "UITownRecover" }, { "Merge", "UITownMerge" },
				{ "Map", "UITownMap" }, { "Lhmy", "UITownLhmy" },
			};
			int walks = 0;
			for (int i = 0; i < npcs.GetLength(0); i++)
			{
				UnityEngine.Vector3 npc = SceneMng.safeGetPos("__NPC__/" + npcs[i, 0]);
				bool far = UnityEngine.Vector3.Distance(npc, MonoSingleton<SceneCamera>.Instance.CtrlUnit.m_cachedTransform.localPosition) > 10f;
				g.run("click UITownMain/m_img" + npcs[i, 0]);
				g.run("wait 0.2");
				// from afar the hero walks there first ("寻路中..."); its screen opens on arrival
				Assert.True(!far || !g.shown(npcs[i, 1]) && g.show().Contains("寻路中..."), npcs[i, 0]);
				walks += far ? 1 : 0;
				g.waitShown(npcs[i, 1], 20f);
				Assert.True(UnityEngine.Vector3.Distance(npc, MonoSingleton<SceneCamera>.Instance.CtrlUnit.m_cachedTransform.localPosition) <= 4f, npcs[i, 0]);
				close(g, npcs[i, 1]);
			}
			Assert.True(walks >= npcs.GetLength(0) - 1);
		}

		[Fact]
		public void lackingAnItemIsRoutedToWhereToGetIt()
		{
			enterOwn(g);
			// a refresh by ticket without one: the server's "物品不足" becomes the town's question, then the lottery
			g.run("click UITownMain/m_imgRandomShop");
			g.waitShown("UITownRandomShop", 10f);
			g.run("click UITownRandomShop/Btn_onClickRefreshByItem");
			g.waitShown("UIMsgbox/m_btnOK");
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => g.label("UIMsgbox/m_labelContent").Contains("不足，是否前往购买"), 10f, "no route asked");
			g.run("click UIMsgbox/m_btnOK");
			g.waitShown("UITownLottery", 5f);
			close(g, "UITownLottery");
			close(g, "UITownRandomShop");
		}
	}
}
