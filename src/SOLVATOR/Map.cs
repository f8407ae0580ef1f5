/*
 * Protobuf-net record of one map's progress, with its id split into difficulty, section and index,
 * and a merge of newer progress into this one.
 */
using System;
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class Map
	{
		[ProtoMember(1)]
		public int baseID { get; set; }

		[ProtoMember(2)]
		public int starCount { get; set; }

		[ProtoMember(3)]
		public uint? hadPassCount { get; set; }

		[ProtoMember(4)]
		public int buffSet { get; set; }

		[ProtoMember(5)]
		public List<Item> allowDropItems { get; set; }

		[ProtoMember(6)]
		public List<uint> armsDbids { get; set; }

		// map ids: difficulty * 10000 + section * 100 + index
		public int difficulty
		{
			get
			{
				return this.baseID / 10000;
			}
		}

		/// <summary>
		/// Example: baseID 21203 gives difficulty 2, section 1203 / 100 = 12 and index 3.
		/// </summary>
		public int section
		{
			get
			{
				return this.baseID % 10000 / 100;
			}
		}

		public int index
		{
			get
			{
				return this.baseID % 100;
			}
		}

		/// <summary>
		/// Stars only rise, since the higher count is kept; hadPassCount is taken only when the
		/// update carries one, and all other fields stay as they were.
		/// </summary>
		public void mergeUpdate(Map map)
		{
			this.starCount = Math.Max(this.starCount, map.starCount);
			if (map.hadPassCount != null)
			{
				this.hadPassCount = map.hadPassCount;
			}
		}
	}
}
