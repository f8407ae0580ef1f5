using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// boot, frame clock, settings and login history, resources, scenes, platform prompts, file logging
	[Collection("game")]
	public class BootTests
	{
		readonly GameFixture m_game;
		public BootTests(GameFixture game) { m_game = game; }

		// Main.Update hands the frame's clock, sizes and tick flags to the code that reads them
		[Fact]
		public void frameClockAndFlagsFollowTheFrames()
		{
			GameFixture g = m_game;
			g.enterTown();
			float start = ConfigUtility.realTime;
			int ticks = 0;
			while (ConfigUtility.realTime - start < 2.5f)
			{
				Boot.frame();
				if (ConfigUtility.flag010) ticks++;
			}
			Assert.InRange(ticks, 1, 3);
			Assert.Equal(Time.time, ConfigUtility.time);
			Assert.Equal(Screen.width * ConfigUtility.pixelSizeAdjustment, ConfigUtility.uiWidth);
			Assert.Equal(ConfigUtility.activitySwitch, (int)Time.time % 2 == 0);
		}

		// entering the world saves the account and server; back at login (a scene switch) and on the next start they are preselected
		[Fact]
		public void loginHistorySavedAndPreselected()
		{
			GameFixture g = m_game;
			g.enterTown();
			Assert.True(MonoSingleton<SceneMng>.Instance.isTownScene);
			string account = MonoSingleton<NetMng>.Instance.m_curLoginInfo.account;
			string server = MonoSingleton<NetMng>.Instance.m_curGameServerInfo.serverName;
			Assert.Contains("\"account\":\"" + account + "\"", File.ReadAllText(Application.persistentDataPath + "/config.jsoncfg"));

			Config config = MonoSingleton<Config>.Instance;
			config.m_listHistoryAccount.Clear();
			config.readConfig();
			Assert.Equal(account, config.m_listHistoryAccount[0].loginInfo.account);
			Assert.Equal(server, config.m_listHistoryAccount[0].listServerCfg[0].serverInfo.serverName);

			g.toLogin();
			Assert.Equal(SceneMng.LoginSceneID, MonoSingleton<SceneMng>.Instance.m_curSceneID);
			Assert.Contains("UILogin/m_inputAccount = " + account + "\n", g.show());
			g.run("click UILogin/Btn_login");
			g.waitShown("UISelectServer");
			Assert.Equal(server, g.label("UISelectServer/m_serverNearBtn/Txt_name"));
			g.run("click UISelectServer/m_serverNearBtn");
			g.run("click UISelectServer/Btn_ok");
			g.waitShown("UITownMain");
		}

		// the settings screen's toggles start as the saved settings say (here the opposite of what it showed last, a
		// new screen's toggles being off): opening it changes none, a toggle changes its own
		[Fact]
		public void settingsScreenShowsTheSettingsUnchanged()
		{
			GameFixture g = m_game;
			g.enterTown();
			UITownSystem sys = IBaseUI<UITownSystem>.HasInstance ? IBaseUI<UITownSystem>.Instance : null;
			bool bg = sys == null || !sys.m_toggleBG.value, se = sys == null || !sys.m_toggleSE.value;
			MonoSingleton<Config>.Instance.applyBG(bg, true);
			MonoSingleton<Config>.Instance.applySE(se, true);
			g.run("click UITownMain/m_btnHome");
			g.waitShown("UITownSystem");
			Assert.Contains("UITownSystem/m_toggleSE = " + (se ? "on" : "off"), g.show());
			AudioMng audio = MonoSingleton<AudioMng>.Instance;
			Assert.Equal((bg, se), (audio.EnableBG, audio.EnableSE));
			g.run("toggle UITownSystem/m_toggleSE");
			Assert.Equal((bg, !se), (audio.EnableBG, audio.EnableSE));
		}

		// the base bundles named by the update host's config are loaded, the tables read from them
		[Fact]
		public void baseResourcesLoadedFromTheUpdateHost()
		{
			GameFixture g = m_game;
			g.enterTown();
			WWWResourceMng res = MonoSingleton<WWWResourceMng>.Instance;
			foreach (string key in new[] { "ROLE1", "EFFECT", "AUDIO", "GUI_PREFAB" })
				Assert.True(res.hasResByKey(key), key);
			Assert.NotEmpty(MonoSingleton<ResTableMng>.Instance.getTable<SceneInfoTab>());
			// the host's config also carries the remote settings
			Assert.Equal("欢迎来到本地测试服", MonoSingleton<NetMng>.Instance.m_strServerNotice);
		}

		// Escape asks before quitting; a newer version offers the update
		[Fact]
		public void escapeAsksAndNewVersionIsOffered()
		{
			GameFixture g = m_game;
			g.enterTown();
			Input.Press(KeyCode.Escape);
			g.waitShown("UIMsgbox/m_btnCancel");
			Assert.Contains("是否退出游戏？", g.show());
			g.run("click UIMsgbox/m_btnCancel");
			g.waitUntil(() => !g.shown("UIMsgbox"), 5f, "exit box stays");
			Assert.False(Engine.quit);

			// at the start, before the screens' bundle: the update host's config offers a newer version, then misses a bundle
			g.toLogin();
			WWWResourceMng res = MonoSingleton<WWWResourceMng>.Instance;
			res.releaseRes(WWWResourceMng.K_GUI_PREFAB, false);
			UnityEngine.Object.Destroy(UIMsgbox.Instance.gameObject);
			((Dictionary<string, GameObject>)typeof(IBaseUIShareData).GetField("s_dictUIPrefab", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Remove("UIMsgbox");
			string cfg = Application.dataPath + "/update/Data_editor/startCfg";
			File.WriteAllText(cfg, "{\"remoteConfig\": {\"versionLatest\": " + (AppGlobal.versionNumber + 1) + "}}");
			g.waitUntil(() => !UIMsgbox.HasInstance, 5f, "box kept");
			res.checkResUpdate("startCfg", null, null, null, 0f, 1f);
			g.waitShown("UIMsgbox/m_btnCancel");
			Assert.Contains("发现新版本，是否更新？", g.show());
			g.run("click UIMsgbox/m_btnCancel");
			g.waitUntil(() => !g.shown("UIMsgbox"), 5f, "update box stays");
			File.WriteAllText(cfg, "{\"res\": [{\"key\": \"GUI_PREFAB\", \"path\": \"GUI_PREFAB\", \"version\": 1}, {\"key\": \"NONE\", \"path\": \"NONE\", \"version\": 1}]}");
			res.checkResUpdate("startCfg", null, null, null, 0f, 1f);
			g.waitShown("UIMsgbox/m_btnOK");
			Assert.Contains("更新资源失败，请检查网络连接是否正常", g.show());
			g.run("click UIMsgbox/m_btnOK");
			Assert.True(Engine.quit && res.hasResByKey(WWWResourceMng.K_GUI_PREFAB));
			Engine.quit = false;
		}

		// the game's log goes to a file of the day under the settings folder
		[Fact]
		public void logWrittenToTheDaysFile()
		{
			GameFixture g = m_game;
			g.enterTown();
			Assert.Null(MonoSingleton<WWWResourceMng>.Instance.getRes("NO_SUCH_BUNDLE"));
			string file = d.DebugLog.filePath();
			Assert.StartsWith(Application.persistentDataPath, file);
			using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				Assert.Contains("getRes() not has key: NO_SUCH_BUNDLE", reader.ReadToEnd());
		}
	}
}
