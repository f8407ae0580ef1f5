/*
 * Keeps the client's local copies of server data for devils, bag items, eggs, equipment, gems and
 * the Flzd invite picks, and answers the UI's questions about them. The recv handlers decode a
 * protobuf payload from a CMessage and either replace a cached field or merge into it. Most of
 * them then call m_roleInfo.updateVocationData and broadcast a local CmdEnum event through
 * sendMsg, and some forward the original message too. The query methods only read these caches,
 * except that the bag and Flzd getters also send a server request, at most once per 5 seconds.
 * m_items and m_cacheBagItemCount describe the same bag and must be changed together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
    public partial class LocalMng : MonoSingleton<LocalMng>
    {
        /// <summary>
        /// Walks every row of the DevilInfoTab table rather than the owned list, and returns true
        /// at the first owned devil (getDevilInfo not null) whose fightOrder equals 0.
        /// </summary>
        public bool hasCanFightDevil()
        {
            Dictionary<int, DevilInfoTab> idInfos = MonoSingleton<ResTableMng>.Instance.getTable<DevilInfoTab>();
            foreach (KeyValuePair<int, DevilInfoTab> kv in idInfos)
            {
                DevilInfo info = getDevilInfo(kv.Key);
                if (info != null && info.fightOrder == 0) return true;
            }
            return false;
        }
        private void recvDevilInfoList(CMessage msg)
        {
            // Replaces the whole devil list with the server's, then recomputes vocation data,
            // which the lRoleInfoUpdate listeners read.
            m_devils = (DevilInfoList)msg.GetProtoObj(typeof(DevilInfoList));

            m_roleInfo.updateVocationData();
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
        }
        private void recvDevilInfoUpdate(CMessage msg)
        {
            // Merges one devil into the cached list by baseID. The first entry with the same
            // baseID is removed and the new one is appended, so an updated devil always moves to
            // the end of the list.
            DevilInfo devilInfo = (DevilInfo)msg.GetProtoObj(typeof(DevilInfo));

            DevilInfoList devils = getDevilList();
            // A null list or null inner list gives a count of 0, so the removal loop is skipped.
            int count = devils != null && devils.devils != null ? devils.devils.Count : 0;
            for (int i = 0; i < count; ++i)
            {
                if (devils.devils[i].baseID == devilInfo.baseID)
                {
                    devils.devils.RemoveAt(i);
                    // Stops after the first match because RemoveAt shifts the later elements and
                    // count is not adjusted.
                    break;
                }
            }
            if (devils == null) devils = new DevilInfoList();
            if (devils.devils == null) devils.devils = new List<DevilInfo>();
            devils.devils.Add(devilInfo);

            m_roleInfo.updateVocationData();
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            // Forwards the original message after the role refresh so listeners for this command
            // see the devil already stored.
            sendMsg(msg);
        }
        private void recvDevilLevelUp(CMessage msg)
        {
            // Shares the merge and broadcasts of a plain update, then adds only the level-up
            // effect and sound.
            recvDevilInfoUpdate(msg);

            MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_sprite_lv_up", new Vector3(0, 100, 0));
            MonoSingleton<AudioMng>.Instance.playUISE("se_ui_sprite_lv_up");
        }
        private void recvDevilStageUp(CMessage msg)
        {
            DevilInfo devilInfo = (DevilInfo)msg.GetProtoObj(typeof(DevilInfo));
            // Read before recvDevilInfoUpdate, which removes the stored entry for this baseID and
            // appends the new one, so this is the last state before the change that UIStageUp
            // compares against.
            DevilInfo oldDevilInfo = getDevilInfo(devilInfo.baseID);
            recvDevilInfoUpdate(msg);

            DevilInfoTab infoTab = MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(devilInfo.baseID);
            // Reaching the table's startStage is handled as an unlock and shows UIUnlockVoc
            // without the old info; every other stage shows the before/after stage-up panel.
            if (devilInfo.stage == infoTab.startStage)
            {
                // reset clears the shared static option before filling it, so fields from an
                // earlier show do not carry over.
                UIUnlockVoc.option.reset();
                UIUnlockVoc.option.devilInfo = devilInfo;
                IBaseUI<UIUnlockVoc>.simpleShow();
            }
            else
            {
                MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_sprite_stage_up", new Vector3(0, 100, 0));
                MonoSingleton<AudioMng>.Instance.playUISE("se_ui_sprite_lv_up");

                UIStageUp.option.reset();
                UIStageUp.option.oldDevilInfo = oldDevilInfo;
                UIStageUp.option.devilInfo = devilInfo;
                IBaseUI<UIStageUp>.simpleShow();
            }
        }
        private void recvDevilStarUp(CMessage msg)
        {
            DevilInfo devilInfo = (DevilInfo)msg.GetProtoObj(typeof(DevilInfo));
            // Captured before the merge for the same reason as in recvDevilStageUp; this handler
            // repeats that flow with star and startStar in place of stage and startStage.
            DevilInfo oldDevilInfo = getDevilInfo(devilInfo.baseID);
            recvDevilInfoUpdate(msg);

            DevilInfoTab infoTab = MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(devilInfo.baseID);
            // Equal to startStar counts as an unlock; any other star value shows UIStageUp with a
            // star-up effect.
            if (devilInfo.star == infoTab.startStar)
            {
                UIUnlockVoc.option.reset();
                UIUnlockVoc.option.devilInfo = devilInfo;
                IBaseUI<UIUnlockVoc>.simpleShow();
            }
            else
            {
                MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_sprite_star_up", new Vector3(0, 100, 0));
                MonoSingleton<AudioMng>.Instance.playUISE("se_ui_sprite_lv_up");

                UIStageUp.option.reset();
                UIStageUp.option.oldDevilInfo = oldDevilInfo;
                UIStageUp.option.devilInfo = devilInfo;
                IBaseUI<UIStageUp>.simpleShow();
            }
        }
        private void recvDevilSkillUp(CMessage msg)
        {
            // Skill-up reuses the plain update and differs only in effect and sound.
            recvDevilInfoUpdate(msg);

            MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_tishen", new Vector3(0, 100, 0));
            MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_2");
        }
        private void recvDevilChangeFightOrder(CMessage msg)
        {
            // Carries several devils at once. Each incoming devil's old entry is removed by baseID
            // and all incoming devils are appended in payload order. For example, local [A,B,C]
            // with incoming [C,A] becomes [B] and then [B,C,A].
            DevilInfoList devilList = (DevilInfoList)msg.GetProtoObj(typeof(DevilInfoList));
            int count = devilList != null && devilList.devils != null ? devilList.devils.Count : 0;

            DevilInfoList devils = getDevilList();
            int count2 = devils != null && devils.devils != null ? devils.devils.Count : 0;
            for (int i = 0; i < count; ++i)
            {
                for (int j = 0; j < count2; ++j)
                {
                    if (devils.devils[j].baseID == devilList.devils[i].baseID)
                    {
                        devils.devils.RemoveAt(j);
                        // Shrinks the bound after a removal so later passes never index past the
                        // end of the list.
                        --count2;
                        break;
                    }
                }
            }
            // The message itself is not re-broadcast here; only lRoleInfoUpdate goes out.
            if (devils == null) devils = new DevilInfoList();
            if (devils.devils == null) devils.devils = new List<DevilInfo>();
            for (int i = 0; i < count; ++i)
            {
                devils.devils.Add(devilList.devils[i]);
            }

            m_roleInfo.updateVocationData();
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
        }

        /// <summary>
        /// Applies one CommonFlagData to an attribute set and/or formats it as a label. When att is
        /// not null, d.Count is added to the field that matches d.Flag. When genStr is true, the
        /// label for that flag is returned; otherwise the result is empty. A flag not listed here
        /// changes nothing and yields an empty string.
        /// </summary>
        public string genAttrFromCommonData(UnitAttrSet att, CommonFlagData d, bool genStr)
        {
            switch (d.Flag)
            {
                case CommonFlag.eHP:
                    {
                        if (att != null) att.maxHP += d.Count;
                        if (genStr) return string.Format("生命 +{0}", d.Count);
                    }
                    break;
                case CommonFlag.ePhy:
                    {
                        if (att != null) att.phyDam += d.Count;
                        if (genStr) return string.Format("攻击 +{0}", d.Count);
                    }
                    break;
                case CommonFlag.ePhyDef:
                    {
                        if (att != null) att.phyDef += d.Count;
                        if (genStr) return string.Format("防御 +{0}", d.Count);
                    }
                    break;
                case CommonFlag.eHitRate:
                    {
                        if (att != null) att.hitRate += d.Count;
                        if (genStr) return string.Format("命中 +{0}", d.Count);
                    }
                    break;
                case CommonFlag.eAvoidRate:
                    {
                        if (att != null) att.avoidRate += d.Count;
                        if (genStr) return string.Format("闪避 +{0}", d.Count);
                    }
                    break;
                case CommonFlag.eCritRate:
                    {
                        if (att != null) att.critRate += d.Count;
                        // The crit-rate label shows Count divided by 100 with two decimals, so a
                        // Count of 250 reads as 2.50%, while the raw 250 is what is added to
                        // critRate.
                        if (genStr) return string.Format("暴击几率 +{0:0.00}%", (float)d.Count / 100);
                    }
                    break;
                case CommonFlag.eCritExtraDam:
                    {
                        if (att != null) att.critExtraDam += d.Count;
                        if (genStr) return string.Format("暴击伤害 +{0}", d.Count);
                    }
                    break;
                case CommonFlag.eBreakDef:
                    {
                        if (att != null) att.breakDef += d.Count;
                        if (genStr) return string.Format("破防 +{0}", d.Count);
                    }
                    break;
            }
            return string.Empty;
        }
        /// <summary>
        /// Turns a cost or bonus array into one power number. Each entry is applied to a zeroed
        /// set, the sets are summed with addAttr, and the total goes to the script function
        /// formula2 of CSItemPower, whose result is cast to int. A null array gives 0; an empty one
        /// still sends an all-zero set to the script.
        /// </summary>
        public int getPowerFromCommonDataArray(UnitAttrSet att, CommonFlagData[] datas)
        {
            if (datas == null) return 0;

            UnitAttrSet totalAttr = new UnitAttrSet();
            // zero is called on each new set before accumulating; the sums rely on every field
            // starting from 0.
            totalAttr.zero();

            for (int i = 0, imax = datas.Length; i < imax; ++i)
            {
                UnitAttrSet attr = new UnitAttrSet();
                attr.zero();
                genAttrFromCommonData(attr, datas[i], false);
                totalAttr.addAttr(attr);
            }

            int pval = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemPower", "formula2", totalAttr);
            return pval;
        }

        /// <summary>
        /// Drops the bag cache. Setting the request time to -999 makes the next getBagItemList call
        /// send GetBagInfo at once, without waiting out the 5 second throttle.
        /// </summary>
        private void clearBag()
        {
            m_items = null;
            m_cacheBagItemCount.Clear();
            m_lastRequestItemListTime = -999f;
        }
        /// <summary>
        /// Returns the cached bag, or null while it has not arrived. At most one GetBagInfo request
        /// goes out per 5 seconds of Time.time, and m_items is filled later by recvBagList. Callers
        /// must handle null and ask again.
        /// </summary>
        public ItemList getBagItemList()
        {
            if (m_items != null) return m_items;

            if (Time.time - m_lastRequestItemListTime > 5)
            {
                m_lastRequestItemListTime = Time.time;
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GetBagInfo);
            }
            return null;
        }
        public Item getBagItemByID(int id)
        {
            ItemList itemList = getBagItemList();
            if (itemList != null && itemList.items != null)
            {
                foreach (Item item in itemList.items)
                {
                    if (item.baseID == id) return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Gives 0 while the bag is not loaded, and this applies to currency ids as well. Ids below
        /// 100 are read as CommonFlag values and looked up through m_roleInfo.getMoney; any other
        /// id is the summed stack count from the cache, or 0 when the id is absent.
        /// </summary>
        public int getBagItemCountByID(int id)
        {
            if (getBagItemList() == null) return 0;

            //公用标识
            if (id < 100)
            {
                return m_roleInfo.getMoney((CommonFlag)(byte)id);
            }

            int ret;
            if (m_cacheBagItemCount.TryGetValue(id, out ret)) return ret;
            return 0;
        }
        /// <summary>
        /// A null requirement or a Count of 0 is always met. Item requirements are checked against
        /// bag counts by d.ID, and any other flag is checked against the role's money of that flag.
        /// </summary>
        public bool checkCommonFlagDataCount(CommonFlagData d)
        {
            if (d == null) return true;
            if (d.Count == 0) return true;

            if (d.Flag == CommonFlag.eItem)
            {
                return getBagItemCountByID(d.ID) >= d.Count;
            }
            else
            {
                return m_roleInfo.getMoney(d.Flag) >= d.Count;
            }
        }

        /// <summary>
        /// Scans only the bag already cached and never triggers a request. It is true when some bag
        /// item is a recommended upgrade whose required vocation equals voc.vocation and whose
        /// needLevel is at most voc.level.
        /// </summary>
        public bool hasRecommendEquip(VocationData voc)
        {
            if (m_items != null && m_items.items != null)
            {
                for (int i = 0, imax = m_items.items.Count; i < imax; ++i)
                {
                    if (IsRecommendEquip(m_items.items[i]))
                    {
                        ItemInfoTab iit = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(m_items.items[i].baseID);
                        if ((int)iit.needVocation == voc.vocation
                            && iit.needLevel <= voc.level)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the vocation index of the first recommended bag item whose needLevel is at most
        /// the role's own level, or -1. Unlike hasRecommendEquip, the level compared is the role's,
        /// not a vocation's.
        /// </summary>
        public int hasRecommendEquipVocation()
        {
            if (m_items != null && m_items.items != null)
            {
                for (int i = 0, imax = m_items.items.Count; i < imax; ++i)
                {
                    if (IsRecommendEquip(m_items.items[i]))
                    {
                        ItemInfoTab iit = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(m_items.items[i].baseID);
                        if (iit.needLevel <= m_roleInfo.level)
                        {
                            return m_roleInfo.getVocIndex(iit.needVocation);
                        }
                    }
                }
            }
            return -1;
        }
        private void recvBagList(CMessage msg)
        {
            // Full bag refresh. The count cache is rebuilt from scratch by summing tempCount
            // across entries that share a baseID: two stacks of baseID 5 holding 10 and 3 give a
            // cached count of 13.
            m_items = (ItemList)msg.GetProtoObj(typeof(ItemList));

            m_cacheBagItemCount.Clear();
            if (m_items != null && m_items.items != null)
            {
                foreach (Item i in m_items.items)
                {
                    if (m_cacheBagItemCount.ContainsKey(i.baseID))
                    {
                        m_cacheBagItemCount[i.baseID] += i.tempCount;
                    }
                    else
                    {
                        m_cacheBagItemCount[i.baseID] = i.tempCount;
                    }
                }
            }
            sendMsg(new CMessage(CmdEnum.lBagItemUpdate));
        }
        /// <summary>
        /// Applies a partial bag update. Entries are matched by dbid: a curCount of 0 removes the
        /// stored entry, a match is replaced, and an entry with no match is appended. The count
        /// cache is adjusted by tempCount in each case.
        /// </summary>
        private void recvBagItemUpdate(ItemList update)
        {
            ItemList itemList = getBagItemList();
            if (itemList == null) itemList = new ItemList();
            if (itemList.items == null) itemList.items = new List<Item>();

            // Returns before the lBagItemUpdate broadcast when the update carries no items.
            if (update.items == null) return;
            foreach (Item item in update.items)
            {
                if (item.curCount == 0)
                {
                    for (int i = 0, imax = itemList.items.Count; i < imax; ++i)
                    {
                        Item info = itemList.items[i];
                        if (info.dbid == item.dbid)
                        {
                            // Breaking right after RemoveAt keeps the fixed imax bound from
                            // running past the shortened list.
                            itemList.items.RemoveAt(i);

                            if (m_cacheBagItemCount.ContainsKey(item.baseID))
                            {
                                // Subtracts the stored entry's tempCount, the amount that was
                                // added for it, rather than anything in the removal record.
                                m_cacheBagItemCount[item.baseID] -= info.tempCount;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    //update or add
                    bool updated = false;
                    for (int i = 0, imax = itemList.items.Count; i < imax; ++i)
                    {
                        Item info = itemList.items[i];
                        if (info.dbid == item.dbid)
                        {
                            updated = true;
                            itemList.items[i] = item;

                            //update cache
                            m_cacheBagItemCount[item.baseID] -= info.tempCount;
                            // Applies the difference between old and new stack sizes. For example,
                            // a cached 13 with a stack going from 3 to 7 becomes 13 - 3 + 7 = 17.
                            m_cacheBagItemCount[item.baseID] += item.tempCount;
                            break;
                        }
                    }
                    if (!updated)
                    {
                        itemList.items.Add(item);

                        if (m_cacheBagItemCount.ContainsKey(item.baseID))
                        {
                            m_cacheBagItemCount[item.baseID] += item.tempCount;
                        }
                        else
                        {
                            m_cacheBagItemCount[item.baseID] = item.tempCount;
                        }
                    }
                }
            }
            sendMsg(new CMessage(CmdEnum.lBagItemUpdate));
        }
        /// <summary>
        /// Parses one row of the buy-cost table. A dependLevel of 0 clears the list first. Columns
        /// 1 to 8 are read and column 0 is not. getBuyCountCostBase reads entry level - 1, so rows
        /// must be added in level order starting at 1. A non-numeric gain or rate column makes
        /// int.Parse throw.
        /// </summary>
        public void loadBuyCountCostTable(string[] str, int level, string dependStr, int dependLevel)
        {
            if (dependLevel == 0) m_buyCountCostBaseInfos.Clear();

            BuyCountCostInfoTab iit = new BuyCountCostInfoTab();
            iit.count = level;
            iit.buyFatigueCost = CommonFlagData.parseItem(str[1]);
            iit.buyFatigueGain = int.Parse(str[2]);
            iit.buyCoinCost = CommonFlagData.parseItem(str[3]);
            iit.buyCoinGain = int.Parse(str[4]);
            iit.buyCoinCritRate = int.Parse(str[5]);
            iit.resetMapCost = CommonFlagData.parseItem(str[6]);
            iit.resetMapCost2 = CommonFlagData.parseItem(str[7]);
            iit.buyPVPCost = CommonFlagData.parseItem(str[8]);
            m_buyCountCostBaseInfos.Add(iit);
        }
        /// <summary>
        /// Accepts levels from 1 to the row count. Outside that range it logs a warning and returns
        /// a new default BuyCountCostInfoTab, never null.
        /// </summary>
        public BuyCountCostInfoTab getBuyCountCostBase(int level)
        {
            if (level > 0 && level <= m_buyCountCostBaseInfos.Count)
            {
                return m_buyCountCostBaseInfos[level - 1];
            }
            Debug.LogWarning("getBuyCountCostBase error: " + level);
            return new BuyCountCostInfoTab();
        }
        /// <summary>
        /// With max = enterCount and cur = hadPassCount, dis &lt; max holds only when cur &gt; 0
        /// and max &gt; 0. For max 3: cur 0 gives dis 3 (false), cur 1 gives dis 2 (true), and cur
        /// 5 clamps to 0 (true). A missing map list counts as 0 passes.
        /// </summary>
        public bool hasPassedDcmb()
        {
            SceneInfoTab sit = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(40201);
            MapList ml = MonoSingleton<LocalMng>.Instance.getMapList(4, 2);
            int max = sit.enterCount;
            int cur = ml == null || ml.maps == null || ml.maps.Count == 0 ? 0 : (int)(ml.maps[0].hadPassCount ?? 0);
            int dis = Mathf.Clamp(max - cur, 0, max);
            return dis < max;
        }

        private void recvEggEmbed(CMessage msg)
        {
            Egg embeddedEgg = (Egg)msg.GetProtoObj(typeof(Egg));
            // pos is 1-based. The egg is stored only when its index falls inside the current eggs
            // list, but the role refresh and forwarding below run either way.
            int index = embeddedEgg.pos - 1;
            if (index < m_roleInfo.eggs.Count)
            {
                m_roleInfo.eggs[index] = embeddedEgg;
            }

            m_roleInfo.updateVocationData();
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            sendMsg(msg);
        }

        /// <summary>
        /// Valid stages run from 1 to MaxSpriteStage; anything else yields model id 0 without a
        /// table lookup.
        /// </summary>
        public int getEggStageModelID(int stage)
        {
            if (stage >= 1 && stage <= MaxSpriteStage)
            {
                SpriteStageInfoTab infoTab = MonoSingleton<ResTableMng>.Instance.getInfo<SpriteStageInfoTab>(stage);
                return infoTab.modelID;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// 判断精灵蛋是否可以升级，包括了其前置的条件
        /// </summary>
        /// <param name="checkStage">是否进行阶数判断</param>
        public bool isEggCanUpgrade(Egg egg, bool checkStage)
        {
            // An egg without upgradeCosts is never upgradable. With checkStage false, having costs
            // is enough. With it true, the role's overall egg stage must be known (not negative)
            // and not below this egg's stage, the bag must hold the cost item, and the map score
            // must pass isScoreEnough.
            CommonFlagData c = egg.upgradeCosts;
            if (c != null)
            {
                if (checkStage)
                {
                    int curStage = localCurEggStage;
                    if (curStage < 0) return false;
                    if (egg.stage > curStage) return false; //以当前阶段为最高不能提升
                    if (getBagItemCountByID(c.ID) < c.Count) return false;//不可提升，材料不足
                    if (egg.stage > curStage) return false; //以当前阶段为最高不能提升
                    if (!isScoreEnough(curStage)) return false; //分数不足提升
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Recomputed from all of the role's eggs on every read; nothing is cached.
        /// </summary>
        public int localCurEggStage
        {
            get { return Egg.getRoleEggsStage(LocalMng.Instance.m_roleInfo.eggs); }
        }
        /// <summary>
        /// True as soon as any one of the role's eggs passes isEggCanUpgrade with the same
        /// checkStage flag.
        /// </summary>
        public bool hasCanEggImprove(bool checkStage)
        {
            int num = LocalMng.Instance.m_roleInfo.eggs.Count;
            for (int i = 0; i < num; ++i)
            {
                if (isEggCanUpgrade(LocalMng.Instance.m_roleInfo.eggs[i], checkStage))
                {
                    return true;
                }
            }
            return false;
        }
        public bool isScoreEnough(int curEggLv)
        {
            bool ret = true;
            // The score threshold comes from the script function getNeedStar of CSEggAttr for the
            // given stage, and is compared with the role's mapWholeScore.
            int nextLvMinScore = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSEggAttr", "getNeedStar", curEggLv);
            if (m_roleInfo.mapWholeScore < nextLvMinScore) ret = false;
            return ret;
        }

        /// <summary>
        /// Applies the hasPassedDcmb test to two scenes in turn and returns true if either one has
        /// at least one pass.
        /// </summary>
        public bool hasPassedEmzc()
        {
            SceneInfoTab sit = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(40301);
            MapList ml = MonoSingleton<LocalMng>.Instance.getMapList(4, 3);
            int max = sit.enterCount;
            int cur = ml == null || ml.maps == null || ml.maps.Count == 0 ? 0 : (int)(ml.maps[0].hadPassCount ?? 0);
            int dis = Mathf.Clamp(max - cur, 0, max);
            if (dis < max) return true;

            sit = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(40401);
            ml = MonoSingleton<LocalMng>.Instance.getMapList(4, 4);
            max = sit.enterCount;
            cur = ml == null || ml.maps == null || ml.maps.Count == 0 ? 0 : (int)(ml.maps[0].hadPassCount ?? 0);
            dis = Mathf.Clamp(max - cur, 0, max);
            return dis < max;
        }
        /// <summary>
        /// A linear scan of the EmzcInfoTab table that returns the waves of the first row with this
        /// mapID in dictionary enumeration order, or 0 when no row matches.
        /// </summary>
        public int getEmzcWavesByMapID(int mapID)
        {
            Dictionary<int, EmzcInfoTab> emzcInfos = MonoSingleton<ResTableMng>.Instance.getTable<EmzcInfoTab>();
            foreach (KeyValuePair<int, EmzcInfoTab> kv in emzcInfos)
            {
                if (kv.Value.mapID == mapID)
                {
                    return kv.Value.waves;
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps each equip part to its display label; any other value gives an empty string.
        /// </summary>
        public static string getEquipPartName(EquipPart ep)
        {
            switch (ep)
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
            }
            return string.Empty;
        }

        private void recvEquipStr(CMessage msg)
        {
            // The payload is merged into the role's stored data for the same vocation through
            // equipUpdate, not swapped in whole, before both broadcasts.
            VocationData voc = (VocationData)msg.GetProtoObj(typeof(VocationData));
            VocationData dv = m_roleInfo.getVocData((Vocation)voc.vocation);
            dv.equipUpdate(voc);
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            sendMsg(msg);
        }

        /// <summary>
        /// True when an equip item's powerMax is higher than that of the piece in the same slot of
        /// its required vocation. Slot index is equipPart - 1, so a part of value 1 reads
        /// equips[0]. Non-equip items, items missing from the table and unknown vocations return
        /// false.
        /// </summary>
        public bool IsRecommendEquip(Item item)
        {
            if (item == null) return false;

            ItemInfoTab iit = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(item.baseID);
            if (iit == null) return false;

            if (iit.type != ItemType.Equip) return false;
            VocationData vd = m_roleInfo.getVocData(iit.needVocation);
            if (vd == null) return false;

            return item.powerMax > vd.equips[(byte)iit.equipPart - 1].powerMax;
        }
        /// <summary>
        /// An item without strengthen costs is never upgradable. When checkCount is true, each cost
        /// is checked in order and the first shortfall fails; the reached-max-level check runs only
        /// after every cost passes. With toast set, only the first failure reason is shown.
        /// </summary>
        public bool isEquipCanUpgrade(Item item, bool checkCount, bool toast = false)
        {
            if (item == null) return false;
            CommonFlagData[] costs = item.strengthenCost;
            if (costs != null && costs.Length > 0)
            {
                if (checkCount)
                {
                    foreach (CommonFlagData c in costs)
                    {
                        if (!MonoSingleton<LocalMng>.Instance.checkCommonFlagDataCount(c))
                        {
                            if (toast) IBaseUI<UITownMain>.Instance.checkCommonFlagDataCostEnough(c);
                            return false;
                        }
                    }
                    if (item.isMaxLevel || item.isCurMaxLevel)
                    {
                        if (toast) IBaseUI<UIFloatMng>.Instance.genTopTip("达到当前最大等级");
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Index i of equips is checked and part i + 1 is returned, which matches the equipPart - 1
        /// slot mapping in IsRecommendEquip. None is returned when no slot qualifies.
        /// </summary>
        public EquipPart hasCanUpgradeEquip(VocationData voc, bool checkCount)//从ep_none开始检查
        {
            for (EquipPart i = EquipPart.None; i < EquipPart.Jewelry; ++i)
            {
                if (isEquipCanUpgrade(voc.equips[(int)i], checkCount))
                {
                    return i + 1;
                }
            }
            return EquipPart.None;
        }
        /// <summary>
        /// Returns the index of the first vocation with any upgradable equip slot, or -1.
        /// </summary>
        public int hasCanUpgradeEquipVocation(bool checkCount)
        {
            if (m_roleInfo.vocations != null)
            {
                for (int i = 0, imax = m_roleInfo.vocations.Count; i < imax; ++i)
                {
                    if (hasCanUpgradeEquip(m_roleInfo.vocations[i], checkCount) != EquipPart.None)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns null when the suit has no attrUps. Every entry whose count equals lv is applied
        /// to att, but only the last match's label is returned. If no entry matches, the result is
        /// an empty string.
        /// </summary>
        public string getSuitAttr(UnitAttrSet att, SuitInfoTab sit, int lv, bool genStr)
        {
            if (sit.attrUps == null) return null;
            string ret = string.Empty;

            foreach (CommonThreeFlag ctf in sit.attrUps)
            {
                if (ctf.count == lv)
                {
                    ret = MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(att, ctf.cfd, genStr);
                }
            }
            return ret;
        }

        /// <summary>
        /// Resets the Flzd cache and both invite slots; the -999 request time makes the next
        /// getFlzdArmsInfos request immediately.
        /// </summary>
        private void clearFlzd()
        {
            m_flzdArmsInfos = null;
            m_flzdLastRequestTime = -999f;
            m_curFlzdInviteArms1 = m_curFlzdInviteArms2 = null;
            m_lastFlzdInviteArms1 = m_lastFlzdInviteArms2 = null;
        }
        /// <summary>
        /// Returns whatever is cached, which may be null or stale. It also sends a refresh at most
        /// once per 5 seconds, timed with realtimeSinceStartup so that Unity's timeScale does not
        /// affect the throttle.
        /// </summary>
        public RoleInfoList getFlzdArmsInfos()
        {
            if (Time.realtimeSinceStartup - m_flzdLastRequestTime > 5)
            {
                m_flzdLastRequestTime = Time.realtimeSinceStartup;
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.FlzdArmsListGet);
            }
            return m_flzdArmsInfos;
        }
        /// <summary>
        /// Toggles a role in a two-slot pick matched by dbid. Picking a chosen role removes it, and
        /// slot 2 moves into slot 1 so slot 1 fills first. A new role goes into the first empty
        /// slot; with both slots full nothing changes, but lFlzdUpdate is still sent.
        /// </summary>
        public void inviteFlzdArms(RoleInfo info)
        {
            if (m_curFlzdInviteArms1 != null && m_curFlzdInviteArms1.dbid == info.dbid)
            {
                m_curFlzdInviteArms1 = m_curFlzdInviteArms2;
                m_curFlzdInviteArms2 = null;
            }
            else if (m_curFlzdInviteArms2 != null && m_curFlzdInviteArms2.dbid == info.dbid)
            {
                m_curFlzdInviteArms2 = null;
            }
            else if (m_curFlzdInviteArms1 == null)
            {
                m_curFlzdInviteArms1 = info;
            }
            else if (m_curFlzdInviteArms2 == null)
            {
                m_curFlzdInviteArms2 = info;
            }
            sendMsg(new CMessage(CmdEnum.lFlzdUpdate));
        }
        public bool isInviteFlzdArms(RoleInfo info)
        {
            if ((m_curFlzdInviteArms1 != null && m_curFlzdInviteArms1.dbid == info.dbid)
                || (m_curFlzdInviteArms2 != null && m_curFlzdInviteArms2.dbid == info.dbid))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// After a new list arrives, each picked role is re-bound to the matching fresh object by
        /// dbid. Picks that are no longer in the list are dropped, and the remaining pick is moved
        /// into slot 1.
        /// </summary>
        private void recvFlzdArmsList(CMessage msg)
        {
            m_flzdArmsInfos = (RoleInfoList)msg.GetProtoObj(typeof(RoleInfoList));

            RoleInfo vd = m_curFlzdInviteArms1;
            RoleInfo vd2 = m_curFlzdInviteArms2;
            m_curFlzdInviteArms1 = m_curFlzdInviteArms2 = null;

            if (m_flzdArmsInfos != null && m_flzdArmsInfos.roleInfos != null)
            {
                foreach (RoleInfo i in m_flzdArmsInfos.roleInfos)
                {
                    if (vd != null && vd.dbid == i.dbid)
                    {
                        m_curFlzdInviteArms1 = i;
                    }
                    else if (vd2 != null && vd2.dbid == i.dbid)
                    {
                        m_curFlzdInviteArms2 = i;
                    }
                }
            }
            if (m_curFlzdInviteArms1 == null)
            {
                m_curFlzdInviteArms1 = m_curFlzdInviteArms2;
                m_curFlzdInviteArms2 = null;
            }
            sendMsg(new CMessage(CmdEnum.lFlzdUpdate));
        }

        /// <summary>
        /// Index 0 always gives one fixed icon id. Other indices add to a per-part base: Armor with
        /// index 2 gives "2012". An unlisted part gives a fixed fallback id.
        /// </summary>
        public static string getGemIcon(EquipPart ep, int index)
        {
            if (index == 0) return "2114";//空宝石

            switch (ep)
            {
                case EquipPart.Weapon:
                    return (2030 + index).ToString();
                case EquipPart.Armor:
                    return (2010 + index).ToString();
                case EquipPart.Pants:
                    return (2020 + index).ToString();
                case EquipPart.Helmet:
                    return (2040 + index).ToString();
                case EquipPart.Shoe:
                    return (2050 + index).ToString();
                case EquipPart.Ring:
                    return (2000 + index).ToString();
                case EquipPart.Earring:
                    return (2060 + index).ToString();
                case EquipPart.Jewelry:
                    return (2070 + index).ToString();
            }
            return "5055";
        }
        /// <summary>
        /// strengthenCost is read as [0] required role level, [1] cost item id, where 0 means no
        /// item is needed, and [2] the item count. A gem with no cost array is never upgradable,
        /// and with checkCount false any cost array is enough.
        /// </summary>
        public bool isGemCanUpgrade(Gem gem, VocationData voc, bool checkCount = true)
        {
            int[] costs = gem.strengthenCost;
            if (costs != null)
            {
                if (checkCount)
                {
                    if (m_roleInfo.level < costs[0]) return false;
                    if (costs[1] != 0 && getBagItemCountByID(costs[1]) < costs[2]) return false;
                }
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the first gem of the vocation that passes isGemCanUpgrade, or null.
        /// </summary>
        public Gem hasCanUpgradeGem(VocationData voc, bool checkCount = true)
        {
            for (int i = 0, imax = voc.gems.Count; i < imax; ++i)
            {
                Gem gem = voc.gems[i];
                if (isGemCanUpgrade(gem, voc, checkCount)) return gem;
            }
            return null;
        }
        /// <summary>
        /// Returns the index of the first vocation holding an upgradable gem, or -1.
        /// </summary>
        public int hasCanUpgradeGemVocation(bool checkCount)
        {
            if (m_roleInfo.vocations != null)
            {
                for (int i = 0, imax = m_roleInfo.vocations.Count; i < imax; ++i)
                {
                    if (hasCanUpgradeGem(m_roleInfo.vocations[i], checkCount) != null) return i;
                }
            }
            return -1;
        }
        private void recvGemStr(CMessage msg)
        {
            VocationData voc = (VocationData)msg.GetProtoObj(typeof(VocationData));
            VocationData dv = m_roleInfo.getVocData((Vocation)voc.vocation);
            VocationData ud = new VocationData();//用于显示宝石升级界面
            ud.gems = new List<Gem>();
            if (voc.gems != null)
            {
                foreach (Gem item in voc.gems)
                {
                    if (item != null)
                    {
                        // Each incoming gem is compared with the stored gem at the same part and
                        // index. This must happen before gemUpdate below, which overwrites the
                        // stored values and would leave no difference to detect.
                        Gem check = dv.getGem(item.equipPart, item.index);
                        if (item.stage != check.stage || item.level != check.level)
                        {
                            ud.gems.Add(item.clone());
                        }
                    }
                }
            }
            dv.gemUpdate(voc);
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));

            // The forwarded message carries only the cloned gems whose stage or level changed, not
            // the full vocation the server sent.
            msg.SetProtoObj(msg.m_protoBody.cmd, ud);
            sendMsg(msg);
        }

        /// <summary>
        /// Passes the message on unchanged to local listeners; no cached state is touched.
        /// </summary>
        private void recvExchange(CMessage msg)
        {
            sendMsg(msg);
        }
    }
}
