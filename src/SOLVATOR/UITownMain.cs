/*
 * Drives the town's main HUD: it shows the role's money, premium currency, fatigue, power, level
 * and experience, and it shows or hides the lock and red-dot sprites for each feature entry.
 * LocalMng messages and periodic checks in Update call the private reset methods, and several of
 * them read sprite states set earlier in the same pass, so their order matters. Feature buttons
 * either open a panel at once or store an action, a target position and a radius that Update uses
 * to walk the controlled unit there before running the action. Joystick press, release and drag
 * hooks installed in show raycast scene objects to outline, pick or drag them.
 */
using GameNet.Protocol;
using System;
using UnityEngine;

namespace SOLVATOR
{
    // ------------------------------- UI城镇主界面
    [AddComponentMenu("GUISingletons/UITownMain")]
    public class UITownMain : IBaseUI<UITownMain>
    {
        /// <summary>
        /// Maximum ray length, in world units, used by onPress and onRelease when picking scene
        /// colliders.
        /// </summary>
        protected const float PickMaxDis = 100f;

        public UISprite m_photo;
        public UILabel m_labelLv;
        public UISlider m_barExp;
        public UILabel m_labelMoney;
        public UILabel m_labelVipMoney;
        public UILabel m_labelFatigue;
        public UILabel m_labelPower;
        public UIButton m_btnHome;
        public UIButton m_btnFirstCharge;
        /// <summary>
        /// Effect spawned under the first-charge button; resetRoleInfo spawns it only while this is
        /// unset or destroyed, so it is created at most once per live effect.
        /// </summary>
        protected Transform m_eftFirstCharge;
        /// <summary>
        /// Static, so setting it false hides the first-charge button for every instance on the next
        /// resetRoleInfo, whatever the role's charge total.
        /// </summary>
        public static bool ShowFirstCharge = true; // 控制是否显示首充按钮

        public UILabel m_labelOnlineGiftTip;
        public UISprite m_imgVipLevel;
        public UISprite m_imgSocial;
        public UISprite m_imgEquip;
        public UISprite m_imgSkill;
        public UISprite m_imgGem;
        public UISprite m_imgSprite;
        public UISprite m_imgDevil;
        public UISprite m_imgMission;
        public UISprite m_imgLottery;
        public UISprite m_imgTop;
        public UISprite m_imgMap;
        public UISprite m_imgPVP;
        public UISprite m_imgDcmb;
        public UISprite m_imgLandWar;
        public UISprite m_imgEmzc;
        public UISprite m_imgFlzd;
        public UISprite m_imgGuild;
        public UISprite m_imgMerge;
        public UISprite m_imgRecover;
        public UISprite m_imgEgg;
        public UISprite m_imgEquipStr;
        public UISprite m_imgTitle;
        public UISprite m_imgWing;
        public UISprite m_imgSignIn;
        public UISprite m_imgLhmy;
        public UISprite m_imgRandomShop;
        public UISprite m_imgActivity;
        public UISprite m_imgSkillLock;
        public UISprite m_imgGemLock;
        public UISprite m_imgSpriteLock;
        public UISprite m_imgDevilLock;
        public UISprite m_imgMissionLock;
        public UISprite m_imgLotteryLock;
        public UISprite m_imgTopLock;
        public UISprite m_imgPVPLock;
        public UISprite m_imgDcmbLock;
        public UISprite m_imgLandWarLock;
        public UISprite m_imgEmzcLock;
        public UISprite m_imgFlzdLock;
        public UISprite m_imgGuildLock;
        public UISprite m_imgMergeLock;
        public UISprite m_imgEggLock;
        public UISprite m_imgTitleLock;
        public UISprite m_imgWingLock;
        public UISprite m_imgSignInLock;
        public UISprite m_imgLhmyLock;
        public UISprite m_imgRandomShopLock;
        public UISprite m_imgMailFlag;
        public UISprite m_imgEquipFlag;
        public UISprite m_imgGemFlag;
        public UISprite m_imgSkillFlag;
        public UISprite m_imgSpriteFlag;
        public UISprite m_imgDevilFlag;
        public UISprite m_imgMissionFlag;
        public UISprite m_imgSignInFlag;
        public UISprite m_imgLotteryFlag;
        public UISprite m_imgActivityFlag;
        public UISprite m_imgLandWarFlag;
        public UISprite m_imgSecondMenusFlag;
        public UISprite m_imgEggFlag;
        public UISprite m_imgEquipStrFlag;
        public UISprite m_imgTitleFlag;
        public UISprite m_imgWingFlag;
        public UISprite m_imgMergeFlag;
        public UISprite m_secondMenusPanel;
        public UISprite m_secondMenusBtn;
        public UISprite m_secondMenusToggle;
        /// <summary>
        /// Duration in seconds of the second-menu panel slide; Update keeps writing the panel
        /// position for one extra second after it.
        /// </summary>
        protected float m_secondMenusSwitchSmoothTime = 0.3f;
        /// <summary>
        /// Negative values mean the slide has been requested but not started; Update then stamps
        /// the current real time here on its next frame.
        /// </summary>
        protected float m_secondMenusSwitchStartTime = -999f;
        /// <summary>
        /// Panel x captured when the slide is requested; Update eases from this value to the open
        /// or closed target.
        /// </summary>
        protected float m_secondMenusSwitchTempX;
        /// <summary>
        /// Closed slides the panel to x 190, open slides it to x -170 (see Update).
        /// </summary>
        public bool m_secondMenusOpen;
        /// <summary>
        /// Collider hit by the last press; it holds the outline until the next press or release
        /// clears it, and onDrag passes it along even when null.
        /// </summary>
        protected Collider m_curPickCollider;
        /// <summary>
        /// Pending walk-then-open action; Update clears it on arrival, on a joystick drag, or when
        /// it runs it.
        /// </summary>
        protected System.Action m_npcPathFindAction;
        protected Vector3 m_npcPathFindPos = Vector3.zero;
        /// <summary>
        /// Arrival distance for the pending action; every open method shown sets 4, while
        /// setCustomNpcPathFindAction keeps whatever position and radius were set last.
        /// </summary>
        protected float m_npcPathFindRadius = 2f;

