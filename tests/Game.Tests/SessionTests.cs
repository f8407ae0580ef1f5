using System.Net;
using System.Net.Sockets;
using GameNet.Protocol;
using SOLVATOR;
using Xunit;

namespace Game.Tests
{
	// the session to the game server (heartbeat, reconnect, disconnect box) and the server's notices
	[Collection("game")]
	public class SessionTests
	{
		readonly GameFixture m_game;
		public SessionTests(GameFixture game) { m_game = game; }

		// dropped by the server, the session reconnects and logs in again by itself; a request made meanwhile
		// waits for the connection and is answered
		[Fact]
		public void droppedSessionReconnectsAndSendsTheWaitingRequest()
		{
			GameFixture g = m_game;
			g.enterTown();
			TCPSession session = MonoSingleton<NetMng>.Instance.m_mainTcpSession;
			int before = session.SocketHashCode;
			g.m_server.dropConnections();
			g.waitUntil(() => !session.IsConnected, 10f, "drop not seen");
			bool answered = false;
			// on the new connection (an answer to the town's own request on the old one may still be queued)
			TcpDelegate listener = msg => answered |= msg.m_protoBody.cmd == CmdEnum.GetMailList && msg.m_socketHashCode != before;
			MonoSingleton<NetMng>.Instance.regeditListener(listener);
			Assert.False(MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.GetMailList, null));
			g.waitUntil(() => answered, 20f, "no answer after reconnect");
			MonoSingleton<NetMng>.Instance.releaseListener(listener);
			Assert.NotEqual(before, session.SocketHashCode);
			Assert.True(g.shown("UITownMain"));
		}

		// a server that cannot be reached after the retries: the disconnect box leads back to login
		[Fact]
		public void unreachableServerShowsTheBoxBackToLogin()
		{
			GameFixture g = m_game;
			g.enterTown();
			LoginInfo login = MonoSingleton<NetMng>.Instance.m_curLoginInfo;
			TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();
			// each refused connect seen before the frames go on: the retries (3 s apart) outlast it, as on a device
			TCPSession session = MonoSingleton<NetMng>.Instance.m_mainTcpSession;
			session.Connect("127.0.0.1", port, true, true);
			g.waitUntil(() => System.Threading.SpinWait.SpinUntil(() => !session.IsConnecting, 30000) && g.show().Contains("连接失败"), 30f, "no disconnect box");
			g.run("click UIMsgbox/m_btnOK");
			g.waitShown("UILogin");
			loginToTown(login);
		}

		// each notice kind shown its way; a kick (the role taken from elsewhere) closes the session with a box back to login
		[Fact]
		public void noticesShownTheirWayAndKickReturnsToLogin()
		{
			GameFixture g = m_game;
			g.enterTown();
			notice(0, "toast9");
			Assert.Contains("toast9", g.show());
			notice(3, "bottom9");
			Assert.Contains("bottom9", g.show());
			notice(2, "chat9");
			Assert.Equal("chat9", MonoSingleton<ChatMng>.Instance.m_listChatRecord[MonoSingleton<ChatMng>.Instance.m_listChatRecord.Count - 1].content);
			notice(5, "tip9");
			Assert.Contains("tip9", UIGlobal.s_listItemTip);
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
			loginToTown(login);
		}

		void loginToTown(LoginInfo login)
		{
			GameFixture g = m_game;
			g.run("type UILogin/m_inputAccount " + login.account);
			g.run("type UILogin/m_inputPassword " + login.pwd);
			g.run("click UILogin/Btn_login");
			g.waitShown("UISelectServer");
			g.run("click UISelectServer/Btn_ok");
			g.waitShown("UITownMain");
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
