/*
 * Protobuf record of a member's guild id, job and selfWholePresent. JobFlag turns job into one of
 * three fixed names.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class GuildMemberInfo
	{
		[ProtoMember(1)]
		public uint guildID { get; set; }

		[ProtoMember(2)]
		public int job { get; set; }

		[ProtoMember(3)]
		public int selfWholePresent { get; set; }

		// job: 0 member, 1 vice leader, 2 leader
		public string JobFlag
		{
			get
			{
				return (this.job == 2) ? "huizhang" : (this.job == 1 ? "fuhuizhang" : "empty");
			}
		}
	}
}