        protected override void Awake()
        {
            base.Awake();

            // Labels start empty so the first resetRoleInfo reads no prior figures from whatever
            // text the prefab held.
            m_labelMoney.text = string.Empty;
            m_labelVipMoney.text = string.Empty;
            m_labelFatigue.text = string.Empty;
            m_labelPower.text = string.Empty;

            IBaseUIShareData.regeditSceneReleaseUI(this);

            // From here on every LocalMng message reaches onSendLocalMsg; OnDestroy must remove
            // this same delegate or the manager keeps calling a destroyed UI.
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Checks HasInstance first so teardown does not go through Instance when the manager
            // is already gone.
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void show(object param1, object param2, object param3)
        {
            base.show(param1, param2, param3);

            // Showing this HUD also shows the global UI and the joystick, then points the
            // joystick's extra press, release and drag hooks at this class, replacing any hooks
            // set before.
            IBaseUI<UIGlobal>.simpleShow(0, 0, 0);
            IBaseUI<UIJoystick>.simpleShow(0, 0, 0);
            IBaseUI<UIJoystick>.Instance.m_extraPressEvent = onPress;
            IBaseUI<UIJoystick>.Instance.m_extraReleaseEvent = onRelease;
            IBaseUI<UIJoystick>.Instance.m_extraDragEvent = onDrag;
            MonoSingleton<ChatMng>.Instance.checkConnect();
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // Order matters little here, but resetRoleInfo must run before anything else that
            // reads the lock sprites it sets.
            resetRoleInfo();
            resetMailTip();
            resetUIShowChange();
        }

        /// <summary>
        /// Refreshes every figure and sprite tied to the role; the final calls read lock and flag
        /// states set above them, so new steps must keep locks before flags and flags before
        /// resetSecondMenusFlag.
        /// </summary>
        private void resetRoleInfo()
        {
            RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.m_roleInfo;

            // Old values are parsed from the labels before they are overwritten, so the change
            // pulse below compares what the player saw with what is now shown.
            int preMoney = m_labelMoney.text.ParseInt();
            int preVipMoney = m_labelVipMoney.text.ParseInt();
            // Fatigue reads as "current/full", so only the part before the slash is compared; for
            // "35/120" the value is 35.
            int preFatigue = m_labelFatigue.text.Split('/')[0].ParseInt();
            int prePower = m_labelPower.text.ParseInt();

            m_labelMoney.text = roleInfo.money + string.Empty;
            m_labelVipMoney.text = roleInfo.vipMoney + string.Empty;
            resetFatigueText();
            m_photo.spriteName = roleInfo.photo;
            m_labelLv.text = string.Format("Lv.{0}", roleInfo.level);
            // Fills the bar with exp divided by the level's required exp, through safeDivide, so a
            // zero requirement does not go through a plain division.
            m_barExp.value = ConfigUtility.safeDivide(roleInfo.exp.Value, MonoSingleton<LocalMng>.Instance.getLevelExp(roleInfo.level));
            m_labelPower.text = roleInfo.power + string.Empty;

            int curMoney = m_labelMoney.text.ParseInt();
            int curVipMoney = m_labelVipMoney.text.ParseInt();
            int curFatigue = m_labelFatigue.text.Split('/')[0].ParseInt();
            int curPower = m_labelPower.text.ParseInt();

            // A label pulses from 1.5x back to 1x over 0.3 s only when its old value was non-zero
            // and differs; a zero old value never pulses.
            if (preMoney != 0 && preMoney != curMoney)
            {
                m_labelMoney.cachedTransform.localScale = new Vector3(1.5f, 1.5f, 1f);
                iTween.ScaleTo(m_labelMoney.gameObject, iTween.Hash("islocal", true, "scale", new Vector3(1f, 1f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeInBounce));
            }

            if (preVipMoney != 0 && preVipMoney != curVipMoney)
            {
                m_labelVipMoney.cachedTransform.localScale = new Vector3(1.5f, 1.5f, 1f);
                iTween.ScaleTo(m_labelVipMoney.gameObject, iTween.Hash("islocal", true, "scale", new Vector3(1f, 1f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeInBounce));
            }

            if (preFatigue != 0 && preFatigue != curFatigue)
            {
                m_labelFatigue.cachedTransform.localScale = new Vector3(1.5f, 1.5f, 1f);
                iTween.ScaleTo(m_labelFatigue.gameObject, iTween.Hash("islocal", true, "scale", new Vector3(1f, 1f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeInBounce));
            }

            if (prePower != 0 && prePower != curPower)
            {
                m_labelPower.cachedTransform.localScale = new Vector3(1.5f, 1.5f, 1f);
                iTween.ScaleTo(m_labelPower.gameObject, iTween.Hash("islocal", true, "scale", new Vector3(1f, 1f, 1f), "time", 0.3f, "easetype", iTween.EaseType.easeInBounce));

                // Converts the power label's world position to a screen point, then subtracts half
                // the UI size so the point is measured from the screen center before the (-40,
                // -10) offset is added.
                Vector2 topPos = ConfigUtility.GetScreenPosition(m_labelPower.cachedTransform.position, UICamera.currentCamera, true);
                topPos.x -= ConfigUtility.uiWidth * 0.5f;
                topPos.y -= ConfigUtility.uiHeight * 0.5f;
                // Example: power 1000 to 1250 gives +250 and an up tip; 1000 to 900 gives -100,
                // and the format writes the minus sign itself, so the down text carries no extra
                // sign.
                int diffPower = curPower - prePower;

                if (diffPower > 0)
                {
                    IBaseUI<UIFloatMng>.Instance.genPowerUpTip(string.Format("战力 +{0}", diffPower),
                                                               topPos + new Vector2(-40f, -10f));
                }
                else
                {
                    IBaseUI<UIFloatMng>.Instance.genPowerDownTip(string.Format("战力 {0}", diffPower),
                                                                 topPos + new Vector2(-40f, -10f));
                }
            }

            // The VIP badge sprite name is the VIP level plus 100, so level 3 uses sprite "103".
            m_imgVipLevel.spriteName = (roleInfo.vip + 100).ToString();
            // The button shows only while ShowFirstCharge is true and the role's total charge is
            // exactly zero.
            m_btnFirstCharge.gameObject.SetActive(ShowFirstCharge && roleInfo.totalChargeRmb == 0);

            // Unity's bool test on the Transform is false for both null and destroyed effects, so
            // a destroyed effect is spawned again.
            if (m_btnFirstCharge.gameObject.activeSelf && !m_eftFirstCharge)
            {
                m_eftFirstCharge = MonoSingleton<EffectMng>.Instance.genEffect("eft_ui_shouchong",
                                                                               Vector3.zero,
                                                                               Quaternion.identity,
                                                                               m_btnFirstCharge.transform);
            }

            // Each lock sprite stays visible while guideStep is below that feature's threshold;
            // the thresholds are set one by one and do not follow the order of the lines.
            m_imgSkillLock.gameObject.SetActive(roleInfo.guideStep < 40);
            m_imgLotteryLock.gameObject.SetActive(roleInfo.guideStep < 60);
            m_imgMissionLock.gameObject.SetActive(roleInfo.guideStep < 100);
            m_imgPVPLock.gameObject.SetActive(roleInfo.guideStep < 150);

            m_imgTopLock.gameObject.SetActive(roleInfo.guideStep < 120);

            m_imgGemLock.gameObject.SetActive(roleInfo.guideStep < 300);
            m_imgDcmbLock.gameObject.SetActive(roleInfo.guideStep < 310);
            m_imgLandWarLock.gameObject.SetActive(roleInfo.guideStep < 290);
            m_imgEmzcLock.gameObject.SetActive(roleInfo.guideStep < 110);
            m_imgSpriteLock.gameObject.SetActive(roleInfo.guideStep < 160);
            m_imgDevilLock.gameObject.SetActive(roleInfo.guideStep < 143);

            m_imgGuildLock.gameObject.SetActive(roleInfo.guideStep < 220);
            m_imgFlzdLock.gameObject.SetActive(roleInfo.guideStep < 170);
            // With this threshold the merge lock shows only when guideStep is below -99997.
            m_imgMergeLock.gameObject.SetActive(roleInfo.guideStep < -99997);
            m_imgEggLock.gameObject.SetActive(roleInfo.guideStep < 190);
            m_imgTitleLock.gameObject.SetActive(roleInfo.guideStep < 210);
            m_imgWingLock.gameObject.SetActive(roleInfo.guideStep < 270);
            m_imgSignInLock.gameObject.SetActive(roleInfo.guideStep < 90);
            m_imgLhmyLock.gameObject.SetActive(roleInfo.guideStep < 260);
            m_imgRandomShopLock.gameObject.SetActive(roleInfo.guideStep < 180);

            // resetRoleInfoFlag and the three flags after it read the lock sprites just set, so
            // they must stay below the lock block.
            resetRoleInfoFlag();
            // A skill red dot needs the skill lock hidden and a vocation index of 0 or more from
            // hasCanUpgradeSkillVocation.
            m_imgSkillFlag.gameObject.SetActive(!m_imgSkillLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasCanUpgradeSkillVocation(true) >= 0);
            m_imgSignInFlag.gameObject.SetActive(!m_imgSignInLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasUnGotSignInReward());
            // resetLotteryFlag on the next lines sets this same sprite again with the same test.
            m_imgLotteryFlag.gameObject.SetActive(!m_imgLotteryLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasFreeTownLottery());
            resetActivityFlag();
            resetLotteryFlag();
            resetMissionFlag();
            resetLandWarFlag();
            // Must follow the land-war, sprite, title, wing and merge flag updates, since it ORs
            // their current states.
            resetSecondMenusFlag();
            // Mirrors the lock sprites just set onto scene lock objects.
            resetSceneNpcUnlockFlags();
            // Passes the updated role info to the current scripted entry's updatePlayerUnits.
            MonoSingleton<CSLightMng>.Instance.callCurEntryMemberFun("updatePlayerUnits",
                                                                     MonoSingleton<LocalMng>.Instance.m_roleInfo);
        }

        private void resetMailTip()
        {
            MailList mailList = MonoSingleton<LocalMng>.Instance.getMailList();
            // A null mail list hides the flag; otherwise it shows when at least one mail has an
            // attachment.
            m_imgMailFlag.gameObject.SetActive(mailList != null ? mailList.AttachmentMailCount > 0 : false);
        }

        private void resetUIShowChange()
        {
        }

        private void resetFatigueText()
        {
            // Full fatigue comes from a scripted static function and is cast straight to int, so
            // that function must return a boxed int or the cast throws.
            int fullFatigue = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFullFatigue");
            // Shows the role's fatigueSimulation over full fatigue; resetRoleInfo parses the part
            // before the slash back out.
            m_labelFatigue.text = string.Format("{0}/{1}", MonoSingleton<LocalMng>.Instance.m_roleInfo.fatigueSimulation, fullFatigue);
        }

        /// <summary>
        /// Sets red dots for role-related features; most are gated on their own lock sprite, so
        /// call it only after resetRoleInfo has set the locks.
        /// </summary>
        private void resetRoleInfoFlag()
        {
            // Ⅰ 人物角色相关
            m_imgEquipFlag.gameObject.SetActive(MonoSingleton<LocalMng>.Instance.hasRecommendEquipVocation() >= 0);
            // Equip and equip-strengthen flags, above and below, have no lock gate and show
            // whenever a vocation index of 0 or more comes back.
            m_imgGemFlag.gameObject.SetActive(!m_imgGemLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasCanUpgradeGemVocation(true) >= 0);
            m_imgSpriteFlag.gameObject.SetActive(!m_imgSpriteLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasCanSpriteImprove(true));
            m_imgDevilFlag.gameObject.SetActive(!m_imgDevilLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasCanDevilImprove(true));

            // Ⅱ 培养相关
            m_imgEggFlag.gameObject.SetActive(!m_imgEggLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasCanEggImprove(true));
            m_imgEquipStrFlag.gameObject.SetActive(MonoSingleton<LocalMng>.Instance.hasCanUpgradeEquipVocation(true) >= 0);
            m_imgTitleFlag.gameObject.SetActive(!m_imgTitleLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasBetterTitle());
            m_imgWingFlag.gameObject.SetActive(!m_imgWingLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasBetterWing());

            // Ⅲ 其他
            m_imgMergeFlag.gameObject.SetActive(!m_imgMergeLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasMergeEnable());
        }

        /// <summary>
        /// Shows the mission red dot when missions are unlocked and a daily mission is complete.
        /// </summary>
        private void resetMissionFlag()
        {
            m_imgMissionFlag.gameObject.SetActive(!m_imgMissionLock.gameObject.activeSelf &&
                                                  MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eEveryDay));
        }

        private void resetActivityFlag()
        {
            // The activity dot lights if any listed gift or event mission type has a completed
            // mission; the OR stops asking LocalMng once one is found.
            bool tmpOk = MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eStartDayGift);
            tmpOk = tmpOk || MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eLevelGift);
            tmpOk = tmpOk || MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eOnlineGift);
            tmpOk = tmpOk || MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eSingleChargeGift);
            tmpOk = tmpOk || MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eGrowFundGift);
            tmpOk = tmpOk || MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eTotalChargeGift);
            tmpOk = tmpOk || MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eTotalCostGift);
            tmpOk = tmpOk || MonoSingleton<LocalMng>.Instance.hasCompleteMission(MissionType.eDevilLottery);
            m_imgActivityFlag.gameObject.SetActive(tmpOk);

            // Element 1 of the online-gift array is read as the seconds left; zero or less clears
            // the countdown label.
            int remainSecond = MonoSingleton<LocalMng>.Instance.getMissionOnlineGiftRemainComplete()[1];

            if (remainSecond > 0)
            {
                // Example: 3725 seconds gives 1 hour, 2 minutes, 5 seconds, shown as "01:02:05";
                // hours above 99 simply print more digits.
                int hour = remainSecond / 3600;
                int min = (remainSecond % 3600) / 60;
                int sec = remainSecond % 60;

                m_labelOnlineGiftTip.text = string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
            }
            else
            {
                m_labelOnlineGiftTip.text = string.Empty;
            }
        }

        private void resetLotteryFlag()
        {
            m_imgLotteryFlag.gameObject.SetActive(!m_imgLotteryLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasFreeTownLottery());
        }

        private void resetLandWarFlag()
        {
            m_imgLandWarFlag.gameObject.SetActive(!m_imgLandWarLock.gameObject.activeSelf && MonoSingleton<LocalMng>.Instance.hasSelfLandBoxOpen());
        }

        /// <summary>
        /// Shows the collapsed-menu red dot only while the menu is closed and any of its five child
        /// flags is on, then restarts the slide from the panel's current x.
        /// </summary>
        private void resetSecondMenusFlag()
        {
            // 2级菜单要做隐藏
            if (!m_secondMenusOpen &&
                (m_imgLandWarFlag.gameObject.activeSelf ||
                 m_imgSpriteFlag.gameObject.activeSelf ||
                 m_imgTitleFlag.gameObject.activeSelf ||
                 m_imgWingFlag.gameObject.activeSelf ||
                 m_imgMergeFlag.gameObject.activeSelf))
            {
                m_imgSecondMenusFlag.gameObject.SetActive(true);
            }
            else
            {
                m_imgSecondMenusFlag.gameObject.SetActive(false);
            }

            // The toggle arrow is mirrored horizontally while the menu is open.
            m_secondMenusToggle.flip = !m_secondMenusOpen ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
            // Resetting to the negative start value makes Update begin a new slide on its next
            // frame, so every call here replays the slide toward the current open or closed
            // target.
            m_secondMenusSwitchStartTime = -999f;
            m_secondMenusSwitchTempX = m_secondMenusPanel.cachedTransform.localPosition.x;
        }

        /// <summary>
        /// Syncs scene lock objects with the HUD lock sprites; scene objects named here are
        /// switched through safeSetActive by path.
        /// </summary>
        private void resetSceneNpcUnlockFlags()
        {
            SceneMng.safeSetActive("__Lock__/Emzc", m_imgEmzcLock.gameObject.activeSelf);
            SceneMng.safeSetActive("__Lock__/PVP", m_imgPVPLock.gameObject.activeSelf);
            SceneMng.safeSetActive("__Lock__/Dcmb", m_imgDcmbLock.gameObject.activeSelf);
            SceneMng.safeSetActive("__Lock__/RandomShop", m_imgRandomShopLock.gameObject.activeSelf);
            // The Recover scene lock is always hidden, matching onOpenRecoverPanel, which has no
            // lock check.
            SceneMng.safeSetActive("__Lock__/Recover", false);
            SceneMng.safeSetActive("__Lock__/LandWar", m_imgLandWarLock.gameObject.activeSelf);
            SceneMng.safeSetActive("__Lock__/Merge", m_imgMergeLock.gameObject.activeSelf);
            SceneMng.safeSetActive("__Lock__/Flzd", m_imgFlzdLock.gameObject.activeSelf);
            SceneMng.safeSetActive("__Lock__/Lhmy", m_imgLhmyLock.gameObject.activeSelf);
        }

        /// <summary>
        /// Routes LocalMng messages to the matching partial refresh; messages arriving while the
        /// HUD is hidden are dropped, not queued.
        /// </summary>
        private void onSendLocalMsg(CMessage msg)
        {
            if (!isShow())
            {
                return;
            }

            switch (msg.m_protoBody.cmd)
            {
                case CmdEnum.lRoleInfoUpdate:
                    resetRoleInfo();
                    break;

                // Bag changes refresh only the role-related red dots; resetSecondMenusFlag is not
                // called, so the collapsed-menu dot is not refreshed here.
                case CmdEnum.lBagItemUpdate:
                    resetRoleInfoFlag();
                    break;

                case CmdEnum.lMailUpdate:
                    resetMailTip();
                    break;

                case CmdEnum.lUIShowChange:
                    resetUIShowChange();
                    break;

                case CmdEnum.lMissionUpdate:
                    resetMissionFlag();
                    resetActivityFlag();
                    break;

                case CmdEnum.lStoreUpdate:
                    resetActivityFlag();
                    break;

                // Land changes refresh the land-war flag and then the second-menu dot that depends
                // on it.
                case CmdEnum.lLandUpdate:
                    resetLandWarFlag();
                    resetSecondMenusFlag();
                    break;
            }
        }

        /// <summary>
        /// Runs periodic flag refreshes, the second-menu slide and the walk-to-NPC step each frame.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            // The fatigue label, lottery, mission and land-war flags refresh only on frames where
            // ConfigUtility.flag300 is set; the activity flag and countdown use flag010.
            if (ConfigUtility.flag300)
            {
                resetFatigueText();
                resetLotteryFlag();
                resetMissionFlag();
                resetLandWarFlag();
            }

            if (ConfigUtility.flag010)
            {
                resetActivityFlag();
            }

            // Picks up the negative start value set by resetSecondMenusFlag and starts the slide
            // at the current real time.
            if (m_secondMenusSwitchStartTime < 0)
            {
                m_secondMenusSwitchStartTime = Time.realtimeSinceStartup;
            }

            // realtimeSinceStartup keeps the slide running when Time.timeScale is zero.
            float deltaTime = Time.realtimeSinceStartup - m_secondMenusSwitchStartTime;

            // Writes the panel position for smoothTime plus one second after the start, then stops
            // touching it until the next reset.
            if (deltaTime <= m_secondMenusSwitchSmoothTime + 1f)
            {
                // Example: with 0.3 s smooth time, 0.15 s in gives fd 0.5, about halfway between
                // the captured x and the target; after 0.3 s fd stays 1.
                float fd = Mathf.Min(1f, deltaTime / m_secondMenusSwitchSmoothTime);
                // Target x is 190 when closed and -170 when open; y and z are forced to zero.
                float preX = !m_secondMenusOpen ? 190f : -170f;
                m_secondMenusPanel.cachedTransform.localPosition =
                    new Vector3(Mathf.SmoothStep(m_secondMenusSwitchTempX, preX, fd), 0f, 0f);
            }

            // 尝试点击NPC寻路
            if (m_npcPathFindAction != null)
            {
                // Without a controlled unit the pending action stays stored and is tried again
                // each frame.
                Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;

                if (ctrlUnit != null)
                {
                    // Steering with the joystick drops the pending action, so manual movement
                    // cancels the walk.
                    if (IBaseUI<UIJoystick>.isSimpleShow() && IBaseUI<UIJoystick>.Instance.IsDraging)
                    {
                        m_npcPathFindAction = null;
                    }
                    else
                    {
                        // Distance is taken from the unit's local position to the stored target,
                        // so both must share one space.
                        float tmpDis = Vector3.Distance(m_npcPathFindPos, ctrlUnit.m_cachedTransform.localPosition);

                        if (tmpDis <= m_npcPathFindRadius)
                        {
                            ctrlUnit.stopMove();

                            // The field is cleared before the action runs, so an action that
                            // stores a new one through setCustomNpcPathFindAction keeps it.
                            System.Action tmpAction = m_npcPathFindAction;
                            m_npcPathFindAction = null;

                            tmpAction();
                        }
                        else
                        {
                            // Runs only while navigation is idle, in effect once when the walk
                            // starts: it shows a pathfinding tip for targets farther than 10 units
                            // and hides any full-screen UI.
                            if (!ctrlUnit.IsNavMoving)
                            {
                                if (tmpDis > 10f)
                                {
                                    IBaseUI<UIFloatMng>.Instance.genTopTip("[00ff00]寻路中...");
                                }

                                // The Equals(null) test also catches a destroyed Unity object
                                // still held in the shared field.
                                if (IBaseUIShareData.s_curFullScreenUI != null &&
                                    !IBaseUIShareData.s_curFullScreenUI.Equals(null))
                                {
                                    IBaseUIShareData.s_curFullScreenUI.hide();
                                }
                            }

                            // moveTo is issued again every frame until the unit is within the
                            // arrival radius.
                            ctrlUnit.moveTo(m_npcPathFindPos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when LocalMng reports enough of the resource; otherwise it returns
        /// false after opening the quick-obtain panel, a buy prompt, or nothing for an unhandled
        /// flag.
        /// </summary>
        public bool checkCommonFlagDataCostEnough(CommonFlagData data)
        {
            if (MonoSingleton<LocalMng>.Instance.checkCommonFlagDataCount(data))
            {
                return true;
            }

            // Items with a non-empty quickObtain entry go to the quick-obtain panel instead of the
            // buy prompt.
            ItemInfoTab tmpInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(data.ID);

            if (tmpInfo != null && !string.IsNullOrEmpty(tmpInfo.quickObtain))
            {
                IBaseUI<UIQuickObtain>.simpleShow(data.ID, null, null);
                return false;
            }

            // The message box options are shared, so they are reset before each prompt.
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = string.Format("{0}{1}[-]不足，是否前往购买？", data.ColorCode, data.Name);
            UIMsgbox.option.contentLineWidth = 600;
            // The callback methods below are wired only by these name strings on this GameObject,
            // so renaming one of them breaks its prompt.
            UIMsgbox.option.callbackObj = gameObject;

            if (data.Flag == CommonFlag.eCoin)
            {
                UIMsgbox.option.callbackFun = "callbackCheckMoneyCostEnough";
            }
            else if (data.Flag == CommonFlag.eIngot)
            {
                UIMsgbox.option.callbackFun = "callbackCheckVipMoneyCostEnough";
            }
            else if (data.Flag == CommonFlag.eFatigue)
            {
                UIMsgbox.option.callbackFun = "callbackCheckFatigueCostEnough";
            }
            else if (data.Flag == CommonFlag.eItem)
            {
                UIMsgbox.option.callbackFun = "callbackCheckItemCostEnough";
            }
            else
            {
                // Flags other than coin, ingot, fatigue and item return false with no prompt
                // shown.
                return false;
            }

            IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
            // Sets this HUD as the message box's parent UI.
            IBaseUI<UIMsgbox>.Instance.setParentUI(this);
            return false;
        }

        private void callbackCheckVipMoneyCostEnough(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                IBaseUI<UITownStore>.simpleShow(StoreType.eCharge, 0, 0);
            }
        }

        private void callbackCheckMoneyCostEnough(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                IBaseUI<UIBuyCoin>.simpleShow(0, 0, 0);
            }
        }

        private void callbackCheckFatigueCostEnough(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                IBaseUI<UIBuyFatigue>.simpleShow(UIBuyFatigue.Tab.eBuy, 0, 0);
            }
        }

        /// <summary>
        /// Agreeing to get more of a missing item opens the lottery panel, which still refuses with
        /// a tip while its lock sprite is visible.
        /// </summary>
        private void callbackCheckItemCostEnough(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                onOpenLotteryPanel();
            }
        }

        public void onOpenHomePanel()
        {
            IBaseUI<UITownSystem>.simpleShow(0, 0, true);
        }

        public void onOpenBuyCoinPanel()
        {
            IBaseUI<UIBuyCoin>.simpleShow(0, 0, 0);
        }

        public void onOpenBuyFatiguePanel()
        {
            IBaseUI<UIBuyFatigue>.simpleShow(UIBuyFatigue.Tab.eBuy, 0, 0);
        }

        public void onOpenBuyFatiguePanelShow()
        {
            IBaseUI<UIBuyFatigue>.simpleShow(UIBuyFatigue.Tab.eShow, 0, 0);
        }

        public void onOpenMailPanel()
        {
            IBaseUI<UITownMail>.simpleShow(0, 0, true);
        }

        public void onOpenSocialPanel()
        {
            IBaseUI<UITownSocial>.simpleShow(0, 0, true);
        }

        public void onOpenPlayerPanel()
        {
            IBaseUI<UITownSystem>.simpleShow(0, 0, true);
        }

        public void onOpenVipPanel()
        {
            IBaseUI<UITownVIP>.simpleShow(-1, 0, 0);
        }

        /// <summary>
        /// Locked features show a red tip with a literal level number instead of opening; that
        /// number is separate from the guideStep threshold in resetRoleInfo, so changing one leaves
        /// the other as it is.
        /// </summary>
        public void onOpenTopPanel()
        {
            if (m_imgTopLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 12));
                return;
            }

            IBaseUI<UITownTop>.simpleShow(TopType.ePower, 1, 0);
        }

        public void onOpenBagPanel()
        {
            IBaseUI<UITownPlayer>.simpleShow(null, UITownPlayer.Tab.eEquip, MonoSingleton<LocalMng>.Instance.hasRecommendEquipVocation());
        }

        /// <summary>
        /// Picks the first vocation with an upgradable equip and its part; with an index below 0
        /// the panel gets that index and Weapon.
        /// </summary>
        public void onOpenEquipStrPanel()
        {
            int vocationIndex = MonoSingleton<LocalMng>.Instance.hasCanUpgradeEquipVocation(true);
            EquipPart part = EquipPart.Weapon;

            if (vocationIndex >= 0)
            {
                part = MonoSingleton<LocalMng>.Instance.hasCanUpgradeEquip(MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[vocationIndex], true);
            }

            IBaseUI<UITownEquipStr>.simpleShow(vocationIndex, part, null);
        }

        public void onOpenPlayerGemPanel()
        {
            if (m_imgGemLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 30));
                return;
            }

            IBaseUI<UITownPlayer>.simpleShow(null, UITownPlayer.Tab.eGem, MonoSingleton<LocalMng>.Instance.hasCanUpgradeGemVocation(true));
        }

        public void onOpenEggPanel()
        {
            if (m_imgEggLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 19));
                return;
            }

            IBaseUI<UITownEgg>.simpleShow(true, null, null);
        }

        public void onOpenSkillPanel()
        {
            if (m_imgSkillLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 4));
                return;
            }

            // Same pattern as the equip panel: a negative vocation index keeps SP1 as the skill to
            // focus.
            int vocationIndex = MonoSingleton<LocalMng>.Instance.hasCanUpgradeSkillVocation(true);
            SkillIndex index = SkillIndex.SP1;

            if (vocationIndex >= 0)
            {
                index = MonoSingleton<LocalMng>.Instance.hasCanUpgradeSkill(MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[vocationIndex], true);
            }

            IBaseUI<UITownSkill>.simpleShow(vocationIndex, index, 0);
        }

        public void onOpenSpritePanel()
        {
            if (m_imgSpriteLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 16));
                return;
            }

            IBaseUI<UITownSprite>.simpleShow(null, UITownSprite.Tab.eMySprite, true);
        }

        public void onOpenDevilPanel()
        {
            if (m_imgDevilLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 14));
                return;
            }

            IBaseUI<UITownDevil>.simpleShow(0, UITownDevil.Tab.eAttr, true);
        }

        public void onOpenMissionPanel()
        {
            if (m_imgMissionLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 10));
                return;
            }

            IBaseUI<UITownMission>.simpleShow(0, 0, 0);
        }

        public void onOpenStorePanel()
        {
            IBaseUI<UITownStore>.simpleShow(StoreType.eNormal, 0, 0);
        }

        public void onOpenChargePanel()
        {
            IBaseUI<UITownStore>.simpleShow(StoreType.eCharge, 0, 0);
        }

        public void onOpenLotteryPanel()
        {
            if (m_imgLotteryLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 6));
                return;
            }

            IBaseUI<UITownLottery>.simpleShow(0, 0, 0);
        }

        public void onOpenChargeFirstPanel()
        {
            IBaseUI<UITownFirstCharge>.simpleShow(0, 0, 0);
        }

        public void onOpenSignInPanel()
        {
            if (m_imgSignInLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 9));
                return;
            }

            IBaseUI<UITownSignIn>.simpleShow(0, 0, true);
        }

        public void onOpenActivityPanel()
        {
            IBaseUI<UITownActivity>.simpleShow(null, true, true);
        }

        /// <summary>
        /// The optional parameters are passed straight to the guild panel, so callers can open it
        /// on a chosen page.
        /// </summary>
        public void onOpenGuildPanel(int param1 = 0, int param2 = 0, bool param3 = true)
        {
            if (m_imgGuildLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 22));
                return;
            }

            IBaseUI<UITownGuild>.simpleShow(param1, param2, param3);
        }

        public void onOpenTitlePanel()
        {
            if (m_imgTitleLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 21));
                return;
            }

            IBaseUI<UITownTitle>.simpleShow(UITownTitle.Tab.none, null, null);
        }

        public void onOpenWingPanel()
        {
            if (m_imgWingLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 27));
                return;
            }

            IBaseUI<UITownWing>.simpleShow(0, null, null);
        }

        /// <summary>
        /// Flipping the state and refreshing restarts the slide toward the new target and hides the
        /// collapsed-menu dot while open.
        /// </summary>
        public void onClickSecondMenusToggle()
        {
            m_secondMenusOpen = !m_secondMenusOpen;
            resetSecondMenusFlag();
        }

        public void onOpenPVPPanel()
        {
            if (m_imgPVPLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 15));
                return;
            }

            // NPC features do not open at once: the action, NPC position and a 4-unit radius are
            // stored, and Update walks the unit there and runs the action on arrival.
            m_npcPathFindAction = () =>
            {
                IBaseUI<UITownPVP>.simpleShow(0, 0, 0);
                MonoSingleton<AudioMng>.Instance.playUniqueSE("se_pvp_v1");
            };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/PVP");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenDcmbPanel()
        {
            if (m_imgDcmbLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 31));
                return;
            }

            m_npcPathFindAction = () => { IBaseUI<UITownDcmb>.simpleShow(-1, 0, 0); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Dcmb");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenEmzcPanel()
        {
            if (m_imgEmzcLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 11));
                return;
            }

            m_npcPathFindAction = () => { IBaseUI<UITownEmzc>.simpleShow(UITownEmzc.Tab.eLogo, -1, true); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Emzc");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenLandWarPanel()
        {
            if (m_imgLandWarLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 29));
                return;
            }

            m_npcPathFindAction = () =>
            {
                IBaseUI<UITownLandWar>.simpleShow(UITownLandWar.Tab.eSelfLand, 0, 0);
                MonoSingleton<AudioMng>.Instance.playUniqueSE("se_ld_v1");
            };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/LandWar");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenFlzdPanel()
        {
            if (m_imgFlzdLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 17));
                return;
            }

            m_npcPathFindAction = () => { IBaseUI<UITownFlzd>.simpleShow(-1, 0, true); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Flzd");
            m_npcPathFindRadius = 4f;
        }

        /// <summary>
        /// No lock check here; the recover lock is always hidden in resetSceneNpcUnlockFlags.
        /// </summary>
        public void onOpenRecoverPanel()
        {
            m_npcPathFindAction = () =>
            {
                IBaseUI<UITownRecover>.simpleShow(0, true, true);

                if (!MonoSingleton<SceneMng>.Instance.isNight)
                {
                    MonoSingleton<AudioMng>.Instance.playUniqueSE("se_jiugui_1");
                }
            };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Recover");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenMergePanel()
        {
            if (m_imgMergeLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", -9999));
                return;
            }

            m_npcPathFindAction = () =>
            {
                IBaseUI<UITownMerge>.simpleShow(0, UITownMerge.Tab.eMerge, true);
                if (!MonoSingleton<SceneMng>.Instance.isNight)
                {
                    MonoSingleton<AudioMng>.Instance.playUniqueSE("se_tiejiang_1", 2);
                }
            };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Merge");
            m_npcPathFindRadius = 4f;
        }

        /// <summary>
        /// This and onOpenMap2Panel walk to the same map NPC and differ only in the first argument
        /// passed to the map panel.
        /// </summary>
        public void onOpenMapPanel()
        {
            m_npcPathFindAction = () => { IBaseUI<UITownMap>.simpleShow(0, 0, 0); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Map");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenMap2Panel()
        {
            m_npcPathFindAction = () => { IBaseUI<UITownMap>.simpleShow(2, 0, 0); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Map");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenLhmyPanel()
        {
            if (m_imgLhmyLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 26));
                return;
            }

            m_npcPathFindAction = () => { IBaseUI<UITownLhmy>.simpleShow(null, 0, 0); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Lhmy");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenRandomShopPanel()
        {
            if (m_imgRandomShopLock.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("[ff0000]{0}级并完成前置引导后开放", 18));
                return;
            }

            m_npcPathFindAction = () => { IBaseUI<UITownRandomShop>.simpleShow(null, null, true); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/RandomShop");
            m_npcPathFindRadius = 4f;
        }

        public void onOpenAnnouncementPanel()
        {
            m_npcPathFindAction = () => { IBaseUI<UIAnnouncement>.simpleShow(null, 0, 0); };
            m_npcPathFindPos = SceneMng.safeGetPos("__NPC__/Announcement");
            m_npcPathFindRadius = 4f;
        }

        /// <summary>
        /// Joystick press hook: clears the old outline, then raycasts from the touch point up to
        /// PickMaxDis and outlines the hit collider.
        /// </summary>
        public void onPress()
        {
            if (MonoSingleton<SceneCamera>.Instance.ValidCamera == null)
            {
                return;
            }

            if (MonoSingleton<SceneCamera>.Instance.CtrlUnit == null)
            {
                return;
            }

            // Only colliders on the controlled unit's layer can be picked.
            int layerMask = 1 << MonoSingleton<SceneCamera>.Instance.CtrlUnit.gameObject.layer;
            Ray worldRay = MonoSingleton<SceneCamera>.Instance.ValidCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            setOutlineMaterial(m_curPickCollider, false);
            m_curPickCollider = null;

            RaycastHit hitInfo;

            if (Physics.Raycast(worldRay, out hitInfo, PickMaxDis, layerMask))
            {
                m_curPickCollider = hitInfo.collider;
                setOutlineMaterial(m_curPickCollider, true);
            }
        }

        public void onRelease()
        {
            if (MonoSingleton<SceneCamera>.Instance.ValidCamera == null)
            {
                return;
            }

            if (MonoSingleton<SceneCamera>.Instance.CtrlUnit == null)
            {
                return;
            }

            int layerMask = 1 << MonoSingleton<SceneCamera>.Instance.CtrlUnit.gameObject.layer;
            Ray worldRay = MonoSingleton<SceneCamera>.Instance.ValidCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            setOutlineMaterial(m_curPickCollider, false);
            // The press collider is kept so a click counts only when the release ray hits that
            // same collider; releasing over something else just clears the outline.
            Collider oldPickCollider = m_curPickCollider;
            m_curPickCollider = null;

            RaycastHit hitInfo;

            if (Physics.Raycast(worldRay, out hitInfo, PickMaxDis, layerMask) && oldPickCollider == hitInfo.collider)
            {
                Unit unit = oldPickCollider.GetComponent<Unit>();

                // Units in the controlled unit's camp open the player menu; anything else hit goes
                // to the scripted entry's onPickClick with the hit point.
                if (unit != null && unit.m_campType == MonoSingleton<SceneCamera>.Instance.CtrlUnit.m_campType)
                {
                    // The cast assumes same-camp units carry TownAoiData in m_customData; any
                    // other type throws here.
                    TownAoiData tmpData = (TownAoiData)unit.m_customData;

                    UIPlayerMenu.showMenu_1(tmpData.dbid, tmpData.name);
                }
                else
                {
                    MonoSingleton<CSLightMng>.Instance.callCurEntryMemberFun("onPickClick", hitInfo.collider, hitInfo.point);
                }
            }
        }

        /// <summary>
        /// Forwards the touch delta and the pressed collider, which is null when the press hit
        /// nothing, to the scripted entry's onPickDrag.
        /// </summary>
        public void onDrag()
        {
            MonoSingleton<CSLightMng>.Instance.callCurEntryMemberFun("onPickDrag", m_curPickCollider, UICamera.currentTouch.delta);
        }

        /// <summary>
        /// Sets _OutlineColor on every child renderer's material that has it: white at 0.6 alpha to
        /// highlight, fully transparent black to clear.
        /// </summary>
        private void setOutlineMaterial(Collider collider, bool highlight)
        {
            // The Equals(null) test skips colliders already destroyed by Unity.
            if (collider != null && !collider.Equals(null))
            {
                Renderer[] tmpRenderers = collider.GetComponentsInChildren<Renderer>();

                foreach (Renderer tmpRenderer in tmpRenderers)
                {
                    // Renderer.material gives each renderer its own material instance, so the
                    // color change stays on this object and does not touch the shared material.
                    Material curMat = tmpRenderer.material;

                    if (curMat != null && curMat.HasProperty("_OutlineColor"))
                    {
                        if (highlight)
                        {
                            curMat.SetColor("_OutlineColor", new Color(1f, 1f, 1f, 0.6f));
                        }
                        else
                        {
                            curMat.SetColor("_OutlineColor", new Color(0f, 0f, 0f, 0f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces only the pending action; the target position and radius from the last open call
        /// stay, and a null action cancels the walk.
        /// </summary>
        public void setCustomNpcPathFindAction(System.Action action)
        {
            m_npcPathFindAction = action;
        }
    }
}
