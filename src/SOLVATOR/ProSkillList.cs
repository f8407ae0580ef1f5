/*
 * Protobuf message holding a list of skill base IDs, encoded as unpacked two's-complement varints.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class SkillList
	{
		[ProtoMember(1, DataFormat = DataFormat.TwosComplement, IsRequired = false, IsPacked = false)]
		public List<int> baseIDs
		{
			get;
			set;
		}
	}
}
