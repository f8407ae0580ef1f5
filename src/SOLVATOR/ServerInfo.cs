/*
 * One game server's entry, serialised with protobuf-net by the field numbers of its ProtoMember
 * tags.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class ServerInfo
	{
		[ProtoMember(1)]
		public int serverID { get; set; }

		[ProtoMember(2)]
		public string serverName { get; set; }

		[ProtoMember(3)]
		public string gameServerHost { get; set; }

		[ProtoMember(4)]
		public int gameServerport { get; set; }

		[ProtoMember(5)]
		public int gameServerStatus { get; set; }
	}
}
