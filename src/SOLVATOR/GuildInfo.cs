/*
 * Protobuf record of a guild. mergeUpdate updates it in place by serializing the incoming
 * GuildInfo and merging that stream into this object.
 */
using System.Collections.Generic;
using System.IO;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class GuildInfo
	{
		[ProtoMember(1)]
		public uint guildID { get; set; }

		[ProtoMember(2)]
		public string guildName { get; set; }

		[ProtoMember(3)]
		public string guildPublic { get; set; }

		[ProtoMember(4)]
		public int level { get; set; }

		[ProtoMember(5)]
		public int rank { get; set; }

		[ProtoMember(6)]
		public int needLevel { get; set; }

		[ProtoMember(7)]
		public int wholePresent { get; set; }

		[ProtoMember(8)]
		public uint synTime { get; set; }

		[ProtoMember(9)]
		public int memberCount { get; set; }

		/// <summary>
		/// OverwriteList makes a merge replace the list instead of appending to it.
		/// </summary>
		[ProtoMember(10, OverwriteList = true)]
		public List<RoleInfo> guildMembers { get; set; }

		[ProtoMember(11, OverwriteList = true)]
		public List<string> guildMsgs { get; set; }

		// members a guild of this level holds
		public int MaxMemberCount
		{
			get
			{
				// Level 0 holds 20 members and each level adds 5, so level 4 holds 40.
				return 20 + this.level * 5;
			}
		}

		public int MemberCount
		{
			get
			{
				// A loaded member list takes precedence over the server's memberCount.
				return (this.guildMembers != null) ? this.guildMembers.Count : this.memberCount;
			}
		}

		public void mergeUpdate(GuildInfo guildInfo)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				Serializer.Serialize<GuildInfo>(ms, guildInfo);
				ms.Seek(0L, SeekOrigin.Begin);
				// Fields present in guildInfo's stream overwrite ours, and fields absent from it
				// keep their current values.
				Serializer.Merge<GuildInfo>(ms, this);
			}
		}
	}
}
