/*
 * Holds one item table row and decodes category, vocation, equip slot and index from the decimal
 * digits of its id. It builds colored display text from these for names, type labels and level or
 * vocation requirements. scriptSource is a semicolon-separated list of entries. checkSourceMapID
 * uses the first entry to open or report a source map, and getSourceNextQ reads a quality before
 * each colon.
 */
using System;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR
{
    public class ItemInfoTab
    {
        public int id;
        public string name;
        public string icon;
        public int[] modelIDs;
        public string desc;

        public ItemQuality quality;
        public bool canBagUse;
        public int needLevel;

        public int level;
        public int sellPrice;
        public ushort stackCount;

        public string scriptSource;
        public string quickObtain;

        public ItemType type
        {
            get
            {
                // Digits above the hundred-thousands place give the type: id 312045 gives 3. The
                // byte cast keeps only the low 8 bits of larger quotients.
                return (ItemType)(byte)(id / 100000);                
            }
        }

        public Vocation needVocation
        {
            get
            {
                if (this.type == ItemType.Equip || this.type == ItemType.Fashion)
                {
                    // Only Equip and Fashion encode a vocation, in the ten-thousands digit: 312045
                    // gives 1.
                    return (Vocation)(id / 10000 % 10);
                }
                return Vocation.None;
            }
        }

        public EquipPart equipPart
        {
            get
            {
                if (this.type == ItemType.Equip || this.type == ItemType.Fashion)
                {
                    // The thousands digit is the slot for Equip and Fashion: 312045 gives 2, and
                    // index below gives 45.
                    return (EquipPart)(byte)(id / 1000 % 10);
                }
                return EquipPart.None;
            }
        }

        public int index
        {
            get { return id % 1000; }
        }

        public string typeName
        {
            get
            {
                switch (type)
                {
                    case ItemType.Medicine:
                        return "药剂";
                    case ItemType.Stuff:
                        return "材料";
                    case ItemType.Gem:
                        return "宝石";
                    case ItemType.GiftPack:
                        return "礼包";
                    case ItemType.Debris:
                        return "杂物";
                    case ItemType.DevilStone:
                        return "魂石";
                    case ItemType.Devil:
                        return "魔灵";
                    case ItemType.Fashion:
                    case ItemType.Equip:
                        // Equip and Fashion are labelled by slot; a slot not listed gets the
                        // generic equipment label.
                        switch (equipPart)
                        {
                            case EquipPart.Weapon:
                                return "武器";
                            case EquipPart.Armor:
                                return "衣服";
                            case EquipPart.Pants:
                                return "裤子";
                            case EquipPart.Helmet:
                                return "头盔";
                            case EquipPart.Shoe:
                                return "鞋子";
                            case EquipPart.Ring:
                                return "戒指";
                            case EquipPart.Earring:
                                return "耳环";
                            case EquipPart.Jewelry:
                                return "项链";
                            default:
                                return "装备";
                        }
                    default:
                        return "其他";
                }
            }
        }

        public string formatName
        {
            get
            {
                // [-] closes the color tag that Quality.color opens.
                return String.Format("{0}{1}[-]", Quality.color(this.quality), name);
            }
        }

        public string formatNeed(VocationData vocData, int lv)
        {
            string strNeed;
            // Each value is red when unmet and white otherwise. Only Equip adds the vocation name,
            // and that part turns red only when vocData is given and its vocation differs; Fashion
            // gets the level-only text.
            if (type == ItemType.Equip)
                strNeed = String.Format("需求: {3}{2}[-] {1}{0}[-]级", needLevel,
                    (lv < needLevel) ? "[ff0000]" : "[ffffff]", VocationData.staticName(needVocation),
                    (vocData != null) && (vocData.vocation != (uint)needVocation) ? "[ff0000]" : "[ffffff]");
            else
                strNeed = String.Format("需求: {1}{0}[-]级", needLevel, (lv < needLevel) ? "[ff0000]" : "[ffffff]");
            return strNeed;
        }

        //检测来源Script,找到未解锁的章节则进行提示
        public int checkSourceMapID(ItemQuality needQualty, int ilv, bool bReturnID)
        {
            // Only the first entry is used, since the loop returns on its first pass; an empty
            // scriptSource gives 0.
            if (!string.IsNullOrEmpty(scriptSource))
            {
                //镇魔塔:10001;圣裂谷:30101;高塔:70101
                string[] infos = scriptSource.Split(';');
                foreach (string info in infos)
                {
                    int mapId = ConfigUtility.ParseInt(info);
                    SceneInfoTab mapInfo = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(mapId);
                    // Without bReturnID it tells the player why the map can't be opened, or opens
                    // the town map at it. With bReturnID it only calls getMapList for that
                    // difficulty and section.
                    if (!bReturnID)
                    {
                        if (ilv < mapInfo.needLevel)
                        {
                            IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]需要角色等级: {0}", mapInfo.needLevel), 28);
                        }
                        else if (!MonoSingleton<LocalMng>.Instance.isMapUnlock(mapId))
                        {
                            IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]关卡未解锁", 28);
                        }
                        else
                        {
                            IBaseUI<UITownMap>.simpleShow(mapInfo.difficulty, mapInfo.section, mapInfo.index);
                        }
                    }
                    else
                    {
                        MonoSingleton<LocalMng>.Instance.getMapList(mapInfo.difficulty, mapInfo.section);
                    }
                    return mapId;
                }
            }
            return 0;
        }

        //检测来源Script,找到下一个品质
        public ItemQuality getSourceNextQ(ItemQuality iq)
        {
            if (!string.IsNullOrEmpty(scriptSource))
            {
                string[] infos = scriptSource.Split(';');
                foreach (string info in infos)
                {
                    // Each entry's text before ':' is read as a quality, and the first one above
                    // iq in list order is returned. For entries starting "2:" and "4:" with iq 3
                    // the result is 4; if none is higher, iq comes back unchanged.
                    string[] nums = info.Split(':');
                    ItemQuality iqq = (ItemQuality)(byte)(ConfigUtility.ParseInt(nums[0]));
                    if (iq < iqq)
                    {
                        return iqq;
                    }
                }
            }
            return iq;
        }
    }
}
