using System.Collections.Generic;
using GameNet.Protocol;
using SOLVATOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// chat over the chat session, its overlay line, its player links and the other players in town
	[Collection("game")]
	public class ChatTests
	{
		readonly GameFixture g;
		public ChatTests(GameFixture game) { g = game; }

		static RoleInfo s_friend;

		// another player: a role of its own account (made once), then back in town as this issue's player; its client is a plain session
		RoleInfo friend()
		{
			if (s_friend == null)
			{
				g.toLogin();
				g.enterTown("friend10");
				RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
				s_friend = new RoleInfo { dbid = role.dbid, name = role.name, level = role.level };
				g.toLogin();
			}
			TownTests.enterOwn(g);
			return s_friend;
		}

		TCPSession connect()
		{
			TCPSession other = new TCPSession(msg => { });
			other.Connect("127.0.0.1", g.m_server.Port, false, false);
			g.waitUntil(() => other.IsConnected, 5f, "other player not connected");
			return other;
		}

		[Fact]
		public void worldMessageShowsInTheChatAndTheOverlayLine()
		{
			TownTests.enterOwn(g);
			g.run("click UIGlobal/Btn_chat");
			g.waitShown("UIChat");
			g.waitUntil(() => MonoSingleton<NetMng>.Instance.m_chatTcpSession.IsConnected, 5f, "chat not connected");
			g.run("toggle UIChat/Tab_world");
			g.run("type UIChat/m_inputMsg hello town");
			g.run("click UIChat/Btn_send");
			g.waitUntil(() => g.label("UIChat/m_labelMsg").Contains("hello town"), 5f, "message not back");
			Assert.Contains("[世界]", g.label("UIChat/m_labelMsg"));
			Assert.Contains("hello town", g.label("UIGlobal/m_labelSimpleChat"));

			// the guild channel needs a guild, the private one "@name text"
			g.run("toggle UIChat/Tab_guild");
			g.run("type UIChat/m_inputMsg hi guild");
			g.run("click UIChat/Btn_send");
			Assert.Contains("你还没有加入公会", g.label("UIChat/m_labelMsg"));
			g.run("toggle UIChat/Tab_private");
			g.run("type UIChat/m_inputMsg no receiver");
			g.run("click UIChat/Btn_send");
			Assert.Contains("私聊格式为: @xxx 内容", g.label("UIChat/m_labelMsg"));
			TownTests.close(g, "UIChat");
		}

		// a devil drawn (a rare item) goes round every player's marquee and the system chat, the draw itself on the item ticker
		[Fact]
		public void aRareItemGotGoesRoundTheMarqueeAndTheDrawTheItemTicker()
		{
			TownTests.enterOwn(g);
			RoleInfo role = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			// the devil draw: free once a day, else 100 diamonds
			g.m_server.grow(role.account, role.level, 100);
			g.run("click UITownMain/m_imgLottery");
			g.waitShown("UITownLottery");
			g.run("click UITownLottery/Btn_onClickLotteryDevil");
			g.waitUntil(() => g.label("UIGlobal/m_itemTipLabel") == role.name + " 抽到了 炎魔", 5f, "draw not on the item ticker");
			string news = ChatDefine.ChatPrefix(ChatDefine.ChatEnum.eSpeaker) + role.name + " 获得了 炎魔";
			Assert.Contains(MonoSingleton<ChatMng>.Instance.m_listChatRecord, chat => chat.content == news);
			g.waitUntil(() => g.label("UIGlobal/m_worldMsgLabel") == news, 30f, "not on the marquee");
			TownTests.close(g, "UITownLottery");
		}

		[Fact]
		public void privateMessageLinksToTheSendersMenuAndProfile()
		{
			RoleInfo other = friend();
			RoleInfo self = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			g.run("click UIGlobal/Btn_chat");
			g.waitShown("UIChat");
			g.waitUntil(() => MonoSingleton<NetMng>.Instance.m_chatTcpSession.IsConnected, 5f, "chat not connected");
			// our own private line tells the server which session is ours
			g.run("type UIChat/m_inputMsg @" + other.name + " hi");
			g.run("click UIChat/Btn_send");
			g.waitUntil(() => g.label("UIChat/m_labelMsg").Contains("@" + other.name), 5f, "own private line not back");

			TCPSession session = connect();
			session.Send(CmdEnum.Chat, new ChatMsg { channel = (byte)ChatMng.FProto.ePrivate, content = "hi back",
				sender = new SocialInfo { dbid = other.dbid, name = other.name }, receivers = new List<SocialInfo> { new SocialInfo { name = self.name } } });
			g.waitUntil(() => g.label("UIChat/m_labelMsg").Contains("hi back"), 5f, "private message not received");
			session.Close();

			// the sender's name is a link: tapped, it opens the player's menu, and its info the player's profile
			UILabel text = IBaseUI<UIChat>.Instance.m_labelMsg;
			string line = text.text.Substring(text.text.LastIndexOf('\n') + 1);
			text.text = line;
			UICamera.lastWorldPosition = text.cachedTransform.position + new Vector3((0.5f * (text.fontSize + text.spacingX)) - text.printedSize.x * text.pivotOffset.x, 0f, 0f);
			g.run("click UIChat/m_labelMsg");
			g.waitShown("UIPlayerMenu");
			Assert.Equal(other.name, IBaseUI<UIPlayerMenu>.Instance.m_labelTitle.text);
			Assert.Equal("查看信息", g.label("UIPlayerMenu/Menu1/Label"));
			g.run("click UIPlayerMenu/Menu1");
			g.waitUntil(() => MonoSingleton<LocalMng>.Instance.getOtherRoleInfo(other.dbid, other.name, false).isComplete, 5f, "profile not received");
			Assert.Equal(other.level, MonoSingleton<LocalMng>.Instance.getOtherRoleInfo(other.dbid, null, false).level);
			g.waitShown("UITownPlayer");
			TownTests.close(g, "UITownPlayer");
			TownTests.close(g, "UIChat");

			// the menu on one's own name (as its link opens it) closes by its button; its info is one's own role
			UIPlayerMenu.showMenu_1(self.dbid, self.name);
			g.run("click UIPlayerMenu/Panel_base/Btn_close");
			g.waitUntil(() => !g.shown("UIPlayerMenu"), 5f, "menu stays");
			UIPlayerMenu.showMenu_1(self.dbid, self.name);
			g.run("click UIPlayerMenu/Menu1");
			g.waitShown("UITownPlayer");
			Assert.True(IBaseUI<UITownPlayer>.Instance.IsLocalPlayer);
			TownTests.close(g, "UITownPlayer");
		}

		[Fact]
		public void anotherPlayerInTownAppearsNearbyAndATapOnItOpensItsMenu()
		{
			RoleInfo other = friend();
			Unit self = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			// it looks like us (its looks are not what is tested), under its own id and name
			TownAoiData aoi = TownAoiData.fromRoleInfo(MonoSingleton<LocalMng>.Instance.m_roleInfo);
			aoi.dbid = other.dbid;
			aoi.name = other.name;
			aoi.sceneID = MonoSingleton<SceneMng>.Instance.m_curSceneID;
			// beside us as the camera sees it, so that a tap on it does not land on us
			aoi.pos = self.m_cachedTransform.localPosition + MonoSingleton<SceneCamera>.Instance.ValidCamera.transform.right * 2f;
			TCPSession session = connect();
			// the other client sends its place every few seconds, as ours does; ours gets it back with its own
			Unit shown = null;
			g.waitUntil(() =>
			{
				session.Send(CmdEnum.TownAoi, aoi);
				shown = MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.People)?.Find(u => u != null && u.m_customData is TownAoiData d && d.dbid == other.dbid);
				return shown != null;
			}, 20f, "other player not shown");

			// tapped where it stands on the screen (the press and release land on the joystick's area): its menu opens
			Vector3 at = MonoSingleton<SceneCamera>.Instance.ValidCamera.WorldToScreenPoint(shown.m_cachedTransform.position + Vector3.up * 0.5f);
			g.run("click UIJoystick/m_wholeCollide " + at.x + " " + at.y);
			g.waitShown("UIPlayerMenu");
			Assert.Equal(other.name, IBaseUI<UIPlayerMenu>.Instance.m_labelTitle.text);
			TownTests.close(g, "UIPlayerMenu");
			session.Close();
		}
	}
}
