/*
 * Holds one vocation's equipment, fashions, skills, gems and wings as protobuf members. It also
 * holds role-wide sprites, level, eggs, titles and devil, which ownerUpdate sets from RoleInfo and
 * which are not serialized. attrSet and power are computed lazily and cached in _cacheAttrSet and
 * _cachePower, and power reads attrSet first. Every update method clears both caches, so the next
 * read rebuilds them from the current data. The static name, sex, photo and logo helpers map the
 * three vocations to fixed values and return empty or None for any other. The clone, merge and
 * compare methods let callers copy this data, apply partial updates and tell whether the rendered
 * look changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

#region 域访问

namespace SOLVATOR
{
    /// <summary>
    /// 职业数据得益于墨守成用户数据结构设计，原先是每个玩家有且只有三个职业的数据，并且按照顺序排序，也就是战士、刺客、法师排序。
    /// 后来为了持久化插入一个精魄魔灵结构，这样每个玩家并不一定会拥有三个职业。所以为了兼容旧结构，一切总的职业数据依然按照三个职业的数据进行组织。
    /// 为了不增加结构复杂度导致代码混乱，兼容类可以不修改，但将会被精魄魔灵结构取而代之。
    /// </summary>
    [ProtoContract()]
    public class VocationData
    {
        #region backup member

        [ProtoMember(1)]
        public uint vocation { get; set; }

        [ProtoMember(2, OverwriteList = true)]
        public List<Item> equips { get; set; }

        [ProtoMember(3, OverwriteList = true)]
        public List<Item> fashions { get; set; }

        [ProtoMember(4, OverwriteList = true)]
        public List<int> skillIDs { get; set; }

        [ProtoMember(5, OverwriteList = true)]
        public List<Gem> gems { get; set; }

        [ProtoMember(6, OverwriteList = true)]
        public List<Wing> wings { get; set; }

        #endregion
        // 以下成员不被原先流程采用/复制
        // 精魄魔灵列表
        public List<SpriteInfo> spriteInfos;
        // 转生
        public int level;
        // 魔晶列表
        public List<Egg> eggs;
        // 称号
        public List<Title> titles;
        // 最新战鬼
        public DevilInfo devilInfo;

        #region logic member

        public string name
        {
            get
            {
                return staticName((Vocation)vocation);
            }
        }

        public static string staticName(Vocation vocation)
        {
            switch (vocation)
            {
                case Vocation.warrior:
                    return "狂剑士";
                case Vocation.assassin:
                    return "影舞者";
                case Vocation.magician:
                    return "忍者喵";
            }
            return string.Empty;
        }

        public Wing curWing
        {
            get
            {
                if (wings != null)
                {
                    // Returns the first wing that is dressed and not timed out, or null, so when
                    // several wings are dressed the list order decides.
                    int i = 0;
                    int count = wings.Count;
                    while (i < count)
                    {
                        if (wings[i].isDressed && !wings[i].isTimeout)
                        {
                            return wings[i];
                        }
                        ++i;
                    }
                }
                return null;
            }
        }

        public Sex sex
        {
            get
            {
                return staticSex((Vocation)vocation);
            }
        }

        public static Sex staticSex(Vocation vocation)
        {
            switch (vocation)
            {
                case Vocation.warrior:
                    return Sex.Boy;
                case Vocation.assassin:
                    return Sex.Girl;
                case Vocation.magician:
                    return Sex.Boy;
            }
            return Sex.None;
        }

        public string photo
        {
            get
            {
                return staticPhoto((Vocation)vocation);
            }
        }

        public static string staticPhoto(Vocation vocation)
        {
            switch (vocation)
            {
                case Vocation.warrior:
                    return "5030";
                case Vocation.assassin:
                    return "5031";
                case Vocation.magician:
                    return "5032";
            }
            return string.Empty;
        }

        public string logo
        {
            get
            {
                return staticLogo((Vocation)vocation);
            }
        }

        public static string staticLogo(Vocation vocation)
        {
            switch (vocation)
            {
                case Vocation.warrior:
                    return "r_w";
                case Vocation.assassin:
                    return "r_a";
                case Vocation.magician:
                    return "r_r";
            }
            return string.Empty;
        }

        public Dictionary<int, int> suitDict
        {
            get
            {
                Dictionary<int, int> suitCnt = new Dictionary<int, int>();
                // Counts, per suit ID, the equipped items whose baseID appears in that suit's
                // equips list, skipping items with a negative suitID; e.g. three pieces with
                // suitID 12, of which two are listed by the suit, give {12: 2}. equips must be
                // non-null and every suitID used needs a SuitInfoTab row.
                foreach (Item baseID in equips)
                {
                    if (baseID.suitID < 0)
                    {
                        continue;
                    }
                    int[] itemID = MonoSingleton<ResTableMng>.Instance.getInfo<SuitInfoTab>(baseID.suitID).equips;
                    int[] array = itemID;
                    int i = 0;
                    int len = array.Length;
                    while (i < len)
                    {
                        if (array[i] == baseID.baseID)
                        {
                            if (suitCnt.ContainsKey(baseID.suitID))
                            {
                                suitCnt[baseID.suitID] = suitCnt[baseID.suitID] + 1;
                            }
                            else
                            {
                                suitCnt[baseID.suitID] = 1;
                            }
                            // Stops at the first match, so an item is counted once even if the
                            // suit lists its ID twice.
                            break;
                        }
                        i++;
                    }
                }
                return suitCnt;
            }
        }
        protected UnitAttrSet _cacheAttrSet;

        public UnitAttrSet attrSet
        {
            get
            {
                // Built once and reused until an update method sets the cache to null. The base
                // comes from genBaseAttr of the script class CSUnit_<vocation>, which is passed
                // this instance. Equipment, suit bonuses, title, gems, sprites, eggs, devil and
                // wing are then added onto that same set in this order.
                if (_cacheAttrSet == null)
                {
                    // 职业基础属性
                    _cacheAttrSet = (UnitAttrSet)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(string.Format("CSUnit_{0}", (Vocation)vocation), "genBaseAttr", new object[]
                    {
                        this
                    });
                    if (equips != null)
                    {
                        foreach (Item current in equips)
                        {
                            current.attrAddition(_cacheAttrSet);
                        }
                        Dictionary<int, SuitInfoTab> suitInfoTbl = MonoSingleton<ResTableMng>.Instance.getTable<SuitInfoTab>();
                        // Suit bonuses are collected into a separate zeroed set and added to the
                        // cache once, after all suits are handled.
                        UnitAttrSet attrSet = new UnitAttrSet();
                        attrSet.zero();
                        foreach (int suitID in suitDict.Keys)
                        {
                            // A suit grants nothing below two worn pieces.
                            if (suitDict[suitID] >= 2)
                            {
                                CommonThreeFlag[] attrUps = suitInfoTbl[suitID].attrUps;
                                for (int i = 0; i < attrUps.Length; i++)
                                {
                                    CommonThreeFlag threeFlag = attrUps[i];
                                    // Tiers are visited in array order and the loop stops at the
                                    // first tier that needs more pieces than are worn, so it
                                    // relies on tiers sorted by count. E.g. with 3 pieces and
                                    // tiers 2, 4, 6, only the 2-piece tier reaches getSuitAttr.
                                    // getSuitAttr is called once for each tier reached.
                                    if (threeFlag.count > suitDict[suitID])
                                    {
                                        break;
                                    }
                                    MonoSingleton<LocalMng>.Instance.getSuitAttr(attrSet, suitInfoTbl[suitID], threeFlag.count, false);
                                }
                            }
                        }
                        _cacheAttrSet.addAttr(attrSet);
                    }
                    if (titles != null)
                    {
                        foreach (Title current in titles)
                        {
                            // Only the first dressed title in list order adds attributes; the
                            // break skips any others.
                            if (current.isDressed)
                            {
                                TitleInfoTab titleInfo = MonoSingleton<ResTableMng>.Instance.getInfo<TitleInfoTab>(current.baseID);
                                UnitAttrSet attrSet = new UnitAttrSet();
                                attrSet.zero();
                                MonoSingleton<LocalMng>.Instance.getTitleAttr(attrSet, titleInfo);
                                _cacheAttrSet.addAttr(attrSet);
                                break;
                            }
                        }
                    }
                    // 结算宝石
                    if (gems != null)
                    {
                        foreach (Gem current in gems)
                        {
                            current.attrAddition(_cacheAttrSet);
                        }
                    }
                    if (spriteInfos != null)
                    {
                        foreach (SpriteInfo current in spriteInfos)
                        {
                            // A fighting sprite adds its full attribute set; every other sprite
                            // adds only the SpriteInfo.unFightAttrAddition percentage of its set.
                            if (current.isFight)
                            {
                                _cacheAttrSet.addAttr(current.attrSet);
                            }
                            else
                            {
                                _cacheAttrSet.addAttrPercent(current.attrSet, SpriteInfo.unFightAttrAddition);
                            }
                        }
                    }
                    if (eggs != null)
                    {
                        _cacheAttrSet.addAttr(Egg.getTotalAttr(eggs));
                    }

                    if (devilInfo != null)
                    {
                        DevilInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(devilInfo.baseID);

                        // Adds one role attribute block per star, taken from the devil's table row
                        // for star i + 1 at the devil's current level; a devil with 0 stars adds
                        // nothing.
                        for (int i = 0; i < devilInfo.star; ++i)
                        {
                            MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(_cacheAttrSet, tab.getRoleAttr(i + 1, devilInfo.level), false);
                        }
                    }


                    // curWing decides which wing counts, and every attrUPs entry of its table row
                    // is added.
                    if (wings != null && curWing != null)
                    {
                        WingInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<WingInfoTab>(curWing.baseID);
                        for (int i = 0, len = tab.attrUPs.Length; i < len; ++i)
                        {
                            MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(_cacheAttrSet, tab.attrUPs[i], false);
                        }
                    }
                }
                return _cacheAttrSet;
            }
        }

        protected int _cachePower;

        public int power
        {
            get
            {
                // A cached value of 0 or less counts as not computed, so a result that is not
                // positive is recalculated on every read.
                if (_cachePower <= 0)
                {
                    // Starts from the CSItemPower script formula applied to attrSet, and reading
                    // attrSet builds the attribute cache if needed.
                    _cachePower = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemPower", "formula", new object[]
                    {
                        attrSet
                    }); 

                    //装配技能需要重新计算战斗力
                    if (skillIDs != null)
                    {
                        // Each equipped skill ID that has a table row adds that row's power; IDs
                        // without a row add nothing.
                        foreach (var skillID in skillIDs)
                        {
                            SkillInfoTab skillTab = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(skillID);
                            if (skillTab != null)
                            {
                                _cachePower += skillTab.power;
                            }
                        }
                    }

                    if (spriteInfos != null)
                    {
                        foreach (SpriteInfo curSpriteInfo in spriteInfos)
                        {
                            if (curSpriteInfo.isFight)
                            {
                                SkillInfoTab skillTab = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(curSpriteInfo.skillID);
                                if (skillTab != null)
                                {
                                    _cachePower += skillTab.power;
                                }
                                // Only the first fighting sprite in the list adds its skill power.
                                break;
                            }
                        }
                    }
                }
                return _cachePower;
            }
        }

        public VocationData clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ProtoBuf.Serializer.Serialize(ms, this);
                ms.Seek(0, SeekOrigin.Begin);
                // The protobuf round trip rebuilds members 1-6. The fields assigned below are not
                // serialized, so they are set afterwards by reference, and the clone shares those
                // lists and objects and the cached attribute set with this instance.
                VocationData data = (VocationData)ProtoBuf.Serializer.Deserialize(typeof(VocationData), ms);

                // 复制不被复制的属性
                data._cacheAttrSet = this._cacheAttrSet;
                data._cachePower = this._cachePower;

                data.spriteInfos = spriteInfos;
                data.level = level;
                data.eggs = eggs;
                data.titles = titles;
                // wings was already deserialized, and this assignment replaces that copy with this
                // instance's own list.
                data.wings = wings;
                data.devilInfo = devilInfo;

                return data;
            }
        }


        /// <summary>
        /// 单个数据段更新
        /// </summary>
        public void mergeUpdate(VocationData vocData)
        {
            // A null segment means it was not sent and keeps the current value. Equips and gems
            // are merged slot by slot. Fashions, skills, eggs, titles and devil are replaced
            // whole, and wings are left to wingUpdate.
            if (vocData.equips != null)
            {
                equipUpdate(vocData);
            }
            if (vocData.fashions != null)
            {
                fashions = vocData.fashions;
            }
            if (vocData.skillIDs != null)
            {
                skillIDs = vocData.skillIDs;
            }
            if (vocData.gems != null)
            {
                gemUpdate(vocData);
            }
            if (vocData.eggs != null)
            {
                eggUpdate(vocData);
            }
            if (vocData.titles != null)
            {
                titleUpdate(vocData);
            }
            if (vocData.devilInfo != null)
            {
                devilInfo = vocData.devilInfo;
            }
            // Both caches are cleared even when nothing was merged.
            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public void equipUpdate(VocationData vocData)
        {
            if (vocData.equips == null)
            {
                return;
            }
            foreach (Item equip in vocData.equips)
            {
                // Items with baseID 0 are skipped so they never overwrite a slot. Any other item
                // goes to index equipPart - 1; e.g. an item whose ItemInfoTab equipPart is 3
                // replaces equips[2]. equips must already hold that slot, and each item needs a
                // table row.
                if (equip.baseID == 0)
                {
                    continue;
                }
                ItemInfoTab itemInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(equip.baseID);
                equips[(byte)itemInfo.equipPart - 1] = equip;
            }
            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public void skillUpdate(VocationData vocData)
        {
            if (vocData.skillIDs == null)
            {
                return;
            }
            skillIDs = vocData.skillIDs;

            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public void gemUpdate(VocationData vocData)
        {
            if (vocData.gems == null)
            {
                return;
            }
            foreach (Gem gem in vocData.gems)
            {
                if (gem.baseID == 0)
                {
                    continue;
                }
                // The slot index is gem.baseID - 1, e.g. a gem with baseID 5 replaces gems[4], so
                // gems must already be long enough.
                gems[gem.baseID - 1] = gem;
            }

            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public void eggUpdate(VocationData vocData)
        {
            if (vocData.eggs == null)
            {
                return;
            }
            eggs = vocData.eggs;

            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public void titleUpdate(VocationData vocData)
        {
            if (vocData.titles == null)
            {
                return;
            }
            // The list reference is taken over, so this instance and vocData share the same titles
            // list afterwards.
            titles = vocData.titles;

            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public void wingUpdate(VocationData vocData)
        {
            // Unlike the other update methods, this one also returns quietly for a null vocData.
            if (vocData == null || vocData.wings == null)
            {
                return;
            }
            wings = vocData.wings;

            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public void ownerUpdate(RoleInfo roleInfo)
        {
            // The role-wide lists are shared by reference with roleInfo. The devil is cleared and
            // then taken from fightDevils at the index this vocation has in roleInfo.vocations.
            spriteInfos = roleInfo.spriteInfos;
            level = roleInfo.level;
            eggs = roleInfo.eggs;
            titles = roleInfo.titles;
            devilInfo = null;
            // Scans from the end, so if the vocation appears twice the later index wins; no match,
            // or a fightDevils list that is null or too short, leaves devilInfo null.
            for (int i = roleInfo.vocations.Count - 1; i >= 0; --i)
            {
                if (roleInfo.vocations[i].vocation == vocation)
                {
                    List<DevilInfo> arr = roleInfo.fightDevils;
                    if(arr != null && i < arr.Count)
                    {
                        devilInfo = arr[i];
                    }
                    break;
                }
            }

            _cacheAttrSet = null;
            _cachePower = 0;
        }

        public Item getEquip(EquipPart equipPart)
        {
            // Slots follow EquipPart starting at 1, so part 1 is index 0.
            return equips[(byte)equipPart - 1];
        }

        public Gem getGem(EquipPart equipPart, int a)
        {
            // Gems are grouped in rows of eight per value of a, e.g. part 3 with a = 1 reads
            // gems[3 + 8 - 1] = gems[10].
            return gems[(byte)equipPart + a * 8 - 1];
        }

        public bool isSameRender(VocationData vocData)
        {
            // Models are compared first, and bone effects only when the models match.
            if (!isSameModel(vocData))
            {
                return false;
            }
            if (!isSameEquipEffect(vocData))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool isSameModel(VocationData vocData)
        {
            int[] modelIDs = MonoSingleton<UnitGenerator>.Instance.getEquipModelIDArray(this, true);
            int[] theOtherModelIDs = MonoSingleton<UnitGenerator>.Instance.getEquipModelIDArray(vocData, true);
            // Only the first five model IDs are compared, the same count TownAoiData packs.
            for (int i = 0; i < 5; i++)
            {
                if (modelIDs[i] != theOtherModelIDs[i])
                {
                    return false;
                }
            }
            return true;
        }

        public bool isSameEquipEffect(VocationData vocData)
        {
            // The same list, or both null, counts as equal; exactly one null does not.
            if (equips == vocData.equips)
            {
                return true;
            }
            if (equips == null || vocData.equips == null)
            {
                return false;
            }

            // Walks this instance's slot count and reads the other list at the same index, so the
            // other list needs at least as many slots. Two bone arrays match when they are the
            // same array, or both non-null with equal length and equal entries in order.
            for (int i = 0, len = equips.Count; i < len; i++)
            {
                int[] bones = equips[i].boneEffects;
                int[] otherBones = vocData.equips[i].boneEffects;
                if (bones != otherBones)
                {
                    if (bones == null || otherBones == null)
                    {
                        return false;
                    }
                    int boneCount = bones.Length;
                    int otherBoneCount = otherBones.Length;
                    if (boneCount != otherBoneCount)
                    {
                        return false;
                    }
                    for (int j = 0; j < boneCount; ++j)
                    {
                        if (bones[j] != otherBones[j])
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
#endregion
