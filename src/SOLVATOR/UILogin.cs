/*
 * Runs the account login. onLoginEnter builds a LoginInfo, from the third-party platform or from
 * the typed fields, stores it on NetMng and connects the main TCP session to the account server.
 * onPostNetMsg continues the exchange: on ConnectSucc it sends Login with that info, and on the
 * Login reply it stores the server list, saves the account to the login history, closes the
 * session and opens UISelectServer. The listener is added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UILogin")]
	public class UILogin : IBaseUI<UILogin>
	{
		public UIInput m_inputAccount;
		public UIInput m_inputPassword;

		protected override void Awake()
		{
			base.Awake();
			IBaseUIShareData.regeditSceneReleaseUI(this);
			// Every NetMng message reaches onPostNetMsg, and it filters them itself.
			MonoSingleton<NetMng>.Instance.regeditListener(onPostNetMsg);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The listener is released only while a NetMng instance still exists.
			if (MonoSingleton<NetMng>.HasInstance)
			{
				MonoSingleton<NetMng>.Instance.releaseListener(onPostNetMsg);
			}
		}

		void onPostNetMsg(CMessage msg)
		{
			// Messages are ignored while the screen is hidden or when they come from a socket
			// other than the main session.
			if (!isShow() || msg.m_socketHashCode != MonoSingleton<NetMng>.Instance.m_mainTcpSession.SocketHashCode)
			{
				return;
			}

			switch (msg.m_protoBody.cmd)
			{
			case CmdEnum.ConnectSucc:
				// Sends the LoginInfo that onLoginEnter stored before it connected.
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.Login, MonoSingleton<NetMng>.Instance.m_curLoginInfo);
				MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("登录账号...", false, this);
				break;

			case CmdEnum.Login:
				// the account server answers with the game servers; the password is the session for the game server
				MonoSingleton<LocalMng>.Instance.m_serverInfoList = (ServerList)msg.GetProtoObj(typeof(ServerList));
				// The game server session id is taken from the password field of the reply
				// exchange.
				MonoSingleton<NetMng>.Instance.m_curLoginInfo.sid = MonoSingleton<NetMng>.Instance.m_curLoginInfo.pwd;
				// the account heads the login history (its servers and roles are added on entering the world)
				HistoryAccountCfg historyAccount = MonoSingleton<Config>.Instance.getHistoryAccountCfg(MonoSingleton<NetMng>.Instance.m_curLoginInfo.account, true);
				historyAccount.loginInfo.pwd = MonoSingleton<NetMng>.Instance.m_curLoginInfo.pwd;
				MonoSingleton<Config>.Instance.addHistoryAccountCfg(historyAccount, true);
				// The account-server connection is closed before server selection takes over.
				MonoSingleton<NetMng>.Instance.m_mainTcpSession.Close();
				hide();
				IBaseUI<UISelectServer>.simpleShow(0, -1, 0);
				break;
			}
		}

		public void onLoginEnter()
		{
			LoginInfo loginInfo = new LoginInfo();
			if (MonoSingleton<PlatformMng>.Instance.IsThirdPlatformLogin)
			{
				loginInfo.account = MonoSingleton<PlatformMng>.Instance.LoginAccount;
				loginInfo.pwd = MonoSingleton<PlatformMng>.Instance.LoginPassword;
			}
			else
			{
				loginInfo.account = m_inputAccount.value;
				loginInfo.pwd = m_inputPassword.value;
				// Only typed credentials are length-checked. For example, a 5-character account is
				// refused with a top tip and no connection is made.
				if (loginInfo.account.Length < 6 || loginInfo.pwd.Length < 6)
				{
					IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]账号或密码长度不能小于6位", 28);
					return;
				}
			}
			MonoSingleton<NetMng>.Instance.m_curLoginInfo = loginInfo;
			// Connection is the first step. The Login request waits until onPostNetMsg receives
			// ConnectSucc.
			MonoSingleton<NetMng>.Instance.m_mainTcpSession.Connect(MonoSingleton<NetMng>.Instance.m_strAccountServerHost, MonoSingleton<NetMng>.Instance.m_nAccountServerPort, false, false);
			MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("连接服务器...", false, this);
		}

		// the typed account is activated with a code (UIAccountActive asks the account server's web side)
		public void onOpenAccountActive()
		{
			// Replaces the current login info with one that holds only the typed account, which is
			// what the activation screen gets.
			MonoSingleton<NetMng>.Instance.m_curLoginInfo = new LoginInfo();
			MonoSingleton<NetMng>.Instance.m_curLoginInfo.account = m_inputAccount.value;
			IBaseUI<UIAccountActive>.simpleShow();
		}

		public void onOpenAccountMng()
		{
			hide();
			// Hides login and opens account management in its Regedit mode.
			IBaseUI<UIAccountMng>.simpleShow(AccountMngHandle.Regedit, null, null);
		}
	}
}
