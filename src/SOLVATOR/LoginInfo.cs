/*
 * Protobuf-net message of account name, password, session id, server number, email, a second
 * password and extra text; the tags 1 to 7 identify each field on the wire.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class LoginInfo
	{
		[ProtoMember(1)]
		public string account { get; set; }

		[ProtoMember(2)]
		public string pwd { get; set; }

		[ProtoMember(3)]
		public string sid { get; set; }

		[ProtoMember(4)]
		public int serverID { get; set; }

		[ProtoMember(5)]
		public string email { get; set; }

		[ProtoMember(6)]
		public string newPwd { get; set; }

		[ProtoMember(7)]
		public string otherInfo { get; set; }
	}
}
