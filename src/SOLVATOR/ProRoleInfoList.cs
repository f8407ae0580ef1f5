/*
 * Wraps a list of RoleInfo records as protobuf field 1 for one message.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class RoleInfoList
	{
		[ProtoMember(1, DataFormat = DataFormat.Default, IsRequired = true, IsPacked = false)]
		public List<RoleInfo> roleInfos
		{
			get;
			set;
		}
	}
}
