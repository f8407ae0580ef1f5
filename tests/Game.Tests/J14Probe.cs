using SOLVATOR;
using Xunit;
namespace Game.Tests
{
	[Collection("game")]
	public class J14Probe
	{
		readonly GameFixture g;
		public J14Probe(GameFixture game) { g = game; }
		[Fact]
		public void probe()
		{
			g.enterTown();
			string a = g.show();
			g.run("wait 3");
			System.IO.File.WriteAllText("/tmp/j14/probe.txt", a + "\n-----\n" + g.show() + "\nloading " + IBaseUI<UILoading>.isSimpleShow());
		}
	}
}
