/*
 * Protobuf message that carries a single baseID.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class ExchangeInfo
	{
		[ProtoMember(1)]
		public int baseID { get; set; }
	}
}
