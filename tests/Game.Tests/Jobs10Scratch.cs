using System.IO;
using Xunit;
using SOLVATOR;
namespace Game.Tests
{
	[Collection("game")]
	public class Jobs10Scratch
	{
		readonly GameFixture g;
		public Jobs10Scratch(GameFixture game) { g = game; }
		static readonly string[] keep = { "UITownMain", "UIGlobal", "UIJoystick", "UILoading", "UIFloatMng" };
		public static void closeAll()
		{
			foreach (IBaseUIAction ui in MonoSingleton<Main>.Instance.m_uiRoot.GetComponentsInChildren<IBaseUIAction>())
				if (System.Array.IndexOf(keep, ui.name) < 0) ui.hide();
		}
		[Fact]
		public void scratch()
		{
			var log = new StringWriter();
			var old = System.Console.Out;
			System.Console.SetOut(log);
			var sb = new System.Text.StringBuilder();
			try {
			g.enterTown();
			if (File.Exists("/tmp/j10/pre.txt")) foreach (string line in File.ReadAllLines("/tmp/j10/pre.txt")) Boot.runCommand(line);
			foreach (string line in File.ReadAllLines("/tmp/j10/cmds.txt"))
			{
				sb.Append("> " + line + "\n");
				if (line == "show") sb.Append(g.show());
				else if (line == "close") closeAll();
				else if (line == "log") { sb.Append(log.ToString()); log.GetStringBuilder().Clear(); }
				else sb.Append(Boot.runCommand(line));
				File.WriteAllText("/tmp/j10/out.txt", sb.ToString());
			}
			} finally { System.Console.SetOut(old); File.WriteAllText("/tmp/j10/log.txt", log.ToString()); }
		}
	}
}
