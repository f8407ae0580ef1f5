using SOLVATOR;
using Xunit;
namespace Game.Tests
{
	[Collection("game")]
	public class HarnessProbe
	{
		readonly GameFixture g;
		public HarnessProbe(GameFixture game) { g = game; }
		System.Text.StringBuilder w = new System.Text.StringBuilder();
		System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
		void step(string name, System.Action a) { sw.Restart(); try { a(); w.Append("OK " + name + " " + sw.ElapsedMilliseconds + "ms\n"); } catch (System.Exception e) { w.Append("FAIL " + name + " " + e.Message + "\n"); } }
		void startMap()
		{
			g.enterTown();
			g.run("click UITownMain/m_imgMap");
			g.waitShown("UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownMap/m_imgSectionBg1/ItemMap(Clone)");
			g.run("click UITownMap/m_mapInfoPanel/Btn_start");
		}
		[Fact]
		public void probe()
		{
			step("mid-load to login", () => { startMap(); for (int i = 0; i < 3; i++) UnityEngine.Engine.RunFrame(); g.toLogin(); });
			step("mid-load to town", () => { startMap(); for (int i = 0; i < 3; i++) UnityEngine.Engine.RunFrame(); g.enterTown(); });
			step("fight to town", () => { startMap(); g.waitShown("UISkill"); g.run("wait 1"); g.enterTown(); });
for (int k = 0; k < 6; k++) { step("fight home box to town", () => { startMap(); g.waitShown("UIRightTop/Btn_home"); g.run("click UIRightTop/Btn_home"); g.waitShown("UIMsgbox/m_btnOK"); g.enterTown(); }); g.run("wait 0.1"); }
			step("screens open to town", () => { g.enterTown(); g.run("click UITownMain/m_imgMap"); g.run("click UITownMain/Btn_bag"); g.run("wait 0.5"); g.enterTown(); Assert.DoesNotContain("UITownMap", g.show()); });
			step("paused to town", () => { g.enterTown(); UnityEngine.Time.timeScale = 0f; g.enterTown(); });
			step("box to login", () => { g.enterTown(); g.toLogin(); UIMsgbox.option.reset(); UIMsgbox.option.strContent = "x"; IBaseUI<UIMsgbox>.simpleShow(); g.toLogin(); Assert.DoesNotContain("UIMsgbox", g.show()); });
			step("dropped to town", () => { g.enterTown(); g.m_server.dropConnections(); g.enterTown(); });
			step("server stopped to town", () => { g.enterTown(); g.m_server.Stop(); g.run("wait 2"); g.enterTown(); });
			step("login in flight to town", () => { g.toLogin(); g.run("click UILogin/Btn_login"); g.enterTown("other9"); });
			step("other account to town", () => { g.enterTown(); });
			System.IO.File.WriteAllText("/tmp/harness_probe.txt", w.ToString() + g.show());
		}
	}
}
