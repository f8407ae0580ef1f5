/*
 * A town screen that has a logo view and two stage lists, each list built from the EmzcInfoTab
 * rows of one section. For the selected stage it shows title, wave count, best record, reward
 * slots and remaining entries, and it sends BattleStart for that stage. reset is the single entry
 * point: it stores the tab and selected index, switches between logo and list, and redraws both.
 * Clicks and LocalMng role or map updates all call reset again. Logo buttons are enabled by the
 * server's weekday.
 */
namespace SOLVATOR
{
    using GameNet.Protocol;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [AddComponentMenu("GUISingletons/UITownEmzc")]
    public class UITownEmzc : IBaseUI<UITownEmzc>
    {
        protected int m_curIndex;
        protected Tab m_curTab;
        /// <summary>
        /// List items are kept and reused across redraws; they are only ever added, never removed.
        /// </summary>
        protected List<ItemEmzc> m_emzcItems = new List<ItemEmzc>();
        public UIScrollView m_emzcInfoListScrollView;
        public UISprite m_emzcInfoListBg;
        public UISprite m_emzcSelected;
        public UILabel m_remainCount;
        public UIButton m_btnStart;
        public UnityEngine.GameObject m_groupEmzcInfoList;
        public UnityEngine.GameObject m_groupLogoPanel;
        public UILabel m_labelMaxRecord;
        public UILabel m_labelTitle;
        public UILabel m_labelWaves;
        public UIButton m_logoLeftBtn;
        public UIButton m_logoRightBtn;
        public ItemSlot[] m_rewardSlots;

        private void resetEmzcInfoListPanel(bool isReset)
        {
            if (!this.m_groupEmzcInfoList.activeSelf)
            {
                return;
            }
            // The left tab lists section 4 and the right tab section 3; the same value selects the
            // map list with getMapList(4, page).
            int page = (this.m_curTab == Tab.eLeft) ? 4 : 3;
            List<EmzcInfoTab> list = new List<EmzcInfoTab>();
            Dictionary<int, EmzcInfoTab> table = MonoSingleton<ResTableMng>.Instance.getTable<EmzcInfoTab>();
            using (Dictionary<int, EmzcInfoTab>.Enumerator enumerator = table.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<int, EmzcInfoTab> current = enumerator.Current;
                    if (current.Value.section == page)
                    {
                        list.Add(current.Value);
                    }
                }
            }
            // Progress for each row is matched by map baseID, and rows with no map record get a
            // null map.
            MapList mapList = MonoSingleton<LocalMng>.Instance.getMapList(4, page);
            int mapCount = ((mapList != null) && (mapList.maps != null)) ? mapList.maps.Count : 0;
            int infoCount = list.Count;
            int count = this.m_emzcItems.Count;
            int curIndex = this.m_curIndex;
            // Loops over whichever is longer, existing items or table rows: it fills rows, creates
            // missing items, and blanks leftover items with null data.
            int max = Mathf.Max(count, infoCount);
            for (int i = 0; i < max; i++)
            {
                if (i < infoCount)
                {
                    EmzcInfoTab emzcInfoTab = list[i];
                    Map map = null;
                    for (int k = 0; k < mapCount; k++)
                    {
                        if (mapList.maps[k].baseID == emzcInfoTab.mapID)
                        {
                            map = mapList.maps[k];
                            break;
                        }
                    }
                    ItemEmzc emzc = null;
                    if (i < count)
                    {
                        emzc = this.m_emzcItems[i];
                        emzc.setData(map, emzcInfoTab);
                    }
                    else
                    {
                        emzc = ItemEmzc.dynamicCreate(map, emzcInfoTab, this.m_emzcInfoListBg.depth, true, this.m_emzcInfoListScrollView.panel.cachedTransform, base.gameObject, "onClickEmzc");
                        this.m_emzcItems.Add(emzc);
                    }
                    // Rows are stacked 115 units apart from y 165 downward; for example, row 2
                    // sits at 165 - 230 = -65.
                    emzc.cacheTrans.localPosition = new Vector3(0f, 165 - (115 * i), 0f);
                    // Only when no index was requested (negative): the loop overwrites curIndex
                    // each time, so it ends on the last row whose scene needLevel the role meets.
                    if ((this.m_curIndex < 0) && (MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(emzcInfoTab.mapID).needLevel <= MonoSingleton<LocalMng>.Instance.m_roleInfo.level))
                    {
                        curIndex = i;
                    }
                }
                else if (i < count)
                {
                    this.m_emzcItems[i].setData(null, null);
                }
            }
            // With a requested index, curIndex equals it, so this just caps it at the last row.
            // With a negative index, it raises it to the default row found above.
            this.m_curIndex = Mathf.Clamp(this.m_curIndex, curIndex, infoCount - 1);
            if (isReset)
            {
                this.m_emzcInfoListScrollView.InvalidateBounds();
                // Scrolls proportionally to the selection; for example, index 2 of 8 rows gives a
                // drag amount of 0.25.
                this.m_emzcInfoListScrollView.SetDragAmount(0f, m_curIndex / ((float) infoCount), false);
            }
            // The selection highlight is reparented onto the chosen item and its local transform
            // reset so it sits exactly over it.
            this.m_emzcSelected.cachedTransform.parent = this.m_emzcItems[this.m_curIndex].cacheTrans;
            this.m_emzcSelected.cachedTransform.localPosition = Vector3.zero;
            this.m_emzcSelected.cachedTransform.localRotation = Quaternion.identity;
            this.m_emzcSelected.cachedTransform.localScale = Vector3.one;
            ItemEmzc selected = this.m_emzcItems[this.m_curIndex];
            SceneInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(selected.emzcBase.mapID);
            this.m_labelTitle.text = $"{Quality.color(info.quality)}{selected.emzcBase.name}";
            this.m_labelWaves.text = $"关卡波数: [00ff00]{selected.emzcBase.waves}波";
            this.m_labelMaxRecord.text = $"最高记录: [00ff00]{((selected.emzc == null) ? 0 : selected.emzc.starCount)}波";
            ItemGroupInfoTab groupInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemGroupInfoTab>(info.viewItemGroupID);
            int length = groupInfo.flagDatas.Length;
            for (int j = 0; j < this.m_rewardSlots.Length; j++)
            {
                if (j < length)
                {
                    this.m_rewardSlots[j].setDataEx(groupInfo.flagDatas[j], null, null);
                }
                else
                {
                    this.m_rewardSlots[j].setDataEx(null, null, null);
                }
            }
            int enterCount = info.enterCount;
            // Remaining entries use the pass count of the first map in the list, with no record
            // counting as zero.
            uint? passCount = (mapCount > 0) ? mapList.maps[0].hadPassCount : null;
            int v = enterCount - ((int) ((passCount.HasValue ? passCount.GetValueOrDefault() : 0)));
            // Example: enterCount 3 and passCount 1 show a green "2/3". A passCount of 5 clamps to
            // 0, which shows red and disables start.
            v = Mathf.Clamp(v, 0, enterCount);
            this.m_remainCount.text = $"{((v <= 0) ? "[ff0000]" : "[00ff00]")}{v}/{enterCount}";
            // Start needs at least one entry left and the role level to reach the scene's
            // needLevel.
            this.m_btnStart.isEnabled = (v > 0) && (MonoSingleton<LocalMng>.Instance.m_roleInfo.level >= info.needLevel);
        }

