/*
 * Lists the wings available to one of the player's vocations. The player can pick one to preview
 * on a model, wear or hide an owned wing, or buy one from a list of costs. reset is the hub: it
 * takes a vocation index and an optional selected item, refreshes the job toggles, then calls
 * setData. setData filters the wing table by vocation and sorts it with the equipped wing first,
 * owned wings next and the rest by required VIP level. setModelView then shows the selected wing's
 * power, buttons and preview. Buy and wear requests go to the server through NetMng, and the
 * WingBuy and WingDress replies come back through onSendLocalMsg, which resets again. Both item
 * lists are pools that only grow.
 */
using System.Collections.Generic;
using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UITownWing")]
    public class UITownWing : IBaseUI<UITownWing>  
    {
        public UIToggle[] m_toggleJobs;
        public UILabel m_txtPower;
        public UILabel m_txtGetBtn;
        public UIButton m_btnGet;
        public UIScrollView m_wingListScoreView;
        public UISprite m_PanelBg;
        public GameObject buyPanel;
        public UIScrollView m_wingBuyScoreView;
        public UIToggle m_togHideWing;
        public PanelModelView m_panelModelView;

        /// <summary>
        /// Index into the role's vocations list, clamped by reset to 0 through 2; it is also the
        /// index of the matching job toggle.
        /// </summary>
        protected int m_curVocDataIndex;
        /// <summary>
        /// Selected list item. changeItem swaps the frame sprites between the old and new
        /// selection, and setData can also assign it directly when nothing is selected.
        /// </summary>
        protected ItemWing m_curItemWing;
        protected List<ItemWing> m_itemWings = new List<ItemWing>();
        protected List<ItemWingBuy> m_itemWingBuys = new List<ItemWingBuy>();

        /// <summary>
        /// Owned wings of the current vocation, read from the role info on every access.
        /// </summary>
        protected List<Wing> CurVocWings
        {
            get
            {
                return MonoSingleton<LocalMng>.
                    Instance.m_roleInfo.vocations[m_curVocDataIndex].wings;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param0, object param1, object param2)
        {
            base.reset(param0, param1, param2);
            // The cast needs a boxed int, and every caller here passes a literal 0 to 2 or the
            // stored index.
            m_curVocDataIndex = Mathf.Clamp((int)param0, 0, 2);
            // param1 is the item to select, or null. Null clears the selection, and setData then
            // picks the equipped wing's row or the first row.
            changeItem((ItemWing)param1);
            // Every reset closes the buy panel, including the reset that follows a purchase.
            buyPanel.gameObject.SetActive(false);

            resetToggles();
            // Toggles are set first, then the list, which ends by updating the model view.
            setData();
        }

        public override void hide()
        {
            base.hide();
            // The preview model is cleared on hide and rebuilt by setModelView.
            m_panelModelView.clear();
        }

        void resetToggles()
        {
            // Toggles past the role's vocation count are hidden. Each shown toggle gets a label
            // sprite for vocation 1, 2 or 3 on both its background and its checkmark; any other
            // vocation leaves the background sprite unchanged and copies it to the checkmark.
            int countVocs = MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations.Count;

            for (int i = 0, imax = m_toggleJobs.Length; i < imax; ++i)
            {
                m_toggleJobs[i].gameObject.SetActive(true);
            }
            for (int i = 0, imax = m_toggleJobs.Length; i < imax; ++i)
            {
                if (i < countVocs)
                {
                    m_toggleJobs[i].gameObject.SetActive(true);

                    // Only the toggle matching the current index is on.
                    m_toggleJobs[i].value = (m_curVocDataIndex == i);
                    VocationData vocData = MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[i];
                    UISprite buttonTextSprite = ConfigUtility.FindInChildren<UISprite>(m_toggleJobs[i].transform, "Background");
                    UISprite checkMarkTextSprite = ConfigUtility.FindInChildren<UISprite>(m_toggleJobs[i].transform, "Checkmark");
                    if (vocData.vocation == 1)
                    {
                        buttonTextSprite.spriteName = "wa_label";
                    }
                    else if (vocData.vocation == 2)
                    {
                        buttonTextSprite.spriteName = "ra_label";
                    }
                    else if (vocData.vocation == 3)
                    {
                        buttonTextSprite.spriteName = "ga_label";
                    }
                    checkMarkTextSprite.spriteName = buttonTextSprite.spriteName;
                }
                else
                {
                    m_toggleJobs[i].gameObject.SetActive(false);
                }
            }
        }

        void setData()
        {
            // Table wings for this vocation, built as a new list on each call, so sorting it does
            // not reorder the table.
            List<WingInfoTab> vocWing = getVocWing(m_curVocDataIndex);
            // The wing the vocation is wearing, or null when the index has no vocation data.
            Wing curWing = MonoSingleton<LocalMng>.Instance.getVocDataByIndex(m_curVocDataIndex) == null
                ? null : MonoSingleton<LocalMng>.Instance.getVocDataByIndex(m_curVocDataIndex).curWing;
            // With no vocation data at this index, the list and preview are left as they were.
            if (vocWing == null)
                return;

            int countOldItemWings = m_itemWings.Count;

            int countWings = vocWing.Count;
            // Items are created only when the table list is longer than the pool; the pool is
            // never shrunk.
            for (int i = countOldItemWings, imax = Mathf.Max(countOldItemWings, countWings); i < imax; ++i)
            {
                ItemWing itemWing = ItemWing.dynamicCreate(null, null,
                    m_PanelBg.depth, true, m_wingListScoreView.panel.cachedTransform,
                    gameObject, "onClickWingItem");
                m_itemWings.Add(itemWing);
            }

            // Maps each owned wing's baseID to its position in the role's wing list, so a table
            // row can find its owned Wing. Dictionary.Add throws on a repeated key, so owned wings
            // must have distinct base IDs.
            Dictionary<int, int> wingDict = new Dictionary<int, int>();
            if (CurVocWings != null)
            {
                for (int i = 0, imax = CurVocWings.Count; i < imax; ++i)
                {
                    wingDict.Add(CurVocWings[i].baseID, i);
                }
            }
            // Sort order is the equipped wing first, then owned before unowned, then ascending
            // needVipLv. For example, equipped 5, owned 7 at VIP 3, and unowned 8 at VIP 2 and 9
            // at VIP 1 sort as 5, 7, 9, 8.
            vocWing.Sort((left, right) =>
            {
                if (curWing != null && curWing.baseID == right.id && curWing.baseID != left.id) return 1;
                if (curWing != null && curWing.baseID == left.id && curWing.baseID != right.id) return -1;
                if (wingDict.ContainsKey(right.id) && !wingDict.ContainsKey(left.id)) return 1;
                if (wingDict.ContainsKey(left.id) && !wingDict.ContainsKey(right.id)) return -1;
                return left.needVipLv.CompareTo(right.needVipLv);
            });
            // Re-read after growth, so this loop covers every pooled item.
            countOldItemWings = m_itemWings.Count;
            // Rows stack 120 apart from Y 150: 150, 30, -90 and so on.
            int curEditY = 150;
            for (int i = 0; i < countOldItemWings; ++i)
            {
                if (i < countWings)
                {
                    if (wingDict.ContainsKey(vocWing[i].id))
                    {
                        int index = wingDict[vocWing[i].id];
                        m_itemWings[i].setData(vocWing[i],
                            MonoSingleton<LocalMng>.Instance.m_roleInfo
                            .vocations[m_curVocDataIndex].wings[index]);
                        // When nothing is selected yet, the row of the equipped wing becomes the
                        // selection.
                        if (m_curItemWing == null && curWing != null && curWing.baseID == vocWing[i].id)
                        {
                            m_curItemWing = m_itemWings[i];
                        }
                    }
                    else
                    {
                        m_itemWings[i].setData(vocWing[i], null);
                    }
                    m_itemWings[i].cacheTrans.localPosition = new Vector3(0, curEditY, 0);
                    curEditY -= 120;
                }
                else
                {
                    // Surplus pooled items get null data and keep their old position.
                    m_itemWings[i].setData(null, null);
                }
            }

            // Fallback selection is the first row in sort order, provided it holds table data.
            if (m_curItemWing == null && m_itemWings[0].wingInfoTab != null)
                changeItem(m_itemWings[0]);
            setModelView();
        }

        /// <summary>
        /// Restores the previous item's normal frame and marks the new one; a null item leaves
        /// nothing selected.
        /// </summary>
        void changeItem(ItemWing item)
        {
            if (m_curItemWing != null)
                m_curItemWing.btnBG.normalSprite = "frame_40_n";
            m_curItemWing = item;
            if (m_curItemWing != null)
                m_curItemWing.btnBG.normalSprite = "frame_40_s";
        }

        void setModelView()
        {
            // Without a selection, the power text, buttons and preview keep their previous state.
            if (m_curItemWing == null)
            {
                return;
            }

            // Power is computed from a zeroed attribute set together with the selected wing's
            // attrUPs.
            UnitAttrSet unitAttrSet = new UnitAttrSet();
            unitAttrSet.zero();
            int curPower = MonoSingleton<LocalMng>.Instance.getPowerFromCommonDataArray(
                unitAttrSet, m_curItemWing.wingInfoTab.attrUPs);
            m_txtPower.text = string.Format("翅膀战力{0}", curPower);
            // Unowned or expired wings show the button with a get label, and owned ones a use
            // label. A worn wing hides the button and shows the hide toggle set to its isHided
            // value.
            m_btnGet.gameObject.SetActive(true);
            m_togHideWing.gameObject.SetActive(false);
            if (m_curItemWing.wing != null && !m_curItemWing.wing.isTimeout)
            {
                if (m_curItemWing.wing.isDressed)
                {
                    m_togHideWing.gameObject.SetActive(true);
                    m_togHideWing.value = m_curItemWing.wing.isHided;
                    m_btnGet.gameObject.SetActive(false);
                }
                else
                {
                    m_txtGetBtn.text = "使用";
                }
            }
            else
            {
                m_txtGetBtn.text = "获取";
            }

            if (m_curItemWing != null)
            {
                // The preview uses the vocation's clone with its wing list replaced by one new
                // Wing for the selected table entry, with flag 1 and timeout 0.
                VocationData curVocationData = MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[m_curVocDataIndex].clone();
                List<Wing> curWings = new List<Wing>();
                Wing curWing = new Wing();
                curWing.baseID = m_curItemWing.wingInfoTab.id;
                curWing.flag = 1;
                // The preview takes the real flag only when the selected owned wing is the
                // equipped one, for example 2 when hidden, the value onChangeHideWing sends.
                if (m_curItemWing.wing != null && curVocationData.curWing != null 
                    && m_curItemWing.wing.baseID == curVocationData.curWing.baseID)
                {
                    curWing.flag = m_curItemWing.wing.flag;
                }
                curWing.timeout = 0;
                curWings.Add(curWing);
                curVocationData.wings = curWings;
                m_panelModelView.setPlayerData(curVocationData, "CSAI_idle");
            }
        }

        void showBuyPanel()
        {
            buyPanel.gameObject.SetActive(true);

            int countOldItemWingBuys = m_itemWingBuys.Count;

            // One buy row per cost entry of the selected wing. The pool grows to fit, and extra
            // rows get null data.
            int countWings = m_curItemWing.wingInfoTab.buyCosts.Length;
            for (int i = countOldItemWingBuys; i < countWings; ++i)
            {
                ItemWingBuy itemWingBuy = ItemWingBuy.dynamicCreate(null, m_wingBuyScoreView.transform);
                m_itemWingBuys.Add(itemWingBuy);
            }

            // Buy rows start at Y 150 and step down by 90.
            int curEditY = 150;
            for (int i = 0, imax = countWings; i < imax; ++i)
            {
                m_itemWingBuys[i].setData(m_curItemWing.wingInfoTab.buyCosts[i]);
                m_itemWingBuys[i].cacheTrans.localPosition = new Vector3(0, curEditY, 0);
                curEditY -= 90;
            }
            for (int i = countWings, imax = m_itemWingBuys.Count; i < imax; ++i)
            {
                m_itemWingBuys[i].setData(null);
            }
            // The first row is preselected, so onClickBuyBtn has a checked row to act on.
            if (m_itemWingBuys.Count > 0)
                m_itemWingBuys[0].toggle.value = true;
        }

        List<WingInfoTab> getVocWing(int vocIndex)
        {
            // Returns null when the index has no vocation data, which setData treats as nothing to
            // show.
            if (MonoSingleton<LocalMng>.Instance.getVocDataByIndex(vocIndex) == null)
            {
                return null;
            }
            // Scans every WingInfoTab row and keeps those whose needVocation equals this vocation;
            // the result stays in dictionary enumeration order until setData sorts it.
            Dictionary<int, WingInfoTab> vocInfoTabs = MonoSingleton<ResTableMng>.Instance.getTable<WingInfoTab>();
            List<WingInfoTab> results = new List<WingInfoTab>();
            Vocation curVoc = (Vocation)MonoSingleton<LocalMng>.Instance.getVocDataByIndex(vocIndex).vocation;
            foreach (WingInfoTab wingInfoTab in vocInfoTabs.Values)
            {
                if (wingInfoTab.needVocation == curVoc)
                {
                    results.Add(wingInfoTab);
                }
            }
            return results;
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (!isShow())
                return;

            CmdEnum curCmd = msg.m_protoBody.cmd;
            switch (curCmd)
            {
                case CmdEnum.WingBuy:
                    {
                        // A reply carrying a positive baseID shows a tip naming the wing in its
                        // quality colour. Either way, the panel then resets with no selection.
                        Wing curWing = (Wing)msg.GetProtoObj(typeof(Wing));
                        if (curWing != null && curWing.baseID > 0)
                        {
                            WingInfoTab curWingInfo = MonoSingleton<ResTableMng>.Instance.getInfo<WingInfoTab>(curWing.baseID);
                            IBaseUI<UIFloatMng>.Instance.genTopTip(
                                string.Format("[00ff00]购买翅膀成功，获得{0}{1}x1", Quality.color(curWingInfo.iq), curWingInfo.name),
                                28);
                        }
                        reset(m_curVocDataIndex, null, null);
                        break;
                    }

                // A wear or hide reply also resets with no selection, so setData selects the
                // equipped wing's row again.
                case CmdEnum.WingDress:
                    {
                        reset(m_curVocDataIndex, null, null);
                        break;
                    }
            }
        }

        public void onChooseJob1()
        {
            // Each handler returns early unless its toggle is now on; switching vocation clears
            // the selection.
            if (m_toggleJobs[0].value)
            {
                reset(0, null, null);
            }
        }
        public void onChooseJob2()
        {
            if (m_toggleJobs[1].value)
            {
                reset(1, null, null);
            }
        }
        public void onChooseJob3()
        {
            if (m_toggleJobs[2].value)
            {
                reset(2, null, null);
            }
        }

        /// <summary>
        /// Flag 2 asks for the wing to be hidden and flag 1 for it to be shown, both sent as
        /// WingDress; the view changes only when the reply arrives.
        /// </summary>
        public void onChangeHideWing()
        {
            if (m_curItemWing.wing != null)
            {
                Wing curWing = new Wing();
                curWing.baseID = m_curItemWing.wing.baseID;
                if (m_togHideWing.value)
                {
                    curWing.flag = 2;
                }
                else
                {
                    curWing.flag = 1;
                }
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.WingDress, curWing);
            }
        }

        public void onCloseBuyPanel()
        {
            // Closing is a reset that keeps the vocation and the selected item, and reset hides
            // the panel.
            reset(m_curVocDataIndex, m_curItemWing, null);
        }

        public void onClickGetBtn()
        {
            // An owned, unexpired wing is worn with flag 1. Otherwise it must be bought: below the
            // needed VIP level a confirm box offers the VIP panel through callbackVIPLack, and
            // else the buy panel opens.
            if (m_curItemWing.wing != null && !m_curItemWing.wing.isTimeout)
            {
                Wing curWing = new Wing();
                curWing.baseID = m_curItemWing.wing.baseID;
                curWing.flag = 1;
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.WingDress, curWing);
            }
            else
            {
                if (m_curItemWing.wingInfoTab.needVipLv > (int)MonoSingleton<LocalMng>.Instance.m_roleInfo.vip.Value)
                {
                    UIMsgbox.option.reset();
                    UIMsgbox.option.style = UIMsgbox.Style.CANCEL_OK_BTN;
                    UIMsgbox.option.strContent = string.Format("购买需要VIP{0},是否前往提升",
                        m_curItemWing.wingInfoTab.needVipLv);
                    UIMsgbox.option.strBtnCancel = "取消";
                    UIMsgbox.option.strBtnOK = "确定";
                    UIMsgbox.option.callbackObj = gameObject;
                    UIMsgbox.option.callbackFun = "callbackVIPLack";
                    UIMsgbox.option.contentLineWidth = 600;
                    UIMsgbox.option.delayHide = true;
                    UIMsgbox.option.maskClose = false;
                    IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
                    return;
                }
                showBuyPanel();
            }
        }

        public void onClickBuyBtn()
        {
            // Acts on the first checked row that has a cost. Ingot costs are checked against
            // vipMoney and coin costs against money, and a balance with no value skips its check.
            // A shortfall opens a confirm box routed to the matching callback. Otherwise a WingBuy
            // is sent with the row's count as the timeout, and the result returns through
            // onSendLocalMsg.
            for (int i = 0, imax = m_itemWingBuys.Count; i < imax; ++i)
            {
                if (m_itemWingBuys[i].ctf != null && m_itemWingBuys[i].toggle.value)
                {
                    bool missingPay = false;
                    string callBackCommand = string.Empty;
                    if (m_itemWingBuys[i].ctf.cfd.Flag == CommonFlag.eIngot)
                    {
                        uint? ownMoney = MonoSingleton<LocalMng>.Instance.m_roleInfo.vipMoney;
                        if (ownMoney.HasValue && m_itemWingBuys[i].ctf.cfd.Count > ownMoney.Value)
                        {
                            missingPay = true;
                            callBackCommand = "callbackVIPMoneyLack";
                        }
                    }
                    if (m_itemWingBuys[i].ctf.cfd.Flag == CommonFlag.eCoin)
                    {
                        uint? ownMoney = MonoSingleton<LocalMng>.Instance.m_roleInfo.money;
                        if (ownMoney.HasValue && m_itemWingBuys[i].ctf.cfd.Count > ownMoney.Value)
                        {
                            missingPay = true;
                            callBackCommand = "callbackMoneyLack";
                        }
                    }
                    if (missingPay)
                    {
                        UIMsgbox.option.reset();
                        UIMsgbox.option.style = UIMsgbox.Style.CANCEL_OK_BTN;
                        UIMsgbox.option.strContent = string.Format("[00ffff]{0}[-]不足,是否前往购买",
                            m_itemWingBuys[i].ctf.cfd.Name);
                        UIMsgbox.option.strBtnCancel = "取消";
                        UIMsgbox.option.strBtnOK = "确定";
                        UIMsgbox.option.callbackObj = gameObject;
                        UIMsgbox.option.callbackFun = callBackCommand;
                        UIMsgbox.option.contentLineWidth = 600;
                        UIMsgbox.option.delayHide = true;
                        UIMsgbox.option.maskClose = false;
                        IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
                        return;
                    }

                    Wing curWing = new Wing();
                    curWing.baseID = m_curItemWing.wingInfoTab.id;
                    curWing.timeout = (uint)m_itemWingBuys[i].ctf.count;
                    MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.WingBuy, curWing);
                    return;
                }
            }
        }

        /// <summary>
        /// Each of these callbacks acts only on OK, opening the VIP panel, the store's charge tab
        /// or the coin purchase panel.
        /// </summary>
        public void callbackVIPLack(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                IBaseUI<UITownVIP>.simpleShow(null, null, null);
            }
        }

        public void callbackVIPMoneyLack(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                IBaseUI<UITownStore>.simpleShow(StoreType.eCharge, null, null);
            }
        }

        public void callbackMoneyLack(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                IBaseUI<UIBuyCoin>.simpleShow(null, null, null);
            }
        }

        public void onClickWingItem(ItemWing item)
        {
            // The clicked item becomes the selection, and the reset rebuilds the list and preview
            // around it.
            reset(m_curVocDataIndex, item, null);
        }
    }
}
