/*
 * Wraps a TcpSocket in a session that turns socket events into CMessage objects and passes them to
 * the delegate given at construction, and also keeps a heartbeat-based estimate of the server
 * clock. Connect resets the heartbeat and clock-sync state and starts an asynchronous connect. The
 * socket's callbacks then post ConnectSucc, ConnectFailed, Disconnect or decoded data messages
 * tagged with the socket hash code. Heartbeat replies (command 0) are consumed here instead, to
 * update the round-trip delay and server time. Update does the heartbeat and reconnection work
 * only when it is called, so it has to be called periodically. Every entry point locks the static
 * TcpSocket.SyncRoot, the same lock the socket callbacks take.
 */
using UnityEngine;

namespace SOLVATOR
{
    using System;
    using d;

    public class TCPSession : H
    {
        /// <summary>
        /// Epoch for every 32-bit second count in this class, parsed once from a string;
        /// CurClientTime32 and GetDayOfWeek both count seconds from it.
        /// </summary>
        public static long BaseTimeTicks = DateTime.Parse(ta.aax.Sf()).Ticks;
        private const int ReConnectMaxCount = 2;
        private const float ReConnectGap = 3f;
        private const float HeartMsgInterval = 10f;
        private const float HeartMsgTimeOut = 10f;
        private TcpSocket m_tcpSocket;
        /// <summary>
        /// Set by the first successfully decoded message after a connect; cleared again by Connect,
        /// Close and OnDisconnect.
        /// </summary>
        private bool m_hadRecvMsg;
        private string m_curConnectHost;
        private int m_curConnectPort;
        /// <summary>
        /// Hash code of the socket from the latest Connect, used to tag posted messages; it is 0
        /// after Close, or when the host could not be resolved.
        /// </summary>
        private int m_curSocketHashCode;
        private float m_lastTryConnectTime;
        private bool m_isConnecting;
        
        private TcpDelegate m_postNetMsgFun;
        /// <summary>
        /// Reconnect attempts left. OnConnect and Close reset it to 2, TryReconnect counts it down,
        /// and it starts at the field default of 0.
        /// </summary>
        private int m_remainReConnectCount;
        private bool m_enableReconnect;
        private bool m_enableHeartMsg;
        /// <summary>
        /// Heartbeat bookkeeping on the ConfigUtility.time clock; the delay is half the last round
        /// trip, in seconds.
        /// </summary>
        private float m_lastSendHeartMsgTime;
        private float m_lastRecvHeartMsgTime;
        private float m_heartMsgTimeDely;
        /// <summary>
        /// Client and server second counts captured together at the last heartbeat reply; a server
        /// value of 0 means no sync yet.
        /// </summary>
        private uint m_clientSvnTime;
        private uint m_serverSvnTime;
        /// <summary>
        /// Local time-zone offset in seconds, stored as uint; a negative offset wraps, and adding
        /// it with uint arithmetic in UtcToLocal still subtracts.
        /// </summary>
        public uint LocalTimeOffset;
        public TCPSession(TcpDelegate postNetMsgFun)
        {
            this.m_postNetMsgFun = postNetMsgFun;
            this.m_tcpSocket = new TcpSocket(new TcpSocket.ConnectHandler(this.OnConnect), new TcpSocket.ConnectFailedHandler(this.OnConnectFailed), new TcpSocket.RecvDataHandler(this.OnRecvData), new TcpSocket.DisconnectHandler(this.OnDisconnect), this);
            TCPSession nm =this;
            // Now minus UtcNow, both measured from the same base, leaves the zone offset. In UTC+8
            // it is 28800; in UTC-5 it is -18000, which the unchecked cast turns into 4294949296,
            // and adding that wraps back to subtracting 18000.
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - BaseTimeTicks);
            double dTotalSecs = ts.TotalSeconds;
            TimeSpan ts2 = new TimeSpan(DateTime.UtcNow.Ticks - BaseTimeTicks);
            nm.LocalTimeOffset = unchecked((uint)Convert.ToInt32(dTotalSecs - ts2.TotalSeconds));
        }
        public bool IsConnected
        {
            get
            {
                return this.m_tcpSocket.IsConnected;
            }
        }
        /// <summary>
        /// True only once at least one message has been decoded since the last Connect or
        /// disconnect, not merely when the socket is open.
        /// </summary>
        public bool IsConnectedWithMsg
        {
            get
            {
                return this.IsConnected && this.m_hadRecvMsg;
            }
        }
        public int SocketHashCode
        {
            get
            {
                return this.m_curSocketHashCode;
            }
        }
        public bool IsConnecting
        {
            get
            {
                return this.m_isConnecting;
            }
        }
        public int RemainReConnectCount
        {
            get
            {
                return this.m_remainReConnectCount;
            }
            set
            {
                this.m_remainReConnectCount = value;
            }
        }
        public bool EnableReconnect
        {
            get
            {
                return this.m_enableReconnect;
            }
            set
            {
                this.m_enableReconnect = value;
            }
        }
        public bool EnableHeartMsg
        {
            get
            {
                return this.m_enableHeartMsg;
            }
            set
            {
                this.m_enableHeartMsg = value;
            }
        }


