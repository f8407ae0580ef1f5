/*
 * Packs a reward or cost entry, made of a numeric ID and a count, into one 64-bit value and
 * derives display data from it. The ID decides the kind. IDs below MinItemID are read as
 * CommonFlag values. Larger IDs are item IDs whose name, icon, quality and colour come from the
 * ItemInfoTab table through ResTableMng. Entries are built from a flag, an ID and count pair, an
 * Item, or text of the form "id:count" or "id:count;id:count", and can be turned back into an Item
 * through TempItem.
 */
using System;

namespace SOLVATOR
{
    public class CommonFlagData
    {
        /// <summary>
        /// IDs from this value upward are item IDs, and Flag maps every such ID to
        /// CommonFlag.eItem.
        /// </summary>
        public const int MinItemID = 100;

        /// <summary>
        /// Holds ID in the upper 32 bits and Count in the lower 32 bits; for example, ID 5 and
        /// Count 3 give 0x0000000500000003. A new instance starts at zero, so ID and Count are both
        /// 0.
        /// </summary>
        private ulong val;

        /// <summary>
        /// Recomputed from ID on each read: ID 3 gives (CommonFlag)3, while ID 100 or 1001 gives
        /// eItem. Every display property below branches on this value.
        /// </summary>
        public CommonFlag Flag
        {
            get
            {
                int id = ID;
                // IDs under MinItemID, including negative ones, take this branch and pass through
                // a byte cast before becoming a CommonFlag.
                if (id < MinItemID) {
                    return (CommonFlag)(byte)id;
                } else {
                    return CommonFlag.eItem;
                }
            }
        }

        public int ID
        {
            get
            {
                return (int)(val >> 32);
            }
            set
            {
                // Shifts the new ID into the upper half and keeps the lower 32 bits, so setting ID
                // leaves Count untouched.
                val = ((ulong)value << 32) | (val & 0xffffffff);
            }
        }

        public int Count
        {
            get
            {
                return (int)(val & 0xffffffff);
            }
            set
            {
                // Masks the new count to 32 bits before merging, so a negative count cannot spill
                // sign bits into the ID half, and ID is preserved.
                val = (val & 0xffffffff00000000) | ((ulong)value & 0xffffffff);
            }
        }

        /// <summary>
        /// Builds a fresh Item on every read, so changes made to the returned Item do not flow back
        /// into this entry.
        /// </summary>
        public Item TempItem
        {
            get {
                Item item = new Item();
                // Count is cast to uint, so the Item carries the same 32 bits as the stored count.
                item.curCount = (uint)(Count);
                if (Flag == CommonFlag.eItem) {
                    item.baseID = ID;
                } else {
                    // For non-item flags the base ID is the flag value itself, so
                    // CommonFlagData(Item) on this Item recovers the same ID for IDs 0 to 99.
                    item.baseID = (byte)Flag;
                }
                return item;
            }
        }

        /// <summary>
        /// Maps each listed non-item flag to a fixed icon name. eItem and unlisted flags get the
        /// literal string "null", not a null reference.
        /// </summary>
        public string BaseIcon
        {
            get
            {
                if (Flag == CommonFlag.eCoin) {
                    return "jinbi";
                } else if (Flag == CommonFlag.eIngot) {
                    return "xingzuan";
                } else if (Flag == CommonFlag.ePVPScore) {
                    return "gongxun";
                } else if (Flag == CommonFlag.eExp) {
                    return "exp1";
                } else if (Flag == CommonFlag.eRMB) {
                    return "rmb";
                } else if(Flag == CommonFlag.eFatigue) {
                    return "tili";
                } else if(Flag == CommonFlag.eSpriteExp) {
                    return "yszs";
                } else if(Flag == CommonFlag.eGuildMoney) {
                    return "ghb";
                } else if(Flag == CommonFlag.eCupRaceMoney) {
                    return "liansaidian";
                } else if(Flag == CommonFlag.eLhmyMoney) {
                    return "lhmyb";
                } else {
                    return "null";
                }
            }
        }

