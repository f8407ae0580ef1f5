using SOLVATOR;
using Xunit;
namespace Game.Tests
{
	[Collection("game")]
	public class Jobs13Scratch
	{
		readonly GameFixture m_game;
		public Jobs13Scratch(GameFixture game) { m_game = game; }
		[Fact]
		public void scratch()
		{
			GameFixture g = m_game;
			g.enterTown();
			g.run("click UITownMain/m_imgMap");
			g.waitShown("UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownMap/m_mapInfoPanel/Btn_start");
			g.waitUntil(() => MonoSingleton<SceneCamera>.Instance.CtrlUnit != null && g.shown("UISkill"), 20f, "fight not started");
			Unit hero = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			g.run("toggle UISkill/m_autoAttack");
			g.run("wait 1");
			string s = "";
			DamageMng.OnUnitDamageResultFun seen = (d, r) => { s += "\nresult " + d.GetType().Name + " src " + (d.m_srcUnit == hero) + " " + r.resultType + " " + r.hpChange; };
			MonoSingleton<DamageMng>.Instance.regeditDamageResultFun(seen);
			g.run("click UISkill/m_btnSkill2");
			for (int i = 0; i < 16; i++)
			{
				s += "\n" + i + " motion " + hero.getCurMotionHash() + " sp1 " + MotionHash.SP1 + " last " + hero.getLaseUseSkill() + " proc " + hero.getCurMotionProcess();
				Boot.frame();
			}
			MonoSingleton<DamageMng>.Instance.removeDamageResultFun(seen);
			s += "\nbase " + (hero.getSkill(SkillIndex.SP1).m_skillBase == null ? "null" : hero.getSkill(SkillIndex.SP1).m_skillBase.id.ToString()) + " ids " + (hero.m_playerData.skillIDs == null ? "null" : string.Join(",", hero.m_playerData.skillIDs)) + " combo " + UICombo.isSimpleShow() + " " + g.show();
			Assert.Fail(s);
		}
	}
}
