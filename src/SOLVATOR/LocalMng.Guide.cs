/*
 * Drives the town tutorial. A table of guide steps, each paired with a handler that points the
 * player at the next UI control, is built once, sorted by step value and walked on every refresh.
 * updateGuide lets the fight guide claim UIGuideTip.Instance.m_tempTargetWidget first, and runs
 * the town pass only when that stays null. A handler returns true when it has handled the step,
 * which ends the pass. Handlers advance progress through setGuideStep, either directly or from a
 * callback run when a tip is clicked or a story ends. playGuideVoice plays each voice clip at most
 * once, until clearGuide empties the set of played clips.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameNet.Protocol;
using System.Linq;

namespace SOLVATOR
{
    public partial class LocalMng : MonoSingleton<LocalMng>
    {
        #region 指引
        /// <summary>
        /// Builds m_guideFunList lazily on the first updateGuide call that passes its early checks.
        /// The flag is set first, and clearGuide does not reset it, so the table is built once per
        /// LocalMng instance.
        /// </summary>
        private void initGuide()
        {
            m_guideInit = true;

            // The order of the Add calls below does not affect lookup, because the list is sorted
            // by guideStep at the end. The grouping only keeps related features together for
            // reading.
            m_guideFunList = new List<TownGuideFunInfo>();

            //添加指引
            //装备、强化
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEquipStory, guideEquipStory, "装备"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEquip, guideEquip, "装备"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEquipStrStory, guideEquipStrStory, "#强化"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEquipStr, guideEquipStr, "#强化"));

            //技能、一键强化
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSkillUnlock, guideSkillUnlock, "技能"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSkillStory, guideSkillStory, "技能"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSkill, guideSkill, "技能"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEquipStrAll, guideEquipStrAll, "#装备全身强化"));
            // eEquipStrAll2 and eSkillAll2 reuse the handler of the step before them, so those
            // handlers must act on the step value they are passed rather than on a fixed one.
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEquipStrAll2, guideEquipStrAll, "#装备全身强化"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSkillAll, guideSkillAll, "#技能一键强化"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSkillAll2, guideSkillAll, "#技能一键强化"));

            //切换角色
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eViewSecondRole, guideViewSecondRole, "第二角色"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eViewThirdRole, guideViewThirdRole, "第三角色"));

            //签到
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSignInUnlock, guideSignInUnlock, "签到"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSignIn, guideSignIn, "签到"));

            //任务
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMissionUnlock, guideMissionUnlock, "任务"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMissionStory, guideMissionStory, "任务"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMission, guideMission, "任务"));

            //回收
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eRecoverStory, guideRecoverStory, "#回收系统"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eRecover, guideRecover, "#回收系统"));

            //精英关
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eHard2MapUnlock, guideHard2MapUnlock, "精英关卡"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eHard2MapStory, guideHard2MapStory, "精英关卡"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eHard1MapBack, guideHard1Map, "#返回普通关卡"));

            //竞技场
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.ePVPUnlock, guidePVPUnlock, "竞技场"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.ePVPStory, guidePVPStory, "竞技场"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.ePVP, guidePVP, "竞技场"));

            //玩家挑战赛
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.ePVPWorldCupUnlock, guidePVPWorldCupUnlock, "剑风联赛"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.ePVPWorldCup, guidePVPWorldCup, "剑风联赛"));

            //3v3竞技场
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.ePVP3V3Unlock, guidePVP3V3Unlock, "大混战"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.ePVP3V3, guidePVP3V3, "大混战"));

            //排行榜
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eTopUnlock, guideTopUnlock, "排行榜"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eTop, guideTop, "排行榜"));

            //幸运抽奖
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLotteryUnlock, guideLotteryUnlock, "幸运抽奖"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLottery, guideLottery, "幸运抽奖"));

            //幸运抽奖二
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLottery2Unlock, guideLottery2Unlock, "幸运抽奖"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLottery2Story, guideLottery2Story, "幸运抽奖"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLottery2, guideLottery2, "幸运抽奖"));

            //魔灵
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eDevilUnlock, guideDevilUnlock, "魔灵"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eDevilStory, guideDevilStory, "魔灵"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eDevil, guideDevil, "魔灵"));

            //神翼
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eWingUnlock, guideWingUnlock, "神翼"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eWing, guideWing, "神翼"));

            //地城秘宝
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eDcmbUnlock, guideDcmbUnlock, "地城秘宝"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eDcmbStory, guideDcmbStory, "地城秘宝"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eDcmb, guideDcmb, "地城秘宝"));

            //恶魔之巢
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEmzcUnlock, guideEmzcUnlock, "恶魔之巢"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEmzcStory, guideEmzcStory, "恶魔之巢"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEmzc, guideEmzc, "恶魔之巢"));

            //领地战争
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLandWarUnlock, guideLandWarUnlock, "领地战争"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLandWarStory, guideLandWarStory, "领地战争"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLandWar, guideLandWar, "领地战争"));

            //纷乱之地
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eFlzdUnlock, guideFlzdUnlock, "纷乱之地"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eFlzdStory, guideFlzdStory, "纷乱之地"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eFlzd, guideFlzd, "纷乱之地"));

            //宝石
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eGemUnlock, guideGemUnlock, "宝石"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eGemStory, guideGemStory, "宝石"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eGem, guideGem, "宝石"));

            //公会
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eGuildUnlock, guideGuildUnlock, "公会"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eGuildStory, guideGuildStory, "公会"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eGuild, guideGuild, "公会"));

            //精灵
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSpriteUnlock, guideSpriteUnlock, "精灵"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSpriteStory, guideSpriteStory, "精灵"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSprite, guideSprite, "精灵"));
            // eSpriteStage here and eMapStarRewards further down are the only entries given a
            // fourth argument of true. guideInTown reads isSide to run side entries outside the
            // strict main sequence.
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSpriteStage, guideSpriteStage, "精灵", true));

            //锻造合成
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMergeUnlock, guideMergeUnlock, "#锻造合成"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMergeStory, guideMergeStory, "#锻造合成"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMerge, guideMerge, "#锻造合成"));

            //社交系统
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eSocial, guideSocial, "社交系统"));

            //称号
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eTitleUnlock, guideTitleUnlock, "称号"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eTitle, guideTitle, "称号"));

            //霸王之力
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEggUnlock, guideEggUnlock, "霸王之力"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eEgg, guideEgg, "霸王之力"));
            //神秘商店
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eRandomShopUnlock, guideRandomShopUnlock, "神秘商店"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eRandomShop, guideRandomShop, "神秘商店"));

            //轮回魔域
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLhmyUnlock, guideLhmyUnlock, "轮回魔域"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eLhmy, guideLhmy, "轮回魔域"));

            //主城故事
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eTownToCityStory, guideTownToCityStory, "剑风新主城"));

            //活动
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eActivity, guideActivity, "#活动"));

            //关卡集星奖励
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMapStarRewardsStory, guideMapStarRewardsStory, "#关卡集星奖励"));
            m_guideFunList.Add(new TownGuideFunInfo(GuideStep.eMapStarRewards, guideMapStarRewards, "#关卡集星奖励", true));

            //排序
            m_guideFunList.Sort((TownGuideFunInfo left, TownGuideFunInfo right) =>
            {
                // Sorts ascending by step so guideInTown can stop at the first main entry above
                // the current step. List.Sort is not stable, so entries with equal steps have no
                // defined order, and such duplicates are logged.
                if (left.guideStep < right.guideStep)
                    return -1;
                else if (left.guideStep > right.guideStep)
                    return 1;
                else
                {
                    // Sort may compare an element with itself, and this reference check keeps that
                    // case from logging a warning.
                    if(left != right)
                    {
                        Debug.LogWarning("Guide same step: " + left.guideStep + "    " + right.guideStep);
                    }

                    return 0;
                }
            });
        }

        private void clearGuide()
        {
            // Only the played-voice set is reset; the guide table and m_guideInit are kept.
            m_voiceClickStrings.Clear();
        }

        public void setGuideStep(GuideStep step)
        {
            // Does nothing when the step is unchanged, so handlers that run on every refresh can
            // call this repeatedly without sending anything.
            if (m_roleInfo.guideStep != (int)step)
            {
                m_roleInfo.guideStep = (int)step;

                // The outgoing message is a new RoleInfo holding only guideStepParam, read from
                // m_roleInfo after the step above was stored.
                RoleInfo info = new RoleInfo();
                info.guideStepParam = m_roleInfo.guideStepParam;

                NetMng.Instance.SendProto(CmdEnum.GuideStep, info);
                // The local lRoleInfoUpdate goes out after the network send, so listeners see the
                // already updated m_roleInfo.
                sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            }
        }
        /// <summary>
        /// Mirrors setGuideStep for the fight-side step, sending the same CmdEnum.GuideStep command
        /// with the same guideStepParam field.
        /// </summary>
        public void setGuideStepFight(GuideStepFight step)
        {
            if (m_roleInfo.guideStepFight != (int)step)
            {
                m_roleInfo.guideStepFight = (int)step;

                RoleInfo info = new RoleInfo();
                info.guideStepParam = m_roleInfo.guideStepParam;

                NetMng.Instance.SendProto(CmdEnum.GuideStep, info);
                sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            }
        }

        public void playGuideVoice(string voiceName, bool flag)
        {
            // A name that has played is kept in m_voiceClickStrings and skipped on later calls
            // until clearGuide runs. This lets refresh-driven handlers call it every time without
            // replaying the clip.
            if (!m_voiceClickStrings.Contains(voiceName))
            {
                m_voiceClickStrings.Add(voiceName);
                MonoSingleton<AudioMng>.Instance.playUniqueSE(voiceName, 4, Vector3.zero, flag, -1f);
            }
        }

        #region 刷新指引
        private void updateGuide()
        {
            // Nothing runs until role data exists and reports isComplete.
            if (m_roleInfo == null || !m_roleInfo.isComplete)
                return;

            // Stops all town and fight guidance once guideStep reaches 312 or more (312 + 1 >=
            // 313).
            if (m_roleInfo.guideStep + 1 >= 313)
                return;

            //初始化指引 
            if (!m_guideInit)
                initGuide();

            //故事挡住了就不显示了
            if (UIUnlockVoc.isSimpleShow() || UIUnlockFunction.isSimpleShow() || UIStory.isSimpleShow() || UIStageUp.isSimpleShow())
            {
                // While an unlock, story or stage-up popup is on screen, the tip is hidden and no
                // handler runs, so guidance never points at controls under a popup.
                UIGuideTip.simpleHide();
                return;
            }

            int FinishMapBaseID = getLastFinishMapBaseID(1);
            GuideStep townStep = (GuideStep)m_roleInfo.guideStep;
            GuideStepFight fightStep = (GuideStepFight)m_roleInfo.guideStepFight;
            int level = m_roleInfo.level;

            //工程性 每次解锁一个就要重新刷的地方
            if (UIGuideTip.HasInstance)
                UIGuideTip.Instance.m_tempTargetWidget = null;

            // The target is cleared just before this call, so a non-null value afterwards can only
            // have come from the fight pass of this refresh.
            guideInFight(fightStep, level, FinishMapBaseID);

            // A fight tip takes priority, and the town pass is skipped for this refresh.
            if (UIGuideTip.HasInstance && UIGuideTip.Instance.m_tempTargetWidget != null)
                return;

            guideInTown(townStep, level, FinishMapBaseID);
        }

        #region 按顺序刷指引
        private void guideInTown(GuideStep step, int level, int finishMapBaseId)
        {
            // Town handlers run only in the town scene. Elsewhere the target left by the fight
            // pass is not touched.
            if (!MonoSingleton<SceneMng>.Instance.isTownScene)
                return;

            for (int i = 0, count = m_guideFunList.Count; i < count; i++)
            {
                TownGuideFunInfo info = m_guideFunList[i];

                // Entries with negative step values are skipped entirely.
                if ((int)info.guideStep < 0)
                    continue;

                // The first main (non-side) entry above the current step is the pending step. Its
                // level gate is the step value divided by ten, so a step of 125 needs level 12 or
                // higher. If the gate fails or the handler returns false, the loop breaks, and no
                // later main or side entry is tried.
                if (!info.isSide && step < info.guideStep)
                {
                    if (level >= (int)info.guideStep / 10 && info.guideDele(info.guideStep))
                        return;

                    break;
                }

                // A side entry qualifies once the current step is at most one below it, and it
                // stays eligible after it has been passed. With a current step of 99, a side entry
                // at 100 is tried (99 + 1 >= 100) but one at 101 is not. A false result just
                // continues the scan.
                if (info.isSide && (int)step + 1 >= (int)info.guideStep)
                {
                    if (level >= (int)info.guideStep / 10 && info.guideDele(info.guideStep))
                        return;
                }
            }

            // Takes and clears whatever target the handlers left, so the next refresh starts from
            // null.
            UIWidget target = null;
            if (UIGuideTip.HasInstance)
            {
                target = UIGuideTip.Instance.m_tempTargetWidget;
                UIGuideTip.Instance.m_tempTargetWidget = null;
            }

            //特殊处理 关卡 弹窗关闭后 直接不领取完就返回关卡界面 
            if (target == null)
            {
                // With no tip placed, a last finished ID below 10110 leads back to the map with
                // close and navigation prompts. An ID from 10110 up to 10204 uses the quieter
                // variant. Both get eNone, so the challenge click advances no step.
                if (finishMapBaseId < 10110)
                    guideHard1Map(GuideStep.eNone);
                else if (finishMapBaseId < 10205)
                    guideHard1MapWithoutClose(GuideStep.eNone);
            }
        }

        //返回普通关卡
        private bool guideHard1Map(GuideStep step)
        {
            // The click callback advances progress only when a real step was passed, never for the
            // eNone used by the fallback in guideInTown.
            GuideStep finishStep = step;

            if (UITownMap.isSimpleShow())
            {
                SceneInfoTab lastMap = getLastUnLockMap(1);
                ItemMap[] items = UITownMap.Instance.m_imgSectionBg1.gameObject.GetComponentsInChildren<ItemMap>();

                // Branches are checked in priority order toward the last unlocked normal map:
                // challenge it if its info panel is open, close any other open panel, switch to
                // difficulty 1, page to its section, then point at its icon. Each refresh
                // re-evaluates this, so the tip moves as the player follows it.
                if (UITownMap.Instance.m_mapInfoPanel.gameObject.activeSelf && UITownMap.Instance.m_curViewMap.mapBase == lastMap)
                {
                    Action callBack = () =>
                    {
                        if (finishStep != GuideStep.eNone)
                            setGuideStep(finishStep);
                    };
                    UIGuideTip.simpleShow("点击挑战", UITownMap.Instance.m_mapInfoStartBtn.GetComponent<UISprite>(), callBack);
                }
                else if (UITownMap.Instance.m_mapInfoPanel.gameObject.activeSelf || UITownMap.Instance.m_sweepPanel.gameObject.activeSelf || UITownMap.Instance.m_panelChestView.gameObject.activeSelf)
                {
                    UIGuideTip.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false));
                }
                else if (UITownMap.Instance.m_curDifficulty != 1)
                {
                    UIGuideTip.simpleShow("切换普通模式", UITownMap.Instance.m_toggleDifficulty1.GetComponentInChildren<UISprite>());
                }
                else if (UITownMap.Instance.m_curSection > lastMap.section)
                {
                    UIGuideTip.simpleShow("返回上一章", UITownMap.Instance.m_btnPageUp.GetComponent<UISprite>());
                }
                else if (UITownMap.Instance.m_curSection < lastMap.section)
                {
                    UIGuideTip.simpleShow("进入下一章", UITownMap.Instance.m_btnPageDown.GetComponent<UISprite>());
                }
                else
                {
                    // If no ItemMap under m_imgSectionBg1 matches the map ID, no tip is shown, but
                    // the method still returns true.
                    for (int i = 0, count = items.Length; i < count; i++)
                    {
                        if (items[i].mapBase != null && items[i].mapBase.id == lastMap.id)
                        {
                            UIGuideTip.simpleShow("点击关卡", items[i].icon);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Outside the map screen, any full-screen UI must be closed first; after that the
                // tip points at the map entry on the town main UI.
                if (IBaseUIShareData.s_curFullScreenUI != null)
                {
                    UIGuideTip.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false));
                }
                else
                {
                    UIGuideTip.simpleShow("点击副本", UITownMain.Instance.m_imgMap);
                }
            }

            // Always returns true, so as a table handler it always ends the town pass.
            return true;
        }

        //返回普通关卡 没关闭
        private bool guideHard1MapWithoutClose(GuideStep step)
        {
            GuideStep finishStep = step;

            if (UITownMap.isSimpleShow())
            {
                SceneInfoTab lastMap = getLastUnLockMap(1);
                ItemMap[] items = UITownMap.Instance.m_imgSectionBg1.gameObject.GetComponentsInChildren<ItemMap>();

                // Uses the same decision order as guideHard1Map. Every case that would ask the
                // player to close, switch difficulty or change chapter hides the tip instead, so
                // only the challenge button, the map icon and the town map entry are pointed at.
                if (UITownMap.Instance.m_mapInfoPanel.gameObject.activeSelf && UITownMap.Instance.m_curViewMap.mapBase == lastMap)
                {
                    Action callBack = () =>
                    {
                        if (finishStep != GuideStep.eNone)
                            setGuideStep(finishStep);
                    };
                    UIGuideTip.simpleShow("点击挑战", UITownMap.Instance.m_mapInfoStartBtn.GetComponent<UISprite>(), callBack);
                }
                else if (UITownMap.Instance.m_mapInfoPanel.gameObject.activeSelf || UITownMap.Instance.m_sweepPanel.gameObject.activeSelf || UITownMap.Instance.m_panelChestView.gameObject.activeSelf)
                {
                    UIGuideTip.simpleHide();
                }
                else if (UITownMap.Instance.m_curDifficulty != 1)
                {
                    UIGuideTip.simpleHide();
                }
                else if (UITownMap.Instance.m_curSection > lastMap.section)
                {
                    UIGuideTip.simpleHide();
                }
                else if (UITownMap.Instance.m_curSection < lastMap.section)
                {
                    UIGuideTip.simpleHide();
                }
                else
                {
                    for (int i = 0, count = items.Length; i < count; i++)
                    {
                        if (items[i].mapBase != null && items[i].mapBase.id == lastMap.id)
                        {
                            UIGuideTip.simpleShow("点击关卡", items[i].icon);
                            break;
                        }
                    }
                }
            }
            else
            {
                if (IBaseUIShareData.s_curFullScreenUI != null)
                {
                    // A full-screen UI hides the tip here rather than asking the player to close
                    // it.
                    UIGuideTip.simpleHide();
                }
                else
                {
                    UIGuideTip.simpleShow("点击副本", UITownMain.Instance.m_imgMap);
                }
            }

            return true;
        }

        //集星奖励
        private bool guideMapStarRewardsStory(GuideStep step)
        {
            // Advances to this step at once without showing anything. Returning true still ends
            // the current pass, and the next refresh moves on from the new step.
            setGuideStep(step);
            return true;
        }
        private bool guideMapStarRewards(GuideStep step)
        {
            // Returning false when there is no map list or no collectable chest lets guideInTown
            // keep scanning, because this is a side entry.
            if (getMapList(1, 1) == null)
                return false;

            // A negative index means nothing can be collected. Otherwise the index selects the
            // button in m_btnMapChests.
            int chestIndex = hasMapChestCanGet(1, 1);

            if (chestIndex < 0)
                return false;

            if (UITownMap.isSimpleShow())
            {
                // Priority order: claim if the chest panel is open and its OK button is enabled,
                // otherwise close any open panel, switch to difficulty 1, page back while
                // m_curSection is above 1, and finally point at the chest. This handler never
                // calls setGuideStep, so the entry keeps being tried while a chest is collectable.
                if (UITownMap.Instance.m_panelChestView.gameObject.activeSelf && UITownMap.Instance.m_cv_btnOK.isEnabled)
                {
                    UIGuideTip.simpleShow("点击领取", UITownMap.Instance.m_cv_btnOK.GetComponent<UISprite>());
                }
                else if (UITownMap.Instance.m_mapInfoPanel.gameObject.activeSelf || UITownMap.Instance.m_sweepPanel.gameObject.activeSelf || UITownMap.Instance.m_panelChestView.gameObject.activeSelf)
                {
                    UIGuideTip.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false));
                }
                else if (UITownMap.Instance.m_curDifficulty != 1)
                {
                    UIGuideTip.simpleShow("切换普通模式", UITownMap.Instance.m_toggleDifficulty1.GetComponentInChildren<UISprite>());
                }
                else if (UITownMap.Instance.m_curSection > 1)
                {
                    UIGuideTip.simpleShow("返回上一章", UITownMap.Instance.m_btnPageUp.GetComponent<UISprite>());
                }
                else
                {
                    UIGuideTip.simpleShow("点击宝箱", UITownMap.Instance.m_btnMapChests[chestIndex].GetComponent<UISprite>());
                }
            }
            else
            {
                if (IBaseUIShareData.s_curFullScreenUI != null)
                {
                    UIGuideTip.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false));
                }
                else
                {
                    UIGuideTip.simpleShow("点击副本", UITownMain.Instance.m_imgMap);
                }
            }

            return true;
        }

        //精英关
        private bool guideHard2MapStory(GuideStep step)
        {
            GuideStep finishStep = step;

            // A full-screen UI is closed before the story shows. Returning true ends the pass
            // while the close tip is up.
            if (IBaseUIShareData.s_curFullScreenUI != null)
            {
                UIGuideTip.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false));
                return true;
            }

            // The step is stored only when the story finishes. While the story is shown,
            // updateGuide returns early, so the story is not reopened on each refresh.
            Action onFinish = () =>
            {
                setGuideStep(finishStep);
            };

            UIStory.simpleShow(1006, onFinish, 0);

            // The voice plays only on the first call, because playGuideVoice remembers played
            // names.
            MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_9", true);
            return true;
        }
        #endregion

        #endregion
        #endregion
    }
}
