/*
 * One page of the guild list. getGuildInfoPage also sends this type as the request, with one
 * GuildInfo carrying the search name.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class GuildInfoPage
	{
		[ProtoMember(1)]
		public int page { get; set; }

		[ProtoMember(2)]
		public bool isFull { get; set; }

		[ProtoMember(3)]
		public List<GuildInfo> guildInfos { get; set; }
	}
}
