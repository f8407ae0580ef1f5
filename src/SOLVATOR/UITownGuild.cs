/*
 * Drives a guild screen that is either a paged browser of guilds or, for a player who belongs to
 * one, a set of tabbed panels for guild info and members, missions, shop and boss fight. Every
 * state change goes through reset, which settles the current tab from the requested one and the
 * player's membership, toggles panel visibility, then calls each refresh helper; each helper
 * returns at once unless its own tab is current. Data is read from the LocalMng singleton and the
 * resource tables, while user actions send protocol messages through NetMng. Update messages from
 * LocalMng's listener re-run reset on the current tab without scrolling back to the top. Item
 * widgets are kept in lists and reused by index; the guild list, shop and boss lists blank surplus
 * rows with setData(null) instead of destroying them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
    /// <summary>
    /// 公会
    /// * 创建新公会
    /// </summary>
    [AddComponentMenu("GUISingletons/UITownGuild")]
    public class UITownGuild : IBaseUI<UITownGuild>
    {
        /// <summary>
        /// Tab values arrive boxed in reset's param1; eAuto resolves to eInfo for a guild member,
        /// and any value becomes eGuildList when the player has no guild.
        /// </summary>
        public enum Tab
        {
            eAuto,
            eInfo,
            eMission,
            eShop,
            eSkill,
            eGuildList,
            eBoss,
        }
        // 公会列表
        public GameObject m_groupGuildList;
        public UIButton m_groupGuildBtnCreate;
        public UIButton m_groupGuildBtnSearch;
        public UIInput m_groupGuildInputSearch;
        public UIScrollView m_groupGuildListScrollView;
        public UISprite m_groupGuildListBg;
        /// <summary>
        /// Paging buttons are created only the first time resetGuildList needs them, and then shown
        /// or hidden on later passes.
        /// </summary>
        protected ItemMore m_itemMoreUp = null;
        protected ItemMore m_itemMoreDown = null;
        /// <summary>
        /// Guild rows are reused by index across pages; this code only adds to the list and never
        /// removes from it.
        /// </summary>
        protected List<ItemGuild> m_itemGuilds = new List<ItemGuild>();
        /// <summary>
        /// Current guild-list page, starting at 1. resetGuildList overwrites it with the page
        /// number that getGuildInfoPage reports.
        /// </summary>
        protected int m_curGuildListPage = 1;
        /// <summary>
        /// Search text last applied to the list; onGuildSearch compares the input against it to
        /// skip repeating the same search.
        /// </summary>
        protected string m_curGuildMathcSearch = string.Empty;
        // 创建公会
        public GameObject m_groupGuildCreate;
        public UIInput m_groupGuildCreateInput;
        public UILabel m_groupGuildCreateNeed;
        // 公会
        public GameObject m_groupGuild;
        public UIToggle m_toggleInfo;
        public UIToggle m_toggleMission;
        public UIToggle m_toggleShop;
        public UIToggle m_toggleSkill;
        public UIToggle m_toggleBoss;
        // 公会基础
        public GameObject m_groupGuildInfo;
        public UILabel m_groupGuildPublic;
        public UILabel m_groupGuildPublicModify;
        public UILabel m_groupGuildDesc;
        public UILabel m_groupGuildBtnSetting;
        // 公会信息
        public UIGridDyn m_groupGuildMemberGrid;
        public UIScrollView m_groupGuildMemberScrollView;
        public UISprite m_groupGuildMemberPanelBg;
        // 公会信息-修改宣言
        public GameObject m_groupGuildModifyPublic;
        public UIInput m_groupGuildModifyPublicInput;
        // 公会信息-入会设置
        public GameObject m_groupGuildJoinSetting;
        public UIInput m_groupGuildJoinSettingInput;
        // 公会记录
        public GameObject m_groupGuildMsg;
        public UIScrollView m_groupGuildMsgScrollView;
        public UILabel m_groupGuildMsgLabel;
        // 公会任务
        public GameObject m_groupGuildMission;
        public UIScrollView m_groupGuildMissionScrollView;
        public UISprite m_groupGuildMissionPanelBg;
        /// <summary>
        /// Mission items are positioned only when they are created, since mission rows keep their
        /// slot order.
        /// </summary>
        protected List<ItemGuildMission> m_itemGuildMissions = new List<ItemGuildMission>();
        // 公会商城
        public GameObject m_groupGuildShop;
        public UIScrollView m_groupGuildShopScrollView;
        public UISprite m_groupGuildShopPanelBg;
        public UILabel m_groupGuildShopMoney;
        /// <summary>
        /// Shop items are laid out in two columns when created; later passes only swap their data.
        /// </summary>
        protected List<ItemStore> m_guildShopItems = new List<ItemStore>();
        // 公会技能
        public GameObject m_groupGuildSkill;

        //帮助规则
        public UIPanel m_guildRulePanel;


        // 公会boss战
        public GameObject m_groupGuildBoss;
        public GameObject m_panelGuildBossReward;
        public UILabel m_bossTotalDamage;
        public UILabel m_bossTotalPerson;
        public UILabel m_bossWarOpenTimeDesc;
        private List<ItemBossDamage> m_itemBossDamages = new List<ItemBossDamage>();
        public UIScrollView m_bossDamageListScoreView;

        /// <summary>
        /// Tab settled by the last reset; show and onClose also read it to tell the guild browser
        /// apart from the member panels.
        /// </summary>
        public Tab m_curTab;
        public GameObject m_bossTotalReward;
        /// <summary>
        /// Total-reward rows are parented under m_bossTotalReward, and top-reward rows under
        /// m_bossTopRewardView.
        /// </summary>
        private List<ItemBossReward>    m_itemBossRewards = new List<ItemBossReward>();
        public UIScrollView             m_bossTopRewardView;
        private List<ItemBossTopReward> m_itemBossTopRewards = new List<ItemBossTopReward>();

        /// <summary>
        /// Hides every sub-panel so nothing is visible before the first reset, then hooks into
        /// scene release and LocalMng messages.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_groupGuildList.SetActive(false);
            m_groupGuildCreate.SetActive(false);
            m_groupGuild.SetActive(false);
            m_groupGuildModifyPublic.SetActive(false);
            m_groupGuildJoinSetting.SetActive(false);
            m_groupGuildMsg.SetActive(false);
            m_guildRulePanel.gameObject.SetActive(false);

            IBaseUIShareData.regeditSceneReleaseUI(this);
            // The listener registered here is paired with the releaseListener call in OnDestroy.
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The release is skipped when no LocalMng instance exists, so teardown does not go
            // through Instance when there is none.
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void show(object param1, object param2, object param3)
        {
            // Paging and search are cleared before base.show, so the browser opens on page one
            // with no filter.
            m_curGuildListPage = 1;
            m_groupGuildInputSearch.value = string.Empty;
            m_curGuildMathcSearch = string.Empty;
            base.show(param1, param2, param3);
            // m_curTab holds the tab from the most recent reset. For every tab except the guild
            // list, the own guild info is requested with true; the refresh helpers pass false
            // instead.
            if(m_curTab!=Tab.eGuildList)
                MonoSingleton<LocalMng>.Instance.getSelfGuildInfo(true);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // param1 must be a boxed Tab and param3 a boxed bool. Every caller in this class
            // passes (tab, 0, bool), and the bool travels down to each helper as isReset.
            m_curTab = (Tab)param1;
            bool set = (bool)param3;
            RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.m_roleInfo;
            // Membership overrides the request. Asking for eShop with a null guildMemberInfo gives
            // eGuildList, and asking for eAuto with a non-zero guildID gives eInfo.
            if(roleInfo.guildMemberInfo == null || roleInfo.guildMemberInfo.guildID == 0)
            {
                m_curTab = Tab.eGuildList;
            }
            else
            {
                if(m_curTab == Tab.eAuto)
                {
                    m_curTab = Tab.eInfo;
                }
            }
            m_groupGuildList.SetActive(m_curTab == Tab.eGuildList);
            m_groupGuildCreate.SetActive(false);
            // The member panel group is shown exactly when the guild browser is hidden, so only
            // one of the two is ever active after reset.
            m_groupGuild.SetActive(!m_groupGuildList.activeSelf);
            m_groupGuildModifyPublic.SetActive(false);
            m_groupGuildJoinSetting.SetActive(false);
            m_groupGuildMsg.SetActive(false);
            // Setting the toggle values here keeps the tab buttons in step with m_curTab when
            // reset is called from code instead of from a click.
            m_toggleInfo.value = m_curTab == Tab.eInfo;
            m_toggleMission.value = m_curTab == Tab.eMission;
            m_toggleShop.value = m_curTab == Tab.eShop;
            m_toggleSkill.value = m_curTab == Tab.eSkill;
            m_groupGuildInfo.SetActive(m_toggleInfo.value);
            m_groupGuildMission.SetActive(m_toggleMission.value);
            m_groupGuildShop.SetActive(m_toggleShop.value);
            m_groupGuildSkill.SetActive(m_toggleSkill.value);
            m_groupGuildBoss.SetActive(m_curTab == Tab.eBoss);

            // The helpers are called unconditionally and filter themselves. resetGuildBase runs
            // for every member tab, resetGuildSkill hides the skill toggle on each call, and each
            // of the others acts only on its own tab.
            resetGuildList(set);
            resetGuildBase(set);
            resetGuildInfo(set);
            resetGuildMission(set);
            resetGuildShop(set);
            resetGuildSkill(set);
            resetGuildBoss(set);
        }

        /// <summary>
        /// Lays rows out downward from y=130: an optional up button, guild rows 110 apart, then a
        /// down button. On page 2 with three guilds, the up button sits at 130, the rows at 45, -65
        /// and -175, and the down button at -285+15 = -270.
        /// </summary>
        private void resetGuildList(bool isReset)
        {
            if (m_curTab != Tab.eGuildList) return;
            // The page actually returned is stored back, so the next up or down step counts from
            // the page that is really displayed.
            GuildInfoPage guildInfoPage = MonoSingleton<LocalMng>.Instance.getGuildInfoPage(m_curGuildListPage, m_curGuildMathcSearch);
            m_curGuildListPage = guildInfoPage.page;
            float posY = +130f;
            if (m_curGuildListPage > 1)
            {
                if (m_itemMoreUp == null)
                {
                    // The button is created under the scroll panel at the background's depth,
                    // widened to 800, and sends "onGuildListUp" to this game object when clicked.
                    m_itemMoreUp = ItemMore.dynamicCreate(m_groupGuildListBg.depth, true, m_groupGuildListScrollView.panel.cachedTransform, gameObject, "onGuildListUp");
                    m_itemMoreUp.bg.width = 800;
                }
                m_itemMoreUp.gameObject.SetActive(true);
                m_itemMoreUp.cacheTrans.localPosition = new Vector3(0f, posY, 0f);
                posY -= 85f;
            }
            else
            {
                if (m_itemMoreUp != null)
                {
                    m_itemMoreUp.gameObject.SetActive(false);
                }
            }
            // A null guild list counts as empty, which leaves every existing row blanked by the
            // loop below.
            int itemSize = guildInfoPage.guildInfos == null ? 0 : guildInfoPage.guildInfos.Count;
            int itemExist = m_itemGuilds.Count;
            // The loop runs to the larger of pool size and data size. Indexes with data either
            // reuse a row or create one; indexes past the data only blank the existing row.
            for (int i = 0, imax = Mathf.Max(itemExist, itemSize); i < imax; i++)
            {
                if (i < itemSize)
                {
                    GuildInfo GuildInfo = guildInfoPage.guildInfos[i];
                    ItemGuild item = null;
                    if (i < itemExist)
                    {
                        item = m_itemGuilds[i];
                        item.setData(GuildInfo);
                    }
                    else
                    {
                        item = ItemGuild.dynamicCreate(GuildInfo, m_groupGuildListBg.depth, true, m_groupGuildListScrollView.panel.cachedTransform);
                        m_itemGuilds.Add(item);
                    }
                    item.cacheTrans.localPosition = new Vector3(0f, posY, 0f);
                    posY -= 110f;
                }
                else if (i < itemExist)
                {
                    // Blanked rows keep their old position; only their data is cleared.
                    m_itemGuilds[i].setData(null);
                }
            }
            // isFull marks that a further page can be requested, so the down button is placed 15
            // units above the next free slot.
            if (guildInfoPage.isFull)
            {
                if (m_itemMoreDown == null)
                {
                    m_itemMoreDown = ItemMore.dynamicCreate(m_groupGuildListBg.depth, true, m_groupGuildListScrollView.panel.cachedTransform, gameObject, "onGuildListDown");
                    m_itemMoreDown.bg.width = 800;
                }
                m_itemMoreDown.gameObject.SetActive(true);
                m_itemMoreDown.cacheTrans.localPosition = new Vector3(0f, posY + 15f, 0f);
            }
            else
            {
                if (m_itemMoreDown != null)
                {
                    m_itemMoreDown.gameObject.SetActive(false);
                }
            }
            // Only a reset that was asked for re-measures the content and scrolls to the top;
            // message-driven refreshes pass false and keep the scroll position.
            if (isReset)
            {
                m_groupGuildListScrollView.InvalidateBounds();
                m_groupGuildListScrollView.SetDragAmount(0f, 0f, false);
            }
            // The create button is offered only to players with no guild, using the same guildID
            // test as reset.
            bool isHasGuild = MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo != null && MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.guildID != 0;
            m_groupGuildBtnCreate.gameObject.SetActive(!isHasGuild);
        }

        private void resetGuildBase(bool isReset)
        {
            if (m_curTab == Tab.eGuildList) return;
            // Runs on every member tab, filling the shared header with the announcement, the stats
            // block and the settings button from the guild info already held by LocalMng.
            GuildInfo guildInfo = MonoSingleton<LocalMng>.Instance.getSelfGuildInfo(false);
            
            // 刷新下贡献
            if (guildInfo.guildMembers != null)
            {
                foreach (RoleInfo roleInfo in guildInfo.guildMembers)
                {
                    if (roleInfo.dbid == MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid)
                    {
                        if(roleInfo.guildMemberInfo != null && MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo != null && roleInfo.guildMemberInfo.selfWholePresent < MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.selfWholePresent)
                        {
                            guildInfo.wholePresent -= roleInfo.guildMemberInfo.selfWholePresent;
                            guildInfo.wholePresent += MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.selfWholePresent;
                            roleInfo.guildMemberInfo.selfWholePresent = MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.selfWholePresent;
                        }
                        break;
                    }
                }
            }
            
            // An empty or null announcement is replaced by fixed placeholder text.
            if (string.IsNullOrEmpty(guildInfo.guildPublic))
            {
                m_groupGuildPublic.text = "会长有点懒，什么都没留下...";
            }
            else
            {
                m_groupGuildPublic.text = guildInfo.guildPublic;
            }
            string tmp = string.Empty;
            tmp += string.Format("名称: {0}\n", guildInfo.guildName);
            tmp += string.Format("等级: {0}\n", guildInfo.level);
            tmp += string.Format("成员: {0}/{1}\n", guildInfo.MemberCount, guildInfo.MaxMemberCount);
            tmp += string.Format("贡献: {0}\n", guildInfo.wholePresent);
            tmp += string.Format("排名: {0}", guildInfo.rank);
            m_groupGuildDesc.text = tmp;
            // A job above 0 shows the announcement-edit label and turns the button into a settings
            // menu; otherwise the button means leave. onGuildSetting and onModifyPublic branch on
            // the same job value and on this label's visibility.
            if (MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.job > 0)
            {
                m_groupGuildPublicModify.gameObject.SetActive(true);
                m_groupGuildBtnSetting.text = "设  置";
            }
            else
            {
                m_groupGuildPublicModify.gameObject.SetActive(false);
                m_groupGuildBtnSetting.text = "退  出";
            }
        }

        /// <summary>
        /// The member grid is cleared and rebuilt on every pass. Keys are the index strings, items
        /// sit one depth above the panel background, and show and hide callbacks are routed by name
        /// to this game object.
        /// </summary>
        private void resetGuildInfo(bool isReset)
        {
            if (m_curTab != Tab.eInfo) return;
            List<RoleInfo> roleInfos = getSortGuildMemberInfos();
            int roleSize = roleInfos == null ? 0 : roleInfos.Count;
            int itemDepth = m_groupGuildMemberPanelBg.depth + 1;
            m_groupGuildMemberGrid.Clear();
            for (int i = 0; i < roleSize; i++)
            {
                RoleInfo roleInfo = roleInfos[i];
                GridDynItemGuildMember gdi = new GridDynItemGuildMember(roleInfo, itemDepth, true, this.gameObject, "onGuildMemberShow", "onGuildMemberHide");
                m_groupGuildMemberGrid.AddItem(i.ToString(), gdi);
            }

            if (isReset)
            {
                m_groupGuildMemberScrollView.InvalidateBounds();
                m_groupGuildMemberScrollView.SetDragAmount(0f, 0f, false);
            }
        }

        /// <summary>
        /// Sorts the guild's own member list in place, so the order also sticks in the guild info
        /// held by LocalMng. The order is higher job first, then online before offline, higher
        /// contribution, higher level, and finally name by string.Compare. Two officers with equal
        /// job, both online and with 50 and 80 contribution, list the 80 first. Every member needs
        /// a non-null guildMemberInfo for the comparison.
        /// </summary>
        private List<RoleInfo> getSortGuildMemberInfos()
        {
            GuildInfo guildInfo = MonoSingleton<LocalMng>.Instance.getSelfGuildInfo(false);
            if (guildInfo == null || guildInfo.guildMembers == null) return null;
            guildInfo.guildMembers.Sort(delegate(RoleInfo left, RoleInfo right)
            {
                if (left.guildMemberInfo.job > right.guildMemberInfo.job) return -1;
                if (left.guildMemberInfo.job < right.guildMemberInfo.job) return 1;
                if (left.online && !right.online) return -1;
                if (!left.online && right.online) return 1;
                if (left.guildMemberInfo.selfWholePresent > right.guildMemberInfo.selfWholePresent) return -1;
                if (left.guildMemberInfo.selfWholePresent < right.guildMemberInfo.selfWholePresent) return 1;
                if (left.level > right.level) return -1;
                if (left.level < right.level) return 1;
                return string.Compare(left.name, right.name);
            });
            return guildInfo.guildMembers;
        }

        /// <summary>
        /// Updates missions from the sorted table. Existing items get new data in place, and new
        /// items are created at y = 125 - 110*i, so the third mission (i=2) sits at -95.
        /// </summary>
        private void resetGuildMission(bool isReset)
        {
            if (m_curTab != Tab.eMission) return;
            List<GuildMissionInfoTab> guildMissionInfoTabs = getSortGuildMissionInfos();
            int itemExist = m_itemGuildMissions.Count;
            // The pool only grows here; items past the table's size are left as they are.
            for (int i = 0, imax = guildMissionInfoTabs.Count; i < imax; i++)
            {
                GuildMissionInfoTab guildMissionInfoTab = guildMissionInfoTabs[i];
                if (i < itemExist)
                {
                    m_itemGuildMissions[i].setData(guildMissionInfoTab);
                }
                else
                {
                    ItemGuildMission item = ItemGuildMission.dynamicCreate(guildMissionInfoTab, m_groupGuildMissionPanelBg.depth, true, m_groupGuildMissionScrollView.panel.cachedTransform);
                    item.cacheTrans.localPosition = new Vector3(0f, 125f - 110 * i, 0f);
                    m_itemGuildMissions.Add(item);
                }
            }

            if (isReset)
            {
                m_groupGuildMissionScrollView.InvalidateBounds();
                m_groupGuildMissionScrollView.SetDragAmount(0f, 0f, false);
            }
        }

        /// <summary>
        /// Copies every row of the mission table and sorts it so missions with remaining count
        /// above 0 come first, then by ascending id. With mission 3 at 0 remaining and mission 5 at
        /// 2 remaining, mission 5 is listed first.
        /// </summary>
        private List<GuildMissionInfoTab> getSortGuildMissionInfos()
        {
            List<GuildMissionInfoTab> guildMissionInfoTabs = new List<GuildMissionInfoTab>();
            Dictionary<int, GuildMissionInfoTab> guildMissionInfoTabTab = MonoSingleton<ResTableMng>.Instance.getTable<GuildMissionInfoTab>();
            foreach (KeyValuePair<int, GuildMissionInfoTab> kvp in guildMissionInfoTabTab)
            {
                guildMissionInfoTabs.Add(kvp.Value);
            }
            guildMissionInfoTabs.Sort(delegate(GuildMissionInfoTab left, GuildMissionInfoTab right)
            {
                int V0 = left.remainCount, V1 = right.remainCount;
                if (V0 > 0 && V1 == 0) return -1;
                if (V0 == 0 && V1 > 0) return 1;
                if (left.id < right.id) return -1;
                if (left.id > right.id) return 1;
                return 0;
            });
            return guildMissionInfoTabs;
        }
        private void resetGuildShop(bool isReset)
        {
            if (m_curTab != Tab.eShop) return;
            // The guild-money label is prefixed with the colour code that CommonFlagData gives for
            // guild money.
            m_groupGuildShopMoney.text = string.Format("{0}{1}", new CommonFlagData(CommonFlag.eGuildMoney).ColorCode, MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMoney);
            List<StoreItem> storeItems = MonoSingleton<LocalMng>.Instance.getStoreItemsByType(StoreType.eGuildItem, true);
            int itemSize = storeItems.Count;
            int itemExist = m_guildShopItems.Count;
            for (int i = 0, imax = Mathf.Max(itemExist, itemSize); i < imax; i++)
            {
                ItemStore item = null;
                if (i < itemSize)
                {
                    StoreItem storeItem = storeItems[i];
                    if (i < itemExist)
                    {
                        item = m_guildShopItems[i];
                        item.setData(storeItem);
                    }
                    else
                    {
                        item = ItemStore.dynamicCreate(storeItem, null, m_groupGuildShopPanelBg.depth, true, m_groupGuildShopScrollView.panel.cachedTransform);
                        // Two columns 410 apart and rows 145 apart: x = -205 + (i%2)*410 and y =
                        // 90 - 145*(i/2) with integer division, so item 3 lands at (205, -55).
                        item.cacheTrans.localPosition = new Vector3(-205f + i % 2 * 410, 90f - 145 * (i / 2), 0f);
                        m_guildShopItems.Add(item);
                    }
                }
                else if (i < itemExist)
                {
                    m_guildShopItems[i].setData(null);
                }
            }

            if (isReset)
            {
                m_groupGuildShopScrollView.InvalidateBounds();
                m_groupGuildShopScrollView.SetDragAmount(0f, 0f, false);
            }
        }

        private void resetGuildSkill(bool isReset)
        {
            // The skill toggle is hidden on every reset, before the tab check, whichever tab is
            // current.
            m_toggleSkill.gameObject.SetActive(false);
            if (m_curTab != Tab.eSkill) return;

        }

        private void resetGuildBoss(bool isReset)
        {
            if (m_curTab != Tab.eBoss) return;

            // Entering the boss tab closes the reward panel and forces the boss group visible.
            m_panelGuildBossReward.gameObject.SetActive(false);
            m_groupGuildBoss.gameObject.SetActive(true);

            // Opening times come from a script-side static function, cast to a string array; each
            // entry becomes one line of the label.
            string[] dsTimes = (string[])MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg","getGuildBossWarOpenTime",new object[]{});
            string times = string.Empty;
            foreach (string tstr in dsTimes)
            {
                times += (tstr + "\n");
            }
            m_bossWarOpenTimeDesc.text = string.Format("开启时间:\n{0}", times);
            GuildBossDamageList dmgList = MonoSingleton<LocalMng>.Instance.getGuildBossTopDamageList();
            // With no damage list, both totals are emptied and every pooled row is blanked before
            // returning.
            if (dmgList == null)
            {
                m_bossTotalDamage.text = "";
                m_bossTotalPerson.text = "";
                for (int i = 0, imax = m_itemBossDamages.Count; i < imax; ++i)
                    m_itemBossDamages[i].setData(null);
                return;
            }
            int itemExist = m_itemBossDamages.Count;
            int itemSize = dmgList.damages.Count;
            // Grows the pool to the damage count. New rows are created with no data at depth 60
            // and filled by the loop below.
            for (int i = itemExist, imax = Mathf.Max(itemExist, itemSize); i < imax; i++)
            {
                ItemBossDamage item = ItemBossDamage.dynamicCreate(null, 60, true, m_bossDamageListScoreView.panel.cachedTransform);
                m_itemBossDamages.Add(item);
            }

            float posY = 95f;
            float shiftY = 50f;
            // Rows go down from y=95 in steps of 50, so row 0 is at 95 and row 3 at -55.
            for (int i = 0, imax = dmgList.damages.Count; i < imax; ++i)
            {
                m_itemBossDamages[i].setData(dmgList.damages[i]);
                m_itemBossDamages[i].cacheTrans.localPosition = new Vector3(0, posY - i * shiftY, 0);
            }
            // Rows from the damage count up to the old pool size are blanked. Newly created rows
            // all lie within the damage count, so this covers every leftover row.
            for (int i = dmgList.damages.Count, imax = itemExist; i < imax; ++i)
            {
                m_itemBossDamages[i].setData(null);
            }
            m_bossTotalDamage.text = MonoSingleton<LocalMng>.Instance.getTotalDamage().ToString();
            int numOfPersons = MonoSingleton<LocalMng>.Instance.getTotalAttendPerson();
            // The shortfall to the next reward stage is derived from the current attendance count
            // and shown in red.
            int need = MonoSingleton<LocalMng>.Instance.getNextStageNeedPerson(numOfPersons);
            m_bossTotalPerson.text = string.Format("参战人次{0}\n还差[ff0000]{1}[-]人次，奖励升级", numOfPersons.ToString(), need.ToString());
            if (isReset)
            {
                m_bossDamageListScoreView.InvalidateBounds();
                m_bossDamageListScoreView.SetDragAmount(0f, 0f, false);
            }

        }

        private void resetGuildRulePanel()
        {
            // Runs right after the rule panel is shown and returns when the panel is inactive;
            // nothing else is refreshed here.
            if (false == m_guildRulePanel.gameObject.activeSelf) return;
        }

        /// <summary>
        /// Fills the boss reward panel from two resource tables, skipping null entries and keeping
        /// the tables' enumeration order. It does nothing but hide the panel when the boss group is
        /// not active.
        /// </summary>
        private void resetGuildBossReward(bool isReset)
        {
            if (m_groupGuildBoss.gameObject.activeSelf == false)
            {
                m_panelGuildBossReward.gameObject.SetActive(false);
                return;
            }
            m_panelGuildBossReward.gameObject.SetActive(true);
            List<GuildBossTotalReward> totalrewards = new List<GuildBossTotalReward>();
            var roll = MonoSingleton<ResTableMng>.Instance.getTable<GuildBossTotalReward>();
            foreach (GuildBossTotalReward x in roll.Values)
            {
                if (x == null) continue;
                totalrewards.Add(x);
            }

            int itemExist = m_itemBossRewards.Count;
            int itemSize = totalrewards.Count;
            // Grows the total-reward pool under m_bossTotalReward; rows go down from y=122 in
            // steps of 30 and surplus rows are blanked.
            for (int i = itemExist, imax = Mathf.Max(itemExist, itemSize); i < imax; i++)
            {
                ItemBossReward item = ItemBossReward.dynamicCreate(null, m_bossTotalReward.transform);
                m_itemBossRewards.Add(item);
            }

            float posY = 122f;
            float shiftY = 30f;
            for (int i = 0, imax = totalrewards.Count; i < imax; ++i)
            {
                m_itemBossRewards[i].setData(totalrewards[i]);
                m_itemBossRewards[i].cacheTrans.localPosition = new Vector3(0, posY - i * shiftY, 0);
            }
            for (int i = totalrewards.Count, imax = itemExist; i < imax; ++i)
            {
                m_itemBossRewards[i].setData(null);
            }

            List<GuildBossTopReward> toprewards = new List<GuildBossTopReward>();
            var etop = MonoSingleton<ResTableMng>.Instance.getTable<GuildBossTopReward>();
            foreach (GuildBossTopReward x in etop.Values)
            {
                if (x == null) continue;
                toprewards.Add(x);
            }

            int itemETTExist = m_itemBossTopRewards.Count;
            int itemETSize = toprewards.Count;
            // The top-reward pool follows the same grow, fill and blank pattern, with rows 70
            // apart from y=122 under the top-reward scroll view.
            for (int i = itemETTExist, imax = Mathf.Max(itemETTExist, itemETSize); i < imax; i++)
            {
                ItemBossTopReward item = ItemBossTopReward.dynamicCreate(null, 60, true, m_bossTopRewardView.transform);
                m_itemBossTopRewards.Add(item);
            }

            float posEtY = 122f;
            float shiftEtY = 70f;
            for (int i = 0, imax = toprewards.Count; i < imax; ++i)
            {
                m_itemBossTopRewards[i].setData(toprewards[i]);
                m_itemBossTopRewards[i].cacheTrans.localPosition = new Vector3(0, posEtY - i * shiftEtY, 0);
            }
            for (int i = toprewards.Count, imax = itemETTExist; i < imax; ++i)
            {
                m_itemBossTopRewards[i].setData(null);
            }

            // Only the top-reward view is re-measured and scrolled back to the top.
            if (isReset)
            {
                m_bossTopRewardView.InvalidateBounds();
                m_bossTopRewardView.SetDragAmount(0f, 0f, false);
            }
        }

        private void onSendLocalMsg(GameNet.Protocol.CMessage msg)
        {
            // Messages are ignored while the screen is hidden. Role, map, store and guild updates
            // redraw the current tab without scrolling; after a guild is created, m_curTab is
            // eAuto, so a guild update lands on eInfo once guildID is non-zero.
            if (!isShow()) return;
            switch (msg.m_protoBody.cmd)
            {
                case CmdEnum.lRoleInfoUpdate:
                case CmdEnum.lMapUpdate:
                case CmdEnum.lStoreUpdate:
                case CmdEnum.lGuildUpdate:
                    reset(m_curTab, 0, false);
                    break;
            }
        }

        public void onClose()
        {
            // Closing the browser returns a member to the info tab; a player with no guild, or any
            // member tab, closes the screen.
            if (m_curTab == Tab.eGuildList)
            {
                if (MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo != null && MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.guildID != 0)
                {
                    reset(Tab.eInfo, 0, true);
                }
                else
                {
                    hide();
                }
            }
            else
            {
                hide();
            }
        }

        public void onGuildCreate()
        {
            // The cost comes from the script config. It is shown in red when the player's ingots
            // are below it and in green otherwise.
            int create_need = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg","getGuildCreateNeed",new object[]{});
            m_groupGuildCreate.SetActive(true);
            m_groupGuildCreateInput.value = string.Empty;
            m_groupGuildCreateNeed.text = string.Format("{0}{1}", MonoSingleton<LocalMng>.Instance.m_roleInfo.getMoney(CommonFlag.eIngot) < create_need ? "[ff0000]" : "[00ff00]", create_need);
        }

        public void onGuildCreateOK()
        {
            // Names shorter than two characters, or that fail IsValidText, get a red tip and are
            // not sent.
            if (m_groupGuildCreateInput.value.Length < 2)
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]名称长度不正确", 28);
                return;
            }
            string tmp = m_groupGuildCreateInput.value;
            if (!tmp.IsValidText())
            {
                IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]无效名称", 28);
                return;
            }
            GuildInfo guildInfo = new GuildInfo();
            guildInfo.guildName = m_groupGuildCreateInput.value;
            // Only guildName is filled in the request. Setting m_curTab to eAuto makes the next
            // update-driven reset open the info tab once the guild exists.
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildCreate, guildInfo);
            m_curTab = Tab.eAuto;
        }

        public void onGuildCreateCancel()
        {
            m_groupGuildCreate.SetActive(false);
        }

        public void onGuildSearch()
        {
            // An unchanged search text does nothing. A new one goes back to page 1 and rescrolls
            // to the top.
            if(m_curGuildMathcSearch == m_groupGuildInputSearch.value)
            {
                return;
            }
            m_curGuildListPage = 1;
            m_curGuildMathcSearch = m_groupGuildInputSearch.value;
            reset(m_curTab, 0, true);
        }

        public void onGuildListUp()
        {
            // The page is moved and reset re-fetches it; resetGuildList then stores the page
            // LocalMng actually returned.
            m_curGuildListPage--;
            reset(m_curTab, 0, true);
        }

        public void onGuildListDown()
        {
            m_curGuildListPage++;
            reset(m_curTab, 0, true);
        }

        public void onToggleInfo()
        {
            // UIToggle fires when a toggle turns off as well as on, so only the toggle that became
            // active triggers a reset.
            if (!m_toggleInfo.value) return;
            reset(Tab.eInfo, 0, true);
        }

        public void onToggleMission()
        {
            if (!m_toggleMission.value) return;
            reset(Tab.eMission, 0, true);
        }

        public void onToggleShop()
        {
            if (!m_toggleShop.value) return;
            reset(Tab.eShop, 0, true);
        }

        public void onToggleSkill()
        {
            if (!m_toggleSkill.value) return;
            IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]暂未开放", 28);
            // Resetting to the current tab sets every toggle again from m_curTab. If the shop was
            // open, the shop toggle is switched back on and the skill toggle off.
            reset(m_curTab, 0, false);
        }

        public void onToggleBoss()
        {
            if (!m_toggleBoss.value) return;
            reset(Tab.eBoss, 0, true);
        }

        private void onGuildMemberShow(ItemGuildMember itemGuildMember)
        {
            // Both member callbacks return when the item has no member info and do nothing
            // further.
            if (itemGuildMember.guildMemberInfo == null) return;
        }

        private void onGuildMemberHide(ItemGuildMember itemGuildMember)
        {
            if (itemGuildMember.guildMemberInfo == null) return;
        }

        public void onGuildSetting()
        {
            // Officers (job > 0) get a menu with join settings, plus disband when job is 2 or
            // leave otherwise. Plain members go straight to the leave confirmation. Menu actions
            // are routed by method name to this game object.
            int job = MonoSingleton<LocalMng>.Instance.m_roleInfo.guildMemberInfo.job;
            if(job > 0)
            {
                GuildInfo guildInfo = MonoSingleton<LocalMng>.Instance.getSelfGuildInfo(false);
                UIPlayerMenu.option.reset();
                UIPlayerMenu.option.addMenu("入会设置", this.gameObject, "onGuildJoinSetting");
                if (job == 2)
                {
                    UIPlayerMenu.option.addMenu("解散公会", this.gameObject, "onGuildDelete");
                }
                else
                {
                    UIPlayerMenu.option.addMenu("退出公会", this.gameObject, "onGuildLeave");
                }
                UIPlayerMenu.simpleShow(guildInfo.guildName, 0, 0);
            }
            else
            {
                onGuildLeave();
            }
        }

        private void onGuildLeave()
        {
            // The confirmation box calls callbackLeaveGuild by name on this game object with the
            // button result.
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = "确定要退出公会?";
            UIMsgbox.option.callbackObj = gameObject;
            UIMsgbox.option.callbackFun = "callbackLeaveGuild";
            UIMsgbox.simpleShow(0, 0, 0);
            UIMsgbox.Instance.setParentUI(this);
        }

        private void callbackLeaveGuild(UIMsgbox.Ret ret)
        {
            // Only OK continues. Leaving is sent as a GuildMemberKick carrying only the player's
            // own dbid.
            if (ret.bOK == false) return;
            RoleInfo roleInfo = new RoleInfo();
            roleInfo.dbid = MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildMemberKick, roleInfo);
        }

        private void onGuildJoinSetting()
        {
            m_groupGuildJoinSetting.SetActive(true);
            GuildInfo guildInfo = MonoSingleton<LocalMng>.Instance.getSelfGuildInfo(false);
            // The input starts at the guild's current required level.
            m_groupGuildJoinSettingInput.value = guildInfo.needLevel.ToString();
        }

        public void onGuildJoinSettingChange()
        {
            // Keeps the input within 1 to 100 as it is edited, so 250 becomes 100 and 0 becomes 1.
            int tmp = Mathf.Clamp(m_groupGuildJoinSettingInput.value.ParseInt(), 1, 100);
            m_groupGuildJoinSettingInput.value = tmp.ToString();
        }

        public void onGuildJoinSettingOK()
        {
            GuildInfo guildInfo = new GuildInfo();
            // Clamped again on submit, and only needLevel is set in the update that is sent.
            guildInfo.needLevel = Mathf.Clamp(m_groupGuildJoinSettingInput.value.ParseInt(), 1, 100);
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildInfoUpdate, guildInfo);
        }

        public void onGuildJoinSettingCancel()
        {
            m_groupGuildJoinSetting.SetActive(false);
        }

        private void onGuildDelete()
        {
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = "确定要解散公会?";
            UIMsgbox.option.callbackObj = this.gameObject;
            UIMsgbox.option.callbackFun = "callbackGuildDelete";
            UIMsgbox.simpleShow(0, 0, 0);
            UIMsgbox.Instance.setParentUI(this);
        }

        private void callbackGuildDelete(UIMsgbox.Ret ret)
        {
            // Only OK sends the disband request, which carries no body.
            if (ret.bOK == false) return;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildDelete);
        }

        public void onGuildMsg()
        {
            GuildInfo guildInfo = MonoSingleton<LocalMng>.Instance.getSelfGuildInfo(false);
            m_groupGuildMsg.SetActive(true);
            string tmp = string.Empty;
            // A null message list shows an empty log; each message is followed by a newline, and
            // the view is scrolled to the top.
            int guildMsgSize = guildInfo.guildMsgs == null ? 0 : guildInfo.guildMsgs.Count;
            for (int i = 0; i < guildMsgSize; i++)
            {
                tmp += guildInfo.guildMsgs[i];
                tmp += "\n";
            }
            m_groupGuildMsgLabel.text = tmp;
            m_groupGuildMsgScrollView.InvalidateBounds();
            m_groupGuildMsgScrollView.SetDragAmount(0f, 0f, false);
        }

        public void onGuildMsgClose()
        {
            m_groupGuildMsg.SetActive(false);
        }

        public void onModifyPublic()
        {
            // Editing is allowed only while the edit label is visible, which resetGuildBase shows
            // only for job above 0.
            if (!m_groupGuildPublicModify.gameObject.activeSelf) return;
            GuildInfo guildInfo = MonoSingleton<LocalMng>.Instance.getSelfGuildInfo(false);
            m_groupGuildModifyPublic.SetActive(true);
            m_groupGuildModifyPublicInput.value = guildInfo.guildPublic;
        }

        public void onModifyPublicOK()
        {
            string tmp = m_groupGuildModifyPublicInput.value;
            // Text that fails IsValidText gets a red tip; otherwise only guildPublic is sent in
            // the update.
            if (!tmp.IsValidText()){
                IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]含有非法内容", 28);
                return;
            }
            GuildInfo guildInfo = new GuildInfo();
            guildInfo.guildPublic = m_groupGuildModifyPublicInput.value;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildInfoUpdate, guildInfo);
        }

        public void onModifyPublicCancel()
        {
            m_groupGuildModifyPublic.SetActive(false);
        }

        public void onGuildList()
        {
            // Returns to page 1 of the browser; the current search text is kept.
            m_curGuildListPage = 1;
            reset(Tab.eGuildList, 0, true);
        }

        /// <summary>
        /// 打开规则
        /// </summary>
        public void onOpenRule()
        {
            m_guildRulePanel.gameObject.SetActive(true);
            resetGuildRulePanel();
        }
        /// <summary>
        /// 关闭规则
        /// </summary>
        public void onCloseRule()
        {
            m_guildRulePanel.gameObject.SetActive(false);
        }

        public void onClickRefreshByMoney()
        {
            // The refresh price is read from the script config for the guild store type. In the
            // format string {1} is the colour and {0} the price, so the colour tag comes before
            // the number: green when vipMoney covers the price, red otherwise.
            int price = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getRandomShopRefreshCost", new object[] {StoreType.eGuildItem});
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = string.Format("确定要刷新商店吗？\n需要消耗{1}{0}钻石\n[00ff00](每天00:00点自动刷新)",
                                                        price,
                                                        price <= MonoSingleton<LocalMng>.Instance.m_roleInfo.vipMoney ? "[00ff00]" : "[ff0000]");
            UIMsgbox.option.callbackObj = this.gameObject;
            UIMsgbox.option.callbackFun = "callbackRefreshByMoney";
            UIMsgbox.option.contentLineWidth = 600;
            UIMsgbox.simpleShow(0, 0, 0);
            UIMsgbox.Instance.setParentUI(this);
        }

        /// <summary>
        /// 打开BOSS排名和奖励列表
        /// </summary>
        public void onOpenBossReward()
        {
            // resetGuildBossReward decides the final state: if the boss group is inactive it hides
            // this panel again.
            m_panelGuildBossReward.gameObject.SetActive(true);
            resetGuildBossReward(true);
        }
        /// <summary>
        /// 关闭BOSS排名和奖励列表
        /// </summary>
        public void onCloseBossReward()
        {
            m_panelGuildBossReward.gameObject.SetActive(false);
        }

        public void onBossWarStart()
        {
            // Starting the boss fight sends a request with no body.
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildBossStart);
        }

        private void callbackRefreshByMoney(UIMsgbox.Ret ret)
        {
            // Only OK sends the refresh request, with the ProtoInt values set just below.
            if (ret.bOK == false) return;
            ProtoInt protoInt = new ProtoInt();
            protoInt.param = 0;
            protoInt.param2 = 5;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreRandomRefresh, protoInt);
        } 
    }
}
