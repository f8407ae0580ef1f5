/*
 * Protobuf-net contract of two integer parameters, tags 1 and 2.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class ProtoInt
	{
		[ProtoMember(1)]
		public int param { get; set; }

		[ProtoMember(2)]
		public int param2 { get; set; }
	}
}
