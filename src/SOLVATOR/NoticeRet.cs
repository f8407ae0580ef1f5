/*
 * Protobuf-net notice: a kind, a result code, text and nested bytes that GetProtoObj decodes as
 * the given type through ProtoBody.fromBytes.
 */
using System;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class NoticeRet
	{
		[ProtoMember(1)]
		public NoticeEnum type { get; set; }

		[ProtoMember(2)]
		public int ret { get; set; }

		[ProtoMember(3)]
		public string str { get; set; }

		[ProtoMember(4)]
		public byte[] body { get; set; }

		public object GetProtoObj(Type type)
		{
			return ProtoBody.fromBytes(this.body, type);
		}
	}
}
