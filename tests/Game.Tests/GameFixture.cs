using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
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

		public GameFixture()
		{
			string res = Path.GetFullPath(Path.Combine(sourceDir(), "..", "..", "res"));
			int port = m_server.Start(0, Path.Combine(res, "update", "TABLE"));
			Boot.fast = true;
			Boot.start(res, port, m_persistent);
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

		// Runs frames until the condition holds (checked every few frames); fails after timeout seconds.
		public void waitUntil(Func<bool> done, float timeout, string failure)
		{
			Stopwatch wall = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(wall.Elapsed.TotalSeconds < timeout, failure + "\n" + show());
				for (int i = 0; i < 5; i++) Boot.frame();
			}
		}

		// Back to the login screen as a logout does (SceneMng.returnLoginScene), unless it is shown already.
		public void toLogin()
		{
			if (!shown("UILogin")) SOLVATOR.MonoSingleton<SOLVATOR.SceneMng>.Instance.returnLoginScene();
			waitShown("UILogin");
		}

		// The town, as a returning player reaches it: the account logs in (registered, with its role, the first time).
		public void enterTown(string account = "tester1")
		{
			if (shown("UITownMain") && SOLVATOR.MonoSingleton<SOLVATOR.LocalMng>.Instance.m_roleInfo?.account == account) return;
			toLogin();
			run("type UILogin/m_inputAccount " + account);
			run("type UILogin/m_inputPassword secret1");
			run("click UILogin/Btn_login");
			waitUntil(() => shown("UISelectServer") || shown("UIFloatMng") || shown("UIMsgbox/m_btnOK"), 20f, "login: no answer");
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
			waitUntil(() =>
			{
				if (shown("UITownMain")) return true;
				if (shown("UISelectRole"))
				{
					run("toggle UISelectRole/Voc_warrior");
					run("type UISelectRole/m_inputName " + account);
					run("click UISelectRole/Btn_ok");
				}
				foreach (string button in new[] { "UIMsgbox/m_btnOK", "UIStorySimple/Btn_next", "UIStory/m_nextBtn", "UIRightTop/Btn_home" })
					if (shown(button)) { run("click " + button); break; }
				return false;
			}, 120f, "town not reached");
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
