/*
 * Drives the land-war panel, with one tab listing the player's own land slots and one showing a
 * single opponent land to attack, plus pop-up panels for viewing an own land, the rules and the
 * war record. reset is the central refresh: it takes the tab from param1, fills the shared header
 * (remaining attacks and next refresh cost), picks the visible group from the server time of day,
 * then calls each reset helper. Each helper returns early when its group or panel is inactive, so
 * only visible parts are rebuilt. Button handlers toggle panels or send protocol messages through
 * NetMng, and the panel re-renders when LocalMng broadcasts land, role or buff updates to the
 * listener registered in Awake.
 */
namespace SOLVATOR {
    using GameNet.Protocol;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 基地之战面板
    /// </summary>
    [AddComponentMenu("GUISingletons/UITownLandWar")]
    public class UITownLandWar : IBaseUI<UITownLandWar> {
        /// <summary>
        /// reset casts param1 directly to this enum, so callers pass a Tab value.
        /// </summary>
        public enum Tab : int {
            // 我的基地
            eSelfLand = 0,
            // 攻打基地
            eAttackLand
        }

        public UISprite m_landBg; // 标签背景
        public UIToggle m_toggleSelfLand; // 标签我的基地
        public UIToggle m_toggleAttackLand; // 标签攻打基地

        public UILabel m_remainCount;	// 剩余攻打次数

        public GameObject m_groupSelfLand; // 我的基地组
        /// <summary>
        /// These three arrays are indexed in parallel by slot: resetSelfLands loops over
        /// m_selfLandItems.Length and uses the same index on the flags and locks, so those must be
        /// at least as long.
        /// </summary>
        public ItemLandWar[] m_selfLandItems; // 9个格子
        public UISprite[] m_selfLandFlags; // 格子有旗帜
        public UILabel[] m_selfLandLocks; // 格子提示

        public GameObject m_groupAttackLand; // 攻打基地组
        public ItemLandWar m_attackLandItem;
        public UISprite m_attackLandPhotoFrame;
        public UISprite m_attackLandPhoto;
        public UILabel m_attackLandLevel;
        public UILabel m_attackLandPower;
        public UICardOpenAnimation m_attackBuffAni;
        public UILabel m_attackLandBuffName;
        public UILabel m_attackLandBuffAttr;
        public UISprite m_attackLandRefreshCostImg;
        public UILabel m_attackLandRefreshCostLabel;
        public UIButton m_attackLandStartBtn;
        public UILabel m_attackLandStartLabel;
        public UIButton m_attackLandRefresh; // 换一个

        /// <summary>
        /// Shown instead of the attack group when the attack tab is selected outside the
        /// server-time window that reset checks.
        /// </summary>
        public GameObject m_groupPauseWar; // 停战时段(23点到次日8点)组

        public UIPanel m_landViewPanel; // 查看自己的基地板子
        public UILabel m_landViewTitle;
        public UILabel m_landViewTotalCoin;
        public UILabel m_landViewProductSpeed;
        public UISprite m_landViewBoxImg;
        public UILabel m_landViewBoxName;
        public UILabel m_landViewBoxOpenTime;
        public UIButton m_landViewOpenBtn;

        public UIPanel m_landRulePanel; // 查看基地战描述板子

        public UIPanel m_landWarRecordPanel; // 查看基地战记录
        public UIScrollView m_landWarRecordScrollView;
        public UISprite m_landWarRecordPanelBg;

        /// <summary>
        /// Remembered so that onSendLocalMsg can rebuild the same tab after an update.
        /// </summary>
        protected Tab m_curTab = Tab.eSelfLand;
        /// <summary>
        /// Set by onClickSelfLand and read by resetLandViewPanel and onOpenBox; cleared in show.
        /// </summary>
        protected ItemLandWar m_curViewItemLandWar = null;
        /// <summary>
        /// Pool of record rows, grown on demand and reused across openings of the record panel.
        /// </summary>
        protected List<ItemLandWarRecord> m_itemLandWarRecords = new List<ItemLandWarRecord>();

