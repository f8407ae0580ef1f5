/*
 * Shows a guild boss damage ranking panel and also drives on-screen avatars of other players from
 * the same data. Once per second, Update sends the local player's damage entry to the server. Each
 * reply replaces m_damages, redraws the ranking and then syncs the avatars. Local hit and kill
 * results add to the local entry between replies and redraw at once. GetLocalPlayerDamage runs
 * before any read of the list: it creates the list if needed, drops entries without aoiData, makes
 * sure the local player has an entry and sorts by damage. The avatar code relies on that cleanup.
 */
using System.Collections.Generic;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{ 
    [AddComponentMenu("GUISingletons/UIGuildBossDamage")]
    public class UIGuildBossDamage : IBaseUI<UIGuildBossDamage>
    {
        /// <summary>
        /// Age limit in seconds, compared against server-time differences in GetValidDamages and
        /// GetUnitDamage. Records older than this count as stale, and their avatar units are
        /// removed.
        /// </summary>
        private const float DamageValidTime = 10f;      // 伤害持续10秒
        /// <summary>
        /// Cap on avatar units counted in UpdateOtherPlayerUnits. It only stops new units from
        /// being created; units that already exist are still updated past it.
        /// </summary>
        private const int MaxUnitCount = 15;            // 最大15人
        public UILabel m_labelRank;
        public UILabel m_labelName;
        public UILabel m_labelDamage;
        /// <summary>
        /// Latest damage table. Each server reply replaces it whole, and GetLocalPlayerDamage
        /// creates it when missing. After that call it is sorted by damage, highest first.
        /// </summary>
        private GuildBossDamageList m_damages;
        /// <summary>
        /// Starts far in the past so that the first Update sends a request straight away.
        /// </summary>
        private float m_lastRequestTime = -999;

        protected override void Awake()
        {
            base.Awake();

            // The damage callback and net listener registered here are removed again in OnDestroy.
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<DamageMng>.Instance.regeditDamageResultFun(OnUnitDamageResult);
            MonoSingleton<NetMng>.Instance.regeditListener(onPostNetMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The HasInstance checks skip unregistering when a manager no longer exists at
            // teardown, instead of reaching it through Instance.
            if (MonoSingleton<DamageMng>.HasInstance)
            {
                MonoSingleton<DamageMng>.Instance.removeDamageResultFun(OnUnitDamageResult);
            }
            if (MonoSingleton<NetMng>.HasInstance)
            {
                MonoSingleton<NetMng>.Instance.releaseListener(onPostNetMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // Called first so the list exists, has no entries without aoiData, holds an entry for
            // the local player and is sorted. The loop index below is therefore the place in
            // damage order.
            GuildBossDamage localDamage = GetLocalPlayerDamage();

            string strRank = string.Empty;
            string strName = string.Empty;
            string strDamage = string.Empty;

            List<GuildBossDamage> showDamages = new List<GuildBossDamage>();
            int count = m_damages.damages.Count;
            for (int i = 0; i < count; i++)
            {
                GuildBossDamage guildBossDamage = m_damages.damages[i];
                // Only the top seven rows are shown, but every entry gets its 1-based rank. That
                // way the local player's rank is known even outside the top seven.
                if (i < 7)
                {
                    showDamages.Add(guildBossDamage);
                }
                guildBossDamage.rank = i + 1;
            }

            // 如果原始数据中没有我，那就显示自己
            if (!showDamages.Contains(localDamage))
            {
                if (showDamages.Count < 7)
                {
                    showDamages.Add(localDamage);
                }
                else
                {
                    showDamages[6] = localDamage;
                }
            }

            foreach (GuildBossDamage guildBossDamage in showDamages)
            {
                // Each row is written to all three labels with one newline, so the rank, name and
                // damage columns line up. The local player's row is tinted green and other rows
                // white.
                strRank += guildBossDamage.aoiData.dbid != MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid ? "[ffffff]" : "[00ff00]";
                // "--" appears only for an entry whose rank is zero or below.
                strRank += guildBossDamage.rank <= 0 ? "--" : guildBossDamage.rank.ToString();
                strRank += "\n";

                strName += guildBossDamage.aoiData.dbid != MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid ? "[ffffff]" : "[00ff00]";
                strName += guildBossDamage.aoiData.name;
                strName += "\n";

                strDamage += guildBossDamage.aoiData.dbid != MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid ? "[ffffff]" : "[00ff00]";
                strDamage += guildBossDamage.damage.ToString();
                strDamage += "\n";                

            }

            m_labelRank.text = strRank;
            m_labelName.text = strName;
            m_labelDamage.text = strDamage;
        }

        private GuildBossDamage GetLocalPlayerDamage()
        {
            // Builds the list on demand, so callers never see a null m_damages or a null damages
            // list.
            if (m_damages == null)
            {
                m_damages = new GuildBossDamageList();
            }
            if (m_damages.damages == null)
            {
                m_damages.damages = new List<GuildBossDamage>();
            }
            GuildBossDamage pDamage = null;
            // Walks backwards so that RemoveAt does not skip the following entry. Entries without
            // aoiData are dropped because every later step reads aoiData.dbid. If several entries
            // carry the local dbid, the one with the highest index is picked.
            for (int i = m_damages.damages.Count - 1; i >= 0; i--)
            {
                GuildBossDamage guildBossDamage = m_damages.damages[i];
                if (guildBossDamage.aoiData == null)
                {
                    m_damages.damages.RemoveAt(i);
                    continue;
                }

                if (pDamage == null && guildBossDamage.aoiData.dbid == MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid)
                {
                    pDamage = guildBossDamage;
                }
            }

            // When the server list has no local entry yet, a zero-damage one is appended. This
            // gives the player a row and Update a request body.
            if (pDamage == null)
            {
                pDamage = new GuildBossDamage();
                m_damages.damages.Add(pDamage);
            }
            // The local entry's aoiData is rebuilt from the locally controlled unit on every call,
            // replacing whatever the server sent for it.
            pDamage.aoiData = TownAoiData.fromLocalCtrlUnit();
            // Sorts by damage, highest first. Equal damages compare as 0 and List.Sort is not
            // stable, so ties may swap order between calls.
            m_damages.damages.Sort((left, right)=>
            {
                if (left.damage > right.damage)
                {
                    return -1;
                }
                else if (left.damage < right.damage)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });
            // The returned object is the one stored in the list, so changes to its damage show up
            // in the next reset.
            return pDamage;
        }

        private void OnUnitDamageResult(IDamage damage, DamageResult damageResult)
        {
            // Only hit and kill results count; other result types pass through without effect.
            switch (damageResult.resultType)
            {
                case DamageResultType.Damage:
                case DamageResultType.CritDamage:
                case DamageResultType.Kill:
                case DamageResultType.CritKill:
                    {
                        // Equals(null) catches a Unity object that has been destroyed while its C#
                        // reference is still set. Only sources tagged "Player" add their hpChange
                        // to the local entry, and the panel is redrawn at once without waiting for
                        // the server.
                        if (damage.m_srcUnit != null && !damage.m_srcUnit.Equals(null) && damage.m_srcUnit.tag == "Player")
                        {
                            GuildBossDamage pDamage = GetLocalPlayerDamage();
                            pDamage.damage += damageResult.hpChange;

                            reset(null, null, null);
                        }
                    }; 
                    break;
            }
        }
        
        private void onPostNetMsg(CMessage msg)
        {
            CmdEnum eCmd = msg.m_protoBody.cmd;
            switch (eCmd)
            {
                case CmdEnum.GuildBossDamageRequest:
                    {
                        // The server reply replaces the whole table. If the payload is not a
                        // GuildBossDamageList, the as cast yields null, and GetLocalPlayerDamage
                        // inside reset starts a fresh empty list. reset must run before
                        // UpdateOtherPlayerUnits because its cleanup removes entries without
                        // aoiData, which the unit loop dereferences.
                        m_damages = msg.GetProtoObj(typeof(GuildBossDamageList)) as GuildBossDamageList;
                        reset(null, null, null);

                        UpdateOtherPlayerUnits();
                    }; break;
            }
        }
        

        protected override void Update()
        {
            base.Update();

            // Limits requests to one per second of real time; realtimeSinceStartup is not affected
            // by Time.timeScale.
            if (Time.realtimeSinceStartup - m_lastRequestTime < 1f)
            {
                return;
            }
            m_lastRequestTime = Time.realtimeSinceStartup;

            // The local damage entry is the request body; the reply is handled in onPostNetMsg.
            GuildBossDamage pDamage = GetLocalPlayerDamage();
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildBossDamageRequest, pDamage);

            
        }

        /// <summary>
        /// 更新其他玩家的Unit
        /// </summary>
        private void UpdateOtherPlayerUnits()
        {
            // 收集自己身边的所有玩家单位
            List<Unit> playerUnits = MonoSingleton<UnitMng>.Instance.collectAreaUnits(
                Vector3.zero,
                999999,
                CampType.People,
                UnitState.None,
                UnitState.None,
                true,
                false);

            // 清除不合法的玩家单位
            for (int i = playerUnits.Count - 1; i >= 0; i--)
            {
                // A unit without TownAoiData is only dropped from this working list, not
                // destroyed, because it has no dbid to match against a record.
                Unit unit = playerUnits[i];
                TownAoiData aoiData = unit.m_customData as TownAoiData;
                if (aoiData == null)
                {
                    playerUnits.RemoveAt(i);
                    continue;
                }

                // 删除无效的伤害记录
                GuildBossDamage bossDamage = GetUnitDamage(unit);
                // A unit whose player has no record, or whose record is older than
                // DamageValidTime, is destroyed.
                if (bossDamage == null)
                {
                    playerUnits.RemoveAt(i);
                    Destroy(unit.gameObject);
                    continue;
                }

                // 判定上面的外形打部件没有更新就先删除
                if (!aoiData.isSameRender(bossDamage.aoiData))
                {
                    // A unit whose appearance differs from its record is destroyed here, so the
                    // loop below recreates it from the current aoiData.
                    playerUnits.RemoveAt(i);
                    Destroy(unit.gameObject);
                    continue;
                }
            }

            // 更新所有之前的副本伤害记录
            List<GuildBossDamage> validDamages = GetValidDamages();
            // Counts units kept or created in this pass. Units sent into their death motion leave
            // the loop before the increment.
            int CurUnitCount = 0;
            foreach (GuildBossDamage guildBossDamage in validDamages)
            {
                Unit unit = GetDamageUnit(guildBossDamage, playerUnits);

                // 单位小于15个，且未死亡
                if (unit == null && guildBossDamage.aoiData.hpPercent > 0)
                {
                    // A missing unit is created only for a player with hpPercent above zero, and
                    // only while fewer than MaxUnitCount units have been counted. For example,
                    // once 15 are counted, the sixteenth record's missing unit is not created.
                    if (CurUnitCount < MaxUnitCount)
                    {
                        unit = CreateAoiUnit(guildBossDamage.aoiData);
                    }
                }

                if (unit == null)
                {
                    continue;
                }
                

                // 显示unit，但更新的时候发现这个unit死亡，就删除
                if (!unit.IsDie && guildBossDamage.aoiData.hpPercent == 0)
                {
                    // A living unit whose record reports 0 hp plays its death motion, stops taking
                    // part in navigation avoidance and is destroyed after 5 seconds. It does not
                    // count toward the cap.
                    unit.FinalAttrSet.curHP = 0;
                    unit.changeMotionForce(MotionHash.Die, -1, false);
                    unit.NavRadius = 0;
                    unit.NavAvoidancePriority = 0;
                    Destroy(unit.gameObject, 5);
                    continue;
                }

                // 复活了的，就重新创建一个
                if (unit.IsDie && guildBossDamage.aoiData.hpPercent > 0)
                {
                    // A dead unit whose record shows hp again is replaced by a freshly created
                    // unit.
                    Destroy(unit.gameObject);
                    unit = CreateAoiUnit(guildBossDamage.aoiData);
                }

                CurUnitCount++;

                if (guildBossDamage.aoiData.skillIndex == SkillIndex.None)
                {
                    // With no skill, AI is off and the unit walks to the synced position only when
                    // it is more than 1 unit away. Small differences therefore cause no move.
                    unit.AIEnable = false;
                    if (Vector3.Distance(unit.m_cachedTransform.localPosition, guildBossDamage.aoiData.pos) > 1.0f)
                    {
                        unit.moveTo(guildBossDamage.aoiData.pos);
                    }
                }
                else
                {
                    // With a skill, AI is on and the skill is cast only when it differs from the
                    // unit's last used one. A successful cast sets the record's skillIndex to
                    // Normal, so the same record does not cast it again.
                    unit.AIEnable = true;
                    if (unit.getLaseUseSkill() != guildBossDamage.aoiData.skillIndex)
                    {
                        if (unit.useSkill(guildBossDamage.aoiData.skillIndex))
                        {
                            // 播放完毕后显示普通攻击
                            guildBossDamage.aoiData.skillIndex = SkillIndex.Normal;
                        }
                    }
                }
            }

        }

        // 获取尚未过期的伤害记录
        private List<GuildBossDamage> GetValidDamages()
        {
            // The local player's own record is skipped, so only other players get avatars.
            List<GuildBossDamage> result = new List<GuildBossDamage>();

            foreach (GuildBossDamage damage in m_damages.damages)
            {
                if (damage.aoiData.dbid != MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid)
                {
                    uint curSvrTime32 = MonoSingleton<NetMng>.Instance.CurServerTime32;
                    uint localTime = MonoSingleton<NetMng>.Instance.utcToLocalTime(damage.lastSyncTime);
                    // The times are unsigned. The first test keeps records stamped at or after the
                    // current server time, so the subtraction runs only when it cannot underflow.
                    // Example: server time 1000 and synced 992 gives 8, which is kept; synced 985
                    // gives 15, which is dropped.
                    if (curSvrTime32 <= localTime || curSvrTime32 - localTime <= DamageValidTime)
                    {
                        result.Add(damage);
                    }
                }
            }
            
            return result;
        }

        private Unit GetDamageUnit(GuildBossDamage guildBossDamage, List<Unit> a)
        {
            // Returns the first unit with the record's dbid, or null. Every unit in the list must
            // carry TownAoiData, which UpdateOtherPlayerUnits ensures before calling.
            foreach (Unit item in a)
            {
                TownAoiData mTownAoiData = item.m_customData as TownAoiData;
                if (guildBossDamage.aoiData.dbid == mTownAoiData.dbid)
                {
                    return item;
                }
            }
            return null;
        }

        private GuildBossDamage GetUnitDamage(Unit unit)
        {
            TownAoiData mTownAoiData = unit.m_customData as TownAoiData;
            foreach (GuildBossDamage damage in m_damages.damages)
            {
                // Uses the same expiry rule as GetValidDamages, turned around; the first record
                // with the unit's dbid decides. Unlike GetValidDamages, this does not skip the
                // local dbid.
                if (damage.aoiData.dbid == mTownAoiData.dbid)
                {
                    uint curSvrTime32 = MonoSingleton<NetMng>.Instance.CurServerTime32;
                    uint localTime = MonoSingleton<NetMng>.Instance.utcToLocalTime(damage.lastSyncTime);
                    // 过期
                    if (curSvrTime32 > localTime && curSvrTime32 - localTime > DamageValidTime)
                    {
                        return null;
                    }
                    return damage;
                }
            }
            return null;
        }

        private Unit CreateAoiUnit(TownAoiData townAoiData)
        { 
            // Builds a display avatar from the synced appearance data: model, bone effects, wing,
            // vocation skills and position.
            GameObject mGO = MonoSingleton<UnitGenerator>.Instance.generatePlayerModelOnly(townAoiData.modelIDs);
            mGO.layer = 8;

            Unit mUnit = mGO.AddComponent<Unit>();
            
            #region Unit.BoneEffect
            // 挂特效、武器、翅膀
            for (int i = 0, icnt = townAoiData.boneEffects.Length; i < icnt; i++)
            {
                // A bone effect id of 0 marks an empty slot and is skipped.
                if (townAoiData.boneEffects[i] == 0)
                    continue;
                BoneEffectInfoTab BEIT = MonoSingleton<ResTableMng>.Instance.getInfo<BoneEffectInfoTab>(townAoiData.boneEffects[i]);
                mUnit.addBoneEffect(BEIT.effectName, BEIT.boneName);
            }

            // 翅膀
            if (townAoiData.wingID != 0)
            {
                // A wing id maps through the wing table to a bone effect id, which is attached the
                // same way as the other bone effects.
                WingInfoTab WIT = MonoSingleton<ResTableMng>.Instance.getInfo<WingInfoTab>(townAoiData.wingID);
                BoneEffectInfoTab BEIT = MonoSingleton<ResTableMng>.Instance.getInfo<BoneEffectInfoTab>(WIT.boneID);
                mUnit.addBoneEffect(BEIT.effectName, BEIT.boneName);
            }

            // 技能
            Vocation eVoc = townAoiData.vocation;
            mUnit.m_playerData = new VocationData();
            mUnit.m_playerData.vocation = (uint)eVoc;
            mUnit.m_playerData.skillIDs = new List<int>();
            // Skill slots 0 to 3 are looked up through the script function for this vocation and
            // added in slot order.
            mUnit.m_playerData.skillIDs.Add((int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSDefine", "getVocSkillID", new object[] { eVoc, 0 }));
            mUnit.m_playerData.skillIDs.Add((int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSDefine", "getVocSkillID", new object[] { eVoc, 1 }));
            mUnit.m_playerData.skillIDs.Add((int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSDefine", "getVocSkillID", new object[] { eVoc, 2 }));
            mUnit.m_playerData.skillIDs.Add((int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSDefine", "getVocSkillID", new object[] { eVoc, 3 }));

            // The script class name is "CSUnit_" followed by the vocation enum's name.
            string cClassName = string.Format("CSUnit_{0}", eVoc);
            MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(cClassName, "init", new object[] { mUnit, null });
            #endregion

            mUnit.TriggerEnable = false;
            mUnit.NavAvoidancePriority = 0;
            // m_customData carries the aoi data so that GetDamageUnit and GetUnitDamage can match
            // this unit to its record by dbid on later passes.
            mUnit.m_customData = townAoiData;
            mUnit.m_guiShowName = true;
            mUnit.name = "[00ff00]" + townAoiData.name;

            mUnit.AIRadius = 999999f;
            // Both buffs use value 100000 and duration -1.
            mUnit.addBuff(UnitState.RageHP, 100000, -1f); // 发怒
            mUnit.addBuff(UnitState.RagePhyDef, 100000, -1f); // 发怒
            // HP is set to its maximum after the buffs are added.
            mUnit.FinalAttrSet.curHP = mUnit.FinalAttrSet.maxHP;
            mUnit.setPosition(townAoiData.pos); // 设置位置
            return mUnit;
        }

       
    }

}
