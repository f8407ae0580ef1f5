/*
 * Protobuf chat message, both sent to the chat server and kept in ChatMng's record. sender stays
 * unset on local lines.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class ChatMsg
	{
		[ProtoMember(1)]
		public byte channel { get; set; }

		[ProtoMember(2)]
		public string content { get; set; }

		[ProtoMember(3)]
		public SocialInfo sender { get; set; }

		[ProtoMember(4)]
		public List<SocialInfo> receivers { get; set; }
	}
}
