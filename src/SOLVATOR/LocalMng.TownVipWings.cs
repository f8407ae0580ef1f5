/*
 * Handles the town scene's other players, free-lottery checks, VIP table rows, wing updates and
 * cup state inside the LocalMng singleton. Town AOI packets flow through recvTownAoi, which prunes
 * stale or far units, then either spawns a new one through createTownAoiUnit or moves the existing
 * one. Each spawned unit's m_customData holds its TownAoiData, and a pet spawned for it carries
 * that same data, so removeAoiSprite can find the pet by dbid. VIP rows are appended by
 * loadVipInfoTable in level order and read back by index. Wing and cup handlers first update
 * m_roleInfo or m_wcInfo, then pass the message on through sendMsg.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
    //==========================================================
    public partial class LocalMng : MonoSingleton<LocalMng>
    {

        private delegate bool TownGuideDelegate(GuideStep step);

        //==========================================================
        private class TownGuideFunInfo
        {
            public GuideStep guideStep; //指引步骤
            public TownGuideDelegate guideDele; //指引委托
            //是否额外指引
            public bool isSide;
            //功能名称，用于主指引和额外指引的对比和匹配
            public string name;
            /// <summary>
            /// Name defaults to an empty string and isSide to false, so an entry built with two
            /// arguments is not an extra guide and has no name to match.
            /// </summary>
            public TownGuideFunInfo(GuideStep steptmp, TownGuideDelegate delegatetmp, string nametmp = "", bool ifisSide = false)
            {
                name = nametmp;
                guideStep = steptmp;
                guideDele = delegatetmp;
                isSide = ifisSide;
            }
        }

        //==========================================================
        public Unit createTownAoiUnit(TownAoiData aoiData)
        {
            // Builds a bare player model from the AOI's model IDs and turns it into a navigating
            // People-camp Unit with walk speed 6.5 and turn speed 640; the caller sets its
            // position afterwards.
            GameObject go = MonoSingleton<UnitGenerator>.Instance.generatePlayerModelOnly(aoiData.modelIDs);
            go.layer = 1;
            Unit aoiUnit = go.AddComponent<Unit>();
            aoiUnit.changeCamp(CampType.People);
            aoiUnit.NavEnable = true;
            aoiUnit.NavAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
            aoiUnit.m_originalMoveSP = 6.5f;
            aoiUnit.CurMoveSpeed = 6.5f;
            aoiUnit.m_originalAngularSP = 640.0f;
            aoiUnit.CurAngularSpeed = 640.0f;
            aoiUnit.setDefaultIdleMotion(MotionHash.Idle2);
            aoiUnit.setDefaultMoveMotion(MotionHash.Walk);
            aoiUnit.m_customData = aoiData;
            aoiUnit.m_guiShowName = true;
            // The local role's own entry gets a different colour tag before its name than every
            // other player, so the two can be told apart in the name label.
            if (m_roleInfo.dbid == aoiData.dbid)
            {
                aoiUnit.name = "[00ddff]" + aoiData.name;
            }
            else
            {
                aoiUnit.name = "[00ff00]" + aoiData.name;
            }

            int titleID = aoiData.titleID;
            // A titleID of 0 or less skips the table lookup and leaves m_title unset.
            if (titleID > 0)
            {
                //增加称号
                aoiUnit.m_title = MonoSingleton<ResTableMng>.Instance.getInfo<TitleInfoTab>(titleID).icon;
            }

            int[] boneEffects = aoiData.boneEffects;
            for(int i = 0,len=boneEffects.Length;i<len;i++)
            {
                // Zero slots are skipped; each non-zero ID is looked up in the bone-effect table
                // and attached at that row's bone.
                if (boneEffects[i] == 0) continue;
                //附加挂点特效
                BoneEffectInfoTab boneEffTab = MonoSingleton<ResTableMng>.Instance.getInfo<BoneEffectInfoTab>(boneEffects[i]);
                aoiUnit.addBoneEffect(boneEffTab.effectName, boneEffTab.boneName);
            }

            if (aoiData.wingID != 0)
            {
                //附加羽翼
                WingInfoTab wingInfoTab = MonoSingleton<ResTableMng>.Instance.getInfo<WingInfoTab>(aoiData.wingID);
                // The wing has no model of its own: its table row points through boneID at a
                // bone-effect row, which is attached the same way as the effects above.
                BoneEffectInfoTab spriteWingEffectTab = MonoSingleton<ResTableMng>.Instance.getInfo<BoneEffectInfoTab>(wingInfoTab.boneID);
                aoiUnit.addBoneEffect(spriteWingEffectTab.effectName, spriteWingEffectTab.boneName);
            }

            //移动特效
            aoiUnit.m_moveFootEffect = "eft_run";
            // Every unit gets the foot effect, but only the local role's own unit gets the running
            // sound.
            if (aoiData.dbid == m_roleInfo.dbid)
            {
                aoiUnit.m_moveFootSE = "se_run";
            }

            //========
            MonoSingleton<CSLightMng>.Instance.callScriptNewInstance("CSAI_idle", new object[] { aoiUnit });
            aoiUnit.AIEnable = true;

            // Any pet already tied to this dbid is destroyed first, so respawning a player does
            // not leave two pets for it.
            removeAoiSprite(aoiData);
            //出现宠物
            SpriteInfo spriteInfo = aoiData.spriteInfo;
            if (spriteInfo != null)
            {
                // The pet model ID comes from the sprite stage table; the pet is generated through
                // a callback, so its setup happens in the delegate below rather than here.
                int spriteModelID = MonoSingleton<ResTableMng>.Instance.getInfo<SpriteStageInfoTab>(spriteInfo.baseID).modelID;
                UnitGenerator.unitGeneratorDone done = delegate(Unit spriteUnit)
                {
                    // The owner may be destroyed before the pet finishes loading; Equals(null)
                    // also catches Unity objects that are destroyed but still referenced, and the
                    // orphaned pet is then destroyed.
                    if (aoiUnit != null && !aoiUnit.Equals(null))
                    {
                        spriteUnit.gameObject.layer = aoiUnit.gameObject.layer;
                        spriteUnit.setPosition(aoiUnit.m_cachedTransform.localPosition);
                        spriteUnit.changeCamp(CampType.Neutral);
                        spriteUnit.NavEnable = aoiUnit.NavEnable;
                        spriteUnit.NavAvoidanceType = aoiUnit.NavAvoidanceType;
                        // The pet moves 0.5 slower than its owner, for example 6.0 against 6.5,
                        // while it follows the owner through m_followTarget.
                        spriteUnit.m_originalMoveSP = aoiUnit.m_originalMoveSP - 0.5f;
                        spriteUnit.CurMoveSpeed = aoiUnit.CurMoveSpeed - 0.5f;
                        spriteUnit.m_originalAngularSP = aoiUnit.m_originalAngularSP;
                        spriteUnit.CurAngularSpeed = aoiUnit.CurAngularSpeed;
                        spriteUnit.m_followTarget = aoiUnit;
                        // Sharing the owner's TownAoiData is what lets removeAoiSprite find this
                        // pet by the owner's dbid.
                        spriteUnit.m_customData = aoiUnit.m_customData;
                    }
                    else
                    {
                        Destroy(spriteUnit.gameObject);
                    }
                };

                MonoSingleton<CSLightMng>.Instance.runGenUnitDele(done, spriteModelID, 0.2f);
            }

            return aoiUnit;
        }

        //xl:移除AOI中的宠物
        private void removeAoiSprite(TownAoiData aoiData)
        {
            // Pets are kept in the Neutral camp; the first one whose data matches the dbid is
            // destroyed and the search stops, so each call removes at most one pet.
            List<Unit> units = MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.Neutral);
            if (units != null)
            {
                for (int i = 0, len = units.Count; i < len; i++)
                {
                    Unit unit = units[i];
                    if (unit == null || unit.Equals(null))
                    {
                        continue;
                    }
                    TownAoiData unitData = (TownAoiData)unit.m_customData;
                    if (unitData != null)
                    {
                        if (unitData.dbid == aoiData.dbid)
                        {
                            Destroy(unit.gameObject);
                            break;
                        }
                    }
                }
            }
        }

        //xl:城镇AOI数据包处理
        private void recvTownAoi(CMessage msg)
        {
            // Packets are ignored outside town scenes and when there is no controlled unit,
            // because all distances are measured from that unit.
            if (!MonoSingleton<SceneMng>.Instance.isTownScene)
            {
                return;
            }

            Unit unit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
            if (unit == null)
            {
                return;
            }
            Vector3 posSelf = unit.m_cachedTransform.localPosition;
            TownAoiData recvAoiData = (TownAoiData)msg.GetProtoObj(typeof(TownAoiData));
            List<Unit> aois = MonoSingleton<UnitMng>.Instance.getUnitsByCamp(CampType.People);
            Unit aoiUnit = null;
            if (aois != null)
            {
                int aoiCount = aois.Count; //aois.Count 包含自己
                // A single pass both finds the unit for the incoming dbid and prunes the other
                // players; the local role's own unit is never pruned.
                for (int i = 0, len = aois.Count; i < len; i++)
                {
                    Unit checkUnit = aois[i];
                    if (checkUnit == null || checkUnit.Equals(null))
                    {
                        continue;
                    }
                    TownAoiData checkAoiData = (TownAoiData)checkUnit.m_customData;
                    if (checkAoiData.dbid == recvAoiData.dbid)
                    {
                        aoiUnit = checkUnit;
                    }
                    else if (checkAoiData.dbid != m_roleInfo.dbid)
                    {
                        //不在同一场景、停留超时、距离过远或人数超上限时移除
                        if (checkAoiData.sceneID / 10 != MonoSingleton<SceneMng>.Instance.m_curSceneID / 10
                            || Time.time - checkAoiData.lastAoiTime >= m_townAoiTimeValid
                            || Vector3.Distance(posSelf, checkUnit.m_cachedTransform.localPosition) > m_townAoiMaxRoleDis
                            || aoiCount > m_townAoiMaxRoleCount)
                        {
                            // aoiCount drops with each removal, so the over-limit test stops
                            // pruning once the count reaches the cap: with a cap of 10 and 12
                            // units, the first two other players checked are removed by that test
                            // alone. Scene IDs count as the same when they are equal after integer
                            // division by 10, as with 1012 and 1019.
                            Destroy(checkUnit.gameObject);
                            removeAoiSprite(checkAoiData);
                            aoiCount--;
                        }
                    }
                }
                //人数满不响应
                if (aoiUnit == null && aoiCount >= m_townAoiMaxRoleCount) { return; }
            }

            // A new player is shown only if it is in the same scene group, within
            // m_townAoiMaxRoleDis, and at least m_townAoiCreateTimeGap real seconds after the last
            // spawn; a rejected packet is dropped without being stored.
            if (aoiUnit == null)
            {
                //AOI不存在，需要创建
                if (recvAoiData.sceneID / 10 != MonoSingleton<SceneMng>.Instance.m_curSceneID / 10)
                {
                    return;
                }
                //如果相距太远
                if (Vector3.Distance(posSelf, recvAoiData.pos) > m_townAoiMaxRoleDis)
                {
                    return;
                }
                //出现间隔限制
                if (Time.realtimeSinceStartup - m_lastTownAoiCreateTime < m_townAoiCreateTimeGap)
                {
                    return;
                }
                // The spawn time is recorded for all players together, so the gap limits spawns
                // across every dbid, not for each dbid separately.
                m_lastTownAoiCreateTime = Time.realtimeSinceStartup;
                //出现
                aoiUnit = createTownAoiUnit(recvAoiData);
                aoiUnit.setPosition(recvAoiData.pos);
            }
            else
            {
                //AOI已存在，需要移动
                if (Vector3.Distance(aoiUnit.m_cachedTransform.localPosition, recvAoiData.pos) >= m_townAoiMinRoleDis)
                {
                    // The unit only gets a new move target when the reported position is at least
                    // m_townAoiMinRoleDis away from where it stands.
                    aoiUnit.moveTo(recvAoiData.pos);
                }
            }
            // The staleness check on later packets compares against this Time.time stamp; the
            // whole incoming object replaces the unit's old data.
            recvAoiData.lastAoiTime = Time.time;
            aoiUnit.m_customData = recvAoiData;
        }

        //==================================================
        //xl:是否有免费彩虹crazyshop抽奖
        public bool hasFreeTownLottery()
        {
            // The draw is free when the coin lottery has uses left and its next-free time,
            // converted from UTC by utcToLocalTime, is at or before the current server time;
            // otherwise the VIP draw is checked, but only for roles at level 14 or above.
            UInt32 newtime = MonoSingleton<NetMng>.Instance.CurServerTime32;

            //还有免费次数且冷却时间已到
            if (m_roleInfo.lotteryRemainCount != null && m_roleInfo.lotteryRemainCount > 0)
            {
                UInt32 tempt = MonoSingleton<NetMng>.Instance.utcToLocalTime(m_roleInfo.lotteryNextTime);
                if (tempt <= newtime)
                {
                    return true;
                }
            }
            //如果是VIP抽奖
            int needlevel = 14;
            if (needlevel > LocalMng.Instance.m_roleInfo.level)
            {
                //无法进vip抽奖
                return false;
            }
            UInt32 templt = MonoSingleton<NetMng>.Instance.utcToLocalTime(m_roleInfo.vipLotteryNextTime);
            if (templt <= newtime)
            {
                return true;
            }
            return false;
        }

        public bool hasFreeTownLotteryCoin()
        {
            // Same test as the first branch of hasFreeTownLottery, with no VIP fallback.
            UInt32 newtime = MonoSingleton<NetMng>.Instance.CurServerTime32;

            //还有免费次数且冷却时间已到
            if (m_roleInfo.lotteryRemainCount != null && m_roleInfo.lotteryRemainCount > 0)
            {
                UInt32 tempt = MonoSingleton<NetMng>.Instance.utcToLocalTime(m_roleInfo.lotteryNextTime);
                if (tempt <= newtime)
                {
                    return true;
                }
            }
            return false;
        }

        public bool hasFreeTownLotteryIngot()
        {
            // Only the VIP next-free time is compared here, without the level check that
            // hasFreeTownLottery applies.
            UInt32 newtime = MonoSingleton<NetMng>.Instance.CurServerTime32;

            //如果是VIP抽奖
            UInt32 templt = MonoSingleton<NetMng>.Instance.utcToLocalTime(m_roleInfo.vipLotteryNextTime);
            if (templt <= newtime)
            {
                return true;
            }
            return false;
        }

        public bool hasFreeTownLotteryDevil()
        {
            // The devil draw is free once its converted next time is at or before the current
            // server time.
            UInt32 newtime = MonoSingleton<NetMng>.Instance.CurServerTime32;
            //如果是恶魔的抽奖
            uint tempdevil = MonoSingleton<NetMng>.Instance.utcToLocalTime(m_roleInfo.devilLotteryNextTime);
            if (tempdevil <= newtime)
            {
                return true;
            }
            return false;
        }

        //===
        public void loadVipInfoTable(string[] fieldDatas, int fieldCount, string content, int rowIndex)
        {
            //vipBase
            if (rowIndex == 0)
            {
                // Row 0 starts a fresh load, so a reload does not append duplicates; each row is
                // appended in turn, so a row's list index equals its VIP level.
                m_vipBaseInfos.Clear();
            }
            VipInfoTab info = new VipInfoTab();
            // Column 0 is not read; columns 1 to 10 fill the fields in the order shown.
            info.needRMB = ConfigUtility.ParseInt(fieldDatas[1]);
            info.powerDesc = fieldDatas[2];
            info.buyCoinCount = ConfigUtility.ParseInt(fieldDatas[3]);
            info.buyFatigueCount = ConfigUtility.ParseInt(fieldDatas[4]);
            info.buyPVPCount = ConfigUtility.ParseInt(fieldDatas[5]);
            info.vipMoneySweepMap = ConfigUtility.ParseBool(fieldDatas[6]);
            info.resetMapCount = ConfigUtility.ParseInt(fieldDatas[7]);
            info.vipMapLottery = ConfigUtility.ParseBool(fieldDatas[8]);
            info.resetLhmyCount = ConfigUtility.ParseInt(fieldDatas[9]);
            info.storeNormalBuyCount = ConfigUtility.ParseInt(fieldDatas[10]);
            m_vipBaseInfos.Add(info);
        }

        public int getMaxVipLevel()
        {
            // Levels start at 0, so five rows give a maximum level of 4.
            return m_vipBaseInfos.Count - 1;
        }

        public VipInfoTab getBaseVipByVipLevel(int vipLevel)
        {
            // Out-of-range levels are clamped instead of failing: with five rows, level 9 reads
            // row 4 and level -1 reads row 0.
            return m_vipBaseInfos[Mathf.Clamp(vipLevel, 0, m_vipBaseInfos.Count - 1)];
        }

        public VipInfoTab getCurBaseVip()
        {
            // Converts the role's vip value to int and resolves it through the clamped lookup.
            return getBaseVipByVipLevel((int)m_roleInfo.vip.Value);
        }

        private void recvWingChange(CMessage msg)
        {
            // Only a wing with a non-zero baseID changes role data; the notifications further down
            // are sent either way.
            Wing newWing = (Wing)msg.GetProtoObj(typeof(Wing));
            if (newWing != null && newWing.baseID != 0)
            {
                WingInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<WingInfoTab>(newWing.baseID);

                //操作之前保存一份拷贝
                VocationData beforeWingChangeVocationData = null;
                VocationData curVocation = null;

                // Finds the first vocation whose ID equals the wing's needVocation, keeping a
                // clone to edit and the live entry that will receive it.
                for (int i = 0; i < MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations.Count; i++)
                {
                    //找到跟羽翼配套的职业
                    if ((uint)tab.needVocation == MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[i].vocation)
                    {
                        beforeWingChangeVocationData = MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[i].clone();
                        curVocation = MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[i];
                        break;
                    }
                }

                // For a dress command, the flag on the live vocation's current wing is cleared;
                // the clone was taken before this step.
                if (msg.m_protoBody.cmd == CmdEnum.WingDress)
                {
                    if (curVocation != null && curVocation.curWing != null)
                    {
                        //取消佩戴
                        curVocation.curWing.flag = 0;
                    }
                }

                // In the clone, a wing with the same baseID is replaced by the new one and an
                // unknown baseID is appended; a null list is created with the new wing as its only
                // entry.
                if (beforeWingChangeVocationData != null)
                {
                    if (beforeWingChangeVocationData.wings != null)
                    {
                        bool sign = false;
                        for (int i = 0, len = beforeWingChangeVocationData.wings.Count; i < len; i++)
                        {
                            if (beforeWingChangeVocationData.wings[i].baseID == newWing.baseID)
                            {
                                beforeWingChangeVocationData.wings[i] = newWing;
                                sign = true;
                                break;
                            }
                        }
                        if (!sign)
                        {
                            beforeWingChangeVocationData.wings.Add(newWing);
                        }
                    }
                    else
                    {
                        beforeWingChangeVocationData.wings = new List<Wing>();
                        beforeWingChangeVocationData.wings.Add(newWing);
                    }
                }

                if (curVocation != null)
                {
                    // The live vocation receives the edited clone through wingUpdate; if no
                    // vocation matched, nothing is updated.
                    curVocation.wingUpdate(beforeWingChangeVocationData);
                }
            }

            // A role-info update message is sent before the original message is passed on.
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            sendMsg(msg);

            //Buy成功以后自动Dress
            if (msg.m_protoBody.cmd == CmdEnum.WingBuy)
            {
                // The request carries only baseID and flag 1, the same flag the dress branch above
                // resets to 0 on the wing worn before.
                Wing req = new Wing();
                req.baseID = newWing.baseID;
                req.flag = 1;
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.WingDress, req);
            }
        }

        public bool hasBetterWing()
        {
            return false;
        }

        private void recvCupInfo(CMessage msg)
        {
            // Stores the latest cup info; the register and worship handlers only change this
            // stored object.
            m_wcInfo = ((WCInfo)msg.GetProtoObj(typeof(WCInfo)));

            sendMsg(msg);
        }

        private void recvCupRegister(CMessage msg)
        {
            // Register and worship replies that arrive before any cup info are dropped without
            // being passed on.
            if (m_wcInfo == null)
            { return; }

            m_wcInfo.isRegisterd = true;

            sendMsg(msg);
        }

        private void recvCupWorship(CMessage msg)
        {
            if (m_wcInfo == null)
            { return; }

            m_wcInfo.isWorshiped = true;

            sendMsg(msg);
        }

        public List<TopInfo> getWorldCupRankScores()
        {
            // Returns a fixed list of five entries, which the comparator below puts in order.
            List<TopInfo> list = new List<TopInfo>
            {
                new TopInfo
                {
                    name = "牛牛牛牛牛牛",
                    rank = 1,
                    score = 123
                },
                new TopInfo
                {
                    name = "牛牛牛牛牛牛",
                    score = 1,
                    rank = 3
                },
                new TopInfo
                {
                    name = "牛牛牛牛牛牛",
                    score = 3,
                    rank = 2
                },
                new TopInfo
                {
                    name = "牛牛牛牛牛牛",
                    score = 587,
                    rank = 4
                },
                new TopInfo
                {
                    name = "牛牛牛牛牛牛",
                    rank = 5,
                    score = 254
                }
            };
            // The comparator returns -1, 0 or 1 by rank, so the list comes back ordered rank 1 to
            // 5 no matter how the entries are listed.
            list.Sort((TopInfo left, TopInfo right) => left.rank <= right.rank ? (left.rank < right.rank ? -1 : 0) : 1);
            return list;
        }
    }
}
