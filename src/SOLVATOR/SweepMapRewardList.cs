/*
 * Protobuf contract that carries a list of MapDoneReward as field 1.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class SweepMapRewardList
	{
		[ProtoMember(1)]
		public List<MapDoneReward> rewards { get; set; }
	}
}
