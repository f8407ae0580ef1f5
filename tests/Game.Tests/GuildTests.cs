using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// issue 12 T43-T44 (J34): a guild created for the script's diamonds (too few: the way to buy them), then it is mine
	[Collection("game")]
	public class GuildTests
	{
		readonly GameFixture g;
		public GuildTests(GameFixture game) { g = game; }

		[Fact]
		public void guildCreatedForDiamonds()
		{
			g.enterTownGrown("guildman1", 30);
			if (MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo?.guildID > 0) return;
			g.run("click UITownMain/m_imgGuild");
			g.waitShown("UITownGuild/m_groupGuildCreateInput");
			g.run("click UITownGuild/Btn_onGuildCreate");
			g.run("type UITownGuild/m_groupGuildCreateInput Alpha12");
			g.run("click UITownGuild/Btn_onGuildCreateOK");
			g.waitShown("UIMsgbox/m_btnCancel");
			Assert.Equal("[00ffff]钻石[-]不足，是否前往购买？", g.label("UIMsgbox/m_labelContent"));
			g.run("click UIMsgbox/m_btnCancel");

			g.m_server.grow("guildman1", 30, 1000);
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.m_roleInfo.vipMoney == 1000, 5f, "no diamonds");
			g.run("click UITownGuild/Btn_onGuildCreateOK");
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo?.guildID > 0, 5f, "no guild");
			g.waitUntil(() => g.show().Contains("Alpha12"), 5f, "guild not shown");
			g.run("click UITownGuild/Panel_base/Btn_close");
		}
	}
}
