/*
 * Protobuf wrapper for a list of LandWarRecord entries.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class LandWarRecordList
	{
		[ProtoMember(1)]
		public List<LandWarRecord> landWarRecords { get; set; }
	}
}
