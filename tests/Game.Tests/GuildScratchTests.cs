using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	[Collection("game")]
	public class GuildScratchTests
	{
		readonly GameFixture g;
		public GuildScratchTests(GameFixture game) { g = game; }
		void dump(string n) { System.IO.File.WriteAllText("/tmp/guild12/" + n + ".txt", "server guilds " + ((System.Collections.IList)typeof(SOLVATOR.Server.GameServer).GetField("m_guilds", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(g.m_server)).Count + " guild " + MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo?.guildID + " tab " + IBaseUI<UITownGuild>.Instance.m_curTab + "\nexc " + string.Join("\n---\n", (System.Collections.Generic.List<string>)typeof(d.SGTDebug).GetField("m_listExceptionMsg", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(d.SGTDebug.Instance)) + g.show()); }

		[Fact]
		public void scratchGuild()
		{
			g.enterTownGrown("gscratch1", 30);
			g.m_server.grow("gscratch1", 30, 1000);
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.m_roleInfo.vipMoney == 1000, 5f, "no diamonds");
			g.run("click UITownMain/m_imgGuild");
			g.run("wait 1");
			dump("1list");
			g.run("click UITownGuild/m_groupGuildList/m_groupGuildBtnCreate");
			g.run("type UITownGuild/m_groupGuildCreate/m_groupGuildCreateInput Beta12");
			dump("1b");
			MonoSingleton<LocalMng>.Instance.regeditListener(m => System.IO.File.AppendAllText("/tmp/guild12/msgs.txt", m.m_protoBody.cmd + " gm=" + MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo?.guildID + (m.m_protoBody.cmd == CmdEnum.lGuildUpdate ? System.Environment.StackTrace : "") + "\n"));
			g.run("click UITownGuild/m_groupGuildCreate/Btn_ok");
			dump("1c");
			var log = new System.Collections.Generic.List<string>();
			int n = 0;
			try { g.waitUntil(() => { var L = MonoSingleton<LocalMng>.Instance; string st = "gm=" + L.m_roleInfo.guildMemberInfo?.guildID + " sg=" + L.m_selfGuildInfo?.guildID + " tab=" + IBaseUI<UITownGuild>.Instance.m_curTab; if (log.Count == 0 || log[log.Count - 1] != st) log.Add(st); return ++n > 60; }, 3f, "x"); } catch (System.Exception) { }
			System.IO.File.WriteAllLines("/tmp/guild12/states.txt", log);
			dump("2info");
			g.run("click UITownGuild/m_groupGuild/m_groupGuildInfo/Btn_msg");
			dump("3msg");
			g.run("click UITownGuild/m_groupGuildMsg/Btn_close");
			g.run("click UITownGuild/m_groupGuild/m_toggleMission");
			g.run("wait 1");
			dump("4mission");
			g.run("click UITownGuild/m_groupGuild/m_toggleShop");
			g.run("wait 1");
			dump("5shop");
			g.run("click UITownGuild/m_groupGuild/m_toggleBoss");
			g.run("wait 1");
			dump("6boss");
			g.run("click UITownGuild/m_groupGuild/m_groupGuildBoss/Btn_reward");
			g.run("wait 1");
			dump("7reward");
		}
	}
}
