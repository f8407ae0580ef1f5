/*
 * Routes traffic for a main and a chat TCP session into the Unity frame loop and out to registered
 * listeners. Awake gives both sessions onPostNetMsg, which only enqueues under a lock. Update
 * holds the same lock, advances both sessions and drains the shared queue within a per-frame time
 * budget. It matches each message to its session by socket hash and broadcasts it through sendMsg
 * to every delegate added by regeditListener. SendProto sends at once; waitSendProto retries from
 * a coroutine once the session is connected. Helpers convert between seconds from
 * TCPSession.BaseTimeTicks and formatted dates.
 */
using GameNet.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("MonoSingletons/NetMng")]
    public class NetMng : MonoSingleton<NetMng>
    {
        /// <summary>
        /// Countdown in seconds for the waiting dialog in showWaitServerMsgbox; TipWaitTime below
        /// does the same for showDisconnectedMsgbox.
        /// </summary>
        private const float ConnectWaitTime = 10;
        private const float TipWaitTime = 10;

        public static uint TomorrowDelaySecond;
        public string m_strServerNotice = string.Empty;

        /// <summary>
        /// Default target of every SendProto and waitSendProto overload given a null session, and
        /// the source of all the time properties at the end of the class.
        /// </summary>
        public TCPSession m_mainTcpSession;
        public TCPSession m_chatTcpSession;
        /// <summary>
        /// Multicast delegate holding every listener; null when none are registered.
        /// </summary>
        private TcpDelegate m_onPostNetMsg;
        /// <summary>
        /// Shared by both sessions and touched only inside the SyncRoot lock: onPostNetMsg adds to
        /// it, Update removes from it and closeAllTcpSession empties it.
        /// </summary>
        public Queue<CMessage> m_queueNetMsg;
        public string m_strAccountServerHost;
        public int m_nAccountServerPort;
        public int m_nAccountCodePort = 8102;   // the account server's web side (activation codes)
        public LoginInfo m_curLoginInfo;   //由Sid创建的LoginInfo
        public ServerInfo m_curGameServerInfo;  //客户端处理的游戏服务器列表,需要做筛选以及校正
        /// <summary>
        /// Seconds of real time Update may spend handling messages per frame; adapted each frame
        /// between 0.02 and 0.05.
        /// </summary>
        private float MsgProcessGap = 0.02f;

        public NetMng()
        {
            m_queueNetMsg = new Queue<CMessage>();
        }

        static NetMng()
        {
        }

        /// <summary>
        /// Length of the delegate's invocation list, so a delegate registered twice counts twice; 0
        /// while the field is null.
        /// </summary>
        public int ListenerCount
        {
            get
            {
                return m_onPostNetMsg != null ? m_onPostNetMsg.GetInvocationList().Length : 0;
            }
        }

        /// <summary>
        /// Delegate combination appends, so registering the same delegate twice makes it run twice
        /// per message and needs two releases.
        /// </summary>
        public void regeditListener(TcpDelegate _delegate)
        {
            if (m_onPostNetMsg == null)
            {
                m_onPostNetMsg = _delegate;
            }
            else
            {
                m_onPostNetMsg = m_onPostNetMsg + _delegate;
            }
        }

        /// <summary>
        /// Delegate subtraction removes the last matching entry and leaves the field null once the
        /// final one is gone; removing an unregistered delegate changes nothing.
        /// </summary>
        public void releaseListener(TcpDelegate _delegate)
        {
            if (m_onPostNetMsg != null)
            {
                m_onPostNetMsg = m_onPostNetMsg - _delegate;
            }
        }

        /// <summary>
        /// Calls the listeners synchronously in registration order; if one throws, the later ones
        /// are not reached for this message, and the error is logged with the command.
        /// </summary>
        public void sendMsg(CMessage _msg)
        {
            try
            {
                if (m_onPostNetMsg != null)
                {
                    m_onPostNetMsg(_msg);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("PostNetMsg process error: " + _msg.m_protoBody.cmd + "  " + ex);
            }
        }

        /// <summary>
        /// Both sessions post into one queue through the same callback; Update later tells their
        /// messages apart by socket hash.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_mainTcpSession = new TCPSession(onPostNetMsg);
            m_chatTcpSession = new TCPSession(onPostNetMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Closing also clears the queue, so no message is dispatched after the component goes
            // away.
            closeAllTcpSession();
        }

        void Update()
        {
            // Same lock object as onPostNetMsg and closeAllTcpSession, so enqueuing, draining and
            // closing never interleave.
            lock (d.TcpSocket.SyncRoot)
            {
                m_mainTcpSession.Update();
                m_chatTcpSession.Update();

                // 分段执行消息，避免卡顿
                float beginTime = Time.realtimeSinceStartup;
                // The count is taken after both sessions update, so messages they produced this
                // frame are included. A backlog over 50 raises the budget by 1 ms per frame up to
                // 50 ms; otherwise it falls back by 1 ms toward 20 ms. From 0.02, thirty busy
                // frames reach the cap.
                int count = m_queueNetMsg.Count;
                if (count > 50)
                    MsgProcessGap = Mathf.Min(0.05f, MsgProcessGap + 0.001f);
                else
                    MsgProcessGap = Mathf.Max(0.02f, MsgProcessGap - 0.001f);
                // Runs at most the snapshot count, so messages queued by listeners during the loop
                // wait for the next frame.
                while (count > 0)
                {
                    count--;
                    // The time budget applies only once fewer than 100 iterations remain. With 250
                    // queued, the first 150 are handled whatever the time taken, then the rest
                    // until MsgProcessGap runs out.
                    if (count < 100)
                        if (Time.realtimeSinceStartup - beginTime > MsgProcessGap)
                            break;
                    // The queue can be shorter than the snapshot if a listener cleared it, for
                    // example through closeAllTcpSession.
                    if (m_queueNetMsg.Count == 0)
                        break;
                    CMessage netMsg = m_queueNetMsg.Dequeue();

                    TCPSession tcpSession = null;
                    // A message whose hash matches neither current socket came from a closed or
                    // replaced connection; it is logged and dropped without reaching listeners.
                    if (netMsg.m_socketHashCode == m_mainTcpSession.SocketHashCode)
                        tcpSession = m_mainTcpSession;
                    else if (netMsg.m_socketHashCode == m_chatTcpSession.SocketHashCode)
                        tcpSession = m_chatTcpSession;
                    else
                    {
                        d.DebugLog.Log(D.z.Debug, string.Format("[{0}]Obsolete socket msg, CMD ID: {1}(0x{2:x000}), msgHash({3})",
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm"), netMsg.m_protoBody.cmd, (int)netMsg.m_protoBody.cmd, netMsg.m_socketHashCode));
                        continue;
                    }
                    // 网络出现异常
                    if (netMsg.m_protoBody.cmd == CmdEnum.ConnectFailed ||
                        netMsg.m_protoBody.cmd == CmdEnum.Disconnect)
                    {
                        // Acted on only when the session is not reconnecting and has no retries
                        // left; otherwise the failure falls through to sendMsg so listeners still
                        // see it.
                        if (!tcpSession.IsConnecting &&
                            tcpSession.RemainReConnectCount == 0)
                        {
                            if (tcpSession.Equals(m_mainTcpSession))
                            {
                                // For the main session the rest of the queue is dropped. Outside a
                                // fight scene the dialog closes both sessions; inside one, two
                                // more reconnect attempts are granted instead.
                                m_queueNetMsg.Clear();
                                if (!MonoSingleton<SceneMng>.Instance.isFightScene)
                                    showDisconnectedMsgbox(netMsg.m_protoBody.cmd == CmdEnum.Disconnect ? "断开连接" : "连接失败",
                                        true, null, false, 250);
                                else
                                    m_mainTcpSession.RemainReConnectCount = 2;
                                // Ends this frame's processing; the failure message itself is not
                                // broadcast. A chat-session failure is skipped the same way via
                                // continue.
                                break;
                            }
                            else
                                continue;
                        }
                    }
                    // 游戏底层连接恢复处理，区分GameServer和AccountServer
                    // GameServer连接成功发送最新登录协议
                    else if (netMsg.m_protoBody.cmd == CmdEnum.ConnectSucc &&
                             MonoSingleton<LocalMng>.Instance.m_roleInfo != null &&
                             m_curLoginInfo != null && !string.IsNullOrEmpty(m_curLoginInfo.sid))
                    {
                        // After a reconnect with a role loaded and a stored sid, Login is resent
                        // on the same session before listeners see ConnectSucc.
                        // m_curGameServerInfo must be set by then.
                        LoginInfo loginInfo = new LoginInfo();
                        loginInfo.account = m_curLoginInfo.account;
                        loginInfo.sid = m_curLoginInfo.sid;
                        loginInfo.serverID = m_curGameServerInfo.serverID;
                        SendProto(CmdEnum.Login, loginInfo, tcpSession);
                    }
                    // Every message reaching here is broadcast, including ConnectSucc and failures
                    // that still have retries.
                    sendMsg(netMsg);
                }
            }
        }

        public void closeAllTcpSession()
        {
            lock (d.TcpSocket.SyncRoot)
            {
                m_mainTcpSession.Close();
                m_chatTcpSession.Close();
                // Undispatched messages are discarded, including any from the sessions just
                // closed.
                m_queueNetMsg.Clear();
            }
        }

        /// <summary>
        /// Callback handed to both sessions in Awake; it only queues, and dispatch happens in
        /// Update.
        /// </summary>
        private void onPostNetMsg(CMessage _msg)
        {
            lock (d.TcpSocket.SyncRoot)
            {
                m_queueNetMsg.Enqueue(_msg);
            }
        }

        //up to 1s(default), else return -1
        public int ping(string strDomainOrHost, float fTime = 1.0f)
        {
            IPAddress address;	//target ip address
            // Anything that is not an IP literal goes through DNS and uses the first address; a
            // DNS error or an empty address list is caught and gives -1.
            if (!IPAddress.TryParse(strDomainOrHost, out address))
            {
                try
                {
                    address = Dns.GetHostEntry(strDomainOrHost).AddressList[0];
                }
                catch (Exception ex)
                {
                    d.DebugLog.Error(D.z.Debug, string.Format("ping({0}) do dns failed: {1}", strDomainOrHost, ex.Message));
                    return -1;
                }
            }
            // Polls in a loop within this call, without yielding, until the Ping is done or fTime
            // seconds have passed; a timeout gives -1, otherwise the Ping's time value.
            float realtimeBegin = Time.realtimeSinceStartup;	//start timer
            Ping net_agent = new Ping(address.ToString());

            while (!net_agent.isDone)
            {
                if (Time.realtimeSinceStartup - realtimeBegin > fTime)
                {
                    return -1;
                }
            }
            return net_agent.time;
        }

        /// <summary>
        /// Seconds are counted from TCPSession.BaseTimeTicks: 90 gives the base time plus 1 minute
        /// 30 seconds. An invalid format is logged and yields an empty string.
        /// </summary>
        public string secondsToDate(uint totalSeconds, string format = "yyyy/MM/dd HH:mm:ss")
        {
            try
            {
                DateTime timeStart = new DateTime(TCPSession.BaseTimeTicks);				//我们的起始时间
                DateTime timeResult = timeStart.AddSeconds(totalSeconds);	//时间计算结果
                return timeResult.ToString(format);							//输出格式化后的字符串
            }
            catch (FormatException)
            {
                d.DebugLog.Error(D.z.Debug, string.Format("format ({0}) is not invalid", format));
            }
            return string.Empty;
        }

        //eg: today=3/2/2015 11:00:00,ts=1/1/2016 12:00:00
        //=2days, =2 days 01 hours, =1 hours 30minutes, =30 minutes
        public string secondsToDateSimple(uint seconds)
        {
            //now ts fromat second
            uint cur = CurServerTime32;
            // Done in long so a target after the current server time gives a negative value
            // instead of wrapping uint. Positive means past and uses the "前" suffixes; zero or
            // negative means future and uses the "后" suffixes.
            long ts = (long)cur - seconds;
            if (ts > 0)
            {
                //past            
                long day = ts / (24 * 60 * 60);
                // Only the largest nonzero unit is reported: 93784 s is 1 day, so 1 day plus the
                // past suffix; 7500 s gives 2 hours. Under a minute in either direction gives
                // "刚刚".
                long hours = (ts % (24 * 60 * 60)) / 3600;
                long min = (ts % (24 * 60 * 60)) % 3600 / 60;
                if (day > 0)
                {
                    return day.ToString() + "天前";
                }
                else if (hours > 0)
                {
                    return hours.ToString() + "小时前";
                }
                else if (min > 0)
                {
                    return min.ToString() + "分钟前";
                }

                //eg: < 1 minutes return "刚刚"
                return "刚刚";
            }
            else
            {
                ts = -ts;

                //furure
                long day = ts / (24 * 60 * 60);
                long hours = (ts % (24 * 60 * 60)) / 3600;
                long min = (ts % (24 * 60 * 60)) % 3600 / 60;
                if (day > 0)
                {
                    return day.ToString() + "天后";
                }
                else if (hours > 0)
                {
                    return hours.ToString() + "小时后";
                }
                else if (min > 0)
                {
                    return min.ToString() + "分钟后";
                }

                //eg: < 1 minutes return 刚刚
                return "刚刚";
            }
        }

        public uint dateToSeconds(string date, string format = "yyyy/MM/dd HH:mm:ss")
        {
            try
            {
                // Parsed with the invariant culture and the exact format; AllowInnerWhite
                // tolerates extra spaces inside the string.
                DateTime result = DateTime.ParseExact(date, format, System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.AllowInnerWhite);
                TimeSpan span = new TimeSpan(result.Ticks - TCPSession.BaseTimeTicks);
                // Convert.ToUInt32 rounds to the nearest second. Only FormatException is caught: a
                // date before the base time gives a negative span, and Convert.ToUInt32 throws
                // OverflowException, which reaches the caller.
                return Convert.ToUInt32(span.TotalSeconds);
            }
            catch (FormatException)
            {
                d.DebugLog.Error(D.z.Debug, string.Format("({0}) is not in the correct format({1})", date, format));
            }
            return 0;
        }

        public void showWaitServerMsgbox(string content, bool bShowReturnLogin, IBaseUIAction parent)
        {
            // option is reset first so settings from an earlier box don't carry over.
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.NONE;
            UIMsgbox.option.strContent = content;
            UIMsgbox.option.fCountdown = ConnectWaitTime;
            // The callback is chosen by a name string; the two private handlers below must keep
            // these names.
            if (bShowReturnLogin == true)
            {
                UIMsgbox.option.callbackObj = this.gameObject;
                UIMsgbox.option.callbackFun = "callbackReturnLogin";
            }
            else
            {
                UIMsgbox.option.callbackObj = this.gameObject;
                UIMsgbox.option.callbackFun = "callbackCloseTcpSession";
            }
            UIMsgbox.option.hideWhenLoading = false;
            UIMsgbox.option.monopolize = true;
            UIMsgbox.option.showMask = false;
            IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
            IBaseUI<UIMsgbox>.Instance.setParentUI(parent);
        }
        /// <summary>
        /// Acts only on OK; any other result leaves the sessions open.
        /// </summary>
        private void callbackCloseTcpSession(UIMsgbox.Ret _ret)
        {
            if (_ret.bOK == true)
            {
                closeAllTcpSession();
            }
        }

        public void showDisconnectedMsgbox(string _strContent, bool _bAutoExec, IBaseUIAction _parent, bool _quit = false, int lineWidth = 250)
        {
            //确保不再接受后端消息
            closeAllTcpSession();

            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
            UIMsgbox.option.strContent = _strContent;
            UIMsgbox.option.fCountdown = TipWaitTime;
            // _quit takes precedence over _bAutoExec; with both false no callback is set, and OK
            // only dismisses the box.
            if (_quit == true)
            {
                UIMsgbox.option.callbackObj = this.gameObject;
                UIMsgbox.option.callbackFun = "callBackQuit";
            }
            else if (_bAutoExec == true)
            {
                UIMsgbox.option.callbackObj = this.gameObject;
                UIMsgbox.option.callbackFun = "callbackReturnLogin";
            }
            UIMsgbox.option.hideWhenLoading = false;
            UIMsgbox.option.monopolize = true;
            UIMsgbox.option.showMask = false;
            UIMsgbox.option.contentLineWidth = lineWidth;
            IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
            IBaseUI<UIMsgbox>.Instance.setParentUI(_parent);
        }

        /// <summary>
        /// Acts only on OK.
        /// </summary>
        private void callbackReturnLogin(UIMsgbox.Ret _ret)
        {
            if (_ret.bOK == true)
            {
                MonoSingleton<SceneMng>.Instance.returnLoginScene();
            }
        }

        /// <summary>
        /// Acts only on OK.
        /// </summary>
        private void callBackQuit(UIMsgbox.Ret _ret)
        {
            if (_ret.bOK == true)
            {
                MonoSingleton<Main>.Instance.quit();
            }
        }

        public void SendProto(CmdEnum _cmd)
        {
            SendProto(_cmd, null, null);
        }

        public void SendProto(CmdEnum _cmd, TCPSession _tcpSession)
        {
            SendProto(_cmd, null, _tcpSession);
        }

        public void SendProto(CmdEnum _cmd, object _msg)
        {
            SendProto(_cmd, _msg, m_mainTcpSession);
        }

        /// <summary>
        /// A null session falls back to the main session; a null message sends the command with no
        /// body.
        /// </summary>
        public void SendProto(CmdEnum _cmd, object _msg, TCPSession _tcpSession)
        {
            if (_tcpSession == null)
                _tcpSession = m_mainTcpSession;
            if (_msg != null)
                _tcpSession.Send(_cmd, _msg);
            else
                _tcpSession.Send(_cmd);
        }

        //发送消息给gameSvr
        public bool waitSendProto(CmdEnum _cmd)
        {
            return waitSendProto(_cmd, null, null);
        }

        public bool waitSendProto(CmdEnum _cmd, TCPSession _tcpSession)
        {
            return waitSendProto(_cmd, null, _tcpSession);
        }


        public bool waitSendProto(CmdEnum _cmd, object _msg)
        {
            return waitSendProto(_cmd, _msg, m_mainTcpSession);
        }

        /// <summary>
        /// Returns true only if the send happened now. Otherwise it starts a coroutine and returns
        /// false, so every call made while disconnected schedules its own delayed send.
        /// </summary>
        public bool waitSendProto(CmdEnum _cmd, object _msg, TCPSession _tcpSession)
        {
            if (_tcpSession == null)
                _tcpSession = m_mainTcpSession;
            if (_tcpSession.IsConnectedWithMsg)
            {
                if (_msg != null)
                    _tcpSession.Send(_cmd, _msg);
                else
                    _tcpSession.Send(_cmd);
                return true;
            }
            else
            {
                StartCoroutine(waitSendProtoCoroutine(_cmd, _msg, _tcpSession));
                return false;
            }
        }

        IEnumerator waitSendProtoCoroutine(CmdEnum _cmd, object _msg, TCPSession _tcpSession)
        {
            // The scene is captured so the send is dropped if the player changes scene while
            // waiting.
            int sceneId = MonoSingleton<SceneMng>.Instance.m_curSceneID;
            while (!_tcpSession.IsConnectedWithMsg)
            {
                if (sceneId != MonoSingleton<SceneMng>.Instance.m_curSceneID) yield break;
                yield return 0;
            }
            // After the connection is up it waits one more second, then goes back through
            // waitSendProto. If the connection dropped again in that second, another coroutine
            // starts.
            yield return new WaitForSeconds(1f);
            if (sceneId == MonoSingleton<SceneMng>.Instance.m_curSceneID)
            {
                waitSendProto(_cmd, _msg, _tcpSession);
            }
        }

        /// <summary>
        /// All time values come from the main session only.
        /// </summary>
        public uint CurClientTime32 { get { return m_mainTcpSession.CurClientTime32; } }
        public uint CurServerTime32 { get { return m_mainTcpSession.CurServerTime32; } }
        public System.DayOfWeek CurClientDayOfWeek { get { return m_mainTcpSession.CurClientDayOfWeek; } }
        public System.DayOfWeek CurServerDayOfWeek { get { return m_mainTcpSession.CurServerDayOfWeek; } }
        public uint CurClientDaySeconds { get { return m_mainTcpSession.CurClientDaySeconds; } }
        public uint CurServerDaySeconds { get { return m_mainTcpSession.CurServerDaySeconds; } }
        public uint utcToLocalTime(uint utcSeconds) { return m_mainTcpSession.UtcToLocal(utcSeconds); }
    }
}
