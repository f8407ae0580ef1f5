/*
 * Declares a protobuf contract type with no members to serialize.
 */
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class ActivityCodeMsg
	{
	}
}
