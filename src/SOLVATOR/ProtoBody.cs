/*
 * Envelope of a command and a body, with helpers that turn a contract object into protobuf bytes
 * and back.
 */
using System;
using System.IO;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	// a message's command and its body: a protobuf-net object's bytes
	[ProtoContract]
	public class ProtoBody
	{
		[ProtoMember(1, IsRequired = true)]
		public CmdEnum cmd { get; set; }

		[ProtoMember(2)]
		public byte[] body { get; set; }

		public static byte[] toBytes(object obj)
		{
			// A null object gives null bytes, not an empty array.
			if (obj == null)
			{
				return null;
			}
			using (MemoryStream ms = new MemoryStream())
			{
				Serializer.NonGeneric.Serialize(ms, obj);
				return ms.ToArray();
			}
		}

		public static object fromBytes(byte[] bytes, Type type)
		{
			// Null bytes are read as an empty stream instead of a null array.
			using (MemoryStream ms = new MemoryStream(bytes ?? new byte[0]))
			{
				return Serializer.Deserialize(type, ms);
			}
		}
	}
}
