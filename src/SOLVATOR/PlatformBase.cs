/*
 * Holds per-platform login, server, role and payment state for a Unity component, and defines the
 * overridable hooks that a concrete platform fills in. Awake subscribes onPostNetMsg to network
 * messages. LoginSucc records the credentials and hands off to the manager singleton to connect to
 * the game server. A purchase runs in steps: Pay sends a StoreCharge request, the server's
 * StoreCharge reply starts the SDK payment, and the SDK's pay callback ends it and, on success,
 * sends StoreChargeOK. SDK callbacks arrive as JSON strings through OnCallbackSDK. Clear resets
 * the login, selection and payment fields, and logout, account switch and session expiry all reuse
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	public abstract class PlatformBase : MonoBehaviour
	{
		public bool				m_isAccessLogin = false;
		
		public string			m_loginAccount = string.Empty;
        public string			m_loginPassword = string.Empty;
        /// <summary>
        /// Seconds a successful login stays valid; IsLogined compares this with the time elapsed
        /// since the last LoginSucc.
        /// </summary>
        public float			m_loginValidTime = 60f;

		public uint				m_selectServerID = 0;
		public string			m_selectServerName = string.Empty;

		public uint				m_selectRoleID = 0;
		public string			m_selectRoleName = string.Empty;
		public uint				m_selectRoleLevel = 0;

		public string			m_pathRootFolder = string.Empty;
		public string[]			m_webUpdateHostRemotes = null;
		public string			m_baseResCfg = string.Empty;
		public string			m_dataRootFolder = string.Empty;

		public PlatformLoginShowType	m_loginShowType = PlatformLoginShowType.eManualEnter;

		protected bool			m_isLogined = false;

		protected float			m_lastLoginSuccTime = -999f;

		protected bool			m_isDoingPay = false;
		/// <summary>
		/// Starting far in the past lets the first Pay call pass the one-second throttle.
		/// </summary>
		protected float			m_lastRequestOrderIDTime = -999f;
		/// <summary>
		/// Order returned by the server for the current payment; SubmitPayResult and the
		/// StoreChargeOK handler read it, and it stays set after EndSDKPay until Clear.
		/// </summary>
		protected StoreChargeInfo	m_curStoreChargeInfo = null;

		public bool IsLogined
		{
			get
			{
				// Both the flag and the age check must hold: after a login at 100 s with the
				// default 60 s, this is true up to just under 160 s and false from then on, even
				// without Clear.
				return m_isLogined && Time.realtimeSinceStartup - m_lastLoginSuccTime < m_loginValidTime;
			}
		}

		#region 生命周期
		protected virtual void Awake()
		{ 
			NetMng.Instance.regeditListener(onPostNetMsg);
		}

		protected virtual void Start()
		{

		}

		public virtual void Clear()
		{
			m_isLogined = false;
			m_loginAccount = string.Empty;
			m_loginPassword = string.Empty;
			m_selectServerID = 0;
			m_selectServerName = string.Empty;
			m_selectRoleID = 0;
			m_selectRoleName = string.Empty;
			m_selectRoleLevel = 0;
			m_lastLoginSuccTime = -999f;
			m_isDoingPay = false;
			m_lastRequestOrderIDTime = -999f;
			m_curStoreChargeInfo = null;
		}

		#endregion

		#region 登录注册退出注销等

		public virtual void Exit()
		{
			Application.Quit();
		}

		public virtual void LoginIn()
		{

		}

		protected virtual void LoginSucc(string account, string password)
		{
			m_loginAccount = account;
			m_loginPassword = password;
			m_isLogined = true;
			// Unscaled real time, so pausing or slowing game time does not stretch the login
			// window.
			m_lastLoginSuccTime = Time.realtimeSinceStartup;
			ConnectGameServer();
		}

		public virtual void LoginOut()
		{
			Clear();
			SceneMng.Instance.returnLoginScene();
		}

		public virtual void ConnectGameServer()
		{
			PlatformMng.Instance.ConnectGameServer();
		}

		#endregion

		#region 业务活动回调

		public virtual void SelectGameServer(uint serverID, string serverName)
		{
			m_selectServerID = serverID;
			m_selectServerName = serverName;
		}

		public virtual void CreateRole(uint roleID, string roleName)
		{
			m_selectRoleID = roleID;
			m_selectRoleName = roleName;
			m_selectRoleLevel = 1;
		}

		public virtual void SelectRole(uint roleID, string roleName, uint roleLevel)
		{
			m_selectRoleID = roleID;
			m_selectRoleName = roleName;
			m_selectRoleLevel = roleLevel;
		}

		public virtual void ProcessLoginSucc()
		{
			
		}

		public virtual void RoleLevelUp(uint roleID, string roleName, uint roleLevel)
		{
			m_selectRoleID = roleID;
			m_selectRoleName = roleName;
			m_selectRoleLevel = roleLevel;
		}

		public virtual void GotoAppLink()
		{
			
		}

		public virtual void More()
		{

		}

		public virtual bool GetAccountCode()
		{
			return false;
		}

		#endregion

		#region 支付

		public virtual void EnterPayPanel()
		{
			
		}

		// 点击购买按钮
		public virtual void Pay(int storeID)
		{
			// 充值指令发送间隔限制
			if (ConfigUtility.realTime - m_lastRequestOrderIDTime < 1f)
			{
				return;
			}

			// Example: a request at 10.3 s blocks a second call at 11.0 s (0.7 < 1) but not one at
			// 11.4 s; the timestamp moves only when a request is actually sent.
			m_lastRequestOrderIDTime = ConfigUtility.realTime;

			StoreChargeInfo chargeInfo = new StoreChargeInfo();
			chargeInfo.storeID = storeID;
			// Only the store ID goes out; the server's StoreCharge reply carrying the order is
			// handled in onPostNetMsg.
			NetMng.Instance.SendProto(CmdEnum.StoreCharge, chargeInfo);
		}

		protected virtual void StartSDKPay(StoreChargeInfo chargeInfo)
		{
			m_isDoingPay = true;
			// Marks a payment in flight, so another StoreCharge reply is refused until EndSDKPay.
			m_curStoreChargeInfo = chargeInfo;
		}

		protected virtual void EndSDKPay()
		{
			m_isDoingPay = false;
		}

		// 提交充值订单信息
		protected virtual void SubmitPayResult(string payResult)
		{
			StoreChargeInfo chargeInfo = new StoreChargeInfo();
			// Builds a fresh message from the stored order, so StartSDKPay must have set
			// m_curStoreChargeInfo beforehand.
			chargeInfo.storeID = m_curStoreChargeInfo.storeID;
			chargeInfo.cpOrderID = m_curStoreChargeInfo.cpOrderID;
			chargeInfo.payResult = payResult;
			NetMng.Instance.SendProto(CmdEnum.StoreChargeOK, chargeInfo);
		}

		#endregion

		#region unity事件回调

		protected virtual void OnLog(string contex)
		{
			Debug.Log(contex);
		}

		protected virtual void OnLogWarning(string contex)
		{
			Debug.LogWarning(contex);
		}

		protected virtual void OnLogError(string contex)
		{
			Debug.LogError(contex);
		}

		protected virtual void OnCallbackSDK(string content)
		{
			Debug.Log("OnCallbackSDK");

			// Expects a JSON object with a string unity_key; any other keys are left to the
			// handler chosen below.
			var jsonObj = MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
			string unityKey = (string)jsonObj["unity_key"];
			if (unityKey == null)
			{
				return;
			}

			switch (unityKey)
			{
				case "init":
					OnInit(jsonObj);
					break;
				case "login":
					OnLogin(jsonObj);
					break;
				case "loginOut":
					OnLoginOut(jsonObj);
					break;
				case "pay":
					OnPay(jsonObj);
					break;
				case "exit":
					OnExit(jsonObj);
					break;
				case "changeAccount":
					OnChangeAccount(jsonObj);
					break;
				case "sessionInvalid":
					OnSessionInvalid(jsonObj);
					break;
				default:
					break;
			}
		}

		// 初始化SDK回调
		protected virtual void OnInit(Dictionary<string, object> jsonObj)
		{

		}

		// 登陆回调
		protected virtual void OnLogin(Dictionary<string, object> jsonObj)
		{

		}

		// 退出登陆回调
		protected virtual void OnLoginOut(Dictionary<string, object> jsonObj)
		{

		}

		// 充值回调
		protected virtual void OnPay(Dictionary<string, object> jsonObj)
		{
			// The in-flight flag is cleared before the result is checked, so a failed payment also
			// unblocks the next one.
			EndSDKPay();

			// The value is unboxed as long before it is narrowed to int; only code 0 with a stored
			// order leads to a submission, with the order's cpOrderID passed as the result string.
			int code = (int)(long)jsonObj["unity_code"];
			if (code == 0 && m_curStoreChargeInfo != null)
			{
				SubmitPayResult(m_curStoreChargeInfo.cpOrderID);
			}
		}

		// 退出游戏回调
		protected virtual void OnExit(Dictionary<string, object> jsonObj)
		{
			Application.Quit();
		}

		// 切换账号回调
		protected virtual void OnChangeAccount(Dictionary<string, object> jsonObj)
		{
			// Resets and returns to login directly rather than through LoginOut, so overrides of
			// LoginOut do not run here.
			Clear();
			SceneMng.Instance.returnLoginScene();
		}

		// 当token时效后回调
		protected virtual void OnSessionInvalid(Dictionary<string, object> jsonObj)
		{
			Clear();
			SceneMng.Instance.returnLoginScene();
		}

		protected virtual void Update()
		{

		}

		#endregion
		
		#region 网络消息处理

		// 处理网络消息
		public virtual void onPostNetMsg(CMessage msg)
		{
			if (msg.m_protoBody.cmd == CmdEnum.StoreCharge)
			{
				var chargeInfo = (StoreChargeInfo)msg.GetProtoObj(typeof(StoreChargeInfo));
				if (chargeInfo == null)
				{
					return;
				}

				// Only one SDK payment runs at a time; a reply that arrives while one is in flight
				// is dropped with a tip and not queued.
				if (m_isDoingPay)
				{
					// 正在充值，需要等结果返回再发起下一个充值操作
					IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]上一个充值操作未完成", 28);
					Debug.Log(string.Format("StoreCharge: skip {0} {1}", chargeInfo.storeID, chargeInfo.cpOrderID));
				}
				else
				{
					Debug.Log(string.Format("StoreCharge: ok {0} {1}", chargeInfo.storeID, chargeInfo.cpOrderID));
					StartSDKPay(chargeInfo);
				}
			}
			else if (msg.m_protoBody.cmd == CmdEnum.StoreChargeOK)
			{
				// The payment is identified by the stored order, not by the message body.
				var chargeInfo = m_curStoreChargeInfo;
				if (chargeInfo == null)
				{
					return;
				}

				// A flag still set means the SDK has not reported back, so it is cleared here;
				// otherwise OnPay has already cleared it.
				if (m_isDoingPay)
				{
					// 充值完成前收到完成回复，标记充值结束
					Debug.Log(string.Format("StoreChargeOK: sdk failed callback {0} {1}", chargeInfo.storeID, chargeInfo.cpOrderID));
					EndSDKPay();
				}
				else
				{
					Debug.Log(string.Format("StoreChargeOK: sdk succ callback done {0} {1}", chargeInfo.storeID, chargeInfo.cpOrderID));
				}
			}
		}
		
		#endregion
	}
}
