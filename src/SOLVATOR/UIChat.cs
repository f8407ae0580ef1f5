/*
 * Chat panel with five channel toggles, a scrolling log of the newest 30 matching records, and an
 * input box. The selected channel decides both which records are shown and where a message is
 * sent. reset keeps the toggles and the log in step with that channel; it runs again on toggle
 * changes and on lChatUpdate messages while the panel is shown. onClickSend checks the text, turns
 * an '@name text' prefix into a private message, and hands it to ChatMng.
 */
namespace SOLVATOR {
	using System.Text;
	using UnityEngine;
	
	[AddComponentMenu("GUISingletons/UIChat")]
	public class UIChat : IBaseUI<UIChat> {
		public UIToggle[] m_toggleChannels;
		public UIScrollView m_msgScrollView;
		public UILabel m_labelMsg;
		public UIInput m_inputMsg;
		
		protected ChatMng.FProto m_curChannel = ChatMng.FProto.eWorld;
		/// <summary>
		/// Channel whose bits filter the log: the four named channels map to themselves and
		/// anything else maps to eGeneral.
		/// </summary>
		protected ChatMng.FProto CurShowChannels {
			get {
				switch (m_curChannel) {
					case ChatMng.FProto.eWorld:
						return ChatMng.FProto.eWorld;
					case ChatMng.FProto.eGuild:
						return ChatMng.FProto.eGuild;
					case ChatMng.FProto.ePrivate:
						return ChatMng.FProto.ePrivate;
					case ChatMng.FProto.eSystem:
						return ChatMng.FProto.eSystem;
					default:
						return ChatMng.FProto.eGeneral;
				}
			}
		}
		/// <summary>
		/// Channel used for sending: only guild and private keep their own; world, system and
		/// general all send to world.
		/// </summary>
		protected ChatMng.FProto CurSendChannel {
			get {
				switch (m_curChannel) {
					case ChatMng.FProto.eGuild:
						return ChatMng.FProto.eGuild;
					case ChatMng.FProto.ePrivate:
						return ChatMng.FProto.ePrivate;
					default:
						return ChatMng.FProto.eWorld;
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();
			
			// Each toggle's first onChange delegate receives the toggle and its channel as
			// arguments, so onSelectChannel knows which toggle changed. This needs five toggles in
			// this order, each with a two-parameter delegate.
			m_toggleChannels[0].onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleChannels[0]);
			m_toggleChannels[0].onChange[0].parameters[1] = new EventDelegate.Parameter(ChatMng.FProto.eWorld);
			m_toggleChannels[1].onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleChannels[1]);
			m_toggleChannels[1].onChange[0].parameters[1] = new EventDelegate.Parameter(ChatMng.FProto.eGuild);
			m_toggleChannels[2].onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleChannels[2]);
			m_toggleChannels[2].onChange[0].parameters[1] = new EventDelegate.Parameter(ChatMng.FProto.ePrivate);
			m_toggleChannels[3].onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleChannels[3]);
			m_toggleChannels[3].onChange[0].parameters[1] = new EventDelegate.Parameter(ChatMng.FProto.eSystem);
			m_toggleChannels[4].onChange[0].parameters[0] = new EventDelegate.Parameter(m_toggleChannels[4]);
			m_toggleChannels[4].onChange[0].parameters[1] = new EventDelegate.Parameter(ChatMng.FProto.eGeneral);
			
