using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// from Main to the town through the game's own screens and the server stand-in
	[Collection("game")]
	public class StartChainTests
	{
		readonly GameFixture m_game;
		public StartChainTests(GameFixture game) { m_game = game; }

		[Fact]
		public void newPlayerRegistersPicksServerCreatesRoleAndEntersTown()
		{
			GameFixture g = m_game;
			g.toLogin();
			// the last account is preselected (login history): emptied here
			g.run("type UILogin/m_inputAccount");
			g.run("type UILogin/m_inputPassword");
			g.run("click UILogin/Btn_login");
			Assert.Contains("账号或密码长度不能小于6位", g.show());

			g.run("click UILogin/Btn_register");
			g.run("type UIAccountMng/m_accountMngInput1 player1");
			g.run("type UIAccountMng/m_accountMngInput2 secret1");
			g.run("click UIAccountMng/Btn_ok");
			g.waitShown("UIMsgbox/m_btnOK");
			g.run("click UIMsgbox/m_btnOK");
			g.waitShown("UISelectServer");
			ServerList servers = MonoSingleton<LocalMng>.Instance.m_serverInfoList;
			Assert.NotEmpty(servers.servers);
			for (int i = 0; i < servers.servers.Count && i < 6; i++)
				Assert.Equal(servers.servers[i].serverName, g.label("UISelectServer/Server" + (i + 1) + "/Txt_name"));

			g.run("click UISelectServer/Server1");
			g.run("click UISelectServer/Btn_ok");
			g.waitShown("UISelectRole");
			g.run("toggle UISelectRole/Voc_magician");
			// the name keeps digits, letters, '_' and CJK; one holding a filtered word is refused
			g.run("type UISelectRole/m_inputName Bad<Name>");
			Assert.Contains("UISelectRole/m_inputName = BadName\n", g.show());
			g.run("type UISelectRole/m_inputName admin1");
			g.run("click UISelectRole/Btn_ok");
			Assert.Contains("无效名称", g.show());
			g.run("type UISelectRole/m_inputName Hero1");
			g.run("click UISelectRole/Btn_ok");

			// the opening story and its first fight, skipped to the town as a player would
			g.waitUntil(() =>
			{
				if (g.shown("UITownMain")) return true;
				foreach (string button in new[] { "UIMsgbox/m_btnOK", "UIStorySimple/Btn_next", "UIStory/m_nextBtn", "UIRightTop/Btn_home" })
					if (g.shown(button)) { g.run("click " + button); break; }
				return false;
			}, 120f, "town not reached");

			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			Assert.Equal("Hero1", role.name);
			Assert.Equal("Lv." + role.level, g.label("UITownMain/m_labelLv"));
			Assert.Equal(role.money.ToString(), g.label("UITownMain/m_labelMoney"));
			Assert.Equal(role.vipMoney.ToString(), g.label("UITownMain/m_labelVipMoney"));
		}
	}
}
