/*
 * Account management panel with four modes (register, bind mail, modify password, find password)
 * that share three inputs and three prefix labels. Awake wires each tab toggle so that changing
 * tabs calls onSelectTab, which resets the panel into that mode and relabels the inputs. onOK
 * checks the inputs for the current mode and only opens the main TCP session to the account
 * server. When that session reports ConnectSucc through the NetMng listener, onPostNetMsg builds a
 * LoginInfo from the inputs and sends the mode's command. The server's reply is shown in a message
 * box and the session is closed. Confirming a success code hides the panel and logs in through
 * UILogin with the account and the password that fits the mode.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UIAccountMng")]
	public class UIAccountMng : IBaseUI<UIAccountMng>
	{
		public UIInput m_accountMngInput1;
		public UIInput m_accountMngInput2;
		public UIInput m_accountMngInput3;
		public UILabel m_accountMngPrefix1;
		public UILabel m_accountMngPrefix2;
		public UILabel m_accountMngPrefix3;
		public UIToggle m_toggleRegedit;
		public UIToggle m_toggleBindMail;
		public UIToggle m_toggleModifyPassword;
		public UIToggle m_toggleFindPassword;
		/// <summary>
		/// Mode set by the last reset; it decides which fields onOK checks, what onPostNetMsg sends
		/// and which input supplies the login password.
		/// </summary>
		protected AccountMngHandle m_curType;

		protected override void Awake()
		{
			base.Awake();

			// Fills the first onChange delegate of each toggle with that toggle and its mode, so a
			// tab change calls onSelectTab(toggle, mode). Each toggle must already have that
			// delegate with at least two parameters, or this indexing fails.
			m_toggleRegedit.onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleRegedit);
			m_toggleRegedit.onChange[0].parameters[1] = new EventDelegate.Parameter(AccountMngHandle.Regedit);
			m_toggleBindMail.onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleBindMail);
			m_toggleBindMail.onChange[0].parameters[1] = new EventDelegate.Parameter(AccountMngHandle.BindMail);
			m_toggleModifyPassword.onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleModifyPassword);
			m_toggleModifyPassword.onChange[0].parameters[1] = new EventDelegate.Parameter(AccountMngHandle.ModifyPassword);
			m_toggleFindPassword.onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleFindPassword);
			m_toggleFindPassword.onChange[0].parameters[1] = new EventDelegate.Parameter(AccountMngHandle.FindPassword);
			IBaseUIShareData.regeditSceneReleaseUI(this);
			// The listener stays registered while the panel is hidden; onPostNetMsg filters with
			// isShow itself.
			MonoSingleton<NetMng>.Instance.regeditListener(onPostNetMsg);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Releases the listener only while a NetMng instance still exists.
			if (MonoSingleton<NetMng>.HasInstance)
			{
				MonoSingleton<NetMng>.Instance.releaseListener(onPostNetMsg);
			}
		}

		public override void reset(object param1, object param2 = null, object param3 = null)
		{
			base.reset(param1, param2, param3);

			// param1 must be a boxed int or mode value; null throws on this cast. Every reset
			// clears all three inputs, so switching tabs discards what was typed.
			m_curType = (AccountMngHandle)(int)param1;

			m_accountMngInput1.value = string.Empty;
			m_accountMngInput2.value = string.Empty;
			m_accountMngInput3.value = string.Empty;

			// Input1 is always the account. Input2 is the password, except in find-password mode,
			// where it is the email. Input3 is the email in register and bind modes and the new
			// password otherwise.
			switch (m_curType)
			{
			case AccountMngHandle.Regedit:
				{
					m_accountMngInput1.onValidate = ConfigUtility.A;
					m_accountMngInput2.onValidate = ConfigUtility.a;
					m_accountMngInput3.onValidate = ConfigUtility.B;
					m_accountMngInput1.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngInput2.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngInput3.keyboardType = UIInput.KeyboardType.EmailAddress;
					m_accountMngPrefix1.text = "新账号:\n[ff0000](必填)";
					m_accountMngPrefix2.text = "密码:\n[ff0000](必填)";
					m_accountMngPrefix3.text = "邮箱:";
					m_accountMngInput1.defaultText = "6 - 30 个字母、数字的组合";
					m_accountMngInput2.defaultText = "6 - 30 个字母、数字的组合";
					m_accountMngInput3.defaultText = "建议填写，以便找回密码";
				}
				break;

			case AccountMngHandle.BindMail:
				{
					m_accountMngInput1.onValidate = ConfigUtility.A;
					m_accountMngInput2.onValidate = ConfigUtility.a;
					m_accountMngInput3.onValidate = ConfigUtility.B;
					m_accountMngInput1.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngInput2.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngInput3.keyboardType = UIInput.KeyboardType.EmailAddress;
					m_accountMngPrefix1.text = "账号:\n[ff0000](必填)";
					m_accountMngPrefix2.text = "密码:\n[ff0000](必填)";
					m_accountMngPrefix3.text = "邮箱:\n[ff0000](必填)";
					m_accountMngInput1.defaultText = string.Empty;
					m_accountMngInput2.defaultText = string.Empty;
					m_accountMngInput3.defaultText = string.Empty;
				}
				break;

			case AccountMngHandle.ModifyPassword:
				{
					m_accountMngInput1.onValidate = ConfigUtility.A;
					m_accountMngInput2.onValidate = ConfigUtility.a;
					m_accountMngInput3.onValidate = ConfigUtility.a;
					m_accountMngInput1.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngInput2.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngInput3.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngPrefix1.text = "账号:\n[ff0000](必填)";
					m_accountMngPrefix2.text = "原密码:\n[ff0000](必填)";
					m_accountMngPrefix3.text = "新密码:\n[ff0000](必填)";
					m_accountMngInput1.defaultText = string.Empty;
					m_accountMngInput2.defaultText = string.Empty;
					m_accountMngInput3.defaultText = "6 - 30 个字母、数字的组合";
				}
				break;

			case AccountMngHandle.FindPassword:
				{
					m_accountMngInput1.onValidate = ConfigUtility.A;
					m_accountMngInput2.onValidate = ConfigUtility.B;
					m_accountMngInput3.onValidate = ConfigUtility.a;
					m_accountMngInput1.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngInput2.keyboardType = UIInput.KeyboardType.EmailAddress;
					m_accountMngInput3.keyboardType = UIInput.KeyboardType.NamePhonePad;
					m_accountMngPrefix1.text = "账号:\n[ff0000](必填)";
					m_accountMngPrefix2.text = "邮箱:\n[ff0000](必填)";
					m_accountMngPrefix3.text = "新密码:\n[ff0000](必填)";
					m_accountMngInput1.defaultText = string.Empty;
					m_accountMngInput2.defaultText = string.Empty;
					m_accountMngInput3.defaultText = "6 - 30 个字母、数字的组合";
				}
				break;
			}
		}

		void onPostNetMsg(CMessage msg)
		{
			// Messages that arrive while the panel is hidden, or on a socket other than the main
			// session's current one, are ignored. The request therefore goes out only on a
			// connection opened through onOK.
			if (!isShow())
			{
				return;
			}

			if (msg.m_socketHashCode != MonoSingleton<NetMng>.Instance.m_mainTcpSession.SocketHashCode)
			{
				return;
			}

			switch (msg.m_protoBody.cmd)
			{
			// The request is sent only after the connect started in onOK succeeds, with whatever
			// the inputs hold at that moment.
			case CmdEnum.ConnectSucc:
				{
					LoginInfo loginfo = new LoginInfo();
					loginfo.otherInfo = ConfigUtility.deviceInfo;

					switch (m_curType)
					{
					case AccountMngHandle.Regedit:
						{
							loginfo.account = m_accountMngInput1.value;
							loginfo.pwd = m_accountMngInput2.value;
							loginfo.email = m_accountMngInput3.value;
							MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.Register, loginfo);
						}
						break;

					case AccountMngHandle.BindMail:
						{
							loginfo.account = m_accountMngInput1.value;
							loginfo.pwd = m_accountMngInput2.value;
							loginfo.email = m_accountMngInput3.value;
							MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.BindMail, loginfo);
						}
						break;

					case AccountMngHandle.ModifyPassword:
						{
							loginfo.account = m_accountMngInput1.value;
							loginfo.pwd = m_accountMngInput2.value;
							loginfo.newPwd = m_accountMngInput3.value;
							MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ModifyPwd, loginfo);
						}
						break;

					case AccountMngHandle.FindPassword:
						{
							loginfo.account = m_accountMngInput1.value;
							loginfo.email = m_accountMngInput2.value;
							loginfo.newPwd = m_accountMngInput3.value;
							// Find-password sends the same ModifyPwd command as modify-password,
							// but carries the email in place of the old password.
							MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ModifyPwd, loginfo);
						}
						break;
					}

					MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("账号注册...", false, this);
				}
				break;

			case CmdEnum.Register:
			case CmdEnum.ModifyPwd:
			case CmdEnum.BindMail:
				{
					// All three replies share one result box. ret.ret becomes the callback
					// parameter, and the session is closed right after the box is shown, so each
					// submit opens a fresh connection.
					NoticeRet ret = (NoticeRet)msg.GetProtoObj(typeof(NoticeRet));

					UIMsgbox.option.reset();
					UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
					UIMsgbox.option.fCountdown = 10f;
					UIMsgbox.option.strContent = ret.str;
					UIMsgbox.option.callbackObj = gameObject;
					// The callback is looked up by this method name on the game object, so
					// renaming callbaceAccountMngOK breaks reply handling.
					UIMsgbox.option.callbackFun = "callbaceAccountMngOK";
					UIMsgbox.option.callbackParam = ret.ret;
					IBaseUI<UIMsgbox>.simpleShow();
					MonoSingleton<NetMng>.Instance.m_mainTcpSession.Close();
				}
				break;
			}
		}

		void callbaceAccountMngOK(UIMsgbox.Ret ret)
		{
			if (ret.bOK)
			{
				// A result code of 0 counts as success; any other code, or a box closed without
				// OK, leaves the panel open.
				bool isOK = ((int)ret.callBackParam == 0);
				if (isOK)
				{
					hide();
					
					IBaseUI<UILogin>.simpleShow(false, false);
					IBaseUI<UILogin>.Instance.m_inputAccount.value = m_accountMngInput1.value;
					// Password modes log in with the new password: modify-password with old
					// "abc123" and new "xyz789" logs in with "xyz789", while register and bind
					// mail use input2.
					IBaseUI<UILogin>.Instance.m_inputPassword.value = (m_curType == AccountMngHandle.FindPassword || m_curType == AccountMngHandle.ModifyPassword ? m_accountMngInput3.value : m_accountMngInput2.value);
					IBaseUI<UILogin>.Instance.onLoginEnter();

				}
			}
		}

		public void onReturn()
		{
			hide();

			IBaseUI<UILogin>.simpleShow(false, false);
		}

		public void onSelectTab(UIToggle toggle, AccountMngHandle type)
		{
			// Both the toggle turning off and the one turning on fire this; only the one turning
			// on resets the panel.
			if (toggle.value)
			{
				reset(type);
			}
		}

		public void onOK()
		{
			if (m_curType == AccountMngHandle.Regedit)
			{
				if (m_accountMngInput1.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]账号长度不能小于6位", 28);
					return;
				}
				if (m_accountMngInput2.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]密码长度不能小于6位", 28);
					return;
				}
				// In register mode the email is optional: an empty one passes and only a non-empty
				// one is checked.
				if (!string.IsNullOrEmpty(m_accountMngInput3.value) && !ConfigUtility.a(m_accountMngInput3.value))
				{
					UIFloatMng.Instance.genTopTip("[ff0000]邮箱格式不正确", 28);
					return;
				}
			}
			else if (m_curType == AccountMngHandle.BindMail)
			{
				if (m_accountMngInput1.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]账号长度不正确", 28);
					return;
				}
				if (m_accountMngInput2.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]密码长度不正确", 28);
					return;
				}
				if (!ConfigUtility.a(m_accountMngInput3.value))
				{
					UIFloatMng.Instance.genTopTip("[ff0000]邮箱格式不正确", 28);
					return;
				}
			}
			else if (m_curType == AccountMngHandle.ModifyPassword)
			{
				if (m_accountMngInput1.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]账号长度不正确", 28);
					return;
				}
				if (m_accountMngInput2.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]密码长度不正确", 28);
					return;
				}
				if (m_accountMngInput3.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]密码长度不能小于6位", 28);
					return;
				}
			}
			else if (m_curType == AccountMngHandle.FindPassword)
			{
				if (m_accountMngInput1.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]账号长度不正确", 28);
					return;
				}
				// Unlike register mode, find-password rejects an empty email.
				if (string.IsNullOrEmpty(m_accountMngInput2.value) || !ConfigUtility.a(m_accountMngInput2.value))
				{
					UIFloatMng.Instance.genTopTip("[ff0000]邮箱格式不正确", 28);
					return;
				}
				if (m_accountMngInput3.value.Length < 6)
				{
					UIFloatMng.Instance.genTopTip("[ff0000]密码长度不能小于6位", 28);
					return;
				}
			}

			// Only the connect starts here; the send happens in onPostNetMsg on ConnectSucc. The
			// port is m_nAccountServerPort, a separate field from the activation-code port.
			MonoSingleton<NetMng>.Instance.m_mainTcpSession.Connect(MonoSingleton<NetMng>.Instance.m_strAccountServerHost, MonoSingleton<NetMng>.Instance.m_nAccountServerPort, false, false);
			MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("连接服务器...", false, this);
		}
	}
}
