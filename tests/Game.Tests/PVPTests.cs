using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// issue 12 T67, J22: the war temple's two arena ladders: opponent cards, a card tapped starts the arena fight
	[Collection("game")]
	public class PVPTests
	{
		readonly GameFixture g;
		public PVPTests(GameFixture game) { g = game; }

		[Theory]
		[InlineData(1, 201)]
		[InlineData(2, 202)]
		public void opponentCardStartsTheArenaFight(int mode, int sceneID)
		{
			g.enterTownGrown("pvpman1", 20);
			g.run("click UITownMain/m_imgPVP");
			g.waitShown("UITownPVP/m_groupModePanel/m_btnMode" + mode);
			g.run("click UITownPVP/m_groupModePanel/m_btnMode" + mode);
			string card = "UITownPVP/m_groupFightPanel/PvpTargets1";
			g.waitUntil(() => g.label(card + "/labelName") != "", 5f, "no opponent");
			Assert.StartsWith("排名: ", g.label(card + "/labelRank"));
			Assert.StartsWith("战斗力: ", g.label(card + "/labelPower"));
			g.run("click " + card);
			g.waitUntil(() => MonoSingleton<SceneMng>.Instance.m_curSceneID == sceneID && g.shown("UIRightTop/Btn_home"), 20f, "arena not entered");
			g.leaveFight();
		}
	}
}
