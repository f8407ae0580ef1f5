using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	[Collection("game")]
	public class LhmyScratchTests
	{
		readonly GameFixture g;
		public LhmyScratchTests(GameFixture game) { g = game; }

		[Fact]
		public void scratchLhmy()
		{
			g.enterTownGrown("dungeon1", 40);
			g.run("click UITownMain/m_imgLhmy");
			g.waitShown("UITownLhmy/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownLhmy/Btn_onOpenTop");
			g.run("wait 1");
			System.IO.File.WriteAllText("/tmp/lhmy12/l1.txt", g.show());
			g.run("click UITownLhmy/Btn_onCloseTop");
			g.run("click UITownLhmy/Btn_onOpenStore");
			g.run("wait 1");
			System.IO.File.WriteAllText("/tmp/lhmy12/l2.txt", g.show());
			g.run("click UITownLhmy/Btn_onClickRefreshByMoney");
			g.run("wait 1");
			System.IO.File.WriteAllText("/tmp/lhmy12/l3.txt", g.show());
		}
	}
}
