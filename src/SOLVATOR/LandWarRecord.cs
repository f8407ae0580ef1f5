/*
 * Protobuf record of one land fight: the owner, its time, whether it was won, vipMoney and a
 * message.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class LandWarRecord
	{
		[ProtoMember(1)]
		public RoleInfo ownerInfo { get; set; }

		[ProtoMember(2)]
		public uint time { get; set; }

		[ProtoMember(3)]
		public bool isWin { get; set; }

		[ProtoMember(4)]
		public int vipMoney { get; set; }

		[ProtoMember(5)]
		public string msg { get; set; }
	}
}
