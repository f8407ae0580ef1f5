/*
 * Shows the daily mission list in a scroll view and keeps it current. Awake registers the UI for
 * scene release and subscribes to local messages, and OnDestroy unsubscribes. reset fetches the
 * daily mission entries, sorts them, and fills rows in sorted order, reusing existing rows by
 * index and creating new ones past the old count. While the UI is shown, a mission-update message
 * re-runs reset and keeps the scroll position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UITownMission")]
    public class UITownMission : IBaseUI<UITownMission>
    {
        public UIScrollView m_missionScrollView;
        public UISprite m_missionPanelBg;

        /// <summary>
        /// Row items, one per entry shown by an earlier reset; the index matches the sorted entry
        /// order.
        /// </summary>
        public List<ItemMission> m_itemMissions = new List<ItemMission>();

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        /// <summary>
        /// The HasInstance check skips unsubscribing once the LocalMng singleton is gone, which can
        /// happen during teardown.
        /// </summary>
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
            // A false or null third parameter moves the view back to the top, and true keeps it
            // where it is. The message handler passes true.
            bool shouldResetScroll = !Convert.ToBoolean(param3);
            // Taken before any rows are added, so the loop below can tell reused rows from new
            // ones.
            int oldCount = m_itemMissions.Count;
            List<MissionInfoTab> missionInfoTabs = MonoSingleton<LocalMng>.Instance.getMissionBaseListByType(MissionType.eEveryDay);
            // Order: entries that have a Mission record come first, and among those, unfinished
            // missions before finished ones. Then entries open on the client, then entries whose
            // complete count has reached needComplete. Lower needLevel and then lower id break the
            // remaining ties.
            missionInfoTabs.Sort(delegate (MissionInfoTab m, MissionInfoTab n)
            {
                Mission mission = MonoSingleton<LocalMng>.Instance.getMission(m.id);
                Mission mission2 = MonoSingleton<LocalMng>.Instance.getMission(n.id);
                if(mission != null && mission2 == null)
                {
                    return -1;
                }
                if(mission == null && mission2 != null)
                {
                    return 1;
                }
                if(mission != null && mission2 != null)
                {
                    //进行中的排序在前
                    if(!mission.isFinish && mission2.isFinish)
                    {
                        return -1;
                    }
                    if(mission.isFinish && !mission2.isFinish)
                    {
                        return 1;
                    }
                }

                if (m.IsOpenByClient && !n.IsOpenByClient)
                {
                    return -1;
                }
                if (!m.IsOpenByClient && n.IsOpenByClient)
                {
                    return 1;
                }
                // This is checked only when both entries have records, so a null record never
                // reaches the complete comparison.
                if (mission != null && mission2 != null)
                {
                    if (mission.complete >= m.needComplete && mission2.complete < n.needComplete)
                    {
                        return -1;
                    }
                    if (mission.complete < m.needComplete && mission2.complete >= n.needComplete)
                    {
                        return 1;
                    }
                }

                if (m.needLevel < n.needLevel)
                {
                    return -1;
                }
                if (m.needLevel > n.needLevel)
                {
                    return 1;
                }
                if (m.id < n.id)
                {
                    return -1;
                }
                if (m.id > n.id)
                {
                    return 1;
                }
                return 0;
            });
            for (int i = 0, n = missionInfoTabs.Count; i < n; i++)
            {
                MissionInfoTab item = missionInfoTabs[i];
                Mission mission = MonoSingleton<LocalMng>.Instance.getMission(item.id);

                ItemMission itemMission = null;
                // Existing rows are updated in place with setData, so only entries beyond oldCount
                // create new objects.
                if (i < oldCount)
                {
                    itemMission = m_itemMissions[i];
                    itemMission.setData(mission, item);
                }
                else
                {
                    itemMission = ItemMission.dynamicCreate(mission, item, m_missionPanelBg.depth, true, m_missionScrollView.panel.cachedTransform);
                    // Rows step down 130 units each from 135. For example, i = 0 sits at 135 and i
                    // = 2 at -125.
                    itemMission.cacheTrans.localPosition = new Vector3(0, 135 - 130 * i, 0);
                    m_itemMissions.Add(itemMission);
                }
            }

            if (shouldResetScroll)
            {
                // Bounds are recalculated before the drag reset, so the new rows count toward the
                // scroll extent.
                m_missionScrollView.InvalidateBounds();
                m_missionScrollView.SetDragAmount(0, 0, false);
            }
        }

        private void onSendLocalMsg(GameNet.Protocol.CMessage msg)
        {
            // Updates that arrive while the UI is hidden are ignored, so the list is rebuilt only
            // through a later reset.
            if (!isShow())
            {
                return;
            }
            CmdEnum cmd = msg.m_protoBody.cmd;
            switch (cmd)
            {
                case CmdEnum.lMissionUpdate:
                    {
                        reset(0, 0, true);
                    }
                    break;
            }
        }
    }
}
