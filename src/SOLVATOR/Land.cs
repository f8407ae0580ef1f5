/*
 * Protobuf record of a land with its owner, money, times, result and message. buffBaseList turns
 * buffSet into buff rows through BuffInfoTab.toStateList.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class Land
	{
		[ProtoMember(1)]
		public int baseID { get; set; }

		[ProtoMember(2)]
		public uint dbid { get; set; }

		[ProtoMember(3)]
		public RoleInfo ownerInfo { get; set; }

		[ProtoMember(4)]
		public int baseMoney { get; set; }

		[ProtoMember(5)]
		public int vipMoney { get; set; }

		[ProtoMember(6)]
		public uint lastMoneyTakeTime { get; set; }

		[ProtoMember(7)]
		public uint nextBoxOpenTime { get; set; }

		[ProtoMember(8)]
		public int buffSet { get; set; }

		[ProtoMember(9)]
		public bool isWin { get; set; }

		[ProtoMember(10)]
		public string msg { get; set; }

		public List<BuffInfoTab> buffBaseList
		{
			get
			{
				// The list is built anew on each access.
				return BuffInfoTab.toStateList(this.buffSet);
			}
		}
	}
}
