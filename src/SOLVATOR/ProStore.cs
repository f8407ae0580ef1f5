/*
 * Protobuf store entry whose derived values come from the StoreInfoTab row matching baseID.
 */
using SOLVATOR;
using ProtoBuf;
using UnityEngine;

namespace SOLVATOR
{
	[ProtoContract]
	public class StoreItem
	{
		[ProtoMember(1)]
		public int baseID
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public uint hadBuyCount
		{
			get;
			set;
		}

		[ProtoMember(3)]
		public uint rebate
		{
			get;
			set;
		}

		[ProtoMember(4)]
		public uint? buyCount
		{
			get;
			set;
		}

		public int remainCount
		{
			get
			{
				StoreInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(this.baseID);
				if (info != null)
				{
					int buyCountWithVIP = info.buyCountWithVIP;
					// Remaining buys are clamped to the range 0 to buyCountWithVIP: limit 5 and 7
					// bought gives 0, and a missing row also gives 0.
					return Mathf.Clamp(buyCountWithVIP - (int)this.hadBuyCount, 0, buyCountWithVIP);
				}
				return 0;
			}
		}

		public Item TempItem
		{
			get
			{
				StoreInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(this.baseID);
				if (info != null)
				{
					return info.TempItem;
				}
				// Without a table row, an empty Item is returned instead of null.
				return new Item();
			}
		}
	}
}
