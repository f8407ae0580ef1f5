/*
 * Protobuf contracts for PvP match history: each record holds two TopInfo snapshots, a win flag
 * and a time, and the list type wraps the records.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

#region 域访问

namespace SOLVATOR
{
    [ProtoContract()]
    public class PVPRecord
    {
        /// <summary>
        /// ProtoMember numbers are the wire field tags, so renumbering breaks existing serialized
        /// data.
        /// </summary>
        [ProtoMember(1)]
        public TopInfo topInfo1 { get; set; }

        [ProtoMember(2)]
        public TopInfo topInfo2 { get; set; }

        /// <summary>
        /// 胜利/失败
        /// </summary>
        [ProtoMember(3)]
        public bool isWin { get; set; }

        [ProtoMember(4)]
        public uint time { get; set; }
    }

    [ProtoContract()]
    public class PVPRecordList
    {
        [ProtoMember(1)]
        public List<PVPRecord> pvpRecords { get; set; }
    }
}
#endregion
