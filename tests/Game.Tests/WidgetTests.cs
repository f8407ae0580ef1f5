using SOLVATOR;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	// issue 14: shared widgets
	[Collection("game")]
	public class WidgetTests
	{
		readonly GameFixture g;
		readonly ITestOutputHelper m_out;
		public WidgetTests(GameFixture game, ITestOutputHelper o) { g = game; m_out = o; UnityEngine.Engine.log = new System.IO.StreamWriter("/tmp/j14/log.txt", true) { AutoFlush = true }; }

		[Fact]
		public void explore()
		{
			g.enterTown();
			g.run("click UITownMain/m_btnHome");
			for (int i = 0; i < 10; i++) Boot.frame();
			System.IO.File.WriteAllText("/tmp/j14/home.txt", g.show());
			g.run("click UITownSystem/Btn_about");
			for (int i = 0; i < 30; i++) Boot.frame();
			System.IO.File.WriteAllText("/tmp/j14/about.txt", g.show());
			g.run("click UITownMain/Btn_store");
			for (int i = 0; i < 10; i++) Boot.frame();
			System.IO.File.WriteAllText("/tmp/j14/store.txt", g.show());
		}
	}
}