        /// <summary>
        /// Non-item flags map to fixed icon strings, and for eItem the icon comes from the
        /// ItemInfoTab row keyed by ID. An item ID with no table row, or an unlisted flag, falls
        /// through to the string "null".
        /// </summary>
        public string Icon
        {
            get
            {
                if (Flag == CommonFlag.eCoin) {
                    return "2106";
                } else if (Flag == CommonFlag.eIngot) {
                    return "2107";
                } else if (Flag == CommonFlag.ePVPScore) {
                    return "2108";
                } else if (Flag == CommonFlag.eExp) {
                    return "2110";
                } else if (Flag == CommonFlag.eItem) {
                    // The table lookup runs again on every read of this property.
                    ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(ID);
                    if (info != null) {
                        return info.icon;
                    }
                } else if(Flag == CommonFlag.eFatigue) {
                    return "2161";
                } else if(Flag == CommonFlag.eSpriteExp) {
                    return "2175";
                } else if(Flag == CommonFlag.eGuildMoney) {
                    return "2186";
                } else if(Flag == CommonFlag.eCupRaceMoney) {
                    return "2345";
                } else if(Flag == CommonFlag.eLhmyMoney) {
                    return "2375";
                }
                return "null";
            }
        }

        /// <summary>
        /// Picks a quality tier and converts it with Quality.icon. eIngot gets Polish, the other
        /// listed currencies get Excel, eItem gets its table quality, and Normal is used when an
        /// item has no table row or the flag is unlisted.
        /// </summary>
        public string QualityIcon
        {
            get
            {
                if (Flag == CommonFlag.eCoin) {
                    return Quality.icon(ItemQuality.Excel);
                } else if (Flag == CommonFlag.eIngot) {
                    return Quality.icon(ItemQuality.Polish);
                } else if (Flag == CommonFlag.ePVPScore) {
                    return Quality.icon(ItemQuality.Excel);
                } else if (Flag == CommonFlag.eExp) {
                    return Quality.icon(ItemQuality.Excel);
                } else if (Flag == CommonFlag.eItem) {
                    ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(ID);
                    if (info != null) {
                        return Quality.icon(info.quality);
                    }
                } else if(Flag == CommonFlag.eFatigue) {
                    return Quality.icon(ItemQuality.Excel);
                } else if(Flag == CommonFlag.eSpriteExp) {
                    return Quality.icon(ItemQuality.Excel);
                } else if(Flag == CommonFlag.eGuildMoney) {
                    return Quality.icon(ItemQuality.Excel);
                } else if(Flag == CommonFlag.eCupRaceMoney) {
                    return Quality.icon(ItemQuality.Excel);
                } else if(Flag == CommonFlag.eLhmyMoney) {
                    return Quality.icon(ItemQuality.Excel);
                }
                return Quality.icon(ItemQuality.Normal);
            }
        }

        /// <summary>
        /// Returns fixed display names for non-item flags and the table name for eItem. Missing
        /// item rows and unlisted flags give "null", which ToString then shows, for example "null
        /// 3".
        /// </summary>
        public string Name
        {
            get
            {
                if (Flag == CommonFlag.eCoin) {
                    return "金币";
                } else if (Flag == CommonFlag.eIngot) {
                    return "钻石";
                } else if (Flag == CommonFlag.ePVPScore) {
                    return "功勋";
                } else if (Flag == CommonFlag.eExp) {
                    return "经验";
                } else if (Flag == CommonFlag.eItem) {
                    ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(ID);
                    if (info != null) {
                        return info.name;
                    }
                } else if(Flag == CommonFlag.eFatigue) {
                    return "体力";
                } else if(Flag == CommonFlag.eSpriteExp) {
                    return "精灵经验";
                } else if(Flag == CommonFlag.eGuildMoney) {
                    return "公会币";
                } else if(Flag == CommonFlag.eCupRaceMoney) {
                    return "联赛点";
                } else if(Flag == CommonFlag.eLhmyMoney) {
                    return "魔狱币";
                }
                return "null";
            }
        }

