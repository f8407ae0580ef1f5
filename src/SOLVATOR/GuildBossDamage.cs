/*
 * Protobuf entry for one player in the guild boss damage list, plus a rank the client fills in.
 * name gives an empty string when aoiData is absent.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class GuildBossDamage
	{
		[ProtoMember(1)]
		public TownAoiData aoiData { get; set; }

		[ProtoMember(2)]
		public int damage { get; set; }

		[ProtoMember(3)]
		public int joinCount { get; set; }

		[ProtoMember(4)]
		public uint lastSyncTime { get; set; }

		// place in the damage list, set by the client
		public int rank;

		public string name
		{
			get
			{
				return (this.aoiData == null) ? string.Empty : this.aoiData.name;
			}
		}
	}
}
