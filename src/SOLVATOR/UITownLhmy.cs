/*
 * Drives a Unity screen for a sectioned map mode at one fixed difficulty, with side panels for map
 * details, sweeping, a ranking list and a shop. reset picks a section and fills one of two
 * background sprites with pooled map icons. Paging fills the other sprite, and Update slides both
 * until m_curDragDis reaches zero, then swaps which sprite is current. While m_curDragDis is
 * nonzero, paging and map clicks are ignored. Messages from LocalMng rebuild whatever is open, and
 * a sweep reply plays its rewards row by row in a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameNet;

namespace SOLVATOR
{
    /// <summary>
    /// Singleton UI component; the panels and widgets below are public so they can be wired in the
    /// scene, and the rest of the state is rebuilt by reset and the panel refresh methods.
    /// </summary>
    [AddComponentMenu("GUISingletons/UITownLhmy")]
    public class UITownLhmy : IBaseUI<UITownLhmy>
    {
        /// <summary>
        /// Minimum pixels the section slide moves per frame in Update; resetTopPanel also uses it
        /// as the highest ranking page (10).
        /// </summary>
        protected const int MinDragSpeed = 10;
        /// <summary>
        /// Horizontal drag delta, in pixels, below which OnDrag does not turn the page.
        /// </summary>
        protected const int MinDragDelta = 15;

        public UILabel m_labelSectionName;
        public UIButton m_btnPageUp;
        public UIButton m_btnPageDown;
        public UISprite m_imgSectionBg1;
        public UISprite m_imgSectionBg2;
        public UILabel m_labelMaxScore;
        public UILabel m_labelResetCount;
        public UIButton m_btnReset;
        public UIButton m_btnSweep;
        public UILabel m_lhmyMoney;
        public UIPanel m_mapInfoPanel;
        public UILabel m_mapInfoTitle;
        public UILabel m_mapInfoDesc;
        public UISprite m_mapInfoStar1;
        public UISprite m_mapInfoStar2;
        public UISprite m_mapInfoStar3;
        public ItemSlot[] m_mapInfoSlots;
        public UIButton m_mapInfoStartBtn;
        public UILabel m_mapPower;
        public UILabel[] m_scoreCond;
        public UIPanel m_sweepPanel;
        public UIScrollView m_sweepResultPanel;
        public UILabel m_sweepTitle;
        public UILabel m_sweepCost;
        public UISprite m_sweepBG;
        public UIButton m_sweepCloseBtn;
        public UIButton m_sweepOkBtn;
        public UIEventTrigger m_sweepCloseMask;
        public UIPanel m_topPanel;
        public UIScrollView m_topScrollView;
        public UISprite m_topPanelBg;
        /// <summary>
        /// Created on first need by resetTopPanel, then only shown or hidden.
        /// </summary>
        protected ItemMore m_itemMoreUp;
        protected ItemMore m_itemMoreDown;
        public UIPanel m_lhmyStorePanel;
        public UIScrollView m_lhmyStoreScrollView;
        public UISprite m_lhmyStorePanelBg;
        public UILabel m_lhmyStoreMoney;
        
        /// <summary>
        /// Pooled ranking rows, reused across pages; rows beyond the page's entries are cleared
        /// rather than destroyed.
        /// </summary>
        protected List<ItemTop> m_itemTops = new List<ItemTop>();
        /// <summary>
        /// One-based ranking page, kept between openings of the ranking panel.
        /// </summary>
        protected int m_curTopPage = 1;

        protected List<ItemStore> m_lhmyStoreItems = new List<ItemStore>();

        /// <summary>
        /// Whichever of m_imgSectionBg1/m_imgSectionBg2 currently shows m_curSection;
        /// NextSectionImg is always the other one.
        /// </summary>
        protected UISprite m_curSectionImg;
        /// <summary>
        /// Fixed at the nightmare map type; nothing in this class changes it.
        /// </summary>
        protected int m_curDifficulty = (int)MapType.eMapNightmare;
        protected int m_curSection = 1;
        /// <summary>
        /// Remaining slide distance in pixels: positive moves to the next section, negative to the
        /// previous one, zero means no slide is running.
        /// </summary>
        protected int m_curDragDis;
        protected int m_curSectionCount;
        /// <summary>
        /// Set in reset when LocalMng has no map list for section 1; while true, the section and
        /// map arguments of reset are ignored and local updates trigger a full reset.
        /// </summary>
        protected bool m_curSectionTemp;
        /// <summary>
        /// Pooled sweep result rows, grown by runSweepRewardAni and cleared by resetSweepPanel.
        /// </summary>
        protected List<ItemSweepReward> m_itemSweepRewards = new List<ItemSweepReward>();
        
        /// <summary>
        /// Map shown in the info panel; onClickStart reads its base id, and resetMapInfoPanel sets
        /// it, to null when hiding.
        /// </summary>
        [System.NonSerialized]
        public ItemMap m_curViewMap;
        
        /// <summary>
        /// Returns the background sprite that is not current, or null if m_curSectionImg is neither
        /// of the two.
        /// </summary>
        protected UISprite NextSectionImg
        {
            get
            {
                if (m_curSectionImg == m_imgSectionBg1)
                {
                    return m_imgSectionBg2;
                }
                
                if (m_curSectionImg == m_imgSectionBg2)
                {
                    return m_imgSectionBg1;
                }
                
                return null;
            }
        }
        
        /// <summary>
        /// Hides the map info and ranking panels, registers the UI for scene release and subscribes
        /// to local messages; OnDestroy undoes the subscription.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_mapInfoPanel.gameObject.SetActive(false);
            m_topPanel.gameObject.SetActive(false);
            IBaseUIShareData.regeditSceneReleaseUI(this);
            
            LocalMng.Instance.regeditListener(onSendLocalMsg);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribes only while LocalMng still has an instance.
            if (LocalMng.HasInstance)
            {
                LocalMng.Instance.releaseListener(onSendLocalMsg);
            }
        }
        
        /// <summary>
        /// Hides the map info, ranking and shop panels before the base show runs.
        /// </summary>
        public override void show(object param1, object param2, object param3)
        {
            m_mapInfoPanel.gameObject.SetActive(false);
            m_topPanel.gameObject.SetActive(false);
            m_lhmyStorePanel.gameObject.SetActive(false);
            
            base.show(param1, param2, param3);
        }
        /// <summary>
        /// param2 is the section to show and param3 a one-based map index to open; both are cast
        /// straight to int, so a null or non-int argument throws.
        /// </summary>
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            
            int section = (int)param2;
            int scoreMapIndex = (int)param3;
            // A positive section is honoured only when section 1 has a map list; otherwise the
            // view falls back to the section of the last unlocked map, e.g. reset(x, 0, 0) lands
            // on the player's current section.
            if (section > 0 && !m_curSectionTemp)
            {
                m_curSection = section;
            }
            else
            {
                m_curSectionTemp = LocalMng.Instance.getMapList(m_curDifficulty, 1) == null;
                m_curSection = LocalMng.Instance.getLastUnLockMap(m_curDifficulty).section;
            }
            // Counts distinct sections for the difficulty.
            m_curSectionCount = getSectionCount(m_curDifficulty);
            
            // Puts the view back to a still state: first sprite at the origin, second hidden, no
            // slide running.
            m_curSectionImg = m_imgSectionBg1;
            m_imgSectionBg1.cachedTransform.localPosition = Vector3.zero;
            m_imgSectionBg2.gameObject.SetActive(false);
            m_curDragDis = 0;

            setSectionMaps(m_curSectionImg, m_curDifficulty, m_curSection);
            
            resetSectionOther();
            
            m_mapInfoPanel.gameObject.SetActive(false);
            m_sweepPanel.gameObject.SetActive(false);
            
            // Opens a map through onClickMap, so its lock and completed checks still apply; e.g.
            // scoreMapIndex 3 opens the third icon, and an index past the icon count is ignored.
            if (scoreMapIndex > 0 && !m_curSectionTemp)
            {
                ItemMap[] itemMaps = m_curSectionImg.gameObject.GetComponentsInChildren<ItemMap>();
                if (scoreMapIndex <= itemMaps.Length)
                {
                    onClickMap(itemMaps[scoreMapIndex - 1]);
                }
            }
            
            // The shop is refreshed only if it is already open.
            if (m_lhmyStorePanel.gameObject.activeSelf)
            {
                resetLhmyStorePanel();
            }
        }
        
        /// <summary>
        /// Fills a background sprite with one icon per table row of the section, reusing existing
        /// ItemMap children by position and creating more as needed. Table row i is paired with
        /// server map i, so both lists must share order; with 5 old icons and 3 rows, 3 are
        /// refilled and 2 cleared with nulls. Icons are chained with lineTo in id order, and the
        /// last is given lineTo(null).
        /// </summary>
        private void setSectionMaps(UISprite sectionImg, int difficulty, int section)
        {
            sectionImg.spriteName = getSectionBg(difficulty, section);
            
            MapList mapList = LocalMng.Instance.getMapList(difficulty, section);
            List<SceneInfoTab> mapBases = getSectionMapBases(difficulty, section);
            
            ItemMap[] oldItemMaps = sectionImg.gameObject.GetComponentsInChildren<ItemMap>();
            // A missing list or map collection counts as zero maps, so every icon gets a null map.
            int mapCount = mapList == null || mapList.maps == null ? 0 : mapList.maps.Count;
            int mapBaseCount = mapBases.Count;
            int oldItemCount = oldItemMaps.Length;
            
            ItemMap lastItem = null;
            // Fetched once so each icon compares against the same last unlocked map.
            SceneInfoTab lastUnLockMapBase = LocalMng.Instance.getLastUnLockMap(difficulty);
            for (int i = 0, imax = Mathf.Max(oldItemCount, mapBaseCount); i < imax; i++)
            {
                if (i < mapBaseCount)
                {
                    Map map = null;
                    if (i < mapCount)
                    {
                        map = mapList.maps[i];
                    }
                    
                    SceneInfoTab mapBase = mapBases[i];
                    
                    ItemMap itemMap = null;
                    if (i < oldItemCount)
                    {
                        itemMap = oldItemMaps[i];
                        itemMap.setData(map, mapBase, null);
                    }
                    else
                    {
                        // New icons report clicks to onClickMap on this object.
                        itemMap = ItemMap.dynamicCreate(map, mapBase, sectionImg.depth, false, sectionImg.cachedTransform, this.gameObject, "onClickMap");
                    }
                    
                    itemMap.cacheTrans.localPosition = mapBase.iconPos;
                    if (lastItem != null)
                    {
                        lastItem.lineTo(itemMap);
                    }
                    lastItem = itemMap;
                    
                    // A map with no stars that is the last unlocked one gets its locker hidden and
                    // its real icon shown, marking it as the next playable map.
                    if (map == null || map.starCount == 0)
                    {
                        if (lastUnLockMapBase != null && lastUnLockMapBase.id == mapBase.id)
                        {
                            itemMap.locker.gameObject.SetActive(false);
                            itemMap.icon.spriteName = mapBase.icon;
                        }
                    }
                }
                else if (i < oldItemCount)
                {
                    oldItemMaps[i].setData(null, null, null);
                }
            }
            
            if (lastItem != null)
            {
                lastItem.lineTo(null);
            }
        }
        
        /// <summary>
        /// Counts distinct section numbers among SceneInfoTab rows whose difficulty equals
        /// m_curDifficulty.
        /// </summary>
        private int getSectionCount(int difficulty)
        {
            List<int> sections = new List<int>();
            
            var infoTable = ResTableMng.Instance.getTable<SceneInfoTab>();
            foreach (var pair in infoTable)
            {
                if (pair.Value.difficulty == m_curDifficulty && !sections.Contains(pair.Value.section))
                {
                    sections.Add(pair.Value.section);
                }
            }
            
            return sections.Count;
        }
        /// <summary>
        /// Collects every SceneInfoTab row of one difficulty and section.
        /// </summary>
        private List<SceneInfoTab> getSectionMapBases(int difficulty, int section)
        {
            List<SceneInfoTab> mapBases = new List<SceneInfoTab>();
            
            var infoTable = ResTableMng.Instance.getTable<SceneInfoTab>();
            foreach (var pair in infoTable)
            {
                if (pair.Value.difficulty == difficulty && pair.Value.section == section)
                {
                    mapBases.Add(pair.Value);
                }
            }
            
            // Ascending id order, so index i lines up with the server map list and with the icon
            // chain in setSectionMaps.
            mapBases.Sort((x, y) => x.id > y.id ? 1 : (x.id == y.id ? 0 : -1));
            
            return mapBases;
        }
        /// <summary>
        /// Returns the name of the first matching row in table order, or an empty string if the
        /// section has no rows.
        /// </summary>
        private string getSectionName(int difficulty, int section)
        {
            var infoTable = ResTableMng.Instance.getTable<SceneInfoTab>();
            foreach (var pair in infoTable)
            {
                if (pair.Value.difficulty == difficulty && pair.Value.section == section)
                {
                    return pair.Value.formatSectionName;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Same lookup as getSectionName, returning the background sprite name.
        /// </summary>
        private string getSectionBg(int difficulty, int section)
        {
            var infoTable = ResTableMng.Instance.getTable<SceneInfoTab>();
            foreach (var pair in infoTable)
            {
                if (pair.Value.difficulty == difficulty && pair.Value.section == section)
                {
                    return pair.Value.sectionBg;
                }
            }
            return string.Empty;
        }
        
        /// <summary>
        /// Counts maps that can be swept in the current section. Nothing is sweepable until the
        /// section's last map id is within the historical best. With section ids 101 to 105,
        /// current progress 102 and history 107: both clamp to 102 and 105, and since 102 &lt; 105
        /// the result is the map count from the last unlocked map to 105. Equal progress returns 0.
        /// </summary>
        private int getSweepCount()
        {
            List<SceneInfoTab> mapBases = getSectionMapBases(m_curDifficulty, m_curSection);
            
            int firstMapID = SceneInfoTab.getMapID(m_curDifficulty, m_curSection, 1);
            int lastMapID = SceneInfoTab.getMapID(m_curDifficulty, m_curSection, mapBases.Count);
            
            int lastPassBaseIndex = LocalMng.Instance.getLastFinishMapBaseID(m_curDifficulty);
            int lastHistoryPassBaseIndex = LocalMng.Instance.getLastHistoryFinishMapBaseID(m_curDifficulty);
            if (lastMapID > lastHistoryPassBaseIndex)
            {
                return 0;
            }
            
            lastPassBaseIndex = Mathf.Clamp(lastPassBaseIndex, firstMapID, lastMapID);
            lastHistoryPassBaseIndex = Mathf.Clamp(lastHistoryPassBaseIndex, firstMapID, lastMapID);
            if (lastPassBaseIndex < lastHistoryPassBaseIndex)
            {
                lastPassBaseIndex = LocalMng.Instance.getLastUnLockMap(m_curDifficulty).id;
                return LocalMng.Instance.getMapCountBetweenTwoMap(lastPassBaseIndex, lastHistoryPassBaseIndex);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Refreshes the section title, paging buttons, score and reset labels, button states and
        /// currency for the current section.
        /// </summary>
        private void resetSectionOther()
        {
            m_labelSectionName.text = getSectionName(m_curDifficulty, m_curSection);
            
            // Page-down stops at the section holding the last unlocked map.
            m_btnPageUp.gameObject.SetActive(m_curSection > 1);
            m_btnPageDown.gameObject.SetActive(m_curSection < LocalMng.Instance.getLastUnLockMap(m_curDifficulty).section);
            
            int lastHistoryFinishMapBaseID = LocalMng.Instance.getLastHistoryFinishMapBaseID(m_curDifficulty);
            
            TopInfo selfTopInfo = LocalMng.Instance.getSelfTopInfo(TopType.eLhmy, true);
            uint topScore = selfTopInfo == null ? 0 : selfTopInfo.score;
            
            m_labelMaxScore.text = string.Format("本周最高积分: [00ff00]{0}[-]\n历史最高关数: [00ff00]{1}[-]"
                                                 , topScore, LocalMng.Instance.getMapGlobalIndexInDifficulty(lastHistoryFinishMapBaseID) + 1);
            
            // Finds the lowest VIP level below the maximum whose reset count is positive; if none
            // has one, the requirement stays at 0.
            int requireResetVipLevel = 0;
            int maxVipLevel = LocalMng.Instance.getMaxVipLevel();
            for (int i = 0, imax = maxVipLevel; i < imax; i++)
            {
                VipInfoTab vip = LocalMng.Instance.getBaseVipByVipLevel(i);
                if (vip != null && vip.resetLhmyCount > 0)
                {
                    requireResetVipLevel = i;
                    break;
                }
            }
            // Meeting the requirement shows the remaining reset count, green when above zero and
            // red otherwise; the colour is argument {1}, so it prints before the number.
            if (LocalMng.Instance.m_roleInfo.vip != null && LocalMng.Instance.m_roleInfo.vip >= requireResetVipLevel)
            {
                m_labelResetCount.text = string.Format("今日剩余重置次数: {1}{0}"
                                                       , LocalMng.Instance.m_roleInfo.lhmyTodayRemainResetCount
                                                       , LocalMng.Instance.m_roleInfo.lhmyTodayRemainResetCount > 0 ? "[00ff00]" : "[ff0000]");
            }
            else
            {
                m_labelResetCount.text = string.Format("达到[ff0000]VIP{0}[-], 可以开启重置", requireResetVipLevel);
            }

            // Reset is clickable only while a remaining count is present and above zero.
            m_btnReset.isEnabled = LocalMng.Instance.m_roleInfo.lhmyTodayRemainResetCount != null && 
                LocalMng.Instance.m_roleInfo.lhmyTodayRemainResetCount > 0;
            m_btnSweep.isEnabled = getSweepCount() > 0;
            
            m_lhmyMoney.text = string.Format("{0}{1}", new CommonFlagData(CommonFlag.eLhmyMoney, 0).ColorCode, LocalMng.Instance.m_roleInfo.lhmyMoney);
        }
        
        /// <summary>
        /// Shows the info panel for an icon, or hides it and clears m_curViewMap when given null.
        /// </summary>
        private void resetMapInfoPanel(ItemMap itemMap)
        {
            m_curViewMap = itemMap;
            if (m_curViewMap == null)
            {
                m_mapInfoPanel.gameObject.SetActive(false);
                return;
            }
            
            m_mapInfoPanel.gameObject.SetActive(true);
            
            m_mapInfoTitle.text = itemMap.mapBase.name;
            
            // Condition label i shows the description for condition number i + 1.
            for (int i = 0, imax = m_scoreCond.Length; i < imax; i++)
            {
                string desc = LocalMng.Instance.getMapScoreDesc(itemMap.mapBase.id, i + 1);
                m_scoreCond[i].text = desc;
            }
            
            // A required power of zero or less hides the label; otherwise it is red when the
            // role's power falls short.
            int power = itemMap.mapBase.scenePower;
            if (power > 0)
            {
                m_mapPower.gameObject.SetActive(true);
                m_mapPower.text = string.Format("{0}{1}", LocalMng.Instance.m_roleInfo.power < power ? "[ff0000]" : "[00ff00]", power);
            }
            else
            {
                m_mapPower.gameObject.SetActive(false);
            }
            
            // Star k is lit when starCount is at least k; e.g. 2 stars light the first two and
            // leave the third dark.
            int starCount = itemMap.map == null ? 0 : itemMap.map.starCount;
			m_mapInfoStar1.spriteName = starCount <= 0 ? "star_b_1" : "star_b_2";
			m_mapInfoStar2.spriteName = starCount <= 1 ? "star_b_1" : "star_b_2";
			m_mapInfoStar3.spriteName = starCount <= 2 ? "star_b_1" : "star_b_2";
            
            // Preview slots past the item group's length, or all of them when the group is
            // missing, are cleared.
            ItemGroupInfoTab itemGroup = ResTableMng.Instance.getInfo<ItemGroupInfoTab>(itemMap.mapBase.viewItemGroupID);
            int itemCount = itemGroup == null ? 0 : itemGroup.flagDatas.Length;
            for (int i = 0, imax = m_mapInfoSlots.Length; i < imax; i++)
            {
                if (i < itemCount)
                {
                    m_mapInfoSlots[i].setDataEx(itemGroup.flagDatas[i], null, null);
                }
                else
                {
                    m_mapInfoSlots[i].setDataEx(null, null, null);
                }
            }
        }
        
        /// <summary>
        /// Opens the sweep panel over the map info panel. With needClearItem, every pooled result
        /// row is emptied and the scroll view is reset before new results arrive.
        /// </summary>
        private void resetSweepPanel(bool needClearItem = true)
        {
            m_sweepPanel.gameObject.SetActive(true);
            m_mapInfoPanel.gameObject.SetActive(false);
            
            if (needClearItem)
            {
                for (int i = 0, imax = m_itemSweepRewards.Count; i < imax; i++)
                {
                    m_itemSweepRewards[i].setData(null, 0);
                }
                
                m_sweepResultPanel.InvalidateBounds();
                m_sweepResultPanel.SetDragAmount(0, 1, false);
            }

            m_sweepCloseBtn.gameObject.SetActive(true);
            m_sweepOkBtn.gameObject.SetActive(true);

            // Cleared before adding, so repeated opens never stack duplicate close handlers on the
            // mask.
            m_sweepCloseMask.onClick.Clear();
            m_sweepCloseMask.onClick.Add(new EventDelegate(onCloseSweep));
            
            int count = getSweepCount();
            
            m_sweepTitle.text = string.Format("{0}: 可扫荡[00ff00]{1}[-]关", getSectionName(m_curDifficulty, m_curSection), 
                                              count);
            // The per-map diamond cost comes from a script call; e.g. 4 maps at 10 each gives 40,
            // shown red when vipMoney is below 40.
            int perCost = (int)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getSweepLhmyNeed");
            int totalCost = count * perCost;
            m_sweepCost.text = string.Format("{2}{0}[-] （每关钻石{1}）",
                                             totalCost, 
                                             perCost,
                                             LocalMng.Instance.m_roleInfo.vipMoney < totalCost ? "[ff0000]" : "[00ff00]");
            // Confirm is disabled when nothing can be swept.
            m_sweepOkBtn.isEnabled = count > 0;
        }
        
        /// <summary>
        /// Plays sweep results one row at a time. Close controls are hidden and the mask unwired so
        /// the panel stays open during playback. The yield waits one frame before the first row.
        /// </summary>
        IEnumerator runSweepRewardAni(SweepMapRewardList sweepRewards)
        {
            m_sweepCloseBtn.gameObject.SetActive(false);
            m_sweepOkBtn.gameObject.SetActive(false);
            m_sweepCloseMask.onClick.Clear();
            
            yield return 0;
            int showIndex = 0;
            int showCount = sweepRewards.rewards.Count;
            int itemViewCount = m_itemSweepRewards.Count;
            for (int i = 0, imax = Mathf.Max(itemViewCount, showCount); i < imax; i++)
            {
                if (i < showCount)
                {
                    showIndex++;
                    MapDoneReward mapDoneReward = sweepRewards.rewards[i];
                    ItemSweepReward itemSweepReward = null;
                    if (i < itemViewCount)
                    {
                        itemSweepReward = m_itemSweepRewards[i];
                        itemSweepReward.setData(mapDoneReward, showIndex);
                    }
                    else
                    {
                        itemSweepReward = ItemSweepReward.dynamicCreate(mapDoneReward, showIndex, m_sweepBG.depth, true, m_sweepResultPanel.panel.cachedTransform);
                        m_itemSweepRewards.Add(itemSweepReward);
                    }
                    
                    // Rows stack 200 pixels apart from y = 60; e.g. the third row (i = 2) sits at
                    // y = -340.
                    itemSweepReward.cacheTrans.localPosition = new Vector3(0, 60 - i * 200, 0);
                    m_sweepResultPanel.InvalidateBounds();
                    m_sweepResultPanel.SetDragAmount(0, 1, false);
                    
                    int itemCount = mapDoneReward.rewardItems == null ? 0 : mapDoneReward.rewardItems.Count;
                    // Each row holds for max(3, items) × 0.3 seconds: 1 item waits 0.9 s, 5 items
                    // wait 1.5 s.
                    yield return new WaitForSeconds(Mathf.Max(3, itemCount) * 0.3f);
                }
                else if (i < itemViewCount)
                {
                    m_itemSweepRewards[i].setData(null, 0);
                }
            }
            
            // Close controls come back, but confirm stays disabled, so the same result panel
            // cannot send another sweep.
            m_sweepCloseBtn.gameObject.SetActive(true);
            m_sweepOkBtn.gameObject.SetActive(true);
            m_sweepCloseMask.onClick.Clear();
            m_sweepCloseMask.onClick.Add(new EventDelegate(onCloseSweep));
            m_sweepOkBtn.isEnabled = false;
            
            MapDoneReward rewardReval = null;
            // onSendLocalMsg appends one end marker, so index showCount - 2 is the last reward
            // from the server; it is processed only when at least one real reward exists.
            if (showCount >= 2)
            {
                rewardReval = sweepRewards.rewards[showCount - 2];
                LocalMng.Instance.processMapDoneReward(rewardReval);
            }
        }
        /// <summary>
        /// Lays out one ranking page top-down in the scroll view, with the page clamped to 1..10.
        /// </summary>
        private void resetTopPanel()
        {
            m_topPanel.gameObject.SetActive(true);
            
            // With page 2 and 3 entries: the up button is at 145, rows at 60, -40 and -140, and
            // the down button, if the page is full, at -225.
            m_curTopPage = Mathf.Clamp(m_curTopPage, 1, MinDragSpeed);
            
            TopPage topPage = LocalMng.Instance.getTopPage(TopType.eLhmy, m_curTopPage);
            
            float cellY = 145;
            if (m_curTopPage > 1)
            {
                if (m_itemMoreUp == null)
                {
                    m_itemMoreUp = ItemMore.dynamicCreate(m_topPanelBg.depth, true, m_topScrollView.panel.cachedTransform,
                                                          this.gameObject, "onTopUp");
                }
                m_itemMoreUp.gameObject.SetActive(true);
                m_itemMoreUp.cacheTrans.localPosition = new Vector3(0, cellY, 0);
                cellY -= 85;
            }
            else if (m_itemMoreUp != null)
            {
                m_itemMoreUp.gameObject.SetActive(false);
            }
            
            int topCountInPage = topPage.topInfos == null ? 0 : topPage.topInfos.Count;
            int topItemCount = m_itemTops.Count;
            for (int i = 0, imax = Mathf.Max(topItemCount, topCountInPage); i < imax; i++)
            {
                if (i < topCountInPage)
                {
                    TopInfo topInfo = topPage.topInfos[i];
                    ItemTop itemTop = null;
                    if (i < topItemCount)
                    {
                        itemTop = m_itemTops[i];
                        itemTop.setData(topInfo, TopType.eLhmy);
                    }
                    else
                    {
                        itemTop = ItemTop.dynamicCreate(topInfo, TopType.eLhmy, m_topPanelBg.depth, true, m_topScrollView.panel.cachedTransform);
                        m_itemTops.Add(itemTop);
                    }

                    itemTop.cacheTrans.localPosition = new Vector3(0, cellY, 0);
                    cellY -= 100;
                }
                else if (i < topItemCount)
                {
                    m_itemTops[i].setData(null, TopType.eLhmy);
                }
            }
            
            // The down button appears only below the last page and when the server marks the page
            // as full.
            if (m_curTopPage < MinDragSpeed && topPage.isFull)
            {
                if (m_itemMoreDown == null)
                {
                    m_itemMoreDown = ItemMore.dynamicCreate(m_topPanelBg.depth, true, m_topScrollView.panel.cachedTransform,
                                                            this.gameObject, "onTopDown");
                }
                m_itemMoreDown.gameObject.SetActive(true);
                m_itemMoreDown.cacheTrans.localPosition = new Vector3(0, cellY + 15, 0);
            }
            else if (m_itemMoreDown != null)
            {
                m_itemMoreDown.gameObject.SetActive(false);
            }
            
            m_topScrollView.InvalidateBounds();
            // Scrolls back to the top after the rows change.
            m_topScrollView.SetDragAmount(0, 0, false);
        }
        /// <summary>
        /// Shows the shop panel, currency and store items, reusing pooled item views by position.
        /// </summary>
        private void resetLhmyStorePanel()
        {
            m_lhmyStorePanel.gameObject.SetActive(true);
            
            m_lhmyStoreMoney.text = string.Format("{0}{1}", new CommonFlagData(CommonFlag.eLhmyMoney, 0).ColorCode, LocalMng.Instance.m_roleInfo.lhmyMoney);
            
            List<StoreItem> storeItems = LocalMng.Instance.getStoreItemsByType(StoreType.eLhmyItem, true);
            
            int showItemCount = storeItems.Count;
            int itemViewCount = m_lhmyStoreItems.Count;
            for (int i = 0, imax = Mathf.Max(itemViewCount, showItemCount); i < imax; i++)
            {
                ItemStore itemStore = null;
                if (i < showItemCount)
                {
                    StoreItem storeItem = storeItems[i];
                    if (i < itemViewCount)
                    {
                        itemStore = m_lhmyStoreItems[i];
                        itemStore.setData(storeItem, null, null);
                    }
                    else
                    {
                        itemStore = ItemStore.dynamicCreate(storeItem, null, m_lhmyStorePanelBg.depth, true, m_lhmyStoreScrollView.panel.cachedTransform);
                        // Two-column grid set only when a view is created; e.g. i = 3 goes to
                        // (205, -85). Reused views keep their original slot.
                        itemStore.cacheTrans.localPosition = new Vector3(-205 + (i % 2) * 410, 60 - 145 * (i / 2), 0);
                        m_lhmyStoreItems.Add(itemStore);
                    }
                }
                else if (i < itemViewCount)
                {
                    m_lhmyStoreItems[i].setData(null, null, null);
                }
            }
            
            m_lhmyStoreScrollView.InvalidateBounds();
            m_lhmyStoreScrollView.SetDragAmount(0, 0, false);
        }
        
        /// <summary>
        /// Handles local update messages only while this screen is shown.
        /// </summary>
        private void onSendLocalMsg(GameNet.Protocol.CMessage msg)
        {
            if (!isShow())
            {
                return;
            }
            
            CmdEnum cmd = msg.m_protoBody.cmd;
            switch (cmd)
            {
            case CmdEnum.lRoleInfoUpdate:
            case CmdEnum.lMapUpdate:
            case CmdEnum.lTopUpdate:
                // With no list for section 1, a full reset runs with no section or map, falling
                // back to the last unlocked section.
                if (m_curSectionTemp)
                {
                    reset(m_curDifficulty, 0, 0);
                }
                else
                {
                    setSectionMaps(m_curSectionImg, m_curDifficulty, m_curSection);
                    // Mid-slide, the incoming sprite is rebuilt too; a negative distance means it
                    // holds the previous section, a positive one the next.
                    if (m_curDragDis != 0)
                    {
                        setSectionMaps(NextSectionImg, m_curDifficulty, m_curDragDis <= 0 ? m_curSection - 1 : m_curSection + 1);
                    }
                    resetSectionOther();
                }
                
                if (m_mapInfoPanel.gameObject.activeSelf)
                {
                    resetMapInfoPanel(m_curViewMap);
                }
                
                if (m_topPanel.gameObject.activeSelf)
                {
                    resetTopPanel();
                }
                
                if (m_lhmyStorePanel.gameObject.activeSelf)
                {
                    resetLhmyStorePanel();
                }
                
                break;
            // A sweep reply opens a cleared sweep panel, adds the end marker that
            // runSweepRewardAni relies on, and starts playback.
            case CmdEnum.LhmySweep:
                resetSweepPanel();
                SweepMapRewardList sweepRewards = (SweepMapRewardList)msg.GetProtoObj(typeof(SweepMapRewardList));
                sweepRewards.rewards.Add(new MapDoneReward() { isEnd = true });
                StartCoroutine(runSweepRewardAni(sweepRewards));
                break;
            case CmdEnum.lStoreUpdate:
                if (m_lhmyStorePanel.gameObject.activeSelf)
                {
                    resetLhmyStorePanel();
                }
                break;
            }
        }
        
        /// <summary>
        /// Advances the section slide while m_curDragDis is nonzero.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            
            if (m_curDragDis != 0)
            {
                int nextSection = m_curSection;
                
                // Speed shrinks with the remaining distance: 600 pixels left at 0.02 s per frame
                // gives 10 + 60 = 70 pixels this frame, and near the end it stays at the 10-pixel
                // floor.
                int baseSpeed = MinDragSpeed + Mathf.FloorToInt(Mathf.Abs(m_curDragDis) * Time.deltaTime * 5);
                
                if (m_curDragDis > 0)
                {
                    nextSection++;
                    m_curDragDis = Mathf.Max(0, m_curDragDis - baseSpeed);
                    // Going forward, the current sprite moves from 0 to -width while the next one
                    // moves in from +width to 0.
                    m_curSectionImg.cachedTransform.localPosition = new Vector3(m_curDragDis - m_curSectionImg.width, 0, 0);
                    NextSectionImg.cachedTransform.localPosition = m_curSectionImg.cachedTransform.localPosition + new Vector3(m_curSectionImg.width, 0, 0);
                }
                else
                {
                    nextSection--;
                    m_curDragDis = Mathf.Min(0, m_curDragDis + baseSpeed);
                    // Going back, the current sprite moves from 0 to +width while the previous one
                    // moves in from -width to 0.
                    m_curSectionImg.cachedTransform.localPosition = new Vector3(m_curSectionImg.width + m_curDragDis, 0, 0);
                    NextSectionImg.cachedTransform.localPosition = m_curSectionImg.cachedTransform.localPosition - new Vector3(m_curSectionImg.width, 0, 0);
                }
                
                // On arrival the other sprite becomes current and the labels follow the new
                // section.
                if (m_curDragDis == 0)
                {
                    m_curSection = nextSection;
                    m_curSectionImg = NextSectionImg;
                    resetSectionOther();
                }
            }
        }
        
        /// <summary>
        /// A rightward drag pages up and a leftward one pages down, once per drag event that
        /// reaches the threshold.
        /// </summary>
        private void OnDrag(Vector2 delta)
        {
            if (Mathf.Abs(delta.x) < MinDragDelta)
            {
                return;
            }
            
            if (delta.x > 0)
            {
                onPageUp();
            }
            else if (delta.x < 0)
            {
                onPageDown();
            }
        }
        
        /// <summary>
        /// Starts a slide to the previous section unless a slide is running or section 1 is
        /// showing; the incoming sprite is filled before Update moves it.
        /// </summary>
        public void onPageUp()
        {
            if (m_curDragDis != 0)
            {
                return;
            }
            
            if (m_curSection <= 1)
            {
                return;
            }
            
            m_curDragDis = -m_curSectionImg.width;
            NextSectionImg.gameObject.SetActive(true);
            setSectionMaps(NextSectionImg, m_curDifficulty, m_curSection - 1);
        }
        /// <summary>
        /// Starts a slide to the next section, capped at the section of the last unlocked map.
        /// </summary>
        public void onPageDown()
        {
            if (m_curDragDis != 0)
            {
                return;
            }
            
            if (m_curSection >= LocalMng.Instance.getLastUnLockMap(m_curDifficulty).section)
            {
                return;
            }
            
            m_curDragDis = m_curSectionImg.width;
            NextSectionImg.gameObject.SetActive(true);
            setSectionMaps(NextSectionImg, m_curDifficulty, m_curSection + 1);
        }
        
        /// <summary>
        /// Ignored during a slide; locked maps and maps whose first star shows "star_h" get a tip
        /// instead of the info panel.
        /// </summary>
        private void onClickMap(ItemMap itemMap)
        {
            if (m_curDragDis != 0)
            {
                return;
            }
            
            if (itemMap.locker.gameObject.activeSelf)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]请先通关前一个关卡", 28);
                return;
            }
            
            if (itemMap.star1.spriteName == "star_h")
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]关卡已通关", 28);
                return;
            }
            
            resetMapInfoPanel(itemMap);
        }
        
        public void onCloseMapInfo()
        {
            m_mapInfoPanel.gameObject.SetActive(false);
        }
        /// <summary>
        /// Starts a battle on the map in the info panel, so m_curViewMap must already be set.
        /// </summary>
        public void onClickStart()
        {
            Map map = new Map();
            map.baseID = m_curViewMap.mapBase.id;
            NetMng.Instance.SendProto(CmdEnum.BattleStart, map);
        }
        
        public void onClickSweep()
        {
            resetSweepPanel();
        }
        public void onCloseSweep()
        {
            m_sweepPanel.gameObject.SetActive(false);
        }
        /// <summary>
        /// Sweeps by sending the first map id of the current section.
        /// </summary>
        public void onSweepOk()
        {
            Map map = new Map();
            map.baseID = SceneInfoTab.getMapID(m_curDifficulty, m_curSection, 1);
            NetMng.Instance.SendProto(CmdEnum.LhmySweep, map);
        }
        
        /// <summary>
        /// Asks for confirmation before resetting; the dialog calls callbackReset on this object by
        /// name.
        /// </summary>
        public void onClickReset()
        {
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = "重置后将从一层重新开始，\n确定要重置？";
            UIMsgbox.option.callbackObj = this.gameObject;
            UIMsgbox.option.callbackFun = "callbackReset";
            UIMsgbox.option.contentLineWidth = 600;
            UIMsgbox.simpleShow(0, 0, 0);
            UIMsgbox.Instance.setParentUI(this);
        }
        /// <summary>
        /// Sends the reset request only on OK.
        /// </summary>
        private void callbackReset(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                NetMng.Instance.SendProto(CmdEnum.LhmyReset);
            }
        }
        
        public void onOpenTop()
        {
            resetTopPanel();
        }
        public void onCloseTop()
        {
            m_topPanel.gameObject.SetActive(false);
        }
        /// <summary>
        /// Paging only changes the page number; resetTopPanel clamps it and refetches.
        /// </summary>
        public void onTopUp()
        {
            --m_curTopPage;
            resetTopPanel();
        }
        public void onTopDown()
        {
            ++m_curTopPage;
            resetTopPanel();
        }
        
        public void onOpenStore()
        {
            resetLhmyStorePanel();
        }
        public void onCloseStore()
        {
            m_lhmyStorePanel.gameObject.SetActive(false);
        }
        /// <summary>
        /// Asks before a paid shop refresh, colouring the cost by whether vipMoney covers it; the
        /// answer comes back through callbackRefreshByMoney by name.
        /// </summary>
        public void onClickRefreshByMoney()
        {
            int cost = (int)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getRandomShopRefreshCost", StoreType.eLhmyItem);
            
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = string.Format("确定要刷新商店吗？\n需要消耗{1}{0}钻石\n[00ff00](每天00:00点自动刷新)"
                                                       , cost
                                                       , LocalMng.Instance.m_roleInfo.vipMoney >= cost ? "[00ff00]" : "[ff0000]");
            UIMsgbox.option.callbackObj = this.gameObject;
            UIMsgbox.option.callbackFun = "callbackRefreshByMoney";
            UIMsgbox.option.contentLineWidth = 600;
            IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
            IBaseUI<UIMsgbox>.Instance.setParentUI(this);
        }
        /// <summary>
        /// On OK, sends a random refresh request with 0 as the first parameter and the shop's store
        /// type as the second.
        /// </summary>
        private void callbackRefreshByMoney(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                ProtoInt pro = new ProtoInt();
                pro.param = 0;
                pro.param2 = (int)StoreType.eLhmyItem;
                NetMng.Instance.SendProto(CmdEnum.StoreRandomRefresh, pro);
            }
        }
    }
}
