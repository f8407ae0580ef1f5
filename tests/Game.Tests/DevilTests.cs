using SOLVATOR;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	[Collection("game")]
	public class DevilTests
	{
		readonly GameFixture g;
		readonly ITestOutputHelper o;
		public DevilTests(GameFixture game, ITestOutputHelper output) { g = game; o = output; }

		[Fact]
		public void explore()
		{
			g.enterTownGrown("devil1", 10);
			g.run("click UITownMain/m_imgDevil");
			g.waitShown("UITownDevil");
			for (int i = 0; i < 10; i++) Boot.frame();
			System.IO.File.WriteAllText("/tmp/devil12/show1.txt", g.show());
		}
	}
}
