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
			if (System.Environment.GetEnvironmentVariable("J12_LIVE") != "1") return;
			g.enterTown("jobs12s");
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
							g.m_server.grow("jobs12s", int.Parse(line.Substring(7)));
						}
						else if (line.StartsWith("field "))
						{
							string[] a = line.Split(' ');
							System.Type t = typeof(LocalMng).Assembly.GetType("SOLVATOR." + a[1]);
							object inst = t.BaseType.GetProperty("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy).GetValue(null);
							for (System.Type bt = t; bt != null; bt = bt.BaseType)
							{
								var f = bt.GetField(a[2], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
								if (f != null) { object v = f.GetValue(inst); o += a[2] + " = " + (v is System.Collections.IEnumerable e && !(v is string) ? string.Join(",", System.Linq.Enumerable.Cast<object>(e)) : v) + "\n"; break; }
							}
						}
						else if (line.StartsWith("login ")) g.enterTown(line.Substring(6));
						else if (line == "loseLand") MonoSingleton<LocalMng>.Instance.loseLandWar();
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
