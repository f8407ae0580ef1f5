using GameNet.Protocol;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// issue 9: the session to the game server (heartbeat, reconnect, disconnect box) and the server's notices
	[Collection("game")]
	public class SessionTests
	{
		readonly GameFixture m_game;
		public SessionTests(GameFixture game) { m_game = game; }

		// J11, J12: the heartbeat keeps the connection; dropped by the server, the session reconnects and logs in again by itself
		[Fact]
		public void droppedSessionReconnectsAndLogsInAgain()
		{
			GameFixture g = m_game;
			g.enterTown();
			TCPSession session = MonoSingleton<NetMng>.Instance.m_mainTcpSession;
			int before = session.SocketHashCode;
			g.m_server.dropConnections();
			g.waitUntil(() => session.SocketHashCode != before && session.IsConnected, 20f, "no reconnect");
			g.run("wait 1");
			// the server knows the role on the new connection: a request is answered
			bool answered = false;
			TcpDelegate listener = msg => answered |= msg.m_protoBody.cmd == CmdEnum.GetMailList;
			MonoSingleton<NetMng>.Instance.regeditListener(listener);
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GetMailList);
			g.waitUntil(() => answered, 10f, "no answer after reconnect");
			MonoSingleton<NetMng>.Instance.releaseListener(listener);
			Assert.True(g.shown("UITownMain"));
		}

		// J14: each notice kind shown its way; a kick (the role taken from elsewhere) closes the session with a box back to login
		[Fact]
		public void noticesShownTheirWayAndKickReturnsToLogin()
		{
			GameFixture g = m_game;
			g.enterTown();
			notice(0, "toast9");
			Assert.Contains("toast9", g.show());
			notice(3, "bottom9");
			Assert.Contains("bottom9", g.show());
			notice(1, "box9");
			g.waitShown("UIMsgbox/m_btnOK");
			Assert.Contains("box9", g.show());
			g.run("click UIMsgbox/m_btnOK");

			// another client takes the role: this one is kicked
			LoginInfo login = MonoSingleton<NetMng>.Instance.m_curLoginInfo;
			TCPSession other = new TCPSession(msg => { });
			other.Connect("127.0.0.1", g.m_server.Port, false, false);
			Assert.True(System.Threading.SpinWait.SpinUntil(() => other.IsConnected, 5000));
			other.Send(CmdEnum.Login, new LoginInfo { account = login.account, sid = login.sid, serverID = MonoSingleton<NetMng>.Instance.m_curGameServerInfo.serverID });
			other.Send(CmdEnum.RoleList);
			g.waitUntil(() => g.show().Contains("账号在别处登录"), 10f, "not kicked");
			g.run("click UIMsgbox/m_btnOK");
			g.waitShown("UILogin");
			other.Close();
			g.enterTown();
		}

		void notice(int ret, string text)
		{
			CMessage msg = new CMessage();
			msg.SetProtoObj(CmdEnum.Notice, new NoticeRet { type = NoticeEnum.Msg, ret = ret, str = text });
			msg.m_socketHashCode = MonoSingleton<NetMng>.Instance.m_mainTcpSession.SocketHashCode;
			MonoSingleton<NetMng>.Instance.sendMsg(msg);
		}
	}
}
