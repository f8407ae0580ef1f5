using System.IO;
using SOLVATOR;
using Xunit;
namespace Game.Tests
{
	// jobs12's exploration (removed before the end): commands from /tmp/j12/fifo
	[Collection("game")]
	public class Jobs12Scratch
	{
		readonly GameFixture g;
		public Jobs12Scratch(GameFixture game) { g = game; }
		[Fact]
		public void scratch()
		{
			if (!File.Exists("/tmp/j12/live")) return;
			g.enterTown();
			using (StreamReader r = new StreamReader("/tmp/j12/fifo"))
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
							ri.guideStep = 312; ri.level = int.Parse(line.Substring(7));
							MonoSingleton<LocalMng>.Instance.sendMsg(new GameNet.Protocol.CMessage(CmdEnum.lRoleInfoUpdate));
						}
						else if (line.StartsWith("frames")) { for (int i = int.Parse(line.Substring(7)); i > 0; i--) Boot.frame(); }
						else o += Boot.runCommand(line);
					}
					catch (System.Exception e) { o += e + "\n"; }
					File.AppendAllText("/tmp/j12/out", o + "@@done\n");
				}
			}
		}
	}
}
