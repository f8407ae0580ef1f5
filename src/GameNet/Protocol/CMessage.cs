/*
 * Holds one network message as a command plus a serialized body and turns it into its framed bytes
 * and back. SetProtoObj and GetProtoObj handle the body, EncodeBody fills m_bytes for sending, and
 * DecodeBody rebuilds m_protoBody from received m_bytes; both of these return false instead of
 * throwing.
 */
using System;
using System.IO;
using SOLVATOR;
using ProtoBuf;

namespace GameNet.Protocol
{
	// one message: m_protoBody (cmd + body) on the wire as m_bytes = 2-byte body length + ProtoBody
	public class CMessage
	{
		public byte[] m_bytes;

		public ProtoBody m_protoBody = new ProtoBody();

		public int m_socketHashCode;

		public CMessage()
		{
		}

		public CMessage(byte[] bytes)
		{
			this.m_bytes = bytes;
		}

		public CMessage(CmdEnum cmd)
		{
			this.m_protoBody.cmd = cmd;
		}

		public void SetProtoObj(CmdEnum cmd, object obj = null)
		{
			this.m_protoBody.cmd = cmd;
			this.m_protoBody.body = ProtoBody.toBytes(obj);
		}

		public object GetProtoObj(Type type)
		{
			return ProtoBody.fromBytes(this.m_protoBody.body, type);
		}

		public bool EncodeBody()
		{
			try
			{
				byte[] body = ProtoBody.toBytes(this.m_protoBody);
				// A body larger than TcpSocket.RecvBufferSize fails and leaves m_bytes as it was.
				if (body.Length > d.TcpSocket.RecvBufferSize)
				{
					return false;
				}
				this.m_bytes = new byte[d.TcpSocket.HeadSize + body.Length];
				new PacketPacker(this.m_bytes).setShort((short)body.Length);
				Array.Copy(body, 0, this.m_bytes, d.TcpSocket.HeadSize, body.Length);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool DecodeBody()
		{
			try
			{
				int len = new PacketParser(this.m_bytes).getShort();
				// A negative length, or one running past the end of m_bytes, fails before any
				// parsing, so only the declared slice is deserialized.
				if (len < 0 || d.TcpSocket.HeadSize + len > this.m_bytes.Length)
				{
					return false;
				}
				using (MemoryStream ms = new MemoryStream(this.m_bytes, d.TcpSocket.HeadSize, len))
				{
					this.m_protoBody = Serializer.Deserialize<ProtoBody>(ms);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
