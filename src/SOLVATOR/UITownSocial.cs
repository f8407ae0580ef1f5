/*
 * Shows the role's friends or the recommended players in two grids, only one of which is visible
 * at a time. reset picks the list by its first argument and rebuilds that grid, and a social
 * update rebuilds whichever grid is showing. findFirstItemSocial returns the first recommended
 * entry whose add button is showing.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    // friends and recommended players
    [AddComponentMenu("GUISingletons/UITownSocial")]
    public class UITownSocial : IBaseUI<UITownSocial>
    {
        public UIButton m_btnFriends;
        public UIButton m_btnRecommend;
        public GameObject m_groupFriends;
        public GameObject m_groupRecommends;
        public UIGridDyn m_gridFriends;
        public UIGridDyn m_gridRecommends;
        public UILabel m_labelFriendCount;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
            m_gridFriends.m_itemPrefabName = "ItemSocial";
            m_gridRecommends.m_itemPrefabName = "ItemSocial";
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        // A: 1 = recommends
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // Any value but 1 shows the friends.
            bool recommends = (int)param1 == 1;
            m_groupFriends.SetActive(!recommends);
            m_groupRecommends.SetActive(recommends);
            SocialInfoList list = recommends ? MonoSingleton<LocalMng>.Instance.getRecommendSocialInfoList() : MonoSingleton<LocalMng>.Instance.getSocialInfoList();
            UIGridDyn grid = recommends ? m_gridRecommends : m_gridFriends;
            grid.Clear();
            // A null list, or null entries, gives an empty grid.
            int count = (list == null || list.socialInfos == null) ? 0 : list.socialInfos.Count;
            for (int i = 0; i < count; i++)
            {
                grid.AddItem(i.ToString(), new GridDynItemSocial(list.socialInfos[i], 10, true, gameObject, null, null));
            }
            // The friend count is shown whichever list is open.
            m_labelFriendCount.text = string.Format("好友 {0}", MonoSingleton<LocalMng>.Instance.getSocialInfoCount());
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && msg.m_protoBody.cmd == CmdEnum.lSocialUpdate)
            {
                // The visible group decides which list is rebuilt.
                reset(m_groupRecommends.activeSelf ? 1 : 0, 0, 0);
            }
        }

        public void onClickFriends()
        {
            reset(0, 0, 0);
        }

        public void onClickRecommend()
        {
            // Asks LocalMng for the recommendations with true before reset reads them with the
            // default.
            MonoSingleton<LocalMng>.Instance.getRecommendSocialInfoList(true);
            reset(1, 0, 0);
        }

        // the first recommended player that can be added
        public ItemSocial findFirstItemSocial()
        {
            // GetComponentsInChildren without true skips inactive entries; the result is null when
            // no entry can be added.
            foreach (ItemSocial item in m_gridRecommends.GetComponentsInChildren<ItemSocial>())
            {
                if (item.btnAddFriend.gameObject.activeSelf)
                    return item;
            }
            return null;
        }
    }
}
