/*
 * Implements a TCP client on SocketAsyncEventArgs in which each frame is a 2-byte length header
 * followed by that many body bytes. Outgoing byte arrays are sent one at a time from a queue.
 * Connect resolves the host, creates the socket and starts an asynchronous connect.
 * CallBackConnect then sets up one receive and one send event-args object, and CallBackRecv
 * alternates between reading a header and reading a body, handing each rebuilt frame to the
 * receive handler. The socket hash code stored in every UserToken is compared in each callback, so
 * completions from a socket that was closed or replaced are only logged.
 */
namespace d
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Collections.Generic;

    /// <summary>
    /// Tag attached to each operation: the hash code of the socket it was started on and, for
    /// receives, whether the next completion holds a header (true) or a body.
    /// </summary>
    internal class SocketToken
    {
        public int m_hashCode;
        public bool m_recvHead = true;
    }

    public class TcpSocket
    {
        /// <summary>
        /// Sizes applied to the socket's buffers; the receive buffer also caps the body length a
        /// header may announce at 8192 bytes.
        /// </summary>
        public const int RecvBufferSize = 8192;
        public const int SendBufferSize = 4096;
        public const int HeadSize = 2;
        private Socket m_socket;
        private int m_socketHashCode;
        private ConnectHandler m_onConnect;
        private ConnectFailedHandler m_onConnectFailed;
        private RecvDataHandler m_onRecvData;
        private DisconnectHandler m_onDisconnect;
        /// <summary>
        /// One lock shared by every TcpSocket and by TCPSession. Monitor locks are reentrant, so
        /// the handlers below may call straight back into these methods on the same thread.
        /// </summary>
        public static object SyncRoot = new object();

        /// <summary>
        /// Frames waiting while a send is in flight, kept in call order; Close clears it.
        /// </summary>
        private Queue<byte[]> m_queueSendBytes = new Queue<byte[]>();
        private H m_log;
        private SocketAsyncEventArgs m_connectEventArgs;
        private SocketAsyncEventArgs m_recvAsynEventArgs;
        /// <summary>
        /// A null Buffer on the send args marks the sender as idle; Send and CallBackSend both rely
        /// on that.
        /// </summary>
        private SocketAsyncEventArgs m_sendAsynEventArgs;
        
        public TcpSocket(ConnectHandler onConnect, ConnectFailedHandler onConnectFailed, RecvDataHandler onRecvData, DisconnectHandler onDisconnect, H log)
        {
            this.m_onConnect = onConnect;
            this.m_onConnectFailed = onConnectFailed;
            this.m_onRecvData = onRecvData;
            this.m_onDisconnect = onDisconnect;
            this.m_log = log;
        }
        public bool IsConnected
        {
            get
            {
                return this.m_socket != null && this.m_socket.Connected;
            }
        }
        public void LogInfo(string msg)
        {
            this.m_log.A(ta.aax.SI() + msg);
        }
        public void LogWarning(string msg)
        {
            this.m_log.a(ta.aax.SI() + msg);
        }
        public void LogError(string msg)
        {
            this.m_log.B(ta.aax.SI() + msg);
        }

        /// <summary>
        /// While a socket exists, this returns its hash code and starts nothing, so callers close
        /// first. A host name resolves through DNS to the first listed address; on failure it
        /// returns 0 and no callback fires. Otherwise it returns the new socket's hash code, the
        /// value passed to every handler afterwards.
        /// </summary>
        public int Connect(string host, int port)
        {
            object obj = SyncRoot;
            lock (obj)
            {
                if (this.m_socket != null)
                {
                    this.LogWarning(ta.aax.Si() + this.m_socketHashCode);
                    return this.m_socketHashCode;
                }
                EndPoint endpoint = null;
                IPAddress pip;
                if (!IPAddress.TryParse(host , out pip))
                {
                    try
                    {
                        pip = Dns.GetHostEntry(host).AddressList[0];
                    }
                    catch (Exception ex)
                    {
                        this.LogError(string.Format(ta.aax.SJ(), host, ex.Message));
                        return 0;
                    }
                }
                endpoint = new IPEndPoint(pip, port);
                this.m_socket = new System.Net.Sockets.Socket(pip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                this.m_socket.ReceiveBufferSize = 8192;
                this.m_socket.SendBufferSize = 4096;
                int zhash = m_socket.GetHashCode();
                this.m_socketHashCode = zhash;
                this.m_connectEventArgs = new SocketAsyncEventArgs();
                this.m_connectEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(this.CallBackConnect);
                this.m_connectEventArgs.RemoteEndPoint = endpoint;
                
                this.m_connectEventArgs.UserToken = new SocketToken
                {
                    m_hashCode = zhash
                };
                this.LogInfo(string.Format(ta.aax.Sj(), endpoint.ToString(), zhash));
                // ConnectAsync returns false when it completed synchronously, in which case
                // Completed is not raised, so the callback is run here.
                if (!this.m_socket.ConnectAsync(this.m_connectEventArgs))
                {
                    this.LogInfo(ta.aax.SK());
                    this.CallBackConnect(null, this.m_connectEventArgs);
                }
                return zhash;
            }
        }
        /// <summary>
        /// Finishes a connect. On success it asks the connect handler and then starts receiving; on
        /// failure it drops the socket and calls the failure handler. A stale token only logs.
        /// </summary>
        private void CallBackConnect(object sender, SocketAsyncEventArgs e)
        {
            object obj = SyncRoot;
            lock (obj)
            {
                SocketToken token = e.UserToken as SocketToken;
                if (token.m_hashCode != this.m_socketHashCode)
                {
                    this.LogWarning(string.Format(ta.aax.Sk(), new object[]
                    {
                        e.SocketError,
                        (int)e.SocketError,
                        this.m_socketHashCode,
                        token.m_hashCode
                    }));
                }
                else
                {
                    if (this.m_socket == null)
                    {
                        this.LogWarning(ta.aax.SL());
                    }
                    else
                    {
                        if (e.SocketError == SocketError.Success)
                        {
                            this.LogInfo(string.Format(ta.aax.Sl(), e.RemoteEndPoint, this.m_socketHashCode));
                            // A false return from the handler leaves the receive and send args
                            // unset; nothing is received, and Send only warns.
                            if (!this.m_onConnect(this.m_socketHashCode))
                            {
                                return;
                            }
                            this.m_recvAsynEventArgs = new SocketAsyncEventArgs();
                            this.m_recvAsynEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(this.CallBackRecv);
                            this.m_recvAsynEventArgs.UserToken = new SocketToken
                            {
                                m_hashCode = this.m_socketHashCode,
                                m_recvHead = true
                            };
                            // The whole receive buffer is allocated once, but the window starts at
                            // 2 bytes so the first read fills only the length header.
                            this.m_recvAsynEventArgs.SetBuffer(new byte[this.m_socket.ReceiveBufferSize], 0, 2);
                            this.m_sendAsynEventArgs = new SocketAsyncEventArgs();
                            this.m_sendAsynEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(this.CallBackSend);
                            this.m_sendAsynEventArgs.UserToken = new SocketToken
                            {
                                m_hashCode = this.m_socketHashCode
                            };
                            // A null buffer marks the sender as idle, so the first Send transmits
                            // straight away.
                            this.m_sendAsynEventArgs.SetBuffer(null, 0, 0);
                            if (!this.m_socket.ReceiveAsync(this.m_recvAsynEventArgs))
                            {
                                this.LogInfo(ta.aax.SM());
                                this.CallBackRecv(sender, this.m_recvAsynEventArgs);
                            }
                        }
                        else
                        {
                            this.LogError(string.Format(ta.aax.Sm(), e.SocketError, (int)e.SocketError, this.m_socketHashCode));
                            // The fields are cleared before the socket is closed and the failure
                            // handler runs, so the handler sees no socket.
                            Socket ts = this.m_socket;
                            int m_s = this.m_socketHashCode;
                            this.m_socket = null;
                            this.m_socketHashCode = 0;
                            ts.Close(0);
                            this.m_onConnectFailed(m_s);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Drives the receive loop. Each completion either finishes a header, finishes a body,
        /// continues a partial read, or ends the connection with Close(true), which posts a
        /// disconnect. The loop continues only by re-arming ReceiveAsync on the same args.
        /// </summary>
        private void CallBackRecv(object sender, SocketAsyncEventArgs e)
        {
            object obj = SyncRoot;
            lock (obj)
            {
                SocketToken token = e.UserToken as SocketToken;
                if (token.m_hashCode != this.m_socketHashCode)
                {
                    this.LogWarning(string.Format(ta.aax.SN(), new object[]
                    {
                        e.SocketError,
                        (int)e.SocketError,
                        this.m_socketHashCode,
                        token.m_hashCode
                    }));
                }
                else
                {
                    // 10058 is the value of SocketError.Shutdown; it is only logged, and the loop
                    // is not re-armed.
                    if ((int)e.SocketError == 10058)
                    {
                        this.LogInfo(ta.aax.Sn());
                    }
                    else
                    {
                        if (this.m_socket == null)
                        {
                            this.LogWarning(ta.aax.SO());
                        }
                        else
                        {
                            if (!this.m_socket.Connected)
                            {
                                this.LogWarning(ta.aax.So());
                                this.Close(true);
                            }
                            else
                            {
                                if (e.SocketError == SocketError.Success)
                                {
                                    // num is the end of the data read so far within the buffer.
                                    // After a full body read, it equals the body length.
                                    int count = e.Count;
                                    int bytesTransferred = e.BytesTransferred;
                                    int num = e.Offset + bytesTransferred;
                                    if (bytesTransferred == count)
                                    {
                                        if (token.m_recvHead)
                                        {
                                            SOLVATOR.PacketParser binaryReader = new SOLVATOR.PacketParser(e.Buffer);
                                            int bodyLen = binaryReader.getShort();
                                            // A length outside 0 to the buffer length (8192) is
                                            // treated as a broken stream, and the connection is
                                            // closed with notification.
                                            if (bodyLen < 0 || bodyLen > e.Buffer.Length)
                                            {
                                                this.LogWarning(string.Format(ta.aax.SP(), bodyLen, e.Buffer.Length));
                                                this.Close(true);
                                                return;
                                            }
                                            // The body is read into the start of the buffer,
                                            // overwriting the header bytes.
                                            e.SetBuffer(0, bodyLen);
                                            token.m_recvHead = false;
                                            if (!this.m_socket.ReceiveAsync(e))
                                            {
                                                this.LogInfo(ta.aax.Sp());
                                                // A synchronous completion is re-dispatched on the
                                                // thread pool instead of recursing, so a run of
                                                // ready data does not deepen the stack; the work
                                                // item takes SyncRoot like any other callback.
                                                System.Threading.ThreadPool.QueueUserWorkItem(_ => this.CallBackRecv(sender, e));
                                            }
                                        }
                                        else
                                        {
                                            // The header and body are rebuilt in a fresh array,
                                            // with two leading bytes left for setShort. A 300-byte
                                            // body gives a 302-byte array carrying 300 as its
                                            // length.
                                            byte[] array = new byte[num + 2];
                                            Array.Copy(e.Buffer, 0, array, 2, num);
                                            SOLVATOR.PacketPacker binaryWriter = new SOLVATOR.PacketPacker(array);
                                            binaryWriter.setShort((short)num);
                                            // A false return from the handler stops the loop
                                            // without closing; the handler is then responsible for
                                            // the connection.
                                            if (!this.m_onRecvData(this.m_socketHashCode, array))
                                            {
                                                return;
                                            }
                                            // Switches back to header mode with a 2-byte window at
                                            // offset 0.
                                            e.SetBuffer(0, 2);
                                            token.m_recvHead = true;
                                            if (!this.m_socket.ReceiveAsync(e))
                                            {
                                                this.LogInfo(ta.aax.SQ());
                                                System.Threading.ThreadPool.QueueUserWorkItem(_ => this.CallBackRecv(sender, e));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A partial read continues where it stopped. For example,
                                        // with a 300-byte body, 200 bytes then 100 bytes give a
                                        // second window of (200, 100) and a final num of 300. A
                                        // zero-byte completion means the peer closed, and it falls
                                        // through to Close(true).
                                        if (bytesTransferred > 0 && bytesTransferred < count)
                                        {
                                            e.SetBuffer(num, count - bytesTransferred);
                                            if (!this.m_socket.ReceiveAsync(e))
                                            {
                                                this.LogInfo(ta.aax.Sq());
                                                System.Threading.ThreadPool.QueueUserWorkItem(_ => this.CallBackRecv(sender, e));
                                            }
                                        }
                                        else
                                        {
                                            this.LogError(string.Format(ta.aax.SR(), bytesTransferred, count, this.m_socketHashCode));
                                            this.Close(true);
                                        }
                                    }
                                }
                                else
                                {
                                    this.LogError(string.Format(ta.aax.Sr(), e.SocketError, (int)e.SocketError, this.m_socketHashCode));
                                    this.Close(true);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Completes one queued frame. It starts the next frame if any is waiting, otherwise it
        /// marks the sender idle; errors close the connection with notification.
        /// </summary>
        private void CallBackSend(object sender, SocketAsyncEventArgs e)
        {
            object obj = SyncRoot;
            lock (obj)
            {
                SocketToken token = e.UserToken as SocketToken;
                if (token.m_hashCode != this.m_socketHashCode)
                {
                    this.LogWarning(string.Format(ta.aax.SS(), new object[]
                    {
                        e.SocketError,
                        (int)e.SocketError,
                        this.m_socketHashCode,
                        token.m_hashCode
                    }));
                }
                else
                {
                    if ((int)e.SocketError == 10058)
                    {
                        this.LogInfo(ta.aax.Ss());
                    }
                    else
                    {
                        if (this.m_socket == null)
                        {
                            this.LogWarning(ta.aax.ST());
                        }
                        else
                        {
                            if (!this.m_socket.Connected)
                            {
                                this.LogWarning(ta.aax.St());
                                this.Close(true);
                            }
                            else
                            {
                                if (e.SocketError == SocketError.Success)
                                {
                                    int count = e.Count;
                                    int bytesTransferred = e.BytesTransferred;
                                    int num = e.Offset + bytesTransferred;
                                    if (bytesTransferred == count)
                                    {
                                        // The same args object is reused for the next frame, so
                                        // only one send is ever in flight.
                                        if (this.m_queueSendBytes.Count > 0)
                                        {
                                            byte[] array = this.m_queueSendBytes.Dequeue();
                                            e.SetBuffer(array, 0, array.Length);
                                            if (!this.m_socket.SendAsync(e))
                                            {
                                                this.LogInfo(ta.aax.SU());
                                                this.CallBackSend(sender, e);
                                            }
                                        }
                                        else
                                        {
                                            // Resetting to a null buffer marks the sender as idle
                                            // for the next Send.
                                            e.SetBuffer(null, 0, 0);
                                        }
                                    }
                                    else
                                    {
                                        // A partial send resends the rest of the same array. For
                                        // example, 1000 bytes with 600 sent continues with the
                                        // window (600, 400).
                                        if (bytesTransferred > 0 && bytesTransferred < count)
                                        {
                                            e.SetBuffer(num, count - bytesTransferred);
                                            if (!this.m_socket.SendAsync(e))
                                            {
                                                this.LogInfo(ta.aax.Su());
                                                // Unlike receives, synchronous send completions
                                                // recurse directly.
                                                this.CallBackSend(sender, e);
                                            }
                                        }
                                        else
                                        {
                                            this.LogError(string.Format(ta.aax.SV(), bytesTransferred, count, this.m_socketHashCode));
                                            this.Close(true);
                                        }
                                    }
                                }
                                else
                                {
                                    this.LogError(string.Format(ta.aax.Sv(), e.SocketError, (int)e.SocketError, this.m_socketHashCode));
                                    this.Close(true);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Frames are dropped with a warning when there is no connected socket, or when the connect
        /// handler has not yet let the send args be created.
        /// </summary>
        public void Send(byte[] bytes)
        {
            object obj = SyncRoot;
            lock (obj)
            {
                if (this.m_socket == null)
                {
                    this.LogWarning(ta.aax.SW());
                }
                else
                {
                    if (!this.m_socket.Connected)
                    {
                        this.LogWarning(ta.aax.Sw());
                    }
                    else
                    {
                        // The frame is enqueued first and taken back out at once when the sender
                        // is idle, so frames always go out in call order.
                        this.m_queueSendBytes.Enqueue(bytes);
                        if (this.m_sendAsynEventArgs == null)
                        {
                            this.LogWarning(ta.aax.SX());
                        }
                        else
                        {
                            if (this.m_sendAsynEventArgs.Buffer == null)
                            {
                                bytes = this.m_queueSendBytes.Dequeue();
                                this.m_sendAsynEventArgs.SetBuffer(bytes, 0, bytes.Length);
                                if (!this.m_socket.SendAsync(this.m_sendAsynEventArgs))
                                {
                                    this.LogInfo(ta.aax.Sx());
                                    this.CallBackSend(null, this.m_sendAsynEventArgs);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Detaches all state first, then notifies, then ends the socket. A socket that is not
        /// connected is closed immediately with a zero timeout, and a connected one is shut down in
        /// both directions. Queued frames are dropped. Because the hash code is zeroed before
        /// notifying, completions still pending for this socket fail the token check and are only
        /// logged.
        /// </summary>
        public void Close(bool notify = false)
        {
            object obj = SyncRoot;
            lock (obj)
            {
                if (this.m_socket != null)
                {
                    Socket ts = this.m_socket;
                    int num = this.m_socketHashCode;
                    this.m_socket = null;
                    this.m_socketHashCode = 0;
                    this.m_connectEventArgs = null;
                    this.m_recvAsynEventArgs = null;
                    this.m_sendAsynEventArgs = null;
                    this.m_queueSendBytes.Clear();
                    if (notify)
                    {
                        this.m_onDisconnect(num);
                    }
                    if (!ts.Connected)
                    {
                        ts.Close(0);
                    }
                    else
                    {
                        this.LogInfo(string.Format(ta.aax.SY(), num));
                        try
                        {
                            ts.Shutdown(SocketShutdown.Both);
                        }
                        catch (Exception ex)
                        {
                            this.LogWarning(ta.aax.Sy() + ex.ToString());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A false return from a ConnectHandler skips setting up receive and send, and a false
        /// return from a RecvDataHandler ends the receive loop; the other two handlers are
        /// notifications only.
        /// </summary>
        public delegate bool ConnectHandler(int socketHashCode);
        public delegate bool RecvDataHandler(int socketHashCode, byte[] data);
        public delegate void ConnectFailedHandler(int socketHashCode);
        public delegate void DisconnectHandler(int socketHashCode);
    }
}
