/*
 * Protobuf message carrying the servers, each a ServerInfo, as field 1.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class ServerList
	{
		[ProtoMember(1)]
		public List<ServerInfo> servers { get; set; }
	}
}