			IBaseUIShareData.regeditSceneReleaseUI(this);
			
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if( MonoSingleton<LocalMng>.HasInstance )
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}

		public override void show(object param1, object param2, object param3)
		{
			base.show(param1, param2, param3);
			
			MonoSingleton<ChatMng>.Instance.checkConnect();
		}

		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			
			// Unboxes through byte, so param1 must be a boxed byte or a boxed FProto whose
			// underlying type is byte.
			m_curChannel = (ChatMng.FProto) (byte) param1;
			if (param2 != null)
			{
				m_inputMsg.value = (string) param2;
			}
			switch (m_curChannel) {
				case ChatMng.FProto.eWorld:
					m_toggleChannels[0].value = true;
					break;
				case ChatMng.FProto.eGuild:
					m_toggleChannels[1].value = true;
					break;
				case ChatMng.FProto.ePrivate:
					m_toggleChannels[2].value = true;
					break;
				case ChatMng.FProto.eSystem:
					m_toggleChannels[3].value = true;
					break;
				default:
					// Unknown channels fall back to eGeneral and its toggle.
					m_curChannel = ChatMng.FProto.eGeneral;
					m_toggleChannels[4].value = true;
					break;
			}
			
			refreshAllChatRecord();
		}

		void onSendLocalMsg(GameNet.Protocol.CMessage m)
		{
			if (!isShow())
			{
				return;
			}
			switch (m.m_protoBody.cmd)
			{
				case CmdEnum.lChatUpdate:
				{
					reset(m_curChannel, null, 0);
				}
					break;
			}
		}
		
		public void refreshAllChatRecord()
		{
			StringBuilder sbChat = new StringBuilder();
			
			int cnt = 0;
			for (int i = MonoSingleton<ChatMng>.Instance.m_listChatRecord.Count - 1; i >= 0; i--)
			{
				ChatMsg cMsg = MonoSingleton<ChatMng>.Instance.m_listChatRecord[i];
				// Keeps a record only if all of its channel bits are in the shown mask; with a
				// mask of 0b011, a record of 0b010 is kept and one of 0b100 is skipped.
				if (((byte) CurShowChannels & cMsg.channel) != cMsg.channel)
				{
					continue;
				}
				
				if (cnt > 0)
				{
					sbChat.Insert(0, "\n");
				}
				// Walking from newest to oldest and inserting at the front leaves the text oldest
				// first, one record per line.
				sbChat.Insert(0, MonoSingleton<ChatMng>.Instance.parseChatRecord(cMsg));
				cnt++;
				if (cnt >= 30)
				{
					break;
				}
			}
			
			m_labelMsg.text = sbChat.ToString();
			m_msgScrollView.InvalidateBounds();
			// The bounds are refreshed for the new text before scrolling to the end, where the
			// newest record is.
			m_msgScrollView.SetDragAmount(0, 1, false);
		}
		
		public void onSelectChannel(UIToggle toggle, ChatMng.FProto channel)
		{
			if (toggle.value)
			{
				reset(channel, null, 0);
			}
		}
		
		public void onClickSend()
		{
			string mChatMsg = ConfigUtility.fixString(m_inputMsg.value);
			if (string.IsNullOrEmpty(mChatMsg))
			{
				return;
			}
			// The private tab needs an '@' target; the typed text stays in the box for editing.
			if (CurSendChannel == ChatMng.FProto.ePrivate && mChatMsg[0] != '@')
			{
				MonoSingleton<ChatMng>.Instance.addLocalChatRecord(ChatMng.FProto.ePrivate, "[ff0000]私聊格式为: @xxx 内容");
				return;
			}
			if (CurSendChannel == ChatMng.FProto.eGuild)
			{
				if (MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo == null  ||  MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.guildID == 0)
				{
					MonoSingleton<ChatMng>.Instance.addLocalChatRecord(ChatMng.FProto.eGuild, "[ff0000]你还没有加入公会");
					return;
				}
			}
			
			System.Collections.Generic.List<SocialInfo> destSocials = null;
			string prefix = string.Empty;
			int iSendMsgLen = mChatMsg.Length;
			// Example: '@Bob hi' gives indexSpace 4, name 'Bob', text 'hi' and prefix '@Bob '; '@
			// hi', or '@Bob' with no space, is rejected.
			if (mChatMsg[0] == '@')
			{
				int indexSpace = mChatMsg.IndexOf(' ');
				if (indexSpace > 1)
				{
					if (CurSendChannel != ChatMng.FProto.ePrivate)
					{
						// Switching the channel here also changes CurSendChannel, so the sendChat
						// call below uses the private channel.
						reset(ChatMng.FProto.ePrivate, null, 0);
					}
					string name = mChatMsg.Substring(1, indexSpace - 1);
					if (indexSpace + 1 < iSendMsgLen)
					{
						mChatMsg = mChatMsg.Substring(indexSpace + 1);
					}
					else
					{
						// If nothing follows the space, no message is sent and no error is shown.
						return;
					}
					prefix = '@' + name + ' ';
					destSocials = new System.Collections.Generic.List<SocialInfo>();
					destSocials.Add(new SocialInfo {name = name});
				}
				else
				{
					MonoSingleton<ChatMng>.Instance.addLocalChatRecord(ChatMng.FProto.ePrivate, "[ff0000]私聊格式为: @xxx 内容");
					return;
				}
			}
			
			if (!MonoSingleton<ChatMng>.Instance.sendChat(mChatMsg, CurSendChannel, destSocials))
			{
				return;
			}
			
			// On success the input keeps only the '@name ' prefix, so the next message goes to the
			// same player; other sends clear the box.
			m_inputMsg.value = prefix;
		}
	}
}
