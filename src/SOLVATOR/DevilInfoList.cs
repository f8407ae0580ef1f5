/*
 * Protobuf wrapper that carries a list of DevilInfo in one message.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class DevilInfoList
	{
		[ProtoMember(1)]
		public List<DevilInfo> devils { get; set; }
	}
}
