/*
 * Lets the logged-in player redeem an account activation code, or fetch one, with an HTTP POST to
 * the account server. Both flows show a waiting message box and post the current account and
 * platform to /code or /getcode; the redeem flow also posts the typed code, and host and port come
 * from NetMng. The waiting box stays up for at least one second, then a one-button result box
 * replaces it. The reply text is split on ':', where the first part picks a follow-up callback and
 * the second part is shown. A successful redeem hides the panel, and a fetched code is written
 * into the input when the result box calls back.
 */
using UnityEngine;
using System.Collections;
using GameNet.Protocol;
using System;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UIAccountActive")]
	public class UIAccountActive : IBaseUI<UIAccountActive>
	{
		public UIInput m_activeCodeInput;
		public UILabel m_activeCodeUrl;

		protected override void Awake()
		{
			base.Awake();

			IBaseUIShareData.regeditSceneReleaseUI(this);
		}

		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);

			m_activeCodeInput.onValidate = ConfigUtility.A;
			m_activeCodeInput.keyboardType = UIInput.KeyboardType.NamePhonePad;

			// With no configured URL, the label gets an in-game CHANT_LINK_SN link with empty
			// content; otherwise it gets a URL link to the configured address. Both links show the
			// same green text.
			string tUrl;
			if (string.IsNullOrEmpty(MonoSingleton<Config>.Instance.AccountActiveCodeUrl))
			{
				tUrl = MonoSingleton<HypertextMng>.Instance.genHypertext(HT.CHANT_LINK_SN, string.Empty, "[00ff00]点击领取[-]");
			}
			else
			{
				tUrl = MonoSingleton<HypertextMng>.Instance.genHypertext(HT.CHAT_LINK_URL, MonoSingleton<Config>.Instance.AccountActiveCodeUrl, "[00ff00]点击领取[-]");
			}
			m_activeCodeUrl.text = string.Format("没有激活码？ {0}", tUrl);
		}

		public void onOK()
		{
			// Only emptiness is checked here; the server receives the code unchanged as the "code"
			// form field.
			if (string.IsNullOrEmpty(m_activeCodeInput.value))
			{
				UIFloatMng.Instance.genTopTip("[ff0000]激活码不能为空", 28);
				return;
			}
			StartCoroutine(accountActiveCoroutine(MonoSingleton<NetMng>.Instance.m_strAccountServerHost, MonoSingleton<NetMng>.Instance.m_nAccountCodePort));
		}

		IEnumerator accountActiveCoroutine(string host, int port)
		{
			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.NONE;
			UIMsgbox.option.strContent = "激活帐号...";
			UIMsgbox.option.contentLineWidth = 600;
			IBaseUI<UIMsgbox>.simpleShow();
			IBaseUI<UIMsgbox>.Instance.setParentUI(this);

			// 临时模拟假等待
			float fStartTime = Time.realtimeSinceStartup;

			string url = string.Format("http://{0}:{1}/code", host, port);

			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("account", MonoSingleton<NetMng>.Instance.m_curLoginInfo.account);
			wwwForm.AddField("code", m_activeCodeInput.value);
			wwwForm.AddField("platform", ConfigUtility.CurPlatform.ToString());
			WWW www = new WWW(url, wwwForm);

			yield return www;
			// Pads the wait to one second from the start: a reply after 0.3 s gives fDelay 0.7 and
			// a further 0.7 s wait, while a reply after 1.4 s gives -0.4 and no wait.
			float fDelay = 1.0f - (Time.realtimeSinceStartup - fStartTime);
			if (fDelay > 0f)
			{
				yield return new WaitForSeconds(fDelay);
			}

			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
			if (!string.IsNullOrEmpty(www.error))
			{
				UIMsgbox.option.strContent = "[ff0000]" + www.error;
			}
			else
			{
				// Every ':' splits the text, so "success:done:ok" yields ret[1] = "done" and the
				// text after the second colon is not shown. Only an exact "success" first part
				// attaches the hide callback.
				string[] ret = www.text.Split(':');
				UIMsgbox.option.strContent = ret[1];
				if (ret[0] == "success")
				{
					UIMsgbox.option.callbackDelegate = callbackAccountActiveSuccess;
				}
			}
			UIMsgbox.option.fCountdown = 10f;
			UIMsgbox.option.contentLineWidth = 600;
			IBaseUI<UIMsgbox>.simpleShow();
			IBaseUI<UIMsgbox>.Instance.setParentUI(this);
		}

		void callbackAccountActiveSuccess(bool bOK, object param)
		{
			hide();
		}

		public void getAccountActiveCode()
		{
			// 对接第三方平台登陆
			if (MonoSingleton<PlatformMng>.Instance.GetAccountCode())
			{
				return;
			}

			StartCoroutine(getAccountActiveCodeCoroutine(MonoSingleton<NetMng>.Instance.m_strAccountServerHost, MonoSingleton<NetMng>.Instance.m_nAccountCodePort));
		}

		IEnumerator getAccountActiveCodeCoroutine(string host, int port)
		{
			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.NONE;
			UIMsgbox.option.strContent = "领取激活码...";
			UIMsgbox.option.contentLineWidth = 600;
			IBaseUI<UIMsgbox>.simpleShow();
			IBaseUI<UIMsgbox>.Instance.setParentUI(this);

			// 临时模拟假等待
			float fStartTime = Time.realtimeSinceStartup;

			string url = string.Format("http://{0}:{1}/getcode", host, port);

			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("account", MonoSingleton<NetMng>.Instance.m_curLoginInfo.account);
			wwwForm.AddField("platform", ConfigUtility.CurPlatform.ToString());
			WWW www = new WWW(url, wwwForm);

			yield return www;
			float fDelay = 1.0f - (Time.realtimeSinceStartup - fStartTime);
			if (fDelay > 0f)
			{
				yield return new WaitForSeconds(fDelay);
			}

			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
			if (!string.IsNullOrEmpty(www.error))
			{
				UIMsgbox.option.strContent = "[ff0000]" + www.error;
			}
			else
			{
				string[] ret = www.text.Split(':');
				UIMsgbox.option.strContent = ret[1];
				// Any non-empty first part is treated as the code; it travels as callbackParam so
				// that callbackGetAccountActiveCodeSuccess can put it in the input.
				if (!string.IsNullOrEmpty(ret[0]))
				{
					UIMsgbox.option.callbackDelegate = callbackGetAccountActiveCodeSuccess;
					UIMsgbox.option.callbackParam = ret[0];
				}
			}
			UIMsgbox.option.fCountdown = 10f;
			UIMsgbox.option.contentLineWidth = 600;
			IBaseUI<UIMsgbox>.simpleShow();
			IBaseUI<UIMsgbox>.Instance.setParentUI(this);
		}

		void callbackGetAccountActiveCodeSuccess(bool bOK, object param)
		{
			m_activeCodeInput.value = param as string;
		}
	}
}
