/*
 * Protobuf wrapper that carries a list of Item in one message.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class ItemList
	{
		[ProtoMember(1)]
		public List<Item> items { get; set; }
	}
}
