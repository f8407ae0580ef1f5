using System;
using System.IO;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// the account jobs at the login screen (e-mail, passwords, activation codes), the announcement, the server list
	[Collection("game")]
	public class LoginTests
	{
		readonly GameFixture m_game;
		public LoginTests(GameFixture game) { m_game = game; }

		// back to the town as the account that was playing (its password secret1), through the server it played on
		void backToTown(string account)
		{
			GameFixture g = m_game;
			g.toLogin();
			g.run("type UILogin/m_inputAccount " + account);
			g.run("type UILogin/m_inputPassword secret1");
			g.run("click UILogin/Btn_login");
			g.waitShown("UISelectServer");
			g.run("click UISelectServer/Btn_ok");
			g.waitShown("UITownMain");
		}

		// a tab of the account screen filled and sent; the server's answer in the message box, confirmed
		string accountMng(string tab, string input1, string input2, string input3)
		{
			GameFixture g = m_game;
			if (!g.shown("UIAccountMng"))
				g.run("click UILogin/Btn_register");
			g.run("toggle UIAccountMng/" + tab);
			g.run("type UIAccountMng/m_accountMngInput1 " + input1);
			g.run("type UIAccountMng/m_accountMngInput2 " + input2);
			g.run("type UIAccountMng/m_accountMngInput3 " + input3);
			g.run("click UIAccountMng/Btn_ok");
			g.waitShown("UIMsgbox/m_btnOK");
			string said = g.show();
			g.run("click UIMsgbox/m_btnOK");
			return said;
		}

		// register, bind an e-mail, change the password, recover it by the e-mail; each success logs in with it
		[Fact]
		public void accountBindsMailChangesAndRecoversPassword()
		{
			GameFixture g = m_game;
			g.enterTown();
			string back = MonoSingleton<NetMng>.Instance.m_curLoginInfo.account;
			g.toLogin();
			Assert.Contains("注册成功", accountMng("m_toggleRegedit", "mailer9", "secret1", ""));
			g.waitShown("UISelectServer");

			g.toLogin();
			g.run("click UILogin/Btn_register");
			g.run("toggle UIAccountMng/m_toggleBindMail");
			g.run("type UIAccountMng/m_accountMngInput1 mailer9");
			g.run("type UIAccountMng/m_accountMngInput2 secret1");
			g.run("type UIAccountMng/m_accountMngInput3 nomail");
			g.run("click UIAccountMng/Btn_ok");
			Assert.Contains("邮箱格式不正确", g.show());
			Assert.Contains("邮箱绑定成功", accountMng("m_toggleBindMail", "mailer9", "secret1", "m9@mail.com"));
			g.waitShown("UISelectServer");

			g.toLogin();
			Assert.Contains("密码修改成功", accountMng("m_toggleModifyPassword", "mailer9", "secret1", "secret2"));
			g.waitShown("UISelectServer");
			Assert.Equal("secret2", MonoSingleton<NetMng>.Instance.m_curLoginInfo.pwd);

			g.toLogin();
			Assert.Contains("邮箱与账号绑定的不符", accountMng("m_toggleFindPassword", "mailer9", "x9@mail.com", "secret3"));
			Assert.True(g.shown("UIAccountMng"));
			Assert.Contains("密码修改成功", accountMng("m_toggleFindPassword", "mailer9", "m9@mail.com", "secret3"));
			g.waitShown("UISelectServer");
			Assert.Equal("secret3", MonoSingleton<NetMng>.Instance.m_curLoginInfo.pwd);
			backToTown(back);
		}

		// the code fetched through the screen's link goes into its input and activates the account (once)
		[Fact]
		public void activationCodeFetchedAndAccountActivated()
		{
			GameFixture g = m_game;
			g.enterTown();
			string back = MonoSingleton<NetMng>.Instance.m_curLoginInfo.account;
			g.toLogin();
			g.run("type UILogin/m_inputAccount " + back);
			g.run("click UILogin/Btn_active");
			g.waitShown("UIAccountActive");
			g.run("click UIAccountActive/Btn_ok");
			Assert.Contains("激活码不能为空", g.show());

			// the link's text "点击领取" at that screen point (README)
			g.run("click UIAccountActive/m_activeCodeUrl 720 360");
			g.waitShown("UIMsgbox/m_btnOK");
			string box = g.label("UIMsgbox/m_labelContent");
			g.run("click UIMsgbox/m_btnOK");
			Assert.Matches("^[0-9a-f]{8}$", IBaseUI<UIAccountActive>.Instance.m_activeCodeInput.value);
			Assert.Equal("激活码已领取：" + IBaseUI<UIAccountActive>.Instance.m_activeCodeInput.value, box);

			g.run("click UIAccountActive/Btn_ok");
			g.waitShown("UIMsgbox/m_btnOK");
			Assert.Contains("账号激活成功", g.show());
			g.run("click UIMsgbox/m_btnOK");
			g.waitUntil(() => !g.shown("UIAccountActive"), 5f, "activation screen stays");
			Assert.True(g.shown("UILogin"));
			backToTown(back);
		}

		// the announcement from the update host; "don't show again today" is kept in the settings
		[Fact]
		public void announcementShownAndHiddenForToday()
		{
			GameFixture g = m_game;
			g.enterTown();
			if (!g.shown("UIAnnouncement"))
				g.run("click UITownMain/Btn_announcement");
			g.waitUntil(() => g.label("UIAnnouncement/m_labelDesc").Contains("本地测试服已开放"), 10f, "no announcement");
			// it promises nothing the game lacks (the welcome mail carries nothing)
			Assert.DoesNotContain("见邮件", g.label("UIAnnouncement/m_labelDesc"));
			if (!MonoSingleton<Config>.Instance.TodayDontShowAnnouncement)
				g.run("toggle UIAnnouncement/m_toggleTip");
			g.run("click UIAnnouncement/Panel_base/Btn_close");
			Assert.False(g.shown("UIAnnouncement"));
			Assert.True(MonoSingleton<Config>.Instance.TodayDontShowAnnouncement);
			Assert.Contains("\"announcement_day\":" + (int)DateTime.Now.DayOfWeek, File.ReadAllText(Application.persistentDataPath + "/config.jsoncfg"));
		}

		// eight servers, six a page; a server under maintenance is not entered
		[Fact]
		public void serverListPagedAndMaintenanceNotEntered()
		{
			GameFixture g = m_game;
			g.enterTown();
			string back = MonoSingleton<NetMng>.Instance.m_curLoginInfo.account;
			g.toLogin();
			g.run("type UILogin/m_inputAccount " + back);
			g.run("type UILogin/m_inputPassword secret1");
			g.run("click UILogin/Btn_login");
			g.waitShown("UISelectServer");
			ServerList servers = MonoSingleton<LocalMng>.Instance.m_serverInfoList;
			Assert.False(g.shown("UISelectServer/m_pageDownBtn"));
			g.run("click UISelectServer/m_pageUpBtn");
			Assert.Equal(servers.servers[6].serverName, g.label("UISelectServer/Server1/Txt_name"));
			Assert.Equal(servers.servers[7].serverName, g.label("UISelectServer/Server2/Txt_name"));
			Assert.False(g.shown("UISelectServer/Server3"));
			g.run("click UISelectServer/Server2");
			g.run("click UISelectServer/Btn_ok");
			g.run("wait 0.5");
			Assert.True(g.shown("UISelectServer"));
			Assert.False(MonoSingleton<NetMng>.Instance.m_mainTcpSession.IsConnecting);
			g.run("click UISelectServer/m_pageDownBtn");
			Assert.Equal(servers.servers[0].serverName, g.label("UISelectServer/Server1/Txt_name"));
			backToTown(back);
		}
	}
}
