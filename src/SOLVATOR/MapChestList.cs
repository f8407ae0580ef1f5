/*
 * Protobuf-net wrapper of a list of map chests, under tag 1.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class MapChestList
	{
		[ProtoMember(1)]
		public List<MapChest> chests { get; set; }
	}
}
