/*
 * Protobuf-net contract of a map's rewards: exp, money, PvP score, item lists, store and lottery
 * offers, and buff-set ids to choose from; isEnd lies outside the contract.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class MapDoneReward
	{
		[ProtoMember(1)]
		public uint exp { get; set; }

		[ProtoMember(2)]
		public uint money { get; set; }

		[ProtoMember(3)]
		public uint pvpScore { get; set; }

		[ProtoMember(4)]
		public List<Item> rewardItems { get; set; }

		[ProtoMember(5)]
		public List<Item> lotteryViewItems { get; set; }

		[ProtoMember(6)]
		public List<StoreItem> buyStoreItems { get; set; }

		[ProtoMember(7)]
		public List<StoreItem> buyLotteryItems { get; set; }

		[ProtoMember(8)]
		public List<int> chooseBuffSets { get; set; }

		// the closing row of a sweep list
		public bool isEnd;

		/// <summary>
		/// Builds a new list on each read: each buff-set id becomes its buff list through
		/// BuffInfoTab.toStateList, in the same order; a null chooseBuffSets gives an empty outer
		/// list.
		/// </summary>
		public List<List<BuffInfoTab>> chooseBuffBaseListList
		{
			get
			{
				List<List<BuffInfoTab>> ret = new List<List<BuffInfoTab>>();
				if (this.chooseBuffSets != null)
				{
					foreach (int buffSet in this.chooseBuffSets)
					{
						ret.Add(BuffInfoTab.toStateList(buffSet));
					}
				}
				return ret;
			}
		}
	}
}
