/*
 * Title panel that lists titles from the title table, either all of them or only those the role
 * has gained, and shows the selected title's name, power and gain condition. reset rebuilds the
 * list by reusing existing ItemTitle rows and creating new rows only when the list grows, then
 * selects the first row. While the panel is shown, a role-info update rebuilds the list on the
 * current tab. The listener registered in Awake is released on destroy if LocalMng still exists.
 * onClickDress asks the server to wear the selected title, but only if it is gained.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    // all titles: got, worn, how to gain; the chosen one's power and condition
    [AddComponentMenu("GUISingletons/UITownTitle")]
    public class UITownTitle : IBaseUI<UITownTitle>
    {
        public enum Tab
        {
            none,
            eGot,
        }

        public UISprite m_titleListBg;
        public UIScrollView m_titleScrollView;
        public UILabel m_labelName;
        public UILabel m_labelPower;
        public UILabel m_labelCond;

        protected Tab m_curTab;
        protected TitleInfoTab m_curTitle;
        /// <summary>
        /// Rows are kept between resets and never removed; rows past the current title count are
        /// given null data instead.
        /// </summary>
        protected List<ItemTitle> m_itemTitles = new List<ItemTitle>();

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

        // A: Tab.none = all titles, Tab.eGot = only the gained ones
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // param1 must hold a Tab value; the tab is remembered so that a role-info update can
            // rebuild the same view.
            m_curTab = (Tab)param1;
            LocalMng lm = MonoSingleton<LocalMng>.Instance;
            List<TitleInfoTab> titles = new List<TitleInfoTab>();
            foreach (TitleInfoTab title in MonoSingleton<ResTableMng>.Instance.getTable<TitleInfoTab>().Values)
            {
                if (m_curTab == Tab.none || lm.isTitleGain(title.id))
                    titles.Add(title);
            }
            // Loops over the larger of the two counts so that surplus old rows are cleared; e.g.
            // with 3 titles and 5 rows, rows 3 and 4 get setData(null, false, false).
            for (int i = 0, imax = Mathf.Max(titles.Count, m_itemTitles.Count); i < imax; i++)
            {
                TitleInfoTab title = i < titles.Count ? titles[i] : null;
                bool got = title != null && lm.isTitleGain(title.id);
                // A title counts as worn only when it is gained and its id matches the role's
                // current title baseID.
                bool worn = got && lm.m_roleInfo.curTitle != null && lm.m_roleInfo.curTitle.baseID == title.id;
                if (i >= m_itemTitles.Count)
                {
                    m_itemTitles.Add(ItemTitle.dynamicCreate(title, got, worn, m_titleListBg.depth, true, m_titleScrollView.panel.cachedTransform));
                    // New rows are stacked 100 units apart, downward from y = 180, so row 2 sits
                    // at y = -20.
                    m_itemTitles[i].cacheTrans.localPosition = new Vector3(0f, 180f - 100f * i, 0f);
                }
                else
                {
                    m_itemTitles[i].setData(title, got, worn);
                }
            }
            if (titles.Count > 0)
            {
                // With no titles nothing is selected, and m_curTitle keeps its previous value.
                onClickItem(m_itemTitles[0]);
            }
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && msg.m_protoBody.cmd == CmdEnum.lRoleInfoUpdate)
            {
                // Rebuilding also reselects the first row, so the selection resets after every
                // role update.
                reset(m_curTab, null, null);
            }
        }

        public void onClickItem(ItemTitle item)
        {
            m_curTitle = item.titleTab;
            m_labelName.text = item.titleTab.name;
            m_labelPower.text = string.Format("战力 {0}", MonoSingleton<LocalMng>.Instance.getTitlePower(item.titleTab));
            m_labelCond.text = item.titleTab.gainCond;
        }

        public void onClickTabAll()
        {
            reset(Tab.none, null, null);
        }

        public void onClickTabGot()
        {
            reset(Tab.eGot, null, null);
        }

        // the chosen title worn, if gained
        public void onClickDress()
        {
            // No request is sent unless a title is selected and the role has gained it.
            if (m_curTitle != null && MonoSingleton<LocalMng>.Instance.isTitleGain(m_curTitle.id))
            {
                Title req = new Title();
                req.baseID = m_curTitle.id;
                req.isDressed = true;
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.TitleDressed, req);
            }
        }
    }
}