        /// <summary>
        /// Adds seconds to the base date and reads the weekday; the weekday depends on the base
        /// date, so inputs must be counts from BaseTimeTicks.
        /// </summary>
        public static DayOfWeek GetDayOfWeek(double seconds)
        {
            DateTime dt = new DateTime(BaseTimeTicks);
            dt = dt.AddSeconds(seconds);
            return dt.DayOfWeek;
        }
        /// <summary>
        /// Half the last heartbeat round trip in milliseconds; a 0.12 s delay gives 120.
        /// </summary>
        public uint TimeDelayMilliscond
        {
            get
            {
                return (uint)(this.m_heartMsgTimeDely * 1000f);
            }
        }
        /// <summary>
        /// Truncates the delay, so 1.7 s gives 1 and any delay under one second gives 0.
        /// </summary>
        public uint TimeDelaySecond
        {
            get
            {
                return (uint)this.m_heartMsgTimeDely;
            }
        }
        /// <summary>
        /// Seconds from the base to the local clock; Convert.ToUInt32 rounds to the nearest whole
        /// second and throws OverflowException for times before the base or beyond the uint range.
        /// </summary>
        public uint CurClientTime32
        {
            get
            {
                TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - BaseTimeTicks);
                double dTotalSecs = ts.TotalSeconds;
                return Convert.ToUInt32(dTotalSecs);
            }
        }
        /// <summary>
        /// Server time extrapolated from the last sync. For example, with server 1000, client 500
        /// at sync, delay 0 s and client now 530, it returns 1030. Until the first heartbeat reply,
        /// it falls back to the client clock.
        /// </summary>
        public uint CurServerTime32
        {
            get
            {
                if (this.m_serverSvnTime == 0)
                {
                    return this.CurClientTime32;
                }
                return this.m_serverSvnTime + this.TimeDelaySecond + (this.CurClientTime32 - this.m_clientSvnTime);
            }
        }
        public DayOfWeek CurClientDayOfWeek
        {
            get
            {
                return GetDayOfWeek(CurClientTime32);
            }
        }
        public DayOfWeek CurServerDayOfWeek
        {
            get
            {
                return GetDayOfWeek(CurServerTime32);
            }
        }
        /// <summary>
        /// Seconds since the last whole-day boundary counted from the base; 90000 gives 3600.
        /// </summary>
        public uint CurClientDaySeconds
        {
            get
            {
                return this.CurClientTime32 % 86400;
            }
        }
        public uint CurServerDaySeconds
        {
            get
            {
                return this.CurServerTime32 % 86400;
            }
        }
        /// <summary>
        /// A time of 0 is kept as 0, so an unset value is not shifted into a real-looking time.
        /// </summary>
        public uint UtcToLocal(uint utcTime)
        {
            if (utcTime == 0)
            {
                return 0;
            }
            return utcTime + this.LocalTimeOffset;
        }
        /// <summary>
        /// These three forward to DebugLog at log, warning and error level with D.z.B; TcpSocket
        /// reaches them through the log reference passed in the constructor.
        /// </summary>
        public void A(string msg)
        {
            d.DebugLog.Log(D.z.B, msg);
        }
        public void a(string msg)
        {
            d.DebugLog.Warn(D.z.B, msg);
        }
        public void B(string msg)
        {
            d.DebugLog.Error(D.z.B, msg);
        }
        /// <summary>
        /// Starts a fresh connection. It returns the new socket's hash code, or 0 if the host did
        /// not resolve, and the outcome arrives later through OnConnect or OnConnectFailed. The
        /// defaults turn on both reconnection and heartbeats.
        /// </summary>
        public int Connect(string host, int port, bool enableReconnect = true, bool enableHeartMsg = true)
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                // Must precede m_tcpSocket.Connect, which returns the old hash code without
                // connecting while a socket still exists. With notify false, no Disconnect message
                // is posted for the old socket.
                this.m_tcpSocket.Close(false);
                this.m_hadRecvMsg = false;
                this.m_lastSendHeartMsgTime = ConfigUtility.time;
                this.m_lastRecvHeartMsgTime = ConfigUtility.time;
                this.m_heartMsgTimeDely = 0f;
                this.m_enableHeartMsg = enableHeartMsg;
                this.m_curSocketHashCode = this.m_tcpSocket.Connect(host, port);
                this.m_curConnectHost = host;
                this.m_curConnectPort = port;
                this.m_enableReconnect = enableReconnect;
                // Starts the 3-second TryReconnect throttle from this attempt.
                this.m_lastTryConnectTime = ConfigUtility.time;
                this.m_isConnecting = true;
                // Clearing the server value makes CurServerTime32 fall back to the client clock
                // until a heartbeat reply arrives.
                this.m_clientSvnTime = 0;
                this.m_serverSvnTime = 0;
                return this.m_curSocketHashCode;
            }
        }
        /// <summary>
        /// Stops the session. There is no reconnect or heartbeat until the next Connect, the
        /// reconnect budget is refilled to 2, and no Disconnect message is posted.
        /// </summary>
        public void Close()
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                this.m_tcpSocket.Close(false);
                this.m_hadRecvMsg = false;
                this.m_curSocketHashCode = 0;
                this.m_enableReconnect = false;
                this.m_remainReConnectCount = 2;
                this.m_lastTryConnectTime = 0f;
                this.m_isConnecting = false;
                this.m_enableHeartMsg = false;
            }
        }
        /// <summary>
        /// Encodes the body under cmd, or cmd alone when the body is null, and queues the bytes on
        /// the socket. If encoding fails, the socket is closed and a Disconnect message is posted
        /// directly, since Close(false) itself posts nothing.
        /// </summary>
        public void Send(SOLVATOR.CmdEnum cmd, object body)
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                GameNet.Protocol.CMessage message = new GameNet.Protocol.CMessage();
                if (body != null)
                {
                    message.SetProtoObj(cmd, body);
                }
                else
                {
                    message.SetProtoObj(cmd);
                }
                if (!message.EncodeBody())
                {
                    d.DebugLog.Error(D.z.B, ta.aax.SG());
                    this.m_tcpSocket.Close(false);
                    this.OnDisconnect(this.m_curSocketHashCode);
                }
                else
                {
                    this.m_tcpSocket.Send(message.m_bytes);
                }
            }
        }
        public void Send(SOLVATOR.CmdEnum cmd)
        {
            this.Send(cmd, null);
        }
        /// <summary>
        /// Returning true lets TcpSocket go on to set up receiving and sending; a successful
        /// connect also refills the reconnect budget.
        /// </summary>
        private bool OnConnect(int socketHashCode)
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                this.m_isConnecting = false;
                this.m_remainReConnectCount = 2;
                // Setting both timers 9 seconds in the past makes Update send the first KeepLive
                // about 1 second after connecting instead of 10, and keeps the reconnect check
                // from firing.
                this.m_lastSendHeartMsgTime = ConfigUtility.time - 10f + 1f;
                this.m_lastRecvHeartMsgTime = ConfigUtility.time - 10f + 1f;
                GameNet.Protocol.CMessage message = new GameNet.Protocol.CMessage();
                message.SetProtoObj(SOLVATOR.CmdEnum.ConnectSucc);
                message.m_socketHashCode = socketHashCode;
                if (this.m_postNetMsgFun != null)
                {
                    this.m_postNetMsgFun(message);
                }
                return true;
            }
        }
        /// <summary>
        /// Also called by TryReconnect once its attempts run out, which turns exhausted reconnects
        /// into a ConnectFailed message.
        /// </summary>
        private void OnConnectFailed(int socketHashCode)
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                this.m_isConnecting = false;
                GameNet.Protocol.CMessage message = new GameNet.Protocol.CMessage();
                message.SetProtoObj(SOLVATOR.CmdEnum.ConnectFailed);
                message.m_socketHashCode = socketHashCode;
                if (this.m_postNetMsgFun != null)
                {
                    this.m_postNetMsgFun(message);
                }
            }
        }
        /// <summary>
        /// Returning false after a decode failure ends TcpSocket's receive loop, which re-arms only
        /// when this returns true.
        /// </summary>
        private bool OnRecvData(int socketHashCode, byte[] data)
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                GameNet.Protocol.CMessage message = new GameNet.Protocol.CMessage(data);
                message.m_socketHashCode = socketHashCode;
                if (!message.DecodeBody())
                {
                    d.DebugLog.Error(D.z.B, ta.aax.Sg());
                    this.m_tcpSocket.Close(false);
                    this.OnDisconnect(this.m_curSocketHashCode);
                    return false;
                }
                this.m_hadRecvMsg = true;
                // Command 0 is a heartbeat reply; it is consumed here and never posted. If the
                // KeepLive was sent at 100.0 and the reply arrives at 100.3, the delay becomes
                // 0.15 s.
                if (message.m_protoBody.cmd == 0)
                {
                    SOLVATOR.HeartMsg msg = (SOLVATOR.HeartMsg)message.GetProtoObj(typeof(SOLVATOR.HeartMsg));
                    this.m_lastRecvHeartMsgTime = ConfigUtility.time;
                    this.m_heartMsgTimeDely = (this.m_lastRecvHeartMsgTime - this.m_lastSendHeartMsgTime) * 0.5f;
                    this.m_clientSvnTime = this.CurClientTime32;
                    // The server's time is converted with UtcToLocal, so CurServerTime32 counts in
                    // the same local terms as CurClientTime32.
                    this.m_serverSvnTime = this.UtcToLocal(msg.serverTime);
                }
                else if (this.m_postNetMsgFun != null)
                {
                    this.m_postNetMsgFun(message);
                }
                return true;
            }
        }
        /// <summary>
        /// Reached from TcpSocket.Close(true) and from the encode and decode failure paths here; it
        /// posts Disconnect tagged with the given hash code.
        /// </summary>
        private void OnDisconnect(int socketHashCode)
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                this.m_hadRecvMsg = false;
                this.m_isConnecting = false;
                GameNet.Protocol.CMessage message = new GameNet.Protocol.CMessage();
                message.SetProtoObj(SOLVATOR.CmdEnum.Disconnect);
                message.m_socketHashCode = socketHashCode;
                if (this.m_postNetMsgFun != null)
                {
                    this.m_postNetMsgFun(message);
                }
            }
        }
        /// <summary>
        /// Returns true only when a new Connect was started. With the count at 2, calls at least 3
        /// seconds apart reconnect twice, leaving 1 and then 0; the third call drops it to -1,
        /// closes and posts ConnectFailed. Later calls return false until OnConnect or Close
        /// refills the count. Starting from the field's initial 0, the first call already reports
        /// failure.
        /// </summary>
        public bool TryReconnect()
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                if (!this.m_enableReconnect)
                {
                    return false;
                }
                if (ConfigUtility.time - this.m_lastTryConnectTime < 3f)
                {
                    return false;
                }
                // The throttle time is updated before the count check, so even a refused call
                // delays the next one by 3 seconds.
                this.m_lastTryConnectTime = ConfigUtility.time;
                if (this.m_remainReConnectCount < 0)
                {
                    return false;
                }
                this.m_remainReConnectCount--;
                if (this.m_remainReConnectCount < 0)
                {
                    this.m_tcpSocket.Close(false);
                    this.OnConnectFailed(this.m_curSocketHashCode);
                    return false;
                }
                d.DebugLog.Warn(D.z.B, ta.aax.SH() + this.m_remainReConnectCount);
                this.Connect(this.m_curConnectHost, this.m_curConnectPort, this.m_enableReconnect, this.m_enableHeartMsg);
                return true;
            }
        }
        /// <summary>
        /// While connected, it sends a KeepLive once more than 10 seconds have passed since the
        /// last one; while not connected, it tries to reconnect.
        /// </summary>
        public void Update()
        {
            object obj = TcpSocket.SyncRoot;
            lock (obj)
            {
                if (this.IsConnected)
                {
                    if (this.EnableHeartMsg && ConfigUtility.time - this.m_lastSendHeartMsgTime > 10f)
                    {
                        // If the last KeepLive went out more than 10 seconds after the last reply,
                        // at least one KeepLive went unanswered for a full interval, and the
                        // connection is restarted.
                        if (this.m_lastSendHeartMsgTime - this.m_lastRecvHeartMsgTime > 10f)
                        {
                            // Passing true forces reconnection and heartbeats back on, whatever
                            // the flags were.
                            this.Connect(this.m_curConnectHost, this.m_curConnectPort, true, true);
                            d.DebugLog.Warn(D.z.B, ta.aax.Sh());
                        }
                        else
                        {
                            // The send time is stamped before sending; the next reply measures its
                            // round trip from this stamp.
                            this.m_lastSendHeartMsgTime = ConfigUtility.time;
                            this.Send(SOLVATOR.CmdEnum.KeepLive);
                        }
                    }
                }
                else
                {
                    // This also runs while a connect is still pending, because IsConnected is then
                    // false; the 3-second throttle limits how often a new Connect restarts the
                    // attempt.
                    this.TryReconnect();
                }
            }
        }
    }
}
