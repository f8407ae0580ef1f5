using Xunit;
namespace Game.Tests
{
	[Collection("game")]
	public class HarnessProbe
	{
		readonly GameFixture g;
		public HarnessProbe(GameFixture game) { g = game; }
		[Fact]
		public void probe()
		{
			var w = new System.Text.StringBuilder();
			g.enterTown();
			g.run("click UITownMain/m_imgMap");
			g.run("wait 0.5");
			w.Append("== town+map\n" + g.show());
			var sw = System.Diagnostics.Stopwatch.StartNew();
			g.toLogin();
			w.Append("== login " + sw.ElapsedMilliseconds + "\n" + g.show());
			g.run("click UILogin/Btn_login");
			g.run("wait 1");
			w.Append("== clicked\n" + g.show());
			sw.Restart();
			g.enterTown();
			w.Append("== town " + sw.ElapsedMilliseconds + "\n" + g.show());
			System.IO.File.WriteAllText("/tmp/harness_probe.txt", w.ToString());
		}
	}
}
