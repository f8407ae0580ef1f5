/*
 * Lists the mergeable suit items of one vocation as a grid of slots, shows the picked item with
 * its costs and success rate, and sends an exchange request for it. reset fills the slots from
 * LocalMng.getMergeSuits and selects the first item. onClickItem fills the detail side from that
 * item's ExchangeInfoTab, and onClickMerge sends that exchange's id. An Exchange or bag update
 * while the window is shown runs reset again with the same vocation and tab, so the counts and the
 * list follow the server.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    // the smith: merge suit equipment of a vocation from its fragments
    [AddComponentMenu("GUISingletons/UITownMerge")]
    public class UITownMerge : IBaseUI<UITownMerge>
    {
        public enum Tab
        {
            eMerge,
        }

        /// <summary>
        /// One toggle per vocation; a toggle's position in this array is the vocation index that
        /// reset takes.
        /// </summary>
        public UIToggle[] m_toggleJobs;
        public UISprite m_mergeListBg;
        public UIScrollView m_mergeScrollView;
        public ItemSlot m_curSlot;
        public UILabel m_labelName;
        public UILabel m_labelCost;
        public UILabel m_labelRate;
        public UIButton m_btnMerge;

        protected int m_curVocIndex;
        protected Tab m_curTab;
        protected ExchangeInfoTab m_curExchange;
        /// <summary>
        /// Pooled slots, grown on demand and never removed; slots past the item count stay in place
        /// with null data.
        /// </summary>
        protected List<ItemSlot> m_slots = new List<ItemSlot>();

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
            for (int i = 0; i < m_toggleJobs.Length; i++)
            {
                UIEventListener.Get(m_toggleJobs[i].gameObject).onClick = onClickJob;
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

        // A: vocation index, a: tab
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // The index is clamped to 0..2, so the -1 that onClickJob gets for an unknown toggle
            // selects the first vocation.
            m_curVocIndex = Mathf.Clamp((int)param1, 0, 2);
            m_curTab = (Tab)param2;
            for (int i = 0; i < m_toggleJobs.Length; i++)
            {
                m_toggleJobs[i].value = i == m_curVocIndex;
            }
            List<Item> items = new List<Item>();
            // All suits of the vocation are flattened into one list, suit by suit, in the
            // dictionary's value order.
            foreach (List<Item> suit in MonoSingleton<LocalMng>.Instance.getMergeSuits(m_curVocIndex).Values)
            {
                items.AddRange(suit);
            }
            // Runs to the larger count, so new slots are created for extra items and leftover
            // slots are emptied.
            for (int i = 0, imax = Mathf.Max(items.Count, m_slots.Count); i < imax; i++)
            {
                if (i >= m_slots.Count)
                {
                    m_slots.Add(ItemSlot.dynamicCreate(null, null, m_mergeListBg.depth, true, m_mergeScrollView.panel.cachedTransform, gameObject, "onClickItem"));
                    // Four columns 100 apart: slot 5 lands in column 1, row 1, at (-50, 50).
                    m_slots[i].cacheTrans.localPosition = new Vector3(-150f + i % 4 * 100f, 150f - i / 4 * 100f, 0f);
                }
                m_slots[i].setData(i < items.Count ? items[i] : null);
            }
            if (items.Count > 0)
            {
                // Selects the first item so the detail side never shows a stale exchange while the
                // list has items.
                onClickItem(m_slots[0]);
            }
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && (msg.m_protoBody.cmd == CmdEnum.Exchange || msg.m_protoBody.cmd == CmdEnum.lBagItemUpdate))
            {
                reset(m_curVocIndex, m_curTab, true);
            }
        }

        void onClickJob(GameObject go)
        {
            reset(System.Array.IndexOf(m_toggleJobs, go.GetComponent<UIToggle>()), m_curTab, true);
        }

        void onClickItem(ItemSlot slot)
        {
            m_curExchange = MonoSingleton<ResTableMng>.Instance.getInfo<ExchangeInfoTab>(slot.item.baseID);
            m_curSlot.setData(slot.item);
            m_labelName.text = slot.item.name;
            string cost = string.Empty;
            foreach (CommonFlagData data in m_curExchange.costs)
            {
                int own = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(data.ID);
                // NGUI colour markup: owned/needed turns green when enough is owned and red
                // otherwise, and [-] ends the colour.
                cost += string.Format("{0} {1}{2}/{3}[-]\n", data.Name, own >= data.Count ? "[00ff00]" : "[ff0000]", own, data.Count);
            }
            m_labelCost.text = cost;
            m_labelRate.text = string.Format("成功率 {0}%", m_curExchange.sucRate);
            // The merge button follows the table's costEnough flag, not the per-line counts
            // computed above.
            m_btnMerge.isEnabled = m_curExchange.costEnough;
        }

        public void onClickMerge()
        {
            ExchangeInfo msgbody = new ExchangeInfo();
            msgbody.baseID = m_curExchange.id;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.Exchange, msgbody);
        }
    }
}
