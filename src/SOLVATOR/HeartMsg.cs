/*
 * Protobuf heartbeat message carrying a serverTime value.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class HeartMsg
	{
		[ProtoMember(1)]
		public uint serverTime { get; set; }
	}
}
