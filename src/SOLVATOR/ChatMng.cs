/*
 * Keeps the client's chat record. sendChat builds a ChatMsg from the local role and sends it over
 * NetMng's chat session. Awake registers onPostNetMsg, so each incoming Chat proto joins the same
 * record that addLocalChatRecord feeds with local lines. addChatRecord caps the list and posts
 * lChatUpdate for views to redraw, and parseChatRecord turns one record into display text. Clear
 * empties the record and closes the chat session.
 */
namespace SOLVATOR {
	using System.Collections.Generic;
	using GameNet.Protocol;
	using UnityEngine;

	/// <summary>
	/// 聊天: messages go over NetMng's chat session; received and local ones are kept as the chat record
	/// </summary>
	[AddComponentMenu("MonoSingletons/ChatMng")]
	public class ChatMng : MonoSingleton<ChatMng>
	{
		// channels are bits: a record has one, a view shows a set (eGeneral: all)
		public enum FProto : byte
		{
			eWorld = 1,
			eGuild = 2,
			ePrivate = 4,
			eSystem = 8,
			eGeneral = 15,
		}

		public const int MaxChatRecordCount = 100;

		public List<ChatMsg> m_listChatRecord = new List<ChatMsg>();

		protected override void Awake()
		{
			base.Awake();
			// Paired with releaseListener in OnDestroy, so the callback is registered for this
			// manager's lifetime.
			MonoSingleton<NetMng>.Instance.regeditListener(onPostNetMsg);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The HasInstance check keeps the release from running when NetMng has no instance
			// left.
			if (MonoSingleton<NetMng>.HasInstance)
				MonoSingleton<NetMng>.Instance.releaseListener(onPostNetMsg);
		}

		// the chat session goes to the game server of the login
		public void checkConnect()
		{
			NetMng netMng = MonoSingleton<NetMng>.Instance;
			// Does nothing while already connected or connecting, or before a game server is
			// known, so repeated calls don't start a second connect.
			if (!netMng.m_chatTcpSession.IsConnected && !netMng.m_chatTcpSession.IsConnecting && netMng.m_curGameServerInfo != null)
				netMng.m_chatTcpSession.Connect(netMng.m_curGameServerInfo.gameServerHost, netMng.m_curGameServerInfo.gameServerport, true, true);
		}

		public bool sendChat(string content, FProto channel, List<SocialInfo> receivers)
		{
			NetMng netMng = MonoSingleton<NetMng>.Instance;
			// Not connected: it starts a connection, adds a red system line asking the player to
			// try again later, and returns false. The message is dropped, not queued.
			if (!netMng.m_chatTcpSession.IsConnected)
			{
				checkConnect();
				addLocalChatRecord(FProto.eSystem, "[ff0000]正在连接聊天服务器，请稍后再试");
				return false;
			}

			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			ChatMsg msg = new ChatMsg();
			msg.channel = (byte)channel;
			msg.content = content;
			// vip is nullable on the role and goes out as 0 when unset.
			msg.sender = new SocialInfo { dbid = role.dbid, name = role.name, vip = role.vip ?? 0, level = (uint)role.level };
			msg.receivers = receivers;
			netMng.SendProto(CmdEnum.Chat, msg, netMng.m_chatTcpSession);
			return true;
		}

		private void onPostNetMsg(CMessage msg)
		{
			if (msg.m_protoBody.cmd == CmdEnum.Chat)
				addChatRecord((ChatMsg)msg.GetProtoObj(typeof(ChatMsg)));
		}

		public void addLocalChatRecord(FProto channel, string content)
		{
			ChatMsg msg = new ChatMsg();
			msg.channel = (byte)channel;
			msg.content = content;
			addChatRecord(msg);
		}

		public void addLocalChatRecord(ChatDefine.ChatEnum channel, string content)
		{
			addLocalChatRecord((FProto)channel, content);
		}

		private void addChatRecord(ChatMsg msg)
		{
			// Holds at most MaxChatRecordCount (100) entries. Adding the 101st removes index 0,
			// the oldest.
			if (m_listChatRecord.Count >= MaxChatRecordCount)
				m_listChatRecord.RemoveAt(0);
			m_listChatRecord.Add(msg);
			MonoSingleton<LocalMng>.Instance.sendMsg(new CMessage(CmdEnum.lChatUpdate));
		}

		// "[channel]sender: content" (the sender a link to its player menu), private ones name the receiver
		public string parseChatRecord(ChatMsg msg)
		{
			// The channel byte picks the prefix. Any value other than the four FProto channels,
			// eSpeaker 16 among them, gets the speaker prefix.
			string text = ChatDefine.ChatPrefix((ChatDefine.ChatEnum)msg.channel);
			// Local records have no sender and show only the prefix and the content.
			if (msg.sender != null)
			{
				text += "[00ff00]" + MonoSingleton<HypertextMng>.Instance.genHypertext(HT.CHAT_LINK_USER_INFO_FULL, msg.sender.dbid + "@" + msg.sender.name, msg.sender.name) + "[-]";
				if (msg.receivers != null && msg.receivers.Count > 0)
					text += "@" + msg.receivers[0].name;
				text += ": ";
			}
			return text + msg.content;
		}

		public override void Clear()
		{
			base.Clear();
			m_listChatRecord.Clear();
			MonoSingleton<NetMng>.Instance.m_chatTcpSession.Close();
		}
	}
}
