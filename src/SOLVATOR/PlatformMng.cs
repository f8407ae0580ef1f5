/*
 * A singleton facade that the rest of the game calls for platform services. Awake attaches a
 * PlatformImpl to the same GameObject. Each forwarding method checks IsThirdPlatform, which is
 * false in the editor or when no platform exists, and then either delegates or falls back to a
 * local default such as an empty string, a message box or a direct scene return. Login calls also
 * require the platform to use access login. The manager also drives two message-box flows whose
 * callbacks are found by method name, and a coroutine that waits for the login panel before
 * entering the game server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	public class PlatformMng : MonoSingleton<PlatformMng>
	{
		public PlatformBase		m_curPlatform = null;

		/// <summary>
		/// Every forward passes through this gate; the editor check keeps editor runs away from the
		/// Android code.
		/// </summary>
		public bool IsThirdPlatform 
		{
			get
			{
				if (Application.isEditor)
				{
					return false;
				}
				if (m_curPlatform == null)
				{
					return false;
				}
				
				return true;
			}
		}

		/// <summary>
		/// True only outside the editor with a platform that uses platform login; the credential
		/// getters and the login-display getter depend on it.
		/// </summary>
		public bool IsThirdPlatformLogin
		{
			get
			{
				return IsThirdPlatform && m_curPlatform.m_isAccessLogin;
			}
		}

		public bool IsLoginedThirdPlatform
		{
			get
			{
				return IsThirdPlatformLogin && m_curPlatform.IsLogined;
			}
		}

		public string LoginAccount
		{
			get
			{
				if (IsThirdPlatformLogin)
				{
					return m_curPlatform.m_loginAccount;
				}
				return string.Empty;
			}
		}

		public string LoginPassword
		{
			get
			{
				if (IsThirdPlatformLogin)
				{
					return m_curPlatform.m_loginPassword;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns null here when no platform is active, where the other getters return an empty
		/// string.
		/// </summary>
		public string[] WebUpdateHostRemotes
		{
			get
			{
				if (IsThirdPlatform)
				{
					return m_curPlatform.m_webUpdateHostRemotes;
				}
				return null;
			}
		}

		public string PathRootFolder
		{
			get
			{
				if (IsThirdPlatform)
				{
					return m_curPlatform.m_pathRootFolder;
				}
				return string.Empty;
			}
		}

		public string BaseResCfg
		{
			get
			{
				if (IsThirdPlatform)
				{
					return m_curPlatform.m_baseResCfg;
				}
				return string.Empty;
			}
		}

		public string DataRootFolder
		{
			get
			{
				if (IsThirdPlatform)
				{
					return m_curPlatform.m_dataRootFolder;
				}
				return string.Empty;
			}
		}

		public PlatformLoginShowType LoginShowType
		{
			get
			{
				if (IsThirdPlatformLogin)
				{
					return m_curPlatform.m_loginShowType;
				}
				return PlatformLoginShowType.eManualEnter;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// On an active GameObject, adding the component runs its Awake, which registers for
			// network messages and fills in the platform paths.
			m_curPlatform = gameObject.AddComponent<PlatformImpl>();
		}

		public override void Clear()
		{
			base.Clear();

			if (IsThirdPlatform)
			{
				m_curPlatform.Clear();
			}
		}

		#region 热更新

		public void ShowUpdateVersionUrl(string webUpdateUrl, bool isForceUpdate)
		{
			UIMsgbox.option.reset();
			if (isForceUpdate)
			{
				UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
				UIMsgbox.option.strContent = "游戏版本过低，请更新";
			}
			else
			{
				UIMsgbox.option.style = UIMsgbox.Style.CANCEL_OK_BTN;
				UIMsgbox.option.strContent = "发现新版本，是否更新？";
			}
			UIMsgbox.option.fCountdown = 10f;
			UIMsgbox.option.callbackObj = gameObject;
			// The method is resolved by name on callbackObj, so renaming callBackUpdateUrl breaks
			// the dialog; callbackParam is unpacked there in the same order, URL first and then
			// the force flag.
			UIMsgbox.option.callbackFun = "callBackUpdateUrl";
			UIMsgbox.option.callbackParam = new object[] { webUpdateUrl, isForceUpdate };
			UIMsgbox.option.contentLineWidth = 600;
			UIMsgbox.option.hideWhenLoading = false;
			IBaseUI<UIMsgbox>.simpleShow();
		}

		void callBackUpdateUrl(UIMsgbox.Ret ret)
		{
			var webUpdateUrl = (string)((object[])ret.callBackParam)[0];
			var isForceUpdate = (bool)((object[])ret.callBackParam)[1];

			if (ret.bOK)
			{
				if (!(string.IsNullOrEmpty(webUpdateUrl)))
				{
					ConfigUtility.submitWebUpdateUrl(webUpdateUrl);
				}
				else
				{
					// With no URL the app link is opened instead, which does nothing unless a
					// third platform is active.
					GotoAppLink();
				}
			}

			// A forced update quits whether or not OK was pressed.
			if (isForceUpdate)
			{
				Main.Instance.quit();
			}
		}

		#endregion	

		#region 退出

		public void Exit()
		{
			if (IsThirdPlatform)
			{
				// The platform path quits at once, with no confirmation dialog.
				m_curPlatform.Exit();
			}
			else
			{
				UIMsgbox.option.reset();
				UIMsgbox.option.style = UIMsgbox.Style.CANCEL_OK_BTN;
				UIMsgbox.option.strContent = "是否退出游戏？";
				UIMsgbox.option.callbackObj = gameObject;
				// Looked up by method name, so it must match callbackExit below.
				UIMsgbox.option.callbackFun = "callbackExit";
				UIMsgbox.option.contentLineWidth = 600;
				UIMsgbox.option.hideWhenLoading = false;
				IBaseUI<UIMsgbox>.simpleShow();
			}
		}

		void callbackExit(UIMsgbox.Ret ret)
		{
			if (ret.bOK)
			{
				Main.Instance.quit();
			}
		}

		#endregion

		#region 登录登出

		public void LoginIn()
		{
			if (IsThirdPlatformLogin)
			{
				m_curPlatform.LoginIn();
			}
		}

		public void LoginOut()
		{
			if (IsThirdPlatformLogin)
			{
				m_curPlatform.LoginOut();
			}
			else
			{
				// Without platform login, only the scene returns; no local state is cleared here.
				SceneMng.Instance.returnLoginScene();
			}
		}

		// 连接游戏服务器
		public void ConnectGameServer()
		{
			// Stopping by name first keeps only one waiter alive when this is called again; that
			// works because the coroutine is also started by name.
			StopCoroutine("WaitForConnectGameServer");
			StartCoroutine("WaitForConnectGameServer");
		}

		// 如果登录面板不可用，会登录失败
		IEnumerator WaitForConnectGameServer()
		{
			while (true)
			{
				// Polls once per frame until the login panel is shown, then enters once and stops;
				// if the panel never appears, the loop keeps running.
				if (IBaseUI<UILogin>.isSimpleShow())
				{
					IBaseUI<UILogin>.Instance.onLoginEnter();
					break;
				}
				yield return 0;
			}

			yield return 0;
		}

		#endregion

		#region 业务活动回调

		public void SelectGameServer(uint serverID, string serverName)
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.SelectGameServer(serverID, serverName);
			}
		}

		public void CreateRole(uint roleID, string roleName)
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.CreateRole(roleID, roleName);
			}
		}

		public void SelectRole(uint roleID, string roleName, uint roleLevel)
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.SelectRole(roleID, roleName, roleLevel);
			}
		}

		public void ProcessLoginSucc()
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.ProcessLoginSucc();
			}
		}

		public void gameFinishedTrigger(GameObject go)
		{
			if (IsThirdPlatform)
			{
				// Unity SendMessage reaches any component on this GameObject with an
				// OnGameFinished method; DontRequireReceiver stops an error when none exists.
				m_curPlatform.SendMessage("OnGameFinished", go, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void RoleLevelUp(uint roleID, string roleName, uint roleLevel)
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.RoleLevelUp(roleID, roleName, roleLevel);
			}
		}

		public void GotoAppLink()
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.GotoAppLink();
			}
		}

		public void More()
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.More();
			}
		}

		public bool GetAccountCode()
		{
			// Short-circuits, so m_curPlatform is not touched when no platform is active.
			return IsThirdPlatform && m_curPlatform.GetAccountCode();
		}

		#endregion

		#region 支付

		public void EnterPayPanel()
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.EnterPayPanel();
			}
		}

		// 点击购买按钮
		public void Pay(int storeID)
		{
			if (IsThirdPlatform)
			{
				m_curPlatform.Pay(storeID);
			}
		}

		#endregion
	}
}
