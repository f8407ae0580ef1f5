using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using SOLVATOR;
using SOLVATOR.Server;
using Xunit;

// the engine stand-in is global: one game a test process, tests one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// The game as the host runs it: the server stand-in in-process on a free port with res/'s tables, the game booted by
	// Boot.start on a fresh persistent folder, frames run as fast as they go, input through the host's commands.
	public class GameFixture : IDisposable
	{
		public readonly GameServer m_server = new GameServer();
		readonly string m_persistent = Path.Combine(Path.GetTempPath(), "solvator-test-" + Guid.NewGuid().ToString("N"));
		readonly string m_tables;
		// the screens that stay up under the login screen and the town (HUD, floating texts): any other one is left open
		static readonly string[] s_base = { "UILogin", "UITownMain", "UIGlobal", "UIJoystick", "UIFloatMng" };
		static readonly FieldInfo s_loading = typeof(SceneMng).GetField("m_curLoadingSceneID", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly FieldInfo s_exceptions = typeof(d.SGTDebug).GetField("m_listExceptionMsg", BindingFlags.Instance | BindingFlags.NonPublic);

		public GameFixture()
		{
			string res = Path.GetFullPath(Path.Combine(sourceDir(), "..", "..", "res"));
			m_tables = Path.Combine(res, "update", "TABLE");
			int port = m_server.Start(0, m_tables);
			Boot.fast = true;
			Boot.start(res, port, m_persistent);
			waitShown("UILogin", 60f);
		}

		static string sourceDir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

		// A host command (show, click, type, toggle, wait); one the host refuses fails the test.
		public string run(string command)
		{
			string said = Boot.runCommand(command);
			Assert.False(said.StartsWith("not shown") || said.StartsWith("no input") || said.StartsWith("error") || said.StartsWith("unknown"), command + ": " + said + show());
			return said;
		}

		// What `show` lists: the screens shown with their labels, inputs, toggles and buttons by path.
		public string show() => "\n" + Boot.runCommand("show");

		// A screen, or an object on one, by path (as `show` lists it).
		public bool shown(string path)
		{
			string all = show();
			return all.Contains(" " + path + "\n") || all.Contains(" " + path + " = ") || all.Contains(" " + path + ": ");
		}

		// The text of the label at the path, as `show` lists it ("" if none).
		public string label(string path)
		{
			string key = "\n  label  " + path + ": ", all = show();
			int at = all.IndexOf(key);
			return at < 0 ? "" : all.Substring(at + key.Length, all.IndexOf('\n', at + key.Length) - at - key.Length);
		}

		// Runs frames until the screen (or the object on it) is shown; fails after timeout seconds.
		public void waitShown(string path, float timeout = 20f) => waitUntil(() => shown(path), timeout, path + " not shown");

		// Runs frames until the condition holds (checked every few frames); fails after timeout seconds, or once the game
		// logged an exception (its own record, SGTDebug) and the screens stayed as they were for 3 seconds after it. The
		// seconds count on both clocks, the machine's and the game's (frames run), so that a slower machine waits longer.
		public void waitUntil(Func<bool> done, float timeout, string failure)
		{
			Stopwatch wall = Stopwatch.StartNew(), still = Stopwatch.StartNew();
			int frame = 0, stillFrame = 0;
			Func<Stopwatch, int, float, bool> past = (clock, from, secs) => clock.Elapsed.TotalSeconds > secs && (frame - from) * UnityEngine.Engine.frameStep > secs;
			List<string> logged = (List<string>)s_exceptions.GetValue(d.SGTDebug.Instance);
			string last = logged.Count > 0 ? logged[logged.Count - 1] : null, screens = show(), thrown = null;
			while (!done())
			{
				if (logged.Count > 0 && logged[logged.Count - 1] != last) { last = thrown = logged[logged.Count - 1]; still.Restart(); stillFrame = frame; }
				string now = show();
				if (now != screens) { screens = now; still.Restart(); stillFrame = frame; }
				bool stuck = thrown != null && past(still, stillFrame, 3);
				Assert.False(stuck || past(wall, 0, timeout), failure + (thrown == null ? "" : "\nafter the exception " + thrown) + "\n" + screens);
				frames(5);
				frame += 5;
			}
		}

		// A round trip on the game's connection (the mail list asked for and handled): what the client sent before it is
		// answered and the answers handled, however long the machine takes.
		public void sync()
		{
			LocalMng local = MonoSingleton<LocalMng>.Instance;
			object before = local.m_mailList;
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GetMailList);
			waitUntil(() => local.m_mailList != before, 20f, "no answer on the connection");
		}

		static void frames(int n) { for (int i = 0; i < n; i++) Boot.frame(); }

		bool loading => (int)s_loading.GetValue(MonoSingleton<SceneMng>.Instance) != 0;

		// Closes the screens left open over the base ones as their close buttons do (hide); true if there was one.
		bool closeOthers()
		{
			bool any = false;
			foreach (IBaseUIAction ui in MonoSingleton<Main>.Instance.m_uiRoot.GetComponentsInChildren<IBaseUIAction>())
				if (ui.transform.parent == MonoSingleton<Main>.Instance.m_uiRoot.transform && ui.isShow() && Array.IndexOf(s_base, ui.name) < 0) { ui.hide(); any = true; }
			return any;
		}

		// A test that stopped the server leaves it stopped: started again on its port.
		void serverUp()
		{
			try { new TcpClient("127.0.0.1", m_server.Port).Dispose(); }
			catch (SocketException) { m_server.Start(m_server.Port, m_tables); }
		}

		// Back to the login screen as a logout does (SceneMng.returnLoginScene) from whatever a test left (a fight, screens
		// or a box open, a session dropped, a scene loading: its load finished first), unless only the login screen is up.
		public void toLogin()
		{
			serverUp();
			Stopwatch wall = Stopwatch.StartNew();
			for (int n = 0; loading && (wall.Elapsed.TotalSeconds < 10 || n < 300); n += 5) frames(5);
			// a load that died on an exception never ends: dropped, so that the logout's load runs
			if (loading) s_loading.SetValue(MonoSingleton<SceneMng>.Instance, 0);
			if (!MonoSingleton<SceneMng>.Instance.isLoginScene || !shown("UILogin") || closeOthers()) MonoSingleton<SceneMng>.Instance.returnLoginScene();
			waitUntil(() => !loading && shown("UILogin"), 20f, "UILogin not shown");
			frames(6);
			closeOthers();
		}

		// The town, as a returning player reaches it: the account logs in (registered, with its role, the first time).
		// Already there: the screens left open are closed, unless the session is gone.
		public void enterTown(string account = "tester1")
		{
			serverUp();
			if (!loading && shown("UITownMain") && MonoSingleton<LocalMng>.Instance.m_roleInfo?.account == account && MonoSingleton<NetMng>.Instance.m_mainTcpSession.IsConnected && UnityEngine.Time.timeScale == 1f)
			{
				closeOthers();
				frames(6);
				if (!closeOthers() && shown("UITownMain")) return;
			}
			toLogin();
			run("type UILogin/m_inputAccount " + account);
			run("type UILogin/m_inputPassword secret1");
			run("click UILogin/Btn_login");
			waitUntil(() => shown("UISelectServer") || shown("UIMsgbox/m_btnOK"), 20f, "login: no answer");
			if (!shown("UISelectServer"))
			{
				if (shown("UIMsgbox/m_btnOK")) run("click UIMsgbox/m_btnOK");
				run("click UILogin/Btn_register");
				run("type UIAccountMng/m_accountMngInput1 " + account);
				run("type UIAccountMng/m_accountMngInput2 secret1");
				run("click UIAccountMng/Btn_ok");
				waitShown("UIMsgbox/m_btnOK");
				run("click UIMsgbox/m_btnOK");
				waitShown("UISelectServer");
			}
			run("click UISelectServer/Server1");
			run("click UISelectServer/Btn_ok");
			string boxes = "";
			waitUntil(() =>
			{
				if (shown("UITownMain")) return true;
				// a box answered on the way led back to the login screen: no town this time
				Assert.False(boxes != "" && !loading && MonoSingleton<SceneMng>.Instance.isLoginScene && shown("UILogin"), "town not reached, back at login after the boxes" + boxes + show());
				if (shown("UISelectRole"))
				{
					run("toggle UISelectRole/Voc_warrior");
					run("type UISelectRole/m_inputName " + account);
					run("click UISelectRole/Btn_ok");
				}
				foreach (string button in new[] { "UIMsgbox/m_btnOK", "UIStorySimple/Btn_next", "UIStory/m_nextBtn", "UIRightTop/Btn_home" })
					if (shown(button))
					{
						if (button == "UIMsgbox/m_btnOK") boxes += " \"" + label("UIMsgbox/m_labelContent") + "\"";
						run("click " + button);
						break;
					}
				return false;
			}, 120f, "town not reached");
		}

		// The town as the account's role grown to the level with every town feature open (the server's grow).
		public void enterTownGrown(string account, int level)
		{
			enterTown(account);
			m_server.grow(account, level);
			waitUntil(() => SOLVATOR.MonoSingleton<SOLVATOR.LocalMng>.Instance.m_roleInfo.level == level, 5f, "not grown");
		}

		// From a fight back to the town as a player leaves it (home, then OK: counted as lost; a fight already won: its OK and
		// its flip cards).
		public void leaveFight()
		{
			bool asked = false;
			waitUntil(() =>
			{
				if (shown("UITownMain")) return true;
				// a win may come while the box asks
				if (shown("UIWin/m_btnOK")) run("click UIWin/m_btnOK");
				else if (shown("UISFightWin/m_btnOK")) run("click UISFightWin/m_btnOK");
				// three stars: the flip cards, one turned when their time is up
				else if (shown("UILottery/m_btnOK")) run("click UILottery/m_btnOK");
				else if (shown("UIMsgbox/m_btnOK")) run("click UIMsgbox/m_btnOK");
				else if (!asked && shown("UIRightTop/Btn_home") && !shown("UILottery")) { run("click UIRightTop/Btn_home"); asked = true; }
				return false;
			}, 20f, "no way out of the fight");
		}

		public void Dispose()
		{
			m_server.Stop();
			try { Directory.Delete(m_persistent, true); } catch (IOException) { }
		}
	}

	[CollectionDefinition("game")]
	public class GameCollection : ICollectionFixture<GameFixture> { }
}
