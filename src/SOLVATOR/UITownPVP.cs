/*
 * Runs the war temple window in modes: 0 is the mode choice, 1 and 2 are the two arenas with
 * opponent cards, and 3 hands over to the UITownWorldCup window. reset switches the mode panels,
 * closes any sub-panel and fills the cards through resetTargets. The records, rules, ranking and
 * store sub-panels share one list of spawned rows. Each opener calls onClosePanel first, which
 * hides all four and destroys those rows. Top and role-info updates while shown refresh the cards
 * and rebuild whichever list panel is open.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    // the war temple: choose arena (1), 3v3 arena (2) or the league (3); fight an opponent; records, rules, ranking, score
    [AddComponentMenu("GUISingletons/UITownPVP")]
    public class UITownPVP : IBaseUI<UITownPVP>
    {
        /// <summary>
        /// 0 is the mode choice, 1 and 2 are the arenas; 3 is set only just before hiding for the
        /// league.
        /// </summary>
        public int m_curMode;
        public GameObject m_groupModePanel;
        public UIButton m_btnMode1;
        public UIButton m_btnMode2;
        public UIButton m_btnMode3;
        public GameObject m_groupFightPanel;
        public ItemPVP[] m_pvpTargets;
        public UILabel m_labelRank;
        public UILabel m_labelRemain;
        public Transform m_pvpRecordPanel;
        public Transform m_pvpRulePanel;
        public Transform m_pvpTopPanel;
        public Transform m_pvpStorePanel;
        public UILabel m_labelScore;

        /// <summary>
        /// Rows spawned by the record or ranking panel; onClosePanel destroys them all.
        /// </summary>
        protected List<GameObject> m_listRows = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
            // a card, or its OK button, challenges
            for (int i = 0; i < m_pvpTargets.Length; i++)
            {
                UIEventListener.Get(m_pvpTargets[i].gameObject).onClick = onClickTarget;
                UIEventListener.Get(m_pvpTargets[i].btnOK.gameObject).onClick = onClickTarget;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            m_curMode = (int)param1;
            m_groupModePanel.SetActive(m_curMode == 0);
            // Mode 3 never reaches here through reset, so both groups are hidden only for modes
            // other than 0, 1 and 2.
            m_groupFightPanel.SetActive(m_curMode == 1 || m_curMode == 2);
            onClosePanel();
            // Passes false, so the cached targets are used; only the refresh button passes true.
            resetTargets(false);
        }

        void resetTargets(bool force)
        {
            // Outside the arenas there are no cards to fill.
            if (m_curMode != 1 && m_curMode != 2)
                return;
            LocalMng lm = MonoSingleton<LocalMng>.Instance;
            TopPage page = m_curMode == 1 ? lm.getPVPTargetTopInfos(force) : lm.getPVPTargetTopInfos2(force);
            for (int i = 0; i < m_pvpTargets.Length; i++)
            {
                // Cards past the page's entries, or all cards when the page or its list is null,
                // get null data.
                m_pvpTargets[i].setData(page != null && page.topInfos != null && i < page.topInfos.Count ? page.topInfos[i] : null);
            }
            // Mode 1 reads the first set of role fields, mode 2 the second.
            m_labelRank.text = string.Format("最高排名: {0}", m_curMode == 1 ? lm.m_roleInfo.pvpMaxRank : lm.m_roleInfo.pvpMaxRank2);
            m_labelRemain.text = string.Format("剩余次数: {0}", m_curMode == 1 ? lm.m_roleInfo.pvpRemainCount : lm.m_roleInfo.pvpRemainCount2);
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && (msg.m_protoBody.cmd == CmdEnum.lTopUpdate || msg.m_protoBody.cmd == CmdEnum.lRoleInfoUpdate))
            {
                resetTargets(false);
                // the records and the ranking come with a top update: the open list again
                if (msg.m_protoBody.cmd == CmdEnum.lTopUpdate && m_pvpRecordPanel.gameObject.activeSelf)
                    onOpenRecord();
                else if (msg.m_protoBody.cmd == CmdEnum.lTopUpdate && m_pvpTopPanel.gameObject.activeSelf)
                    onOpenTop();
            }
        }

        void onClickTarget(GameObject go)
        {
            TopInfo target = new TopInfo();
            target.dbid = go.GetComponentInParent<ItemPVP>().pvpTopInfo.dbid;
            // Only the opponent's dbid is sent; mode 1 starts the first arena and any other mode
            // the second.
            MonoSingleton<NetMng>.Instance.SendProto(m_curMode == 1 ? CmdEnum.PVPStart : CmdEnum.PVPStart2, target);
        }

        public void onClickMode1()
        {
            reset(1, 0, 0);
        }

        public void onClickMode2()
        {
            reset(2, 0, 0);
        }

        public void onClickMode3()
        {
            m_curMode = 3;
            hide();
            // The mode is recorded before this window hides and the league window opens.
            IBaseUI<UITownWorldCup>.simpleShow(true, null, null);
        }

        public void onClickRefresh()
        {
            resetTargets(true);
        }

        public void onReturn()
        {
            // Return backs out of an arena to the mode choice, and closes the window from the mode
            // choice.
            if (m_curMode == 0)
                hide();
            else
                reset(0, 0, 0);
        }

        public void onClosePanel()
        {
            m_pvpRecordPanel.gameObject.SetActive(false);
            m_pvpRulePanel.gameObject.SetActive(false);
            m_pvpTopPanel.gameObject.SetActive(false);
            m_pvpStorePanel.gameObject.SetActive(false);
            for (int i = 0; i < m_listRows.Count; i++)
            {
                Destroy(m_listRows[i]);
            }
            m_listRows.Clear();
        }

        public void onOpenRecord()
        {
            onClosePanel();
            m_pvpRecordPanel.gameObject.SetActive(true);
            // Mode 2 reads the second record list, and every other mode the first.
            PVPRecordList records = m_curMode == 2 ? MonoSingleton<LocalMng>.Instance.getPVPRecordList2() : MonoSingleton<LocalMng>.Instance.getPVPRecordList();
            for (int i = 0, imax = (records == null || records.pvpRecords == null) ? 0 : records.pvpRecords.Count; i < imax; i++)
            {
                ItemPVPRecord row = ItemPVPRecord.dynamicCreate(records.pvpRecords[i], 10, true, m_pvpRecordPanel);
                // Rows are 80 apart from y 150 down: row 3 sits at -90.
                row.cacheTrans.localPosition = new Vector3(0f, 150f - 80f * i, 0f);
                m_listRows.Add(row.gameObject);
            }
        }

        public void onOpenRule()
        {
            onClosePanel();
            m_pvpRulePanel.gameObject.SetActive(true);
        }

        public void onOpenTop()
        {
            onClosePanel();
            m_pvpTopPanel.gameObject.SetActive(true);
            TopType topType = m_curMode == 2 ? TopType.ePVP2 : TopType.ePVP;
            // Always page 1 of the ranking for the current arena.
            TopPage page = MonoSingleton<LocalMng>.Instance.getTopPage(topType, 1);
            for (int i = 0, imax = (page == null || page.topInfos == null) ? 0 : page.topInfos.Count; i < imax; i++)
            {
                ItemTop row = ItemTop.dynamicCreate(page.topInfos[i], topType, 10, true, m_pvpTopPanel);
                row.cacheTrans.localPosition = new Vector3(0f, 150f - 80f * i, 0f);
                m_listRows.Add(row.gameObject);
            }
        }

        public void onOpenStore()
        {
            onClosePanel();
            m_pvpStorePanel.gameObject.SetActive(true);
            m_labelScore.text = string.Format("竞技积分: {0}", MonoSingleton<LocalMng>.Instance.m_roleInfo.pvpScore);
        }
    }
}