        /// <summary>
        /// Returns a bracketed hex colour tag for display text. Items use Quality.color of their
        /// table quality, and anything unmatched gets "[ffffff]".
        /// </summary>
        public string ColorCode
        {
            get {
                if (Flag == CommonFlag.eCoin) {
                    return "[00ff00]";
                } else if (Flag == CommonFlag.eIngot) {
                    return "[00ffff]";
                } else if (Flag == CommonFlag.ePVPScore) {
                    return "[00ff00]";
                } else if (Flag == CommonFlag.eExp) {
                    return "[00ff00]";
                } else if (Flag == CommonFlag.eItem) {
                    ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(ID);
                    if (info != null) {
                        return Quality.color(info.quality);
                    }
                } else if(Flag == CommonFlag.eFatigue) {
                    return "[ffaa00]";
                } else if(Flag == CommonFlag.eSpriteExp) {
                    return "[00ff00]";
                } else if(Flag == CommonFlag.eGuildMoney) {
                    return "[00ff00]";
                } else if(Flag == CommonFlag.eCupRaceMoney) {
                    return "[00ff00]";
                } else if(Flag == CommonFlag.eLhmyMoney) {
                    return "[00ff00]";
                }
                return "[ffffff]";
            }
        }

        /// <summary>
        /// Copies both halves through the (id, count) constructor, so the clone has the same Flag
        /// and is independent of this instance.
        /// </summary>
        public CommonFlagData clone() {
            return new CommonFlagData(ID, Count);
        }

        public CommonFlagData() {
        }
        /// <summary>
        /// The ID is the flag's byte value, so Flag reads back the same flag as long as that value
        /// is below MinItemID.
        /// </summary>
        public CommonFlagData(CommonFlag flag, int count = 0) {
            ID = (byte)flag;
            Count = count;
        }
        public CommonFlagData(int id, int count) {
            ID = id;
            Count = count;
        }
        /// <summary>
        /// curCount is cast to int, so counts above int.MaxValue become negative here; TempItem
        /// casts back to uint and restores the same bits.
        /// </summary>
        public CommonFlagData(Item item) {
            ID = item.baseID;
            Count = (int)item.curCount;
        }

        public override string ToString() {
            return Name + " " + Count;
        }

        /// <summary>
        /// Parses one "id:count" pair. For example, "1001:5" gives ID 1001, Count 5 and Flag eItem,
        /// while "3:200" gives flag 3 with count 200.
        /// </summary>
        public static CommonFlagData parseItem(string str)
        {
            CommonFlagData data = new CommonFlagData();
            // Null or empty text yields a default instance with ID 0 and Count 0 instead of an
            // exception, which is what an empty segment in parseItemArray produces.
            if (String.IsNullOrEmpty(str)) {
                return data;
            }
            string[] sArray = str.Split(new char[] { ':' });
            if (sArray.Length == 2) {
                data.ID = sArray[0].ParseInt();
                data.Count = sArray[1].ParseInt();
            } else {
                throw new Exception("CommonFlagData.parseItem error: "+str);
            }
            return data;
        }

        /// <summary>
        /// Splits on ';' and parses each segment; for example, "1:100;1001:2" gives two entries in
        /// input order.
        /// </summary>
        public static CommonFlagData[] parseItemArray(string str)
        {
            // Null or empty input returns null rather than an empty array, so callers must check
            // for null.
            if (String.IsNullOrEmpty(str)) {
                return null;
            }
            // A trailing ';' leaves an empty last segment, which parseItem turns into a zero entry
            // rather than an error.
            string[] sArray = str.Split(new char[] { ';' });
            int itemArrayLength = sArray.Length;
            CommonFlagData[] itemArray = new CommonFlagData[itemArrayLength];
            for (int i = 0; i < itemArrayLength; ++i) {
                itemArray[i] = parseItem(sArray[i]);
            }
            return itemArray;
        }
    }
}
