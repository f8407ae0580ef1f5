/*
 * The campaign map screen. reset picks a difficulty and a section, closes the side panels and
 * calls refresh. refresh rebuilds one ItemMap per map of that section from the table, pairs each
 * with the server's Map record, and enables the section's chest buttons and the paging buttons.
 * Clicking an unlocked map opens its info panel, whose start and sweep buttons send the map's id.
 * Clicking a chest shows its reward group and lets the player claim it with enough stars. Paging
 * and difficulty buttons just call reset again, and LocalMng's map updates call refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    // the campaign: a section's maps of a difficulty, the chosen map's start and sweep, the section's star chests
    [AddComponentMenu("GUISingletons/UITownMap")]
    public class UITownMap : IBaseUI<UITownMap>
    {
        public UISprite m_imgSectionBg1;
        public UILabel m_labelSection;
        public UILabel m_labelStar;
        public UIButton m_btnPageUp;
        public UIButton m_btnPageDown;
        public UIToggle m_toggleDifficulty1;
        public UIToggle m_toggleDifficulty2;
        public UIButton[] m_btnMapChests;
        public Transform m_mapInfoPanel;
        public UILabel m_mapInfoName;
        public UIButton m_mapInfoStartBtn;
        public Transform m_sweepPanel;
        public Transform m_panelChestView;
        public ItemSlot[] m_cv_slots;
        public UIButton m_cv_btnOK;

        public int m_curDifficulty = 1;
        public int m_curSection = 1;
        /// <summary>
        /// Set by onClickMap. onClickStart and onClickSweep read its map id.
        /// </summary>
        public ItemMap m_curViewMap;

        /// <summary>
        /// Set by onClickChest and read by onClickChestOK.
        /// </summary>
        protected MapChest m_curChest;
        protected List<ItemMap> m_itemMaps = new List<ItemMap>();

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
            for (int i = 0; i < m_btnMapChests.Length; i++)
            {
                UIEventListener.Get(m_btnMapChests[i].gameObject).onClick = onClickChest;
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

        // A: difficulty (0: normal), a: section (0: the last unlocked), B: map index to open (0: none)
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            LocalMng lm = MonoSingleton<LocalMng>.Instance;
            // A difficulty of 0 or less becomes 1. For example, 0 gives normal and 2 stays 2.
            m_curDifficulty = Mathf.Max(1, (int)param1);
            SceneInfoTab lastMap = lm.getLastUnLockMap(m_curDifficulty);
            // For example, param2 0 with a last unlocked map in section 3 opens section 3. With no
            // unlocked map, section 1 opens.
            m_curSection = (int)param2 > 0 ? (int)param2 : (lastMap == null ? 1 : lastMap.section);
            onClosePanels();
            refresh();
            int index = (int)param3;
            // Opens the info panel of the map whose index matches param3. Index 0 matches nothing.
            for (int i = 0; i < m_itemMaps.Count; i++)
            {
                if (index > 0 && m_itemMaps[i].mapBase.index == index)
                    onClickMap(m_itemMaps[i]);
            }
        }

        void refresh()
        {
            LocalMng lm = MonoSingleton<LocalMng>.Instance;
            m_toggleDifficulty1.value = m_curDifficulty == 1;
            m_toggleDifficulty2.value = m_curDifficulty == 2;
            // All old map items are destroyed on every refresh before the section is rebuilt.
            for (int i = 0; i < m_itemMaps.Count; i++)
            {
                Destroy(m_itemMaps[i].gameObject);
            }
            m_itemMaps.Clear();

            MapList mapList = lm.getMapList(m_curDifficulty, m_curSection);
            SceneInfoTab mapBase;
            // Indices count up from 1 until the table has no map there. For example, maps 1 to 5
            // give 5 items.
            for (int index = 1; (mapBase = lm.getMapBase(m_curDifficulty, m_curSection, index)) != null; index++)
            {
                // The server record is found by baseID and is null when the list has no entry for
                // that map.
                Map map = mapList == null || mapList.maps == null ? null : mapList.maps.Find(delegate(Map one) { return one.baseID == mapBase.id; });
                // Items report clicks by the method name onClickMap on this object.
                ItemMap item = ItemMap.dynamicCreate(map, mapBase, m_imgSectionBg1.depth, false, m_imgSectionBg1.cachedTransform, gameObject, "onClickMap");
                item.cacheTrans.localPosition = mapBase.iconPos;
                m_itemMaps.Add(item);
            }
            // The section title is taken from the first map, or left empty when the section has no
            // maps.
            m_labelSection.text = m_itemMaps.Count > 0 ? m_itemMaps[0].mapBase.formatSectionName : string.Empty;
            m_labelStar.text = (mapList == null ? 0 : mapList.sectionStar).ToString();

            MapChest[] chests = lm.getMapChestList(m_curDifficulty, m_curSection);
            for (int i = 0; i < m_btnMapChests.Length; i++)
            {
                // A chest button is enabled only when the chest exists, has a nonzero baseID and
                // is not yet open. Stars are checked later in the chest view.
                m_btnMapChests[i].isEnabled = i < chests.Length && chests[i].baseID != 0 && !chests[i].isOpen;
            }
            m_btnPageUp.gameObject.SetActive(m_curSection > 1);
            // The page buttons show only inside the range from 1 to the difficulty's last section.
            m_btnPageDown.gameObject.SetActive(m_curSection < lm.getMapMaxScetion(m_curDifficulty));
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (!isShow())
                return;
            switch (msg.m_protoBody.cmd)
            {
            case CmdEnum.lMapUpdate:
                refresh();
                break;
            // The sweep panel opens when the SweepMap message arrives, not when the request is
            // sent.
            case CmdEnum.SweepMap:
                m_sweepPanel.gameObject.SetActive(true);
                break;
            }
        }

        void onClickMap(ItemMap item)
        {
            // A locked map gives a red top tip, and the info panel stays closed.
            if (!MonoSingleton<LocalMng>.Instance.isMapUnlock(item.mapBase.id))
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]关卡未解锁", 28);
                return;
            }
            m_curViewMap = item;
            m_mapInfoPanel.gameObject.SetActive(true);
            m_mapInfoName.text = item.mapBase.formatName;
        }

        void onClickChest(GameObject go)
        {
            int pos = System.Array.IndexOf(m_btnMapChests, go.GetComponent<UIButton>());
            // Clickable buttons lie below the chest count, so pos is a valid index into the list.
            m_curChest = MonoSingleton<LocalMng>.Instance.getMapChestList(m_curDifficulty, m_curSection)[pos];
            MapChestInfoTab chestInfo = MonoSingleton<ResTableMng>.Instance.getInfo<MapChestInfoTab>(m_curChest.baseID);
            ItemGroupInfoTab group = MonoSingleton<ResTableMng>.Instance.getInfo<ItemGroupInfoTab>(chestInfo.itemGroupID);
            for (int i = 0; i < m_cv_slots.Length; i++)
            {
                // Slots beyond the group's entries, or all slots when there is no group, are
                // cleared.
                m_cv_slots[i].setDataEx(group != null && i < group.flagDatas.Length ? group.flagDatas[i] : null);
            }
            MapList mapList = MonoSingleton<LocalMng>.Instance.getMapList(m_curDifficulty, m_curSection);
            // OK needs an unopened chest and enough section stars. For example, 12 stars against a
            // need of 15 leaves it disabled.
            m_cv_btnOK.isEnabled = !m_curChest.isOpen && mapList != null && mapList.sectionStar >= m_curChest.needStar;
            m_panelChestView.gameObject.SetActive(true);
        }

        public void onClickChestOK()
        {
            MapChest req = new MapChest();
            req.baseID = m_curChest.baseID;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.MapChest, req);
            // The panels close right after the request is sent.
            onClosePanels();
        }

        public void onClickStart()
        {
            Map map = new Map();
            map.baseID = m_curViewMap.mapBase.id;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.BattleStart, map);
        }

        public void onClickSweep()
        {
            Map map = new Map();
            map.baseID = m_curViewMap.mapBase.id;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SweepMap, map);
        }

        public void onClosePanels()
        {
            m_mapInfoPanel.gameObject.SetActive(false);
            m_sweepPanel.gameObject.SetActive(false);
            m_panelChestView.gameObject.SetActive(false);
        }

        public void onPageUp()
        {
            // Keeps the difficulty and opens no map.
            reset(m_curDifficulty, m_curSection - 1, 0);
        }

        public void onPageDown()
        {
            reset(m_curDifficulty, m_curSection + 1, 0);
        }

        public void onClickDifficulty1()
        {
            // Section 0 lets reset open that difficulty's last unlocked section.
            reset(1, 0, 0);
        }

        public void onClickDifficulty2()
        {
            reset(2, 0, 0);
        }
    }
}
