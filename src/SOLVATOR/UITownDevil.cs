/*
 * Runs a two-view devil screen: a list of every devil in the table with three fight slots, and an
 * info view for one devil with four tabs (attributes, skills, star-up, super skill). `reset` is
 * the single entry point. Its first argument picks the view (0 for the list, otherwise a devil
 * table id), and it rebuilds only the widgets of the view and tab being shown. Every button and
 * drag handler either calls `reset` again or sends a request through `NetMng`. Local role-info and
 * bag-update messages re-run `reset` with the stored id and tab, so the screen follows the
 * player's data. Item widgets are pooled, so each refresh reuses rows created earlier.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using GameNet.Protocol;

///////////////////////////////////////////////////////////////////////////////
///
///       UI魔灵界面
///
///////////////////////////////////////////////////////////////////////////////
namespace SOLVATOR
{
    /// <summary>
    /// Singleton UI component. Its state is the viewed devil id and tab, and the public `on*`
    /// methods are the entry points bound to widgets or called by name from item callbacks.
    /// </summary>
    [AddComponentMenu("GUISingletons/UITownDevil")]
    public class UITownDevil : IBaseUI<UITownDevil>
    {
        /// <summary>
        /// Tab order is also the index order of `m_toggleTabs`, `m_toggleFlags` and the four tab
        /// groups, so `reset` can map between them by position.
        /// </summary>
        public enum Tab
        {
            eAttr,
            eSkill,
            eStarUp,
            eSuperSkill,
        }

        /// <summary>
        /// List view. It holds a two-column scrolling grid of `ItemDevil` rows plus the fight-slot
        /// widgets described below.
        /// </summary>
        public GameObject   m_groupDevilList;
        public UIScrollView m_devilListScrollView;
        public UISprite     m_devilListPanelBg;
        /// <summary>
        /// Pool of list rows. It grows when the table holds more devils than rows and never
        /// shrinks; surplus rows are blanked with `setData(null, null)`.
        /// </summary>
        public List<ItemDevil> m_devilItems = new List<ItemDevil>();
        /// <summary>
        /// These six `m_devilListSelected*` arrays are parallel and indexed by fight slot. Owners
        /// are written at indexes 0–2, so each array needs at least three entries.
        /// </summary>
        public UISprite[]   m_devilListSelectedIcons;
        public UISprite[]   m_devilListSelectedQualitys;
        public UILabel[]    m_devilListSelectedLocks;
        public UISprite[]   m_devilListSelectedFlags;
        public UILabel[]    m_devilListSelectedOwners;
        /// <summary>
        /// Each slot's drag target carries the slot's `DevilInfo` in `userData`, or null when
        /// empty. For an empty slot it also carries the fight order in `userData2`, which
        /// `onChangeFightDevil` reads.
        /// </summary>
        public ItemDragDrop[] m_devilListSelectedDragDrops;

        /// <summary>
        /// Info view for one devil: model, stars, title, the upgrade button and its cost widgets,
        /// shared by all four tabs.
        /// </summary>
        public GameObject m_groupDevilInfo;
        public UIToggle[] m_toggleTabs;
        public UISprite[] m_toggleFlags;
        public PanelModelView m_modelViewPanel;
        public UILabel    m_devilInfoTitle;
        public UISprite[] m_devilInfoStars;
        public UISprite   m_devilInfoStuffIcon;
        public UISlider   m_devilInfoExpBar;
        public UILabel    m_devilInfoExpLabel;
        public UILabel    m_devilInfoCostMoney;
        public UILabel    m_devilInfoCostTip;
        public UIButton   m_devilInfoOKBtn;
        public UILabel    m_devilInfoOKLabel;
        public UILabel    m_labelPower;

        public GameObject   m_groupAttrView;
        public UIScrollView m_groupAttrViewScrollView;
        public UILabel      m_groupAttrViewDesc1;
        public UILabel      m_groupAttrViewDesc2;

        public GameObject   m_groupSkillList;
        public UIScrollView m_skillScrollView;
        public UISprite     m_skillPanelBg;
        /// <summary>
        /// Pool of skill rows for the skill tab. It is reused the same way as `m_devilItems`.
        /// </summary>
        protected List<ItemDevilSkill> m_groupSkillItems = new List<ItemDevilSkill>();
        public GameObject   m_groupSkillView;
        public UILabel      m_groupSkillViewTitle;
        public UILabel      m_groupSkillViewLv;
        public UILabel      m_groupSkillViewDesc;

        public GameObject   m_groupStarUp;
        public UILabel      m_groupStarUpAttrDesc;
        public ItemSlot     m_groupStarUpStuffSlot;
        public UILabel      m_groupStarUpStuffName;
        public UILabel      m_groupStarUpStuffCost;
        public UIButton     m_groupStarUpOKBtn;
        public UILabel      m_groupStarUpOKLabel;

        public GameObject   m_groupSuperSkill;
        public UILabel      m_groupSuperSkillName;
        public UISprite     m_groupSuperSkillIcon;
        public UILabel      m_groupSuperSkillDesc;
        public UILabel      m_groupSuperSkillCost;
        public UILabel      m_groupSuperSkillNeed;
        public UIButton     m_groupSuperSkillOKBtn;

        /// <summary>
        /// A devil table id, or 0 meaning the list view is shown. It is stored so message-driven
        /// refreshes can rebuild the same view.
        /// </summary>
        protected int   m_curViewDevilID;
        protected Tab   m_curTab;

        //////////////////////////////////////////////////////////////////////////

        protected override void Awake()
        {
            base.Awake();

            // Registers the screen so it is released with the scene. The local-message listener is
            // what triggers the automatic refreshes in `onSendLocalMsg`.
            IBaseUIShareData.regeditSceneReleaseUI(this);
            LocalMng.Instance.regeditListener(new LocalMng.OnSendLocalMsg(onSendLocalMsg));
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // A new delegate over the same instance method compares equal to the one added in
            // `Awake`, so it can identify the registered listener. The `HasInstance` check avoids
            // touching `LocalMng` when it no longer exists.
            if (LocalMng.HasInstance) LocalMng.Instance.releaseListener(new LocalMng.OnSendLocalMsg(onSendLocalMsg));
        }

        /// <summary>
        /// Rebuilds the screen. `param3` says whether scroll views are also rewound to the top;
        /// message-driven refreshes pass false so the user's scroll position is kept.
        /// </summary>
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // These are unboxing casts. Callers must pass a boxed int, a `Tab` and a bool, or the
            // cast throws.
            m_curViewDevilID = (int)param1;
            m_curTab = (Tab)param2;
            bool bIsResetList = (bool)param3;

            // Id 0 shows the list and hides the info view. Any other id hides the list and fills
            // the info view for that devil.
            if (m_curViewDevilID == 0)
            {
                m_groupDevilList.SetActive(true);
                m_groupDevilInfo.SetActive(false);
                resetDevilList(bIsResetList);
            }
            else
            {
                m_groupDevilList.SetActive(false);
                m_groupDevilInfo.SetActive(true);

                // The model, stars, title and upgrade button are shared by all tabs, so they are
                // refreshed before the tab content.
                resetModelView(bIsResetList);

                // Setting the toggles from `m_curTab` keeps the visible tab in sync when `reset`
                // is called from code rather than from a toggle click.
                m_toggleTabs[0].value = m_curTab == Tab.eAttr;
                m_toggleTabs[1].value = m_curTab == Tab.eSkill;
                m_toggleTabs[2].value = m_curTab == Tab.eStarUp;
                m_toggleTabs[3].value = m_curTab == Tab.eSuperSkill;
                // A tab's reminder flag shows only while that tab is not selected and `LocalMng`
                // reports the action is available. Tab 0 has no flag update.
                m_toggleFlags[1].gameObject.SetActive(!m_toggleTabs[1].value && LocalMng.Instance.isCanDevilSkillUp(m_curViewDevilID, true));
                m_toggleFlags[2].gameObject.SetActive(!m_toggleTabs[2].value && LocalMng.Instance.isCanDevilStarUp(m_curViewDevilID, true));
                m_toggleFlags[3].gameObject.SetActive(!m_toggleTabs[3].value && LocalMng.Instance.isCanDevilSupperSkillUp(m_curViewDevilID, true));

                m_groupAttrView.SetActive(m_toggleTabs[0].value);
                m_groupSkillList.SetActive(m_toggleTabs[1].value);
                m_groupStarUp.SetActive(m_toggleTabs[2].value);
                m_groupSuperSkill.SetActive(m_toggleTabs[3].value);

                // Only the selected tab's content is rebuilt; the hidden groups keep whatever they
                // last showed.
                if (m_curTab == Tab.eAttr) resetAttrView(bIsResetList);
                else if (m_curTab == Tab.eSkill) resetSkillList(bIsResetList);
                else if (m_curTab == Tab.eStarUp) resetStarUp(bIsResetList);
                else if (m_curTab == Tab.eSuperSkill) resetSuperSkill(bIsResetList);
            }
        }

        /// <summary>
        /// Fills the devil grid in sorted order, reusing pooled rows and creating rows only for
        /// indexes past the pool. It then refreshes the three fight slots and their reminder flags.
        /// </summary>
        private void resetDevilList(bool isReset)
        {
            List<DevilInfoTab> listBases = getSortDevilBases();
            int nLen1 = listBases.Count;
            int nLen2 = m_devilItems.Count;
            // Iterating to the larger of the two counts covers both cases in one pass. With 5
            // devils and 7 rows, rows 0–4 get data and rows 5–6 are blanked.
            for (int i = 0, imax = Mathf.Max(nLen1, nLen2); i < imax; i++)
            {
                if (i < nLen1)
                {
                    DevilInfoTab devilBase = listBases[i];
                    DevilInfo devil = LocalMng.Instance.getDevilInfo(devilBase.id);
                    ItemDevil itemDevil = null;

                    if (i < nLen2)
                    {
                        itemDevil = m_devilItems[i];
                        itemDevil.setData(devil, devilBase);
                    }
                    else
                    {
                        // New rows report clicks to `onClickDevil` and drops to
                        // `onChangeFightDevil` through the callback name strings, so those methods
                        // must keep their names.
                        itemDevil = ItemDevil.dynamicCreate(devil, devilBase, m_devilListPanelBg.depth, true, m_devilListScrollView.panel.cachedTransform, base.gameObject, "onClickDevil");
                        itemDevil.dragDrop.callbackObj = base.gameObject;
                        itemDevil.dragDrop.callbackFun = "onChangeFightDevil";
                        m_devilItems.Add(itemDevil);
                    }

                    // Two columns 330 apart, rows 115 apart. Index 0 sits at (-165,185), 1 at
                    // (165,185), 2 at (-165,70) and 3 at (165,70).
                    itemDevil.cacheTrans.localPosition = new Vector3(-165 + i % 2 * 330, 185 - 115 * (i / 2), 0);
                }
                else if (i < nLen2)
                {
                    m_devilItems[i].setData(null, null);
                }
            }
            // Bounds must be recomputed after rows move, or the scroll view keeps limits from the
            // previous row count.
            if (isReset)
            {
                m_devilListScrollView.InvalidateBounds();
                m_devilListScrollView.SetDragAmount(0, 0, false);
            }

            for (int i = 0, imax = m_devilListSelectedIcons.Length; i < imax; i++)
            {
                // Slot i unlocks at role level (i+1)*10, so the three slots open at levels 10, 20
                // and 30.
                int level = (i + 1) * 10;
                if (LocalMng.Instance.m_roleInfo.level >= level)
                {
                    DevilInfo devilInfo = LocalMng.Instance.getFightDevilInfo(i);
                    if (devilInfo == null)
                    {
                        m_devilListSelectedQualitys[i].gameObject.SetActive(false);
                        m_devilListSelectedLocks[i].gameObject.SetActive(false);
                        m_devilListSelectedIcons[i].spriteName = "empty";
                        m_devilListSelectedDragDrops[i].userData = null;
                        // An empty slot stores a fight order of 3 − i: slot 0 gets 3, slot 1 gets
                        // 2, slot 2 gets 1. Dropping a devil there assigns that order.
                        m_devilListSelectedDragDrops[i].userData2 = 3 - i;
                    }
                    else
                    {
                        m_devilListSelectedQualitys[i].gameObject.SetActive(true);
                        m_devilListSelectedLocks[i].gameObject.SetActive(false);
                        DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(devilInfo.baseID);
                        m_devilListSelectedIcons[i].spriteName = devilInfoTab.image;
                        m_devilListSelectedQualitys[i].spriteName = Quality.iconDevil(devilInfo.stage);
                        m_devilListSelectedDragDrops[i].userData = devilInfo;
                    }
                }
                else
                {
                    m_devilListSelectedQualitys[i].gameObject.SetActive(false);
                    m_devilListSelectedLocks[i].gameObject.SetActive(true);
                    // A locked slot shows its unlock level, and its null `userData` makes drops
                    // from it show the not-owned tip.
                    m_devilListSelectedLocks[i].text = string.Format("{0}级\n解锁", level);
                    m_devilListSelectedIcons[i].spriteName = "5055";
                    m_devilListSelectedDragDrops[i].userData = null;
                }
                m_devilListSelectedDragDrops[i].callbackObj = base.gameObject;
                m_devilListSelectedDragDrops[i].callbackFun = "onChangeFightDevil";
            }
            // Slot captions come from the role's three vocations, matching slot indexes 0, 1 and
            // 2.
            m_devilListSelectedOwners[0].text = VocationData.staticName(LocalMng.Instance.m_roleInfo.mainVocation);
            m_devilListSelectedOwners[1].text = VocationData.staticName(LocalMng.Instance.m_roleInfo.secondVocation);
            m_devilListSelectedOwners[2].text = VocationData.staticName(LocalMng.Instance.m_roleInfo.thirdVocation);
            bool hasCanFight = LocalMng.Instance.hasCanFightDevil();
            for (int i = 0, imax = m_devilListSelectedFlags.Length; i < imax; i++)
            {
                // `&&` binds tighter than `?:`, so a flag shows only on an unlocked slot whose
                // icon is "empty", and only when `hasCanFightDevil` is true.
                m_devilListSelectedFlags[i].gameObject.SetActive(!m_devilListSelectedLocks[i].gameObject.activeSelf && m_devilListSelectedIcons[i].spriteName == "empty" ? hasCanFight : false);
            }
        }

        /// <summary>
        /// Returns every devil table entry in display order. Owned devils come first, ordered by
        /// higher `fightOrder` and then higher `startStar`. Unowned devils follow, ordered by
        /// higher `summonProcess`.
        /// </summary>
        private List<DevilInfoTab> getSortDevilBases()
        {
            List<DevilInfoTab> listBases = new List<DevilInfoTab>();
            Dictionary<int, DevilInfoTab> dicTable = ResTableMng.Instance.getTable<DevilInfoTab>();
            foreach (var item in dicTable)
            {
                listBases.Add(item.Value);
            }
            listBases.Sort(delegate(DevilInfoTab left, DevilInfoTab right)
            {
                DevilInfo d1 = LocalMng.Instance.getDevilInfo(left.id);
                DevilInfo d2 = LocalMng.Instance.getDevilInfo(right.id);

                // When ownership differs, that alone decides the order, before any other key is
                // checked.
                if ((d1 != null) && (d2 == null)) return -1;
                else if ((d1 == null) && (d2 != null)) return 1;
                else if ((d1 != null) && (d2 != null))
                {
                    if (d1.fightOrder > d2.fightOrder) return -1;
                    else if (d1.fightOrder < d2.fightOrder) return 1;
                    else if (left.startStar > right.startStar) return -1;
                    else if (left.startStar < right.startStar) return 1;
                }
                else
                {
                    // Unowned devils are ordered by their table `summonProcess` only.
                    float v1 = left.summonProcess;
                    float v2 = right.summonProcess;
                    if (v1 > v2) return -1;
                    else if (v1 < v2) return 1;
                }
                // Every comparison that is still tied falls through to ascending `startStar` and
                // then ascending id. Distinct ids therefore never compare equal, which keeps the
                // order stable between refreshes.
                if (left.startStar < right.startStar) return -1;
                else if (left.startStar > right.startStar) return 1;
                else if (left.id < right.id) return -1;
                else if (left.id > right.id) return 1;
                return 0;
            });
            return listBases;
        }

        /// <summary>
        /// Shows the model, centred stars, title, power, and the upgrade button state. An unowned
        /// devil uses its table start star and stage and a placeholder info.
        /// </summary>
        private void resetModelView(bool isReset)
        {
            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            DevilInfo devilInfo = LocalMng.Instance.getDevilInfo(m_curViewDevilID);

            m_modelViewPanel.setNormalData(devilInfoTab.modelID, string.Empty);

            int nStar = devilInfo == null ? devilInfoTab.startStar : devilInfo.star;
            int nStarOffset = 0;
            // Stars are 36 apart and centred on x = 0. Three stars start at −36 and land at −36,
            // 0, 36. Four stars start at −54 and land at −54, −18, 18, 54.
            if (nStar % 2 != 0)
            {
                nStarOffset -= nStar / 2 * 36;
            }
            else
            {
                nStarOffset -= nStar / 2 * 36 - 18;
            }
            for (int i = 0, imax = m_devilInfoStars.Length; i < imax; i++)
            {
                if (i < nStar)
                {
                    m_devilInfoStars[i].gameObject.SetActive(true);
                    m_devilInfoStars[i].cachedTransform.localPosition = new Vector3(nStarOffset + i * 36, 0, 0);
                }
                else
                {
                    m_devilInfoStars[i].gameObject.SetActive(false);
                }
            }
            
            int nStage = devilInfo == null ? devilInfoTab.startStage : devilInfo.stage;
            if (devilInfo == null)
            {
                m_devilInfoTitle.text = Quality.colorDevil(nStage) + devilInfoTab.name;
            }
            else
            {
                m_devilInfoTitle.text = Quality.colorDevil(nStage) + devilInfoTab.name + " Lv." + devilInfo.level;
            }

            // The button label selects the action. Unowned shows summon, a level cap below the
            // final stage shows breakthrough, and otherwise it shows level-up. `onClickUpgrade`
            // chooses its request by comparing these exact strings.
            if (devilInfo == null)
            {
                m_devilInfoOKLabel.text = "召  唤";
                m_devilInfoExpBar.gameObject.SetActive(true);
                m_devilInfoCostMoney.gameObject.SetActive(false);
                m_devilInfoCostTip.gameObject.SetActive(false);
                m_devilInfoStuffIcon.spriteName = "mh";

                int nHasStar = LocalMng.Instance.getBagItemCountByID(devilInfoTab.starStuffID);
                int nNeedStar = LocalMng.Instance.getDevilStarCost(devilInfoTab.startStar);
                // The bar shows owned star material over the amount needed for the starting star.
                // With 6 of 10 it reads 0.6 and "6/10", and summoning is enabled only once owned ≥
                // needed.
                m_devilInfoExpBar.value = ConfigUtility.safeDivide(nHasStar, nNeedStar);
                m_devilInfoExpLabel.text = string.Format("{0}/{1}", nHasStar, nNeedStar);
                m_devilInfoOKBtn.isEnabled = nHasStar >= nNeedStar;
            }
            else if (devilInfo.isCurLevelLimit)
            {
                if (devilInfo.stage >= devilInfoTab.endStage)
                {
                    m_devilInfoOKLabel.text = "升  级";
                    m_devilInfoStuffIcon.spriteName = "ms";
                    m_devilInfoExpBar.gameObject.SetActive(false);
                    m_devilInfoCostMoney.gameObject.SetActive(false);
                    m_devilInfoCostTip.gameObject.SetActive(true);
                    m_devilInfoCostTip.text = "[00ff00]已经是最高等级";
                    m_devilInfoOKBtn.isEnabled = false;
                }
                else
                {
                    m_devilInfoOKLabel.text = "突  破";
                    m_devilInfoStuffIcon.spriteName = "ms";
                    m_devilInfoExpBar.gameObject.SetActive(true);
                    m_devilInfoCostMoney.gameObject.SetActive(false);
                    m_devilInfoCostTip.gameObject.SetActive(false);

                    int stuffID = LocalMng.Instance.getDevilStageStuffID(devilInfo.stage + 1);
                    int nHasStuffNum = LocalMng.Instance.getBagItemCountByID(stuffID);
                    int nNeedStuffNum = LocalMng.Instance.getDevilStageCost(devilInfo.stage + 1);
                    m_devilInfoExpBar.value = ConfigUtility.safeDivide(nHasStuffNum, nNeedStuffNum);
                    m_devilInfoExpLabel.text = string.Format("{0}/{1}", nHasStuffNum, nNeedStuffNum);
                    m_devilInfoOKBtn.isEnabled = nHasStuffNum >= nNeedStuffNum;
                }
            }
            else if (devilInfo.level < LocalMng.Instance.m_roleInfo.level)
            {
                m_devilInfoOKLabel.text = "升  级";
                m_devilInfoStuffIcon.spriteName = "ms";
                m_devilInfoExpBar.gameObject.SetActive(false);
                m_devilInfoCostMoney.gameObject.SetActive(true);
                m_devilInfoCostTip.gameObject.SetActive(false);

                int nHasMoney = LocalMng.Instance.m_roleInfo.getMoney(CommonFlag.eCoin);
                int nNeedMoney = LocalMng.Instance.getDevilLevelCost(devilInfo.level + 1);
                // The `{1}` colour tag precedes the amount, turning the cost red when coin is
                // short and green otherwise.
                m_devilInfoCostMoney.text = string.Format("{1}{0}", nNeedMoney, nHasMoney < nNeedMoney ? "[ff0000]" : "[00ff00]");
                m_devilInfoOKBtn.isEnabled = nHasMoney >= nNeedMoney;
            }
            else
            {
                m_devilInfoOKLabel.text = "升  级";
                m_devilInfoStuffIcon.spriteName = "ms";
                m_devilInfoExpBar.gameObject.SetActive(false);
                m_devilInfoCostMoney.gameObject.SetActive(false);
                m_devilInfoCostTip.gameObject.SetActive(true);
                m_devilInfoCostTip.text = "[ff0000]不能超过人物等级";
                m_devilInfoOKBtn.isEnabled = false;
            }

            // Unowned devils get a level-1, stage-1 placeholder with the table skills, so a power
            // value can still be shown.
            if (devilInfo == null)
            {
                devilInfo = new DevilInfo();
                devilInfo.baseID = devilInfoTab.id;
                devilInfo.level = 1;
                devilInfo.stage = 1;
                devilInfo.skillIDs = new List<int>();
                devilInfo.skillIDs.AddRange(devilInfoTab.skillIDs);
            }
            m_labelPower.text = string.Format("战斗力: {0}", devilInfo.power);
        }

        /// <summary>
        /// Writes the attribute names and values into two side-by-side labels from the devil's
        /// `attrSet`. Unowned devils use a level-1, stage-1 placeholder. The scroll view is rewound
        /// on every call.
        /// </summary>
        private void resetAttrView(bool isReset)
        {
            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            DevilInfo devilInfo = LocalMng.Instance.getDevilInfo(m_curViewDevilID);

            if (devilInfo == null)
            {
                devilInfo = new DevilInfo();
                devilInfo.baseID = m_curViewDevilID;
                devilInfo.level = 1;
                devilInfo.stage = 1;
                devilInfo.skillIDs = new List<int>();
                devilInfo.skillIDs.AddRange(devilInfoTab.skillIDs);
            }
            UnitAttrSet attrSet = devilInfo.attrSet;

            // Labels and values are in separate labels, so the two builders must append lines in
            // the same order.
            StringBuilder sb1 = new StringBuilder();
            sb1.Append("生命:\n");
            sb1.Append("攻击:\n");
            sb1.Append("防御:\n");
            sb1.Append("命中:\n");
            sb1.Append("闪避:\n");
            sb1.Append("暴击几率:\n");
            sb1.Append("暴击伤害:\n");
            sb1.Append("破甲:\n");
            sb1.Append("移动速度:\n");
            sb1.Append("战斗力:\n");
            m_groupAttrViewDesc1.text = sb1.ToString();

            StringBuilder sb2 = new StringBuilder();
            sb2.AppendFormat("[00ff00]{0}\n", attrSet.maxHP);
            sb2.AppendFormat("[00ff00]{0}\n", attrSet.phyDam);
            sb2.AppendFormat("[00ff00]{0}\n", attrSet.phyDef);
            sb2.AppendFormat("[00ff00]{0}\n", attrSet.hitRate);
            sb2.AppendFormat("[00ff00]{0}\n", attrSet.avoidRate);
            // `critRate` is divided by 100 and shown with two decimals, so 1250 displays as
            // "12.50%".
            sb2.AppendFormat("[00ff00]{0:0.00}%\n", attrSet.critRate / 100f);
            sb2.AppendFormat("[00ff00]{0}\n", attrSet.critExtraDam);
            sb2.AppendFormat("[00ff00]{0}\n", attrSet.breakDef);
            sb2.AppendFormat("[00ff00]{0}%\n", attrSet.moveSpeed);
            sb2.AppendFormat("[ffff00]{0}\n", devilInfo.power);
            m_groupAttrViewDesc2.text = sb2.ToString();

            // The scroll bounds are recalculated after the text changes so the view fits the new
            // height.
            UIHelper.hideCalNotification(m_groupAttrViewDesc1.gameObject);
            m_groupAttrViewScrollView.InvalidateBounds();
            m_groupAttrViewScrollView.SetDragAmount(0, 0, false);
        }

        /// <summary>
        /// Lists the devil's skill rows in the pooled skill items. The table skill ids decide which
        /// slots exist, and the owned devil's ids give each slot's current skill.
        /// </summary>
        private void resetSkillList(bool isReset)
        {
            m_groupSkillView.SetActive(false);

            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            DevilInfo devilInfo = LocalMng.Instance.getDevilInfo(m_curViewDevilID);
            int skillNum = 0;
            for (int i = 0, imax = devilInfoTab.skillIDs.Length - 1; i < imax; i++)
            {
                // A zero table skill id marks an empty slot. It is skipped without taking a pooled
                // row.
                if (devilInfoTab.skillIDs[i] == 0) continue;
                // The same index is read from both lists, so an owned devil's `skillIDs` must be
                // at least as long as the table's.
                int skillID = devilInfo == null ? devilInfoTab.skillIDs[i] : devilInfo.skillIDs[i];
                // The slot's position is passed as its level, so index 0 is level 1.
                int skillLevel = i + 1;
                ItemDevilSkill itemSkill = null;
                if (skillNum < m_groupSkillItems.Count)
                {
                    itemSkill = m_groupSkillItems[skillNum];
                    itemSkill.setData(m_curViewDevilID, skillID, skillLevel);
                }
                else
                {
                    itemSkill = ItemDevilSkill.dynamicCreate(m_curViewDevilID, skillID, skillLevel, m_skillPanelBg.depth, true, m_skillScrollView.panel.cachedTransform, base.gameObject, "onClickSkill");
                    m_groupSkillItems.Add(itemSkill);
                }
                itemSkill.cacheTrans.localPosition = new Vector3(0, 180 - i * 105, 0);
                ++skillNum;
            }
            // Pooled rows past the last one used are blanked with zero data.
            for (int i = skillNum; i < m_groupSkillItems.Count; i++)
            {
                m_groupSkillItems[i].setData(0, 0, 0);
            }
            if (isReset)
            {
                m_skillScrollView.InvalidateBounds();
                m_skillScrollView.SetDragAmount(0, 0, false);
            }
        }

        /// <summary>
        /// Opens the skill detail popup with the current level's effect and the next level's,
        /// looking up id+1 in the skill table. The popup closes itself if the skill id is not
        /// found.
        /// </summary>
        private void resetSkillView(int skillID)
        {
            m_groupSkillView.SetActive(true);

            SkillInfoTab skillInfo1 = ResTableMng.Instance.getInfo<SkillInfoTab>(skillID);
            if (skillInfo1 == null)
            {
                m_groupSkillView.SetActive(false);
                return;
            }
            m_groupSkillViewTitle.text = skillInfo1.name;

            SkillInfoTab skillInfo2;
            // `tryGetInfo` leaves `skillInfo2` null when id+1 is missing. The learned branch
            // treats that as max level.
            ResTableMng.Instance.tryGetInfo<SkillInfoTab>(skillID + 1, out skillInfo2);
            // A level of 0 marks a skill not yet unlocked. Only the next level's effect is shown
            // then.
            if (skillInfo1.level > 0)
            {
                m_groupSkillViewLv.text = string.Format("Lv.{0}", skillInfo1.level);

                string str = "[ffffff]当前等级效果:[00ff00]";
                str += "\n";
                str += skillInfo1.desc;
                str += "\n\n";
                str += "[ffffff]下一等级效果:[00ff00]";
                str += "\n";
                if (skillInfo2 != null)
                {
                    str += skillInfo2.desc;
                }
                else
                {
                    str += "已经是最高级";
                }
                m_groupSkillViewDesc.text = str;
            }
            else
            {
                m_groupSkillViewLv.text = "[ff0000]未解锁";

                string str = "[ffffff]当前等级效果:[00ff00]";
                str += "\n";
                str += "[ff0000]无[-]";
                str += "\n\n";
                str += "[ffffff]下一等级效果:[00ff00]";
                str += "\n";
                str += skillInfo2.desc;
                m_groupSkillViewDesc.text = str;
            }
        }

        /// <summary>
        /// Lists each star from 1 to `endStar` with the devil's own bonus and the role bonus at the
        /// current level. It then sets the material cost and the button.
        /// </summary>
        private void resetStarUp(bool isReset)
        {
            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            DevilInfo devilInfo = LocalMng.Instance.getDevilInfo(m_curViewDevilID);

            int nStar = devilInfo == null ? devilInfoTab.startStar : devilInfo.star;
            // Level 0 stands for "not summoned" throughout this method and drives the first branch
            // below.
            int nLevel = devilInfo == null ? 0 : devilInfo.level;
            string strStarDesc = string.Empty;
            for (int i = 0, imax = devilInfoTab.endStar; i < imax; i++)
            {
                strStarDesc += string.Format("{3}{0}星 {1}  {4}(角色{2})", i + 1, LocalMng.Instance.genAttrFromCommonData(null, devilInfoTab.getSelfAttr(i + 1, nLevel), true), LocalMng.Instance.genAttrFromCommonData(null, devilInfoTab.getRoleAttr(i + 1, nLevel), true), i >= nStar ? "[aaaaaa]" : "[ffff00]", i >= nStar ? string.Empty : "[00ff00]");
                if (i + 1 < devilInfoTab.endStar) strStarDesc += "\n";
            }
            m_groupStarUpAttrDesc.text = strStarDesc;

            if (nLevel == 0)
            {
                m_groupStarUpStuffSlot.gameObject.SetActive(false);
                m_groupStarUpOKLabel.text = "未召唤";
                m_groupStarUpOKBtn.isEnabled = false;
            }
            else if (nStar < devilInfoTab.endStar)
            {
                m_groupStarUpStuffSlot.gameObject.SetActive(true);
                ItemInfoTab itemInfo = ResTableMng.Instance.getInfo<ItemInfoTab>(devilInfoTab.starStuffID);
                m_groupStarUpStuffSlot.setData(null, itemInfo);
                m_groupStarUpStuffName.text = itemInfo.formatName;
                int nHasNum = LocalMng.Instance.getBagItemCountByID(itemInfo.id);
                // The cost is for star nStar+1, and the counter turns red when owned material is
                // below it.
                int nNeedNum = LocalMng.Instance.getDevilStarCost(nStar + 1);
                m_groupStarUpStuffCost.text = string.Format("消耗: {2}{0}/{1}", nHasNum, nNeedNum, nHasNum < nNeedNum ? "[ff0000]" : "[00ff00]");
                m_groupStarUpOKLabel.text = "升  星";
                m_groupStarUpOKBtn.isEnabled = true;
            }
            else
            {
                m_groupStarUpStuffSlot.gameObject.SetActive(false);
                m_groupStarUpOKLabel.text = "Max";
                m_groupStarUpOKBtn.isEnabled = false;
            }
        }

        /// <summary>
        /// Shows the super skill's current level and the next level's requirements or cost. The
        /// next level is the skill table entry at id+1; a missing entry means max level.
        /// </summary>
        private void resetSuperSkill(bool isReset)
        {
            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            DevilInfo devilInfo = LocalMng.Instance.getDevilInfo(m_curViewDevilID);
            int nStar = devilInfo == null ? devilInfoTab.startStar : devilInfo.star;
            int nStage = devilInfo == null ? devilInfoTab.startStage : devilInfo.stage;
            int nLevel = devilInfo == null ? 0 : devilInfo.level;
            int baseID = devilInfo == null ? devilInfoTab.superSkillID : devilInfo.superSkillID;
            SkillInfoTab skillInfo1 = ResTableMng.Instance.getInfo<SkillInfoTab>(baseID);
            SkillInfoTab skillInfo2;
            ResTableMng.Instance.tryGetInfo<SkillInfoTab>(baseID + 1, out skillInfo2);
            m_groupSuperSkillName.text = string.Format("Lv.{0} {1}", skillInfo1.level, skillInfo1.name);
            m_groupSuperSkillIcon.spriteName = skillInfo1.icon;
            if (skillInfo2 != null)
            {
                // `learnLevel` packs three requirements in decimal. For example, 305040 gives star
                // 3, stage 5 (5040 / 1000) and level 40 (305040 % 1000).
                int NeedStar = skillInfo2.learnLevel / 100000;
                int NeedStage = skillInfo2.learnLevel % 100000 / 1000;
                int needLevel = skillInfo2.learnLevel % 1000;
                // Requirements are checked in order star, stage, level. Only the first unmet one
                // is shown, and it disables the button.
                if (nStar < NeedStar)
                {
                    m_groupSuperSkillCost.gameObject.SetActive(false);
                    m_groupSuperSkillNeed.gameObject.SetActive(true);
                    m_groupSuperSkillNeed.text = string.Format("[ff0000]需要魔灵{0}星", NeedStar);
                    m_groupSuperSkillOKBtn.isEnabled = false;
                }
                else if (nStage < NeedStage)
                {
                    m_groupSuperSkillCost.gameObject.SetActive(false);
                    m_groupSuperSkillNeed.gameObject.SetActive(true);
                    m_groupSuperSkillNeed.text = string.Format("[ff0000]需要魔灵{0}级", Quality.nameDevil(NeedStage));
                    m_groupSuperSkillOKBtn.isEnabled = false;
                }
                else if (nLevel < needLevel)
                {
                    m_groupSuperSkillCost.gameObject.SetActive(false);
                    m_groupSuperSkillNeed.gameObject.SetActive(true);
                    m_groupSuperSkillNeed.text = string.Format("[ff0000]需要魔灵{0}级", needLevel);
                    m_groupSuperSkillOKBtn.isEnabled = false;
                }
                else
                {
                    m_groupSuperSkillCost.gameObject.SetActive(true);
                    m_groupSuperSkillNeed.gameObject.SetActive(false);
                    // The cost label shows the required count of the `learnCost` item, red when
                    // the bag holds fewer.
                    int NeedCount = skillInfo2.learnCost.Count;
                    int HasCount = LocalMng.Instance.getBagItemCountByID(skillInfo2.learnCost.ID);
                    m_groupSuperSkillCost.text = string.Format("{1}{0}", NeedCount, HasCount < NeedCount ? "[ff0000]" : "[00ff00]");
                    m_groupSuperSkillOKBtn.isEnabled = true;
                }

                string str = string.Format("当前: {0}\n", skillInfo1.desc);
                str += string.Format("下级: {0}", skillInfo2.desc);
                m_groupSuperSkillDesc.text = str;
            }
            else
            {
                // With no next level the button is disabled and only the current description is
                // shown.
                m_groupSuperSkillCost.gameObject.SetActive(false);
                m_groupSuperSkillNeed.gameObject.SetActive(true);
                m_groupSuperSkillNeed.text = "[00ff00]已经是最高级";
                m_groupSuperSkillOKBtn.isEnabled = false;
                m_groupSuperSkillDesc.text = string.Format("{0}\n[00ff00]已满级", skillInfo1.desc);
            }
        }

        //////////////////////////////////////////////////////////////////////////

        public override void hide()
        {
            base.hide();

            // The model view is cleared on hide, so its model is not kept while the screen is
            // closed.
            m_modelViewPanel.clear();
        }

        private void onSendLocalMsg(CMessage msg)
        {
            // Messages are ignored while hidden. The next `reset` from opening the screen rebuilds
            // everything anyway.
            if (!isShow())
                return;

            // Role and bag changes rebuild the current view with `isReset` false, so costs, flags
            // and slots update without rewinding scroll views.
            switch (msg.m_protoBody.cmd)
            {
                case CmdEnum.lRoleInfoUpdate:
                case CmdEnum.lBagItemUpdate:
                    reset(m_curViewDevilID, m_curTab, false);
                    break;

                case CmdEnum.lMapUpdate:
                    // This branch runs only when the message box is open as a child of this
                    // screen. It re-runs the material lookup whose callback name the box holds.
                    if (IBaseUI<UIMsgbox>.isSimpleShow() && IBaseUI<UIMsgbox>.Instance.isChildUI(this))
                    {
                        if (UIMsgbox.option.callbackFun == "callbackStageStuffGet")
                            onClickStageStuffGet();
                        else if (UIMsgbox.option.callbackFun == "callbackStarStuffGet")
                            onClickStarStuffGet();
                    }
                    break;
            }
        }

        /// <summary>
        /// Close from the info view goes back to the list. Close from the list hides the whole
        /// screen.
        /// </summary>
        public void onClose()
        {
            if (m_groupDevilInfo.activeSelf)
            {
                reset(0, Tab.eAttr, false);
            }
            else
            {
                hide();
            }
        }

        /// <summary>
        /// `dragDrops[0]` is the dragged source and `dragDrops[1]` the drop target. The fight-order
        /// change is sent as cloned infos, and the local lists are not edited here.
        /// </summary>
        private void onChangeFightDevil(ItemDragDrop[] dragDrops)
        {
            DevilInfo d1 = dragDrops[0].userData as DevilInfo;
            DevilInfo d2 = dragDrops[1].userData as DevilInfo;

            // A source with no `DevilInfo` (unowned row or empty or locked slot) only shows a tip.
            if (d1 == null)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]您还未拥有该魔灵", 28);
                return;
            }
            else
            {
                DevilInfoList infoList = new DevilInfoList();
                infoList.devils = new List<DevilInfo>();

                // Dropping on an empty slot gives the source the slot's stored order from
                // `userData2`, so one devil is sent.
                if (d2 == null)
                {
                    DevilInfo newInfo1 = d1.clone();
                    newInfo1.fightOrder = (int)dragDrops[1].userData2;
                    infoList.devils.Add(newInfo1);
                }
                else
                {
                    // Dropping a devil onto itself sends nothing. Otherwise the two fight orders
                    // are swapped and both devils are sent.
                    if (d1.baseID == d2.baseID) return;
                    DevilInfo newInfo1 = d1.clone();
                    DevilInfo newInfo2 = d2.clone();
                    newInfo1.fightOrder = d2.fightOrder;
                    newInfo2.fightOrder = d1.fightOrder;
                    infoList.devils.Add(newInfo1);
                    infoList.devils.Add(newInfo2);
                }
                NetMng.Instance.SendProto(CmdEnum.DevilChangeFightOrder, infoList);
            }
        }

        /// <summary>
        /// Selecting a row opens its info view on the attribute tab and rewinds scroll views.
        /// </summary>
        private void onClickDevil(ItemDevil itemDevil)
        {
            reset(itemDevil.devilBase.id, Tab.eAttr, true);
        }

        /// <summary>
        /// The request is picked from the label text set by `resetModelView`. Summon sends
        /// `DevilStarUp`, breakthrough sends `DevilStageUp`, and every other label sends
        /// `DevilLevelUp`, each carrying only the devil id.
        /// </summary>
        public void onClickUpgrade()
        {
            if (m_devilInfoOKLabel.text == "召  唤")
            {
                DevilInfo infoSend = new DevilInfo();
                infoSend.baseID = m_curViewDevilID;
                NetMng.Instance.SendProto(CmdEnum.DevilStarUp, infoSend);
            }
            else if (m_devilInfoOKLabel.text == "突  破")
            {
                DevilInfo infoSend = new DevilInfo();
                infoSend.baseID = m_curViewDevilID;
                NetMng.Instance.SendProto(CmdEnum.DevilStageUp, infoSend);
            }
            else
            {
                DevilInfo infoSend = new DevilInfo();
                infoSend.baseID = m_curViewDevilID;
                NetMng.Instance.SendProto(CmdEnum.DevilLevelUp, infoSend);
            }
        }

        /// <summary>
        /// Opens the quick-obtain panel for the next stage's material. Before summoning, the star
        /// material is what is needed, so it defers to `onClickStarStuffGet`.
        /// </summary>
        public void onClickStageStuffGet()
        {
            if (m_devilInfoOKLabel.text == "召  唤")
            {
                onClickStarStuffGet();
                return;
            }
            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            DevilInfo devilInfo = LocalMng.Instance.getDevilInfo(m_curViewDevilID);
            // The stage falls back to the table `startStage` when the devil is not owned, matching
            // how the other views derive it.
            int baseStage = devilInfo == null ? devilInfoTab.startStage : devilInfo.stage;
            int stuffID = LocalMng.Instance.getDevilStageStuffID(baseStage + 1);

            IBaseUI<UIQuickObtain>.simpleShow(stuffID, null);
        }
        /// <summary>
        /// Message-box callback matched by the name "callbackStageStuffGet" in `onSendLocalMsg`. On
        /// OK it passes the item's quality and the role level to `checkSourceMapID`.
        /// </summary>
        private void callbackStageStuffGet(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                ItemInfoTab itemInfo = (ItemInfoTab)ret.callBackParam;
                itemInfo.checkSourceMapID(itemInfo.quality, LocalMng.Instance.m_roleInfo.level, false);
            }
        }

        /// <summary>
        /// Opens quick obtain for the devil's star material. Nothing is opened if that item id is
        /// not in the item table.
        /// </summary>
        public void onClickStarStuffGet()
        {
            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            ItemInfoTab itemInfo = ResTableMng.Instance.getInfo<ItemInfoTab>(devilInfoTab.starStuffID);
            if (itemInfo != null)
                IBaseUI<UIQuickObtain>.simpleShow(itemInfo.id, null);
        }
        /// <summary>
        /// Counterpart of `callbackStageStuffGet` for star material, matched by the name
        /// "callbackStarStuffGet".
        /// </summary>
        private void callbackStarStuffGet(UIMsgbox.Ret ret)
        {
            if (ret.bOK)
            {
                ItemInfoTab itemInfo = (ItemInfoTab)ret.callBackParam;
                itemInfo.checkSourceMapID(itemInfo.quality, LocalMng.Instance.m_roleInfo.level, false);
            }
        }

        /// <summary>
        /// Toggle handlers fire for both the tab being turned on and the one turned off. Checking
        /// `value` makes only the newly active tab call `reset`.
        /// </summary>
        public void onChooseTab1()
        {
            if (m_toggleTabs[0].value)
            {
                reset(m_curViewDevilID, Tab.eAttr, true);
            }
        }

        public void onChooseTab2()
        {
            if (m_toggleTabs[1].value)
            {
                reset(m_curViewDevilID, Tab.eSkill, true);
            }
        }

        public void onChooseTab3()
        {
            if (m_toggleTabs[2].value)
            {
                reset(m_curViewDevilID, Tab.eStarUp, true);
            }
        }

        public void onChooseTab4()
        {
            if (m_toggleTabs[3].value)
            {
                reset(m_curViewDevilID, Tab.eSuperSkill, true);
            }
        }

        /// <summary>
        /// Opens the detail popup for the clicked skill row. It is reached through the callback
        /// name given in `resetSkillList`.
        /// </summary>
        public void onClickSkill(ItemDevilSkill itemDevilSkill)
        {
            resetSkillView(itemDevilSkill.skillID);
        }
        public void onClickSkillClose()
        {
            m_groupSkillView.SetActive(false);
        }

        /// <summary>
        /// Sends a star-up request with only the devil id. The button is disabled before summoning
        /// and at max star.
        /// </summary>
        public void onClickStarUpOk()
        {
            DevilInfo infoSend = new DevilInfo();
            infoSend.baseID = m_curViewDevilID;
            NetMng.Instance.SendProto(CmdEnum.DevilStarUp, infoSend);
        }

        /// <summary>
        /// Sends the devil's current super skill id in `skillIDs`, falling back to the table id
        /// when the devil is not owned.
        /// </summary>
        public void onClickSuperSkillUpOk()
        {
            DevilInfoTab devilInfoTab = ResTableMng.Instance.getInfo<DevilInfoTab>(m_curViewDevilID);
            DevilInfo devilInfo = LocalMng.Instance.getDevilInfo(m_curViewDevilID);
            int baseID = devilInfo == null ? devilInfoTab.superSkillID : devilInfo.superSkillID;
            DevilInfo infoSend = new DevilInfo();
            infoSend.baseID = m_curViewDevilID;
            infoSend.skillIDs = new List<int>();
            infoSend.skillIDs.Add(baseID);
            NetMng.Instance.SendProto(CmdEnum.DevilSkillUp, infoSend);
        }
    }
}
