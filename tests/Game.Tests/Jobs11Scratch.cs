using System.IO;
using GameNet.Protocol;
using SOLVATOR;
using Xunit;
namespace Game.Tests
{
	// jobs11's exploration (removed before the end): commands from /tmp/j11/live
	[Collection("game")]
	public class Jobs11Scratch
	{
		readonly GameFixture g;
		public Jobs11Scratch(GameFixture game) { g = game; }
		[Fact]
		public void scratch()
		{
			if (!File.Exists("/tmp/j11/live")) return;
			g.enterTown();
			using (StreamReader r = new StreamReader("/tmp/j11/tfifo"))
			{
				string line;
				while ((line = r.ReadLine()) != null && line != "end")
				{
					string o = "> " + line + "\n";
					try
					{
						if (line == "show") o += g.show();
						else if (line.StartsWith("unlock"))
						{
							RoleInfo ri = MonoSingleton<LocalMng>.Instance.m_roleInfo;
							ri.guideStep = 312; ri.level = 40;
							MonoSingleton<LocalMng>.Instance.sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
						}
						else o += Boot.runCommand(line);
					}
					catch (System.Exception e) { o += e + "\n"; }
					File.AppendAllText("/tmp/j11/tout", o + "@@done\n");
				}
			}
		}
	}
}
