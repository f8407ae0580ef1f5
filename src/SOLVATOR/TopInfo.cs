/*
 * Protobuf contract for one player's ranking entry: identity, avatar ID, VIP, level, power, score
 * and rank. Two read-only properties expose the name and the avatar ID in string form.
 */
using UnityEngine;
using ProtoBuf;

#region 域访问

namespace SOLVATOR
{
    [ProtoContract()]
    public class TopInfo
    {
        [ProtoMember(1)]
        public uint dbid { get; set; }
        [ProtoMember(2)]
        public string name { get; set; }
        /// <summary>
        /// 对应头像信息表的ID
        /// </summary>
        [ProtoMember(3)]
        public uint photoID { get; set; }
        [ProtoMember(4)]
        public uint vip { get; set; }
        [ProtoMember(5)]
        public uint level { get; set; }
        [ProtoMember(6)]
        public uint power { get; set; }
        [ProtoMember(7)]
        public uint score { get; set; }
        [ProtoMember(8)]
        public uint rank { get; set; }
        
        public string formatName
        {
            get
            {
                // Returns the name unchanged.
                return name;
            }
        }

        public string photo
        {
            get
            {
                // The avatar ID as a decimal string, so photoID 12 gives "12".
                return photoID.ToString();
            }
        }
    }
}
#endregion
