using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// issue 14 J39: the town guide leads a new role step by step: story, pointer on the town button, the screen opened
	[Collection("game")]
	public class GuideTests
	{
		readonly GameFixture g;
		public GuideTests(GameFixture game) { g = game; }

		[Fact]
		public void newRoleIsLedFromTheStoryToTheEquipScreen()
		{
			g.enterTown("guide1");
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			// the day's announcement comes first the first time
			g.waitUntil(() =>
			{
				if (g.shown("UIAnnouncement/Panel_base/Btn_close")) g.run("click UIAnnouncement/Panel_base/Btn_close");
				return g.shown("UIStory/m_nextBtn");
			}, 5, "no guide story");
			g.waitUntil(() =>
			{
				if (g.shown("UIStory/m_nextBtn")) g.run("click UIStory/m_nextBtn");
				return role.guideStep == (int)GuideStep.eEquipStory;
			}, 15, "story step not done");
			g.waitUntil(() => g.label("UIGuideTip/m_content") == "点击装备", 5, "no pointer");
			g.run("click UITownMain/m_imgEquip");
			g.waitShown("UITownPlayer", 5);
			g.waitUntil(() => role.guideStep == (int)GuideStep.eEquip, 5, "equip step not done");
			Assert.False(g.shown("UIGuideTip/m_content"));
			IBaseUI<UITownPlayer>.simpleHide();
		}
	}
}
