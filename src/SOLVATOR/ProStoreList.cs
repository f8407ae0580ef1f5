/*
 * Protobuf wrapper holding the list of store entries as field 1.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class StoreItemList
	{
		[ProtoMember(1)]
		public List<StoreItem> storeItems
		{
			get;
			set;
		}
	}
}
