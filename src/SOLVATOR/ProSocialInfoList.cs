/*
 * Protobuf wrapper carrying a repeated, unpacked list of SocialInfo records as field 1.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class SocialInfoList
	{
		[ProtoMember(1, DataFormat = DataFormat.Default, IsRequired = false, IsPacked = false)]
		public List<SocialInfo> socialInfos
		{
			get;
			set;
		}
	}
}
