/*
 * Protobuf contract for a title the player owns, holding its ID, expiry and whether it is worn.
 * The category and its display label are derived from the ID rather than stored, and expiry is
 * checked against the server clock held by the NetMng singleton.
 */
using UnityEngine;
using ProtoBuf;

#region 域访问

namespace SOLVATOR
{
    [ProtoContract()]
    public class Title
    {
        public enum TitleType
        {
            None,
            Level,
            Guanka,
            VIP,
            Sprite,
            ZSD,
            Power,
            Union,
            WorldCup,
            Hunzhan,
            Other,
            CountPlus,
        }

        [ProtoMember(1)]
        public int baseID { get; set; }

        [ProtoMember(2)]
        public uint timeout { get; set; }

        [ProtoMember(3)]
        public bool isDressed { get; set; }

        /// <summary>
        /// The category is the thousands part of baseID by integer division; for example baseID
        /// 3005 gives 3, which is VIP, and baseID 999 gives None.
        /// </summary>
        public TitleType type
        {
            get
            {
                return (TitleType)(baseID / 1000);
            }
        }

        public string typeString
        {
            get
            {
                // Only None through Other have labels.
                switch (type)
                {
                    case TitleType.None:
                        return string.Empty;
                    case TitleType.Level:
                        return "等级称号";
                    case TitleType.Guanka:
                        return "关卡称号";
                    case TitleType.VIP:
                        return "VIP称号";
                    case TitleType.Sprite:
                        return "魔灵战力称号";
                    case TitleType.ZSD:
                        return "战神殿排行";
                    case TitleType.Power:
                        return "战力排行";
                    case TitleType.Union:
                        return "公会贡献";
                    case TitleType.WorldCup:
                        return "杯赛";
                    case TitleType.Hunzhan:
                        return "混战排行榜";
                    case TitleType.Other:
                        return "其他";
                }
                // Reached for CountPlus and for any quotient beyond the declared members, such as
                // baseID 15000.
                return string.Empty;
            }
        }

        /// <summary>
        /// 称号是否超时 0表示不会超时
        /// </summary>
        public bool isTimeout
        {
            // The stored timeout is passed through utcToLocalTime before it is compared with the
            // current server time. A converted value of zero means the title never expires.
            // Because the comparison is strict, a title whose converted timeout equals the current
            // time still counts as active.
            get
            {
                uint cur = MonoSingleton<NetMng>.Instance.CurServerTime32;
                uint toutimeLocal = MonoSingleton<NetMng>.Instance.utcToLocalTime(timeout);
                if (toutimeLocal != 0 &&  toutimeLocal < cur)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
#endregion
