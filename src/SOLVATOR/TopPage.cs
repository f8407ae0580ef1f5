/*
 * Protobuf contract for one page of a ranking, holding its entries and the 1-based range of
 * positions it covers. The page property converts between a page number and that range, using a
 * fixed page size of 10.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

#region 域访问

namespace SOLVATOR
{
    [ProtoContract()]
    public class TopPage
    {
        [ProtoMember(1)]
        public TopType topType { get; set; }

        [ProtoMember(2)]
        public List<TopInfo> topInfos { get; set; }
        
        [ProtoMember(3)]
        //对应 除以每页的数量 后的整数位加一 (i-1)除以10的整数位加1 
        public int startIndex { get; set; }

        [ProtoMember(4)]
        //下一页的 startIndex - 1
        public int endIndex { get; set; }

        public int page
        {
            get
            {
                // A startIndex of 0 means no range has been set, so the page is reported as 0.
                if (startIndex == 0)
                {
                    return 0;
                }
                // For example, startIndex 21 gives 20 / 10 + 1 = 3.
                return (startIndex - 1) / 10 + 1;
            }
            set
            {
                // Setting page 3 gives startIndex 21 and endIndex 30.
                startIndex = 1 + (value - 1) * 10;
                endIndex = startIndex + 10 - 1;
            }
        }

        public bool isSinglePage
        {
            get
            {
                // True when both ends fall within the same block of 10, as with 21 and 30. It is
                // false for 21 and 31.
                return (startIndex - 1) / 10 + 1 == (endIndex - 1) / 10 + 1;
            }
        }

        public bool isFull
        {
            get
            {
                // A null list counts as not full.
                return topInfos != null && topInfos.Count >= 10;
            }
        }

        /// <summary>
        /// Starts at -999 until it is assigned. It has no ProtoMember tag, so it is never
        /// serialized.
        /// </summary>
        public float lastRequestTime = -999f;
    }
}
#endregion