        /// <summary>
        /// Every group and panel starts hidden and appears only when reset or an open handler
        /// activates it.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            m_groupSelfLand.SetActive(false);
            m_groupAttackLand.SetActive(false);
            m_groupPauseWar.SetActive(false);
            m_landViewPanel.gameObject.SetActive(false);
            m_landRulePanel.gameObject.SetActive(false);
            m_landWarRecordPanel.gameObject.SetActive(false);
            IBaseUIShareData.regeditSceneReleaseUI(this);
            LocalMng.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            // The listener is released only when LocalMng reports an instance.
            if(LocalMng.HasInstance) {
                LocalMng.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void show(object param1, object param2, object param3) {
            // Clearing the selection keeps an earlier choice out of this showing;
            // resetLandViewPanel hides the view panel when it is null.
            m_curViewItemLandWar = null;
            base.show(param1, param2, param3);
        }

        public override void reset(object param1, object param2, object param3) {
            base.reset(param1, param2, param3);
            m_curTab = (Tab)param1;
            m_toggleSelfLand.value = (m_curTab == Tab.eSelfLand);
            m_toggleAttackLand.value = (m_curTab == Tab.eAttackLand);
            var role = LocalMng.Instance.m_roleInfo;
            // The colour code {1} is written before the count {0}: a count of 2 gives
            // "[00ff00]2/3", while 0 or null gives red, and null prints no number, as in
            // "[ff0000]/3".
            m_remainCount.text = string.Format("{1}{0}/3", role.landRemainAttackCount, (role.landRemainAttackCount ?? 0) == 0 ? "[ff0000]" : "[00ff00]");
            // Asks the script config for the cost of the next refresh, so after 2 refreshes it
            // requests the cost for number 3.
            CommonFlagData cost = (CommonFlagData)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getLandRefreshCost", (int)role.landHasRefreshCount + 1);
            m_attackLandRefreshCostImg.spriteName = cost.BaseIcon;
            // The cost turns red when it exceeds what the role holds of that currency.
            m_attackLandRefreshCostLabel.text = string.Format("{1}{0}", cost.Count, cost.Count > role.getMoney(cost.Flag) ? "[ff0000]" : "[00ff00]");

            // Seconds since the start of the server day; attacking is shown for 28800 through
            // 82799, so 22:59:59 (82799) shows the attack group and 23:00:00 (82800) shows the
            // pause group.
            uint serverSecond = NetMng.Instance.CurServerDaySeconds;
            // 8点-23点
            m_groupSelfLand.SetActive(m_curTab == Tab.eSelfLand);
            m_groupAttackLand.SetActive(m_curTab == Tab.eAttackLand && serverSecond >= 8 * 3600 && serverSecond < 23 * 3600);
            m_groupPauseWar.SetActive(m_curTab == Tab.eAttackLand && !(serverSecond >= 8 * 3600 && serverSecond < 23 * 3600));

            // Group visibility is set above before these calls because each helper checks
            // activeSelf and returns early when inactive.
            resetSelfLands();
            resetOtherLand(false);
            resetLandViewPanel();
            resetLandRulePanel();
            resetLandWarRecordPanel();
        }

        private void resetSelfLands() {
            if(!m_groupSelfLand.activeSelf) {
                return;
            }
            int landOpenLevel = (int)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getLand2NeedLevel");// 开启第二块领地需要的等级
            int landOpenVip = (int)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getLand3NeedVip");// 开启第三块领地需要的VIP等级
            for(int i = 0, imax = m_selfLandItems.Length; i < imax; i++) {
                // A null land marks an unopened slot, and it is still passed to setData so the
                // item is refreshed.
                Land land = LocalMng.Instance.getSelfLand(i, true);
                m_selfLandItems[i].setData(land, null, "lingdi_4");
                if(land == null) {
                    // Slot 1 always shows the level requirement. For slot 2: below the level
                    // requirement, it shows the VIP text if slot 1 is also empty, otherwise the
                    // level text; at or above the level, it shows the VIP text only when vip is
                    // known and below landOpenVip, so a null vip falls through to the level text.
                    if(i == 1) { // 需要等级开启的
                        m_selfLandLocks[i].text = string.Format("{0}级\n开启", landOpenLevel);
                    }
                    else if(i == 2) { // 第二块领地和VIP等级开启的第三块领地
                        if(LocalMng.Instance.m_roleInfo.level < landOpenLevel) { // 玩家等级小于开启第二块领地需要的等级
                            if(LocalMng.Instance.getSelfLand(1, true) == null) {
                                m_selfLandLocks[i].text = string.Format("VIP{0}\n开启", landOpenVip);
                            }
                            else {
                                m_selfLandLocks[i].text = string.Format("{0}级\n开启", landOpenLevel);
                            }
                        }
                        else {
                            uint? vipOwner = LocalMng.Instance.m_roleInfo.vip;
                            if(vipOwner != null && vipOwner < landOpenVip) {
                                m_selfLandLocks[i].text = string.Format("VIP{0}\n开启", landOpenVip);
                            }
                            else {
                                m_selfLandLocks[i].text = string.Format("{0}级\n开启", landOpenLevel);
                            }
                        }
                    }
                    else {
                        m_selfLandLocks[i].text = string.Empty;
                    }
                }
                else {
                    m_selfLandLocks[i].text = string.Empty;
                }
                // The flag follows LocalMng's per-slot box state, whether or not the slot holds a
                // land.
                m_selfLandFlags[i].gameObject.SetActive(LocalMng.Instance.isSelfLandBoxOpen(i));
            }
        }

        private void resetOtherLand(bool isNotify) {
            if(!m_groupAttackLand.activeSelf) {
                return;
            }

            // The second argument is true on a full reset and false when called from the
            // buff-update notification.
            m_attackLandItem.setData(LocalMng.Instance.getOtherLand(0, !isNotify), null, "lingdi_4");
            if(m_attackLandItem.land != null) {
                m_attackLandItem.mapName.text = m_attackLandItem.land.ownerInfo.formatName;
                m_attackLandPhotoFrame.gameObject.SetActive(true);
                m_attackLandPhoto.spriteName = m_attackLandItem.land.ownerInfo.photo;
                m_attackLandLevel.text = m_attackLandItem.land.ownerInfo.level.ToString();
                m_attackLandPower.text = "战斗力: " + m_attackLandItem.land.ownerInfo.power.ToString();
            }
            else {
                m_attackLandPhotoFrame.gameObject.SetActive(false);
            }

            // The buff list is only read when an opponent land exists.
            var buffListAssist = m_attackLandItem.land == null ? null : m_attackLandItem.land.buffBaseList;
            if(buffListAssist != null && buffListAssist.Count > 0) {
                // On a buff-update notification the card animation is reset and played; on an
                // ordinary refresh it is only reset with true.
                if(isNotify) {
                    m_attackBuffAni.reset(false);
                    m_attackBuffAni.play(true);
                }
                else {
                    m_attackBuffAni.reset(true);
                }

                // Only the first buff is displayed; with a buff the button reads attack at size
                // 36, otherwise it asks to draw a blessing at size 32, matching how
                // onLandAttackStart routes to onOpenBuff.
                m_attackBuffAni.m_frontImg.spriteName = buffListAssist[0].frame;
                m_attackLandBuffName.text = buffListAssist[0].name;
                m_attackLandBuffAttr.text = buffListAssist[0].desc;
                m_attackLandStartLabel.text = "攻打";
                m_attackLandStartLabel.fontSize = 36;
            }
            else {
                m_attackBuffAni.reset(false);
                m_attackLandStartLabel.text = "抽取\n祝福";
                m_attackLandStartLabel.fontSize = 32;
            }
            // Refreshing the opponent is allowed only while attacks remain; a null count is
            // treated as zero.
            m_attackLandRefresh.isEnabled = (LocalMng.Instance.m_roleInfo.landRemainAttackCount ?? 0) != 0;
        }

        private void resetLandViewPanel() {
            if(!m_landViewPanel.gameObject.activeSelf) {
                return;
            }
            // With no selection or an empty slot, the panel closes itself rather than showing
            // stale data.
            if(m_curViewItemLandWar == null || m_curViewItemLandWar.land == null) {
                m_landViewPanel.gameObject.SetActive(false);
                return;
            }

            m_landViewTitle.text = m_curViewItemLandWar.mapBase.formatName;
            uint curServerTime = NetMng.Instance.CurServerTime32;
            // The stored UTC take time is converted before it is compared with CurServerTime32.
            uint lastTakeTime = NetMng.Instance.utcToLocalTime(m_curViewItemLandWar.land.lastMoneyTakeTime);
            var overSecond = (int)(curServerTime - lastTakeTime);
            var speed = (int)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getLandProductCoinOneHour", m_curViewItemLandWar.mapBase.needLevel, m_curViewItemLandWar.mapBase.quality);
            // Total is baseMoney plus the hourly rate times elapsed hours, floored; for example a
            // base of 100, a speed of 360 and 1800 seconds elapsed gives 100 + 180 = 280.
            m_landViewTotalCoin.text = (Mathf.FloorToInt(m_curViewItemLandWar.land.baseMoney + speed * overSecond / 3600f)).ToString();
            m_landViewProductSpeed.text = string.Format("{0}/小时", speed);

            // The box tier follows quality thresholds: at or below Excel is bronze, at or below
            // Polish is silver, anything higher is gold with the Rare colour.
            if(m_curViewItemLandWar.mapBase.quality <= ItemQuality.Excel) {
                m_landViewBoxName.text = string.Format("{0}青铜宝箱", Quality.color(ItemQuality.Excel));
                m_landViewBoxImg.spriteName = "2162";
            }
            else if(m_curViewItemLandWar.mapBase.quality <= ItemQuality.Polish) {
                m_landViewBoxName.text = string.Format("{0}白银宝箱", Quality.color(ItemQuality.Polish));
                m_landViewBoxImg.spriteName = "2163";
            }
            else {
                m_landViewBoxName.text = string.Format("{0}黄金宝箱", Quality.color(ItemQuality.Rare));
                m_landViewBoxImg.spriteName = "2164";
            }
            m_landViewBoxImg.MakePixelPerfect();

            // lastTakeTime is reused here to hold the next box open time in the same local scale.
            lastTakeTime = NetMng.Instance.utcToLocalTime(m_curViewItemLandWar.land.nextBoxOpenTime);
            if(curServerTime >= lastTakeTime) {
                m_landViewBoxOpenTime.text = "[00ff00]可开启";
                m_landViewOpenBtn.isEnabled = true;
            }
            else {
                // The remaining seconds are split into HH:MM:SS, so 3725 seconds shows 01:02:05
                // and the open button stays disabled until the time is reached.
                var left = lastTakeTime - curServerTime;
                m_landViewBoxOpenTime.text = string.Format("[ff0000]{0}[-] 后可开启", string.Format("{0:00}:{1:00}:{2:00}", left / 3600, (left % 3600) / 60, left % 60));
                m_landViewOpenBtn.isEnabled = false;
            }
        }

        private void resetLandRulePanel() {
            if(!m_landRulePanel.gameObject.activeSelf) {
                return;
            }
        }

        private void resetLandWarRecordPanel() {
            if(!m_landWarRecordPanel.gameObject.activeSelf) {
                return;
            }
            var records = LocalMng.Instance.getLandWarRecordList();
            int size1 = (records == null || records.landWarRecords == null) ? 0 : records.landWarRecords.Count;
            int size0 = m_itemLandWarRecords.Count;
            // Rows are reused up to the larger count: with 5 pooled rows and 3 records, rows 0 to
            // 2 get data and rows 3 and 4 get null; with 7 records, all 5 are reused and 2 are
            // created and pooled.
            for(int i = 0, imax = Mathf.Max(size0, size1); i < imax; i++) {
                if(i < size1) {
                    var record = records.landWarRecords[i];
                    ItemLandWarRecord item = null;
                    if(i < size0) {
                        item = m_itemLandWarRecords[i];
                        item.setData(record);
                    }
                    else {
                        item = ItemLandWarRecord.dynamicCreate(record, m_landWarRecordPanelBg.depth, true, m_landWarRecordScrollView.panel.cachedTransform);
                        m_itemLandWarRecords.Add(item);
                    }
                    // Rows step down 140 units from y = 125, so row 2 sits at y = -155.
                    item.cacheTrans.localPosition = new Vector3(24, 125 - i * 140, 0);
                }
                else if(i < size0) {
                    m_itemLandWarRecords[i].setData(null);
                }
            }
            // The bounds are recomputed for the new row count and the view returns to its starting
            // drag position.
            m_landWarRecordScrollView.InvalidateBounds();
            m_landWarRecordScrollView.SetDragAmount(0, 0, false);
        }

        private void onSendLocalMsg(CMessage msg) {
            // Messages that arrive while the panel is hidden are ignored.
            if(!isShow()) {
                return;
            }
            switch(msg.m_protoBody.cmd) {
                case CmdEnum.lLandUpdate: // 更新基地信息
                case CmdEnum.lRoleInfoUpdate: // 更新角色信息
                    // Land and role updates rebuild the whole current tab, while a buff update
                    // rebuilds only the attack group and plays the card animation.
                    reset(m_curTab, 0, 0);
                    break;
                case CmdEnum.lLandBuffUpdate: // 换祝福
                    resetOtherLand(true);
                    break;
                default:
                    break;
            }
        }

        protected override void Update() {
            base.Update();
            // resetLandViewPanel returns immediately while the view panel is hidden, so this
            // refresh only costs work while a land is being viewed.
            if(TimerMgr.Instance.DailyUpdateProcessed) {
                resetLandViewPanel();
            }
        }

        /// <summary>
        /// 改变标签我的基地
        /// </summary>
        public void onChangeSelfLand() {
            // Returns when this toggle is off, so only the toggle that was turned on triggers a
            // rebuild.
            if(!m_toggleSelfLand.value) {
                return;
            }
            reset(Tab.eSelfLand, 0, 0);
        }

        /// <summary>
        /// 改变标签攻打基地
        /// </summary>
        public void onChangeAttackLand() {
            if(!m_toggleAttackLand.value) {
                return;
            }
            reset(Tab.eAttackLand, 0, 0);
        }

        /// <summary>
        /// 点击我的地格子
        /// </summary>
        /// <param name="item"></param>
        public void onClickSelfLand(ItemLandWar item) {
            // The selection is stored and the panel activated before the refresh, because
            // resetLandViewPanel returns early on an inactive panel.
            m_curViewItemLandWar = item;
            m_landViewPanel.gameObject.SetActive(true);
            resetLandViewPanel();
        }

        /// <summary>
        /// 点击攻打地格子
        /// </summary>
        /// <param name="item"></param>
        public void onClickAttackLand(ItemLandWar item) {}

        /// <summary>
        /// 点击对方照片查看信息
        /// </summary>
        public void onClickAttackLandPhoto() {
            // Opens the player menu using the opponent owner's dbid and name.
            UIPlayerMenu.showMenu_1(m_attackLandItem.land.ownerInfo.dbid, m_attackLandItem.land.ownerInfo.name);
        }

        /// <summary>
        /// 关闭查看地格界面
        /// </summary>
        public void onCloseLand() {
            m_landViewPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// 开启宝箱
        /// </summary>
        public void onOpenBox() {
            // The request carries only the viewed land's baseID and dbid.
            var msg = new Land();
            msg.baseID = m_curViewItemLandWar.land.baseID;
            msg.dbid = m_curViewItemLandWar.land.dbid;
            NetMng.Instance.SendProto(CmdEnum.LandBox, msg);
        }
        /// <summary>
        /// 刷新对手
        /// </summary>
        public void onRefreshOtherLand() {
            // The request carries no body; the refresh button is enabled only while attacks
            // remain.
            NetMng.Instance.SendProto(CmdEnum.LandRefreshOther);
        }
        /// <summary>
        /// 换祝福
        /// </summary>
        public void onOpenBuff() {
            // A buff request is sent only for an existing opponent land that has no buff set yet
            // (buffSet 0).
            if(m_attackLandItem.land == null) {
                return;
            }
            if(m_attackLandItem.land.buffSet != 0) {
                return;
            }
            var msg = new Land();
            msg.baseID = m_attackLandItem.land.baseID;
            msg.dbid = m_attackLandItem.land.dbid;
            NetMng.Instance.SendProto(CmdEnum.LandRefreshBuff, msg);
        }

        /// <summary>
        /// 攻击按钮
        /// </summary>
        public void onLandAttackStart() {
            if(m_attackLandItem.land == null) {
                return;
            }
            // Without a buff the attack button requests a buff instead of starting the attack,
            // matching its blessing label.
            if(m_attackLandItem.land.buffSet == 0) {
                onOpenBuff();
                return;
            }
            var msg = new Land();
            msg.baseID = m_attackLandItem.land.baseID;
            msg.dbid = m_attackLandItem.land.dbid;
            NetMng.Instance.SendProto(CmdEnum.LandStart, msg);
        }

        /// <summary>
        /// 开启基地战规则
        /// </summary>
        public void onOpenRule() {
            // The panel is activated first because resetLandRulePanel returns early when the panel
            // is inactive.
            m_landRulePanel.gameObject.SetActive(true);
            resetLandRulePanel();
        }

        /// <summary>
        /// 关闭基地战规则
        /// </summary>
        public void onCloseRule() {
            m_landRulePanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// 开启基地战战斗记录
        /// </summary>
        public void onOpenRecord() {
            // The panel is activated first because resetLandWarRecordPanel returns early when the
            // panel is inactive.
            m_landWarRecordPanel.gameObject.SetActive(true);
            resetLandWarRecordPanel();
        }

        /// <summary>
        /// 关闭基地战战斗记录
        /// </summary>
        public void onCloseRecord() {
            m_landWarRecordPanel.gameObject.SetActive(false);
        }
    }
}
