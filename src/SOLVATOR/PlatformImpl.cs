/*
 * Android version of the platform hooks: login, logout and purchase are calls on the current
 * activity obtained through AndroidJavaClass. Native replies arrive as JSON strings in
 * OnGetMessage, which routes a login success through OnLogin into LoginSucc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	public class PlatformImpl : PlatformBase
	{
		private AndroidJavaClass m_javaSDK;

		protected override void Awake()
		{
			base.Awake();

			// In the editor, setup stops here, which leaves the base defaults and a null
			// m_javaSDK; PlatformMng reports no third platform in the editor, so its calls are not
			// forwarded here.
			if (Application.isEditor)
			{
				return;
			}

			m_javaSDK = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

			m_isAccessLogin = true;
			m_webUpdateHostRemotes = new string[] { "203.0.113.15:8080" };
			m_dataRootFolder = "Data_sdk185";
			m_baseResCfg = "Data_sdk185/baseResCfg";
			ConfigUtility.CurPlatform = PlatformFlag.Android_sdk185;

			// 消息接收器GO不要动名称
			gameObject.name = "AndroidSDKManager";

		}

		#region 登录登出

		public override void LoginIn()
		{
			using (AndroidJavaObject jo = m_javaSDK.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("loginUnity");
			}
		}

		public override void LoginOut()
		{
			// Local state is cleared and the login scene requested before the native logout call.
			base.LoginOut();
			using (AndroidJavaObject jo = m_javaSDK.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("loginoutUnity");
			}
		}

		#endregion

		#region 支付

		protected override void StartSDKPay(StoreChargeInfo chargeInfo)
		{
			// Sets the in-flight flag and stores the order; the flag is cleared again at the end
			// of this method, so the in-progress check in onPostNetMsg does not hold back a later
			// order.
			base.StartSDKPay(chargeInfo);

			var roleInfo = LocalMng.Instance.m_roleInfo;
			var loginInfo = NetMng.Instance.m_curLoginInfo;
			var serverInfo = NetMng.Instance.m_curGameServerInfo;
			using (AndroidJavaObject jo = m_javaSDK.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The amount is passed in whole units by integer division, for example 650 fen
				// gives "6"; the last three arguments are empty strings.
				jo.Call("buyUnity", loginInfo.account, serverInfo.serverID.ToString(), (chargeInfo.singleRmbFen / 100).ToString(),
					roleInfo.name, roleInfo.dbid.ToString(), chargeInfo.cpJsonStr, string.Empty, string.Empty, string.Empty);
			}

			// 安卓流程是异步的，这里先模拟完成
			EndSDKPay();
		}

		#endregion

		#region unity事件回调

		protected override void OnLogin(Dictionary<string, object> jsonObj)
		{
			base.OnLogin(jsonObj);
			// userid becomes the account and token the password; a missing key throws, which
			// OnGetMessage catches when it is the caller.
			LoginSucc((string)jsonObj["userid"], (string)jsonObj["token"]);
		}

		public void OnGetMessage(string message)
		{
			Debug.Log("OnGetMessage");

			try
			{
				var key = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
				// A missing head throws and is logged by the catch; body is optional and defaults
				// to empty, and only login_success is acted on.
				string head = key["head"].ToString();
				string body = key.ContainsKey("body") ? key["body"].ToString() : string.Empty;

				if (head == "login_success")
				{
					OnLogin(MiniJSON.Json.Deserialize(body) as Dictionary<string, object>);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("OnGetMessage error: " + e);
			}
		}
		
		#endregion
	}
}
