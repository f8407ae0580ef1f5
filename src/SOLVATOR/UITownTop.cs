/*
 * Shows one page of a leaderboard for one of four ranking types, with the player's own rank above
 * it. reset is the single entry point: the type toggles, the page-up and page-down items and a
 * top-list update message all call it with a type and a page, and it rebuilds the view from
 * LocalMng's cached pages. Row items are pooled in m_itemTops and reused across calls, and surplus
 * rows get null data instead of being destroyed. The two page items are created on first need and
 * afterwards only shown or hidden. All items are stacked downward from a fixed Y of 135.
 */
using System.Collections.Generic;
using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UITownTop")]
    public class UITownTop : IBaseUI<UITownTop>
    {
        public UIToggle m_togglePower;
        public UIToggle m_togglePVP;
        public UIToggle m_togglePVP2;
        public UIToggle m_toggleMap;
        public UILabel  m_myRank;
        public UIScrollView m_topScrollView;
        public UISprite m_topPanelBg;

        /// <summary>
        /// Current type and page, kept so onSendLocalMsg and the page items can rebuild the same or
        /// a neighbouring page.
        /// </summary>
        protected TopType m_curTopType = TopType.ePower;
        /// <summary>
        /// Pooled row items, index-aligned with the rows of the shown page; items are only ever
        /// added.
        /// </summary>
        protected List<ItemTop> m_itemTops = new List<ItemTop>();
        /// <summary>
        /// Pages are numbered from 1, and reset keeps this within 1 to 10.
        /// </summary>
        protected int m_curTopPage = 1;
        /// <summary>
        /// Created on the first visit to a page after page 1 and then only toggled; clicking it
        /// sends onTopUp to this object, as the down item sends onTopDown.
        /// </summary>
        protected ItemMore m_itemMoreUp;
        protected ItemMore m_itemMoreDown;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Releasing is skipped when no LocalMng instance exists at destroy time.
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param0, object param1, object param2)
        {
            base.reset(param0, param1, param2);

            // Unboxing through int accepts both a boxed int and a boxed TopType, since the runtime
            // allows unboxing an enum to its underlying type.
            m_curTopType = (TopType)(int)param0;
            // Clamping makes a request for page 0 show page 1 and a request for page 11 show page
            // 10.
            m_curTopPage = Mathf.Clamp((int)param1, 1, 10);

            // Exactly one toggle ends up on, matching the requested type, so the tab row also
            // follows types passed in from outside.
            m_togglePower.value = m_curTopType == TopType.ePower;
            m_togglePVP.value = m_curTopType == TopType.ePVP;
            m_togglePVP2.value = m_curTopType == TopType.ePVP2;
            m_toggleMap.value = m_curTopType == TopType.eMap;
            // No info, or a rank of 0 or below, is shown as unranked in red; otherwise the rank
            // number is shown in green.
            TopInfo myTopInfo = MonoSingleton<LocalMng>.Instance.getSelfTopInfo(m_curTopType, true);
            if (myTopInfo != null 
                && myTopInfo.rank > 0)
            {
                m_myRank.text = string.Format("当前排名: [00ff00]{0}", myTopInfo.rank);
            }
            else
            {
                m_myRank.text = "当前排名: [ff0000]未上榜";
            }

            // topPage is dereferenced below without a null check, so getTopPage must return a page
            // for each type and each page from 1 to 10.
            TopPage topPage = MonoSingleton<LocalMng>.Instance.getTopPage(m_curTopType, m_curTopPage);
            // Running Y for the next item. For page 2 with 10 rows: up item at 135, rows at 50,
            // -50 … -850, and the down item at -950 + 15 = -935.
            float curEditY = 135f;
            // The up item appears on every page after the first and moves the rows down by 85.
            if (m_curTopPage > 1)
            {
                if (m_itemMoreUp == null)
                    m_itemMoreUp = ItemMore.dynamicCreate(
                        m_topPanelBg.depth, true, m_topScrollView.panel.cachedTransform,
                        gameObject, "onTopUp");
                m_itemMoreUp.gameObject.SetActive(true);

                m_itemMoreUp.cacheTrans.localPosition = new Vector3(0, curEditY, 0);
                curEditY -= 85;
            }
            else if (m_itemMoreUp != null)
            {
                m_itemMoreUp.gameObject.SetActive(false);
            }

            int topRankCount = topPage.topInfos == null ? 0 : topPage.topInfos.Count;
            int oldItemTopRankCount = m_itemTops.Count;
            // Walks the larger of the pool size and the row count. Rows on the page reuse pooled
            // items first and create new ones after that; pooled items past the page get null data
            // and keep their old position.
            for (int i = 0, imax = Mathf.Max(oldItemTopRankCount, topRankCount); i < imax; ++i)
            {
                if (i < topRankCount)
                {
                    TopInfo curTopInfo = topPage.topInfos[i];
                    ItemTop curItemTop = null;
                    if (i < oldItemTopRankCount)
                    {
                        curItemTop = m_itemTops[i];
                        curItemTop.setData(curTopInfo, m_curTopType);
                    }
                    else
                    {
                        curItemTop = ItemTop.dynamicCreate(
                            curTopInfo, m_curTopType,
                            m_topPanelBg.depth, true,
                            m_topScrollView.panel.cachedTransform);
                        m_itemTops.Add(curItemTop);
                    }
                    curItemTop.cacheTrans.localPosition = new Vector3(0, curEditY, 0);
                    curEditY -= 100;
                }
                else if (i < oldItemTopRankCount)
                {
                    m_itemTops[i].setData(null, m_curTopType);
                }
            }

            // The down item is offered only below page 10 and when topPage.isFull is set, placed
            // 15 above the next free slot.
            if (m_curTopPage < 10 && topPage.isFull)
            {
                if (m_itemMoreDown == null)
                    m_itemMoreDown = ItemMore.dynamicCreate(
                        m_topPanelBg.depth, true, m_topScrollView.panel.cachedTransform,
                        gameObject, "onTopDown");
                m_itemMoreDown.gameObject.SetActive(true);

                m_itemMoreDown.cacheTrans.localPosition = new Vector3(0, curEditY + 15, 0);
            }
            else if (m_itemMoreDown != null)
            {
                m_itemMoreDown.gameObject.SetActive(false);
            }

            // Bounds are recalculated after items move, then the view scrolls back to its start so
            // a new page opens at its first row.
            m_topScrollView.InvalidateBounds();
            m_topScrollView.SetDragAmount(0f, 0f, false);
        }

        void onSendLocalMsg(CMessage msg)
        {
            // Updates are ignored while the panel is hidden.
            if (!isShow())
                return;

            CmdEnum curCmd = msg.m_protoBody.cmd;
            if (curCmd == CmdEnum.lTopUpdate)
            {
                // A top-list update redraws the same type and page.
                reset(m_curTopType, m_curTopPage, 0);
            }
        }

        public void onChoosePower()
        {
            // Each handler returns early unless its toggle is now on; a switch of type always
            // opens page 1.
            if (m_togglePower.value)
                reset(TopType.ePower, 1, 0);
        }

        public void onChoosePVP()
        {
            if (m_togglePVP.value)
                reset(TopType.ePVP, 1, 0);
        }
        public void onChoosePVP2()
        {
            if (m_togglePVP2.value)
                reset(TopType.ePVP2, 1, 0);
        }
        public void onChooseMap()
        {
            if (m_toggleMap.value)
                reset(TopType.eMap, 1, 0);
        }

        public void onTopUp()
        {
            // Page bounds are not checked here, because reset clamps the page.
            reset(m_curTopType, m_curTopPage - 1, 0);
        }
        public void onTopDown()
        {
            reset(m_curTopType, m_curTopPage + 1, 0);
        }
    }
}
