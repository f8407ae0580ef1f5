/*
 * Shows the game-server list six entries per page, plus a separate button for the account's
 * last-used server, and starts the connect-and-login chain for the chosen one. Every selection and
 * page change goes back through reset with a page and a server index, which recomputes the history
 * entry, clamps both values and redraws all buttons. onSelectOK connects the main TCP session.
 * onPostNetMsg then steps through the ConnectSucc, Login and RoleList replies, sending the next
 * request each time, and ends by opening role selection or entering town.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR {
	[AddComponentMenu("GUISingletons/UISelectServer")]
	public class UISelectServer : IBaseUI<UISelectServer> {
        public UIButton m_serverNearBtn = null;
        public UIButton[] m_serverBtns = null;
        public UIButton m_pageUpBtn = null;
        public UIButton m_pageDownBtn = null;
        /// <summary>
        /// These hold the page shown, the server index across the whole list, and the last-used
        /// server's index or -1. Only reset writes them.
        /// </summary>
        protected int m_curPage;
        protected int m_curGlobalIndex;
        protected int m_curHistoryIndex = -1;

        protected int PageCount {
            get {
                ServerList serverList = MonoSingleton<LocalMng>.Instance.m_serverInfoList;
                // Pages of six are rounded up and are at least 1. For example, 13 servers give 2 +
                // 1 = 3 pages, and an empty list gives 1.
                int ret = serverList.servers.Count / 6;
                if (serverList.servers.Count % 6 > 0) {
                    ret += 1;
                }
                return Mathf.Max(1, ret);
            }
        }
        protected int LocalIndex {
            get {
                // This is the selected server's slot within the shown page, or -1 when it lies on
                // another page. For example, index 8 is slot 2 on page 1 and -1 on page 0.
                int page = m_curGlobalIndex / 6;
                if (page == m_curPage) {
                    return m_curGlobalIndex % 6;
                }
                else {
                    return -1;
                }
            }
        }

        protected override void Awake()
		{
			base.Awake ();

			IBaseUIShareData.regeditSceneReleaseUI (this);
			// network or message
			MonoSingleton<NetMng>.Instance.regeditListener( onPostNetMsg );
		}
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // network or message
            if (MonoSingleton<NetMng>.HasInstance)
            {
                MonoSingleton<NetMng>.Instance.releaseListener(onPostNetMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
		{
            base.reset(param1, param2, param3);

            ServerList serverList = MonoSingleton<LocalMng>.Instance.m_serverInfoList;
            int nServer = serverList.servers.Count;
            // Both parameters are unboxed as int, so callers must pass boxed ints.
            int A_index = (int)param1;
            int a_index = (int)param2;
            int historyIndex = -1;

            // set the history server
            List<HistoryServerCfg> historyServerCfgList = MonoSingleton<Config>.Instance.getHistoryServerCfgList(MonoSingleton<NetMng>.Instance.m_curLoginInfo.account, true);
            if (historyServerCfgList.Count > 0) {
                for (int i = 0; i < nServer; i++) {
                    ServerInfo server = serverList.servers[i];
                    if (server.serverName.Equals(historyServerCfgList[0].serverInfo.serverName)) {
                        historyIndex = i;
                        break;
                    }
                }
            }
            // A negative index selects the last-used server. If there is none, the clamp below
            // lands on index 0.
            if (a_index < 0) {
                a_index = historyIndex;
            }
            // Clamping keeps page and index in range after onPageUp or onPageDown steps past an
            // end.
            m_curPage = Mathf.Clamp(A_index, 0, PageCount - 1);
            m_curGlobalIndex = Mathf.Clamp(a_index, 0, nServer - 1);
            m_curHistoryIndex = historyIndex;

            // set the display items
            setItem(m_serverNearBtn, m_curHistoryIndex);
            for (int i = 0; i < 6; i++) {
                setItem(m_serverBtns[i], m_curPage * 6 + i);
            }

            // page buttons
            m_pageUpBtn.gameObject.SetActive(m_curPage < PageCount - 1);
            m_pageDownBtn.gameObject.SetActive(m_curPage > 0);
        }

        private void setItem(UIButton item, int index) {
            ServerList serverList = MonoSingleton<LocalMng>.Instance.m_serverInfoList;
            if (index >= 0 && index < serverList.servers.Count) {
                item.gameObject.SetActive(true);
                UILabel server = item.transform.FindChild("Txt_name").GetComponent<UILabel>();
                UISprite selectFlag = item.transform.FindChild("Img_selectFlag").GetComponent<UISprite>();
                UISprite status = item.transform.FindChild("Img_flag").GetComponent<UISprite>();

                ServerInfo serverInfo = serverList.servers[index];
                server.text = serverInfo.serverName;

                // The select mark compares global indexes. It therefore shows on both the
                // last-used button and the page slot when they are the same server.
                selectFlag.gameObject.SetActive(m_curGlobalIndex == index);

                // The status bits are tested in this order, and only the first one set picks the
                // sprite. Bit 1 is also the one onSelectOK refuses to connect to.
                if ((serverInfo.gameServerStatus & 1) == 1) {
                    status.spriteName = "weihu";
                }
                else if ((serverInfo.gameServerStatus & 16) == 16) {
                    status.spriteName = "zuixin";
                }
                else if ((serverInfo.gameServerStatus & 8) == 8) {
                    status.spriteName = "huobao";
                }
                else if ((serverInfo.gameServerStatus & 32) == 32) {
                    status.spriteName = "xinpin";
                }
                else {
                    status.spriteName = "empty";
                }

                // about the button
                item.onClick[0].parameters[0] = new EventDelegate.Parameter(index);
            }
            else {
                item.gameObject.SetActive(false);
            }
        }

		void onPostNetMsg(CMessage msg)
		{
            if (!isShow())
            {
                return;
            }
            // Replies from any socket other than the main TCP session are ignored.
            if (msg.m_socketHashCode != MonoSingleton<NetMng>.Instance.m_mainTcpSession.SocketHashCode)
			{
				return;
			}

			// switch by cmd
			CmdEnum cmd = msg.m_protoBody.cmd;
			switch (cmd)
			{
			case CmdEnum.ConnectSucc:
        		{
        			// Once connected, this sends login with the stored account and sid and the
        			// chosen server's ID.
        			LoginInfo logininfo = new LoginInfo();
        			logininfo.account = MonoSingleton<NetMng>.Instance.m_curLoginInfo.account;
        			logininfo.sid = MonoSingleton<NetMng>.Instance.m_curLoginInfo.sid;
        			logininfo.serverID = MonoSingleton<NetMng>.Instance.m_curGameServerInfo.serverID;
        			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.Login, logininfo);
        			MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("获取角色数据...", true, this);
                }
				break;

            case CmdEnum.Login:
                {
                    NoticeRet noticeRet = (NoticeRet)msg.GetProtoObj(typeof(NoticeRet));
                    int ret = noticeRet.ret;
                    // ret 0 moves on to the role-list request. Any other code shows a disconnect
                    // box with the server's text.
                    if (ret == 0) {
                        // message waiting
                        MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.RoleList);
                        MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("获取角色数据...", true, this);
                    }
                    else {
                        MonoSingleton<NetMng>.Instance.showDisconnectedMsgbox(noticeRet.str, true, this, false, 250);
                    }
                }
                break;

            case CmdEnum.RoleList:
                {
                    // load the role
                    MonoSingleton<LocalMng>.Instance.m_roleInfo = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
                    MonoSingleton<LocalMng>.Instance.m_roleInfo.updateVocationData();
                    // A null vocations list after updateVocationData takes the role-creation path.
                    // The hide and the switch of UIs run inside the black fade's delayed callback,
                    // not immediately.
                    if (MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations == null) {
                        // show the role create UI
                        System.Action delayCallFun = () => {
                            hide();
                            IBaseUI<UISelectRole>.simpleShow(-1);

                            // call lightweight context function
                            MonoSingleton<CSLightMng>.Instance.callCurEntryMemberFun("update");
                        };
                        System.Action finishedCallFun = () => {};
                        IBaseUI<UIBlackFade>.simpleShow(delayCallFun, finishedCallFun, 2f);
                    }
                    else {
                        // start to enter
                        MonoSingleton<LocalMng>.Instance.startEnterTown();
                    }
                }
                break;

            default:
				// do nothing.
				break;
			}
		}

		public void onReturn()
		{
            MonoSingleton<PlatformMng>.Instance.LoginOut();
		}
        public void onSelectServer(int index) {
            // Keeps the current page while selecting, so the clicked slot's page stays in view.
            reset(m_curPage, index, 0);
        }
        public void onPageUp() {
            reset(m_curPage+1, m_curGlobalIndex, 0);
        }
        public void onPageDown() {
            reset(m_curPage-1, m_curGlobalIndex, 0);
        }
		public void onSelectOK()
        {
            // A server with status bit 1 set gets no connection attempt and no feedback.
            if (m_curGlobalIndex >= 0) {
                ServerList serverList = MonoSingleton<LocalMng>.Instance.m_serverInfoList;
                ServerInfo serverInfo = serverList.servers[m_curGlobalIndex];
                if ((serverInfo.gameServerStatus & 1) != 1) {
                    // The chosen server is stored before connecting because the ConnectSucc
                    // handler reads its serverID.
                    MonoSingleton<NetMng>.Instance.m_curGameServerInfo = serverInfo;
                    MonoSingleton<NetMng>.Instance.m_mainTcpSession.Connect(serverInfo.gameServerHost, serverInfo.gameServerport, true, true);
                    MonoSingleton<NetMng>.Instance.showWaitServerMsgbox("连接游戏服务器...", true, this);
                    
                    MonoSingleton<PlatformMng>.Instance.SelectGameServer((uint)serverInfo.serverID, serverInfo.serverName);
                }
            }
        }
	}
}
