/*
 * Protobuf message carrying a single unsigned getFlag value for sign-in state.
 */
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class SignIn
	{
		[ProtoMember(1)]
		public uint getFlag
		{
			get;
			set;
		}
	}
}
