/*
 * Protobuf wrapper for a list of GuildBossDamage entries.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class GuildBossDamageList
	{
		[ProtoMember(1)]
		public List<GuildBossDamage> damages { get; set; }
	}
}
