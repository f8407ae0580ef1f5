// Stand-in for the game's servers: the loopback listener, the client's framing and the dispatch of requests
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GameNet.Protocol;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		static HashSet<string> s_paidOrders = new HashSet<string>();
		static DateTime s_epoch = DateTime.Parse(ta.aax.Sf());
		static TimeSpan s_clockShift;

		TcpListener m_listener;
		List<Conn> m_conns = new List<Conn>();
		string m_tableDir;
		// every request runs under this lock: the state is touched by one request at a time
		object m_lock = new object();

		public int Port { get; private set; }

		// a test's own call: the charge with this order id counts as paid from now on
		public static void markPaid(string orderId)
		{
			lock (s_paidOrders)
			{
				s_paidOrders.Add(orderId);
			}
		}

		public int Start(int port, string tableDir = null)
		{
			m_tableDir = tableDir;
			if (string.IsNullOrEmpty(m_tableDir) && Directory.Exists("res"))
			{
				string[] dirs = Directory.GetDirectories("res", "TABLE", SearchOption.AllDirectories);
				m_tableDir = dirs.Length > 0 ? dirs[0] : null;
			}
			m_listener = new TcpListener(IPAddress.Loopback, port);
			m_listener.Start();
			Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
			new Thread(acceptLoop) { IsBackground = true }.Start();
			return Port;
		}

		public void Stop()
		{
			m_listener.Stop();
			dropConnections();
		}

		// every open connection is reset, as a restarting server drops them (the clients reconnect); also a test's own call
		public void dropConnections()
		{
			lock (m_lock)
			{
				foreach (Conn conn in m_conns.ToArray())
				{
					conn.close();
				}
			}
		}

		void acceptLoop()
		{
			try
			{
				while (true)
				{
					Conn conn = new Conn(this, m_listener.AcceptTcpClient());
					lock (m_lock)
					{
						m_conns.Add(conn);
					}
					new Thread(conn.recvLoop) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			// stopped before the next accept
			catch (InvalidOperationException)
			{
			}
		}

		// seconds since the client's epoch, UTC (the client turns them into its local time)
		public static uint now()
		{
			return (uint)(DateTime.UtcNow + s_clockShift - s_epoch).TotalSeconds;
		}

		// the local time (as the client shows times of day)
		static DateTime localNow()
		{
			return DateTime.Now + s_clockShift;
		}

		// a test's own call: the clock moved on to the next time it shows this local time of day (never back, so that the
		// times it stamped stay past)
		public static void setClock(TimeSpan timeOfDay)
		{
			TimeSpan ahead = timeOfDay - localNow().TimeOfDay;
			s_clockShift += ahead < TimeSpan.Zero ? ahead + TimeSpan.FromDays(1) : ahead;
		}

		// a request runs the method named "on" + its command: (Conn, CMessage), or (Conn, Player, CMessage) once a role plays
		public void onRequest(Conn conn, CMessage msg)
		{
			MethodInfo method = GetType().GetMethod("on" + msg.m_protoBody.cmd, BindingFlags.NonPublic | BindingFlags.Instance);
			if (method == null)
			{
				Console.WriteLine("GameServer: no handler for " + msg.m_protoBody.cmd);
				return;
			}
			lock (m_lock)
			{
				try
				{
					if (method.GetParameters().Length == 2)
					{
						method.Invoke(this, new object[] { conn, msg });
					}
					else if (conn.m_account != null && conn.m_account.m_player != null)
					{
						newDay(conn.m_account.m_player);
						method.Invoke(this, new object[] { conn, conn.m_account.m_player, msg });
					}
				}
				catch (TargetInvocationException e)
				{
					Console.WriteLine("GameServer: " + msg.m_protoBody.cmd + " failed: " + e.InnerException);
				}
			}
		}

		public void onClose(Conn conn)
		{
			lock (m_lock)
			{
				m_conns.Remove(conn);
				if (conn.m_account != null && conn.m_account.m_gameConn == conn)
				{
					conn.m_account.m_gameConn = null;
				}
			}
		}

		// rows of a CSV table of the game's data (a file of the table folder by its name, col 0 a number), none when missing
		List<string[]> readTable(string name)
		{
			List<string[]> rows = new List<string[]>();
			string[] files = m_tableDir == null ? new string[0] : Directory.GetFiles(m_tableDir, name + ".*");
			foreach (string line in files.Length == 0 ? new string[0] : File.ReadAllLines(files[0]))
			{
				string[] split = line.Split(',');
				int id;
				if (line.Length > 0 && line[0] != '#' && int.TryParse(split[0].Trim(), out id))
				{
					rows.Add(split);
				}
			}
			return rows;
		}

		string[] findRow(string name, int id)
		{
			return readTable(name).Find(row => int.Parse(row[0].Trim()) == id);
		}

		List<int> readIds(string name)
		{
			List<int> ids = new List<int>();
			foreach (string[] row in readTable(name))
			{
				ids.Add(int.Parse(row[0].Trim()));
			}
			return ids;
		}
	}

	// one client connection: to the account, game or chat role of the server
	public class Conn
	{
		GameServer m_server;
		TcpClient m_client;
		NetworkStream m_stream;
		public Account m_account;
		public uint m_chatDbid;

		public Conn(GameServer server, TcpClient client)
		{
			m_server = server;
			m_client = client;
			m_stream = client.GetStream();
		}

		public void recvLoop()
		{
			try
			{
				byte[] head = new byte[d.TcpSocket.HeadSize];
				while (readFull(head, 0, head.Length))
				{
					// "PO"/"GE" is no frame (a length over 8192 either way): an HTTP request for the account server's web side
					if (head[0] == 'P' && head[1] == 'O' || head[0] == 'G' && head[1] == 'E')
					{
						http(head);
						break;
					}
					int len = new PacketParser(head).getShort();
					byte[] data = new byte[d.TcpSocket.HeadSize + len];
					Array.Copy(head, data, head.Length);
					CMessage msg = new CMessage(data);
					if (len < 0 || !readFull(data, head.Length, len) || !msg.DecodeBody())
					{
						break;
					}
					m_server.onRequest(this, msg);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			close();
			m_server.onClose(this);
		}

		// the request line and headers up to the blank line, the body by Content-Length; the reply closes the connection
		void http(byte[] head)
		{
			List<byte> text = new List<byte>(head);
			byte[] one = new byte[1];
			while (!(text.Count > 4 && text[text.Count - 1] == '\n' && text[text.Count - 3] == '\n') && readFull(one, 0, 1))
			{
				text.Add(one[0]);
			}
			string[] lines = Encoding.ASCII.GetString(text.ToArray()).Split("\r\n");
			string length = Array.Find(lines, line => line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
			byte[] body = new byte[length == null ? 0 : int.Parse(length.Substring(15).Trim())];
			readFull(body, 0, body.Length);
			string path = lines[0].Split(' ')[1];
			byte[] reply = Encoding.UTF8.GetBytes(m_server.onHttp(path, Encoding.UTF8.GetString(body)));
			byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n");
			m_stream.Write(header, 0, header.Length);
			m_stream.Write(reply, 0, reply.Length);
		}

		bool readFull(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int n = m_stream.Read(buffer, offset, count);
				if (n <= 0)
				{
					return false;
				}
				offset += n;
				count -= n;
			}
			return true;
		}

		public void send(CmdEnum cmd, object obj = null)
		{
			CMessage msg = new CMessage();
			msg.SetProtoObj(cmd, obj);
			if (!msg.EncodeBody())
			{
				Console.WriteLine("GameServer: reply too long: " + cmd);
				return;
			}
			lock (this)
			{
				try
				{
					m_stream.Write(msg.m_bytes, 0, msg.m_bytes.Length);
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		// a Notice push carrying an object (RoleInfo, VocationData, ItemList, Map, Mail, MissionList, StoreItemList)
		public void notice(NoticeEnum type, object obj)
		{
			send(CmdEnum.Notice, new NoticeRet { type = type, body = ProtoBody.toBytes(obj) });
		}

		// a message for the player: ret 0 toast, 1 message box, 2 system chat, 3 bottom toast ...
		public void tip(int ret, string str)
		{
			send(CmdEnum.Notice, new NoticeRet { type = NoticeEnum.Msg, ret = ret, str = str });
		}

		// a reset, as a dropped server gives (the client's socket reads a graceful close as endless empty reads)
		public void close()
		{
			m_client.Client.Close(0);
		}
	}
}