        private void onSendLocalMsg(CMessage msg)
        {
            if (!base.isShow())
            {
                return;
            }
            switch (msg.m_protoBody.cmd)
            {
                case CmdEnum.lRoleInfoUpdate:
                case CmdEnum.lMapUpdate:
                    // Redraws in place with the same tab and selection, without moving the scroll
                    // position.
                    this.reset(this.m_curTab, this.m_curIndex, false);
                    break;
            }
        }

        public void onClickEmzc(ItemEmzc item)
        {
            for (int i = 0; i < this.m_emzcItems.Count; i++)
            {
                if (this.m_emzcItems[i] == item)
                {
                    this.reset(this.m_curTab, i, false);
                    break;
                }
            }
        }

        public void onClickLeftLogo()
        {
            // Switching tabs keeps the current index, subject to clamping, and scrolls to the
            // selection.
            this.reset(Tab.eLeft, this.m_curIndex, true);
        }

        public void onClickRightLogo()
        {
            this.reset(Tab.eRight, this.m_curIndex, true);
        }

        public void onClickStart()
        {
            // Uses whatever index is selected; the enabled state of m_btnStart set during the list
            // redraw is what gates this request.
            ItemEmzc emzc = this.m_emzcItems[this.m_curIndex];
            Map map = new Map();
            map.baseID = emzc.emzcBase.mapID;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.BattleStart, map);
        }

        private void resetLogoPanel()
        {
            if (this.m_groupLogoPanel.activeSelf)
            {
                // TomorrowDelaySecond is subtracted from server time before taking the weekday.
                // The left logo is open Sunday, Monday, Wednesday and Friday, the right Tuesday,
                // Thursday and Saturday, and both on Sunday.
                DayOfWeek week = TCPSession.GetDayOfWeek(MonoSingleton<NetMng>.Instance.CurServerTime32 - NetMng.TomorrowDelaySecond);
                this.m_logoLeftBtn.isEnabled = ((week == DayOfWeek.Sunday) || (week == DayOfWeek.Monday)) || ((week == DayOfWeek.Wednesday) || (week == DayOfWeek.Friday));
                this.m_logoRightBtn.isEnabled = ((week == DayOfWeek.Sunday) || (week == DayOfWeek.Tuesday)) || ((week == DayOfWeek.Thursday) || (week == DayOfWeek.Saturday));
            }
        }

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // param1 must be a Tab and param2 a boxed int, or the casts throw. param3 goes through
            // Convert.ToBoolean, so null means no scroll reset.
            this.m_curTab = (Tab) param1;
            this.m_curIndex = (int) param2;
            bool reset = Convert.ToBoolean(param3);
            this.m_groupLogoPanel.SetActive(this.m_curTab == Tab.eLogo);
            this.m_groupEmzcInfoList.SetActive(this.m_curTab != Tab.eLogo);
            this.resetLogoPanel();
            // This returns at once when the logo tab is active, since the list group is then
            // inactive.
            this.resetEmzcInfoListPanel(reset);
        }

        public enum Tab
        {
            eLogo,
            eLeft,
            eRight
        }
    }
}
