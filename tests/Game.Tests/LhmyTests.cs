using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// issue 12 T55, T57: the Lhmy floors: resets wait for VIP1; the first floor inspected and started
	[Collection("game")]
	public class LhmyTests
	{
		readonly GameFixture g;
		public LhmyTests(GameFixture game) { g = game; }

		[Fact]
		public void firstFloorStarts()
		{
			g.enterTownGrown("dungeon1", 40);
			g.run("click UITownMain/m_imgLhmy");
			g.waitShown("UITownLhmy/m_imgSectionBg1/ItemMap(Clone)");
			Assert.Equal("[dd66ff]梦魇 第一章[-]", g.label("UITownLhmy/m_labelSectionName"));
			Assert.Equal("达到[ff0000]VIP1[-], 可以开启重置", g.label("UITownLhmy/m_labelResetCount"));
			g.run("click UITownLhmy/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownLhmy/Btn_onClickStart");
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == 30101 && g.shown("UISkill"), 20f, "Lhmy floor not entered");
			g.leaveFight();
		}
	}
}
