/*
 * Protobuf-net contract of one difficulty and section's maps with the last finished map ids;
 * sectionStar adds up the stars of those maps.
 */
using System.Collections.Generic;
using SOLVATOR;
using ProtoBuf;

namespace SOLVATOR
{
	[ProtoContract]
	public class MapList
	{
		[ProtoMember(1)]
		public int difficulty { get; set; }

		[ProtoMember(2)]
		public int section { get; set; }

		[ProtoMember(3)]
		public List<Map> maps { get; set; }

		[ProtoMember(4)]
		public int lastFinishMapBaseID { get; set; }

		[ProtoMember(5)]
		public int lastHistoryFinishMapBaseID { get; set; }

		public int sectionStar
		{
			get
			{
				int star = 0;
				// A null map list counts 0 stars.
				if (this.maps != null)
				{
					foreach (Map map in this.maps)
					{
						star += map.starCount;
					}
				}
				return star;
			}
		}
	}
}
