/*
 * Protobuf wrapper for a list of Land records.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class LandList
	{
		[ProtoMember(1)]
		public List<Land> lands { get; set; }
	}
}
