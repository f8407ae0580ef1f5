/*
 * Keeps the client's copies of the player's role, vocation, sign-in, skill, friend, sprite, store,
 * title, leaderboard and town-position data in step with the server. Public getters return cached
 * data and, when a per-feature timer has run out, also send a request through NetMng. A request
 * can therefore return null or stale data until the reply arrives. The matching recv handlers
 * store or merge each reply and then broadcast a local CMessage (lRoleInfoUpdate, lSocialUpdate,
 * lStoreUpdate or lTopUpdate) through sendMsg so that listeners can refresh. The clear methods
 * reset caches and set timers to -999, so the next getter sends its request at once; most methods
 * also expect m_roleInfo to be set.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;
using System.IO;

namespace SOLVATOR
{
    public partial class LocalMng : MonoSingleton<LocalMng>
    {
        /// <summary>
        /// Merges a role update into either the player's own record or a cached record for another
        /// player, chosen by comparing dbid. Updates that arrive before m_roleInfo exists are
        /// dropped with a warning.
        /// </summary>
        void recvRoleInfoUpdate(RoleInfo roleInfo)
        {
            if (m_roleInfo == null)
            {
                Debug.LogWarning("recvRoleInfoUpdate: not init.");
                return;
            }

            //根据接收到的信息判断是别人的还是自己的
            if (roleInfo.dbid == m_roleInfo.dbid)
            {
                // Level and VIP are captured before mergeUpdate overwrites them, so rises can be
                // found afterwards. An unset vip counts as 0, so a first VIP value of 1 counts as
                // a rise.
                int oldLevel = m_roleInfo.level;
                var oldVip = m_roleInfo.vip.GetValueOrDefault();

                m_roleInfo.mergeUpdate(roleInfo);
                // Listeners are notified after the merge, so they read the merged values rather
                // than the old ones.
                sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));

                // The check is only for a rise. A jump from level 5 to 7 in one update gives one
                // popup showing 7.
                if (m_roleInfo.level > oldLevel)
                {
                    MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_levelup", new Vector3(0, 100, 0), null);
                    IBaseUI<UILevelUp>.simpleShow(m_roleInfo.level);
                    MonoSingleton<AudioMng>.Instance.playUISE("se_levelup");
                    MonoSingleton<AudioMng>.Instance.playUniqueSE("se_guide_26");
                    MonoSingleton<PlatformMng>.Instance.RoleLevelUp(m_roleInfo.dbid, m_roleInfo.name, (uint)m_roleInfo.level);
                }

                // Runs only when the merged role has a VIP value and it is above the value held
                // before the merge. A VIP that is lower or unchanged plays nothing.
                if (m_roleInfo.vip != null && m_roleInfo.vip > oldVip)
                {
                    MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_vip", new Vector3(0, 100, 0), null);
                    MonoSingleton<AudioMng>.Instance.playUISE("se_ui_vip");
                }
            }
            else
            {
                // Another player's data goes into the record returned by getOtherRoleInfo, and no
                // local update message is sent for it.
                var otherRoleInfo = getOtherRoleInfo(roleInfo.dbid, roleInfo.name, false);
                otherRoleInfo.mergeUpdate(roleInfo);
            }
        }

        /// <summary>
        /// Finds the vocation entry with the matching vocation id and merges into it. If none
        /// matches, the incoming object is appended. Both paths broadcast lRoleInfoUpdate.
        /// </summary>
        void recvVocationDataUpdate(VocationData vocData)
        {
            if (m_roleInfo == null || m_roleInfo.vocations == null)
            {
                Debug.LogWarning("recvVocationDataUpdate: not init.");
                return;
            }

            foreach (var voc in m_roleInfo.vocations)
            {
                if (voc.vocation == vocData.vocation)
                {
                    voc.mergeUpdate(vocData);
                    sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
                    // Returning right after the match stops the code below from adding a second
                    // entry for the same vocation.
                    return;
                }
            }

            // Only a newly added vocation leads to a call to updateVocationData. A merge into an
            // existing entry skips it.
            m_roleInfo.vocations.Add(vocData);
            m_roleInfo.updateVocationData();
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
        }

        //=================================================
        // 签到
        //=================================================
        void clearSignIn()
        {
            // With the timer at -999, the next requestSignIn sees more than 10 seconds elapsed and
            // sends at once.
            m_lastRequestSignInTime = -999;
        }

        public void requestSignIn()
        {
            // Sends at most one SignInInfo request per 10 seconds of real time.
            // realtimeSinceStartup is not affected by Time.timeScale.
            if ((Time.realtimeSinceStartup - m_lastRequestSignInTime) > 10.0f)
            {
                m_lastRequestSignInTime = Time.realtimeSinceStartup;
                var A = new SignIn();
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SignInInfo, A);
            }
        }

        /// <summary>
        /// Counts the set bits from 1 through 31 of signInFlag, one bit per signed day, and ignores
        /// bit 0. For example, a flag of 14 (bits 1, 2 and 3) gives 3. Each call may also start a
        /// throttled refresh.
        /// </summary>
        public int getSignInDays()
        {
            requestSignIn();
            int count = 0;
            for (int i = 1; i <= 31; ++i)
            {
                if ((m_roleInfo.signInFlag & (1 << i)) != 0)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// A day counts as signed when its number is no greater than the count of signed days. Its
        /// claimed state then comes from the bit with the same number in signInGetFlag. For
        /// example, with 3 days signed, day 2 with bit 2 clear gives Unget, and day 4 gives Nosign.
        /// </summary>
        public int getSignInGetFlag(int day)
        {
            int days = getSignInDays();
            if (day <= days)
            {
                if ((m_roleInfo.signInGetFlag & (1 << day)) == 0)
                {
                    return (int)SignInGetFlag.SignInGetFlag_Unget;
                }
                else
                {
                    return (int)SignInGetFlag.SignInGetFlag_Geted;
                }
            }
            return (int)SignInGetFlag.SignInGetFlag_Nosign;
        }

        /// <summary>
        /// Checks days 1 to 31 and stops at the first signed but unclaimed one. Each check recounts
        /// the days, but the 10-second throttle in requestSignIn allows at most one request.
        /// </summary>
        public bool hasUnGotSignInReward()
        {
            for (int i = 1; i <= 31; ++i)
            {
                if (getSignInGetFlag(i) == (int)SignInGetFlag.SignInGetFlag_Unget)
                    return true;
            }
            return false;
        }

        //=================================================
        // 技能
        //=================================================
        public bool isSkillCanUpgrade(int skillID, bool checkCost)
        {
            SkillInfoTab info;
            if (MonoSingleton<ResTableMng>.Instance.tryGetInfo(skillID + 1, out info))
            {
                if (info.learnLevel <= m_roleInfo.level)
                {
                    if (checkCost == true)
                    {
                        if (checkCommonFlagDataCount(info.learnCost) == false)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public SkillIndex hasCanUpgradeSkill(VocationData vocData, bool a)
        {
            // The loop starts at index 1, so skillIDs[0] is never checked. Index i maps to Skill1
            // + (i - 1), so index 1 gives Skill1 and index 3 gives Skill1 + 2.
            for (int i = 1, size = vocData.skillIDs.Count; i < size; ++i)
            {
                if (isSkillCanUpgrade(vocData.skillIDs[i], a))
                {
                    return (SkillIndex)(i + (int)SkillIndex.Skill1 - 1);
                }
            }
            return SkillIndex.None;
        }

        /// <summary>
        /// Gives the list position of the first vocation with an upgradable skill. It gives -1 when
        /// there is none or when the vocation list is null.
        /// </summary>
        public int hasCanUpgradeSkillVocation(bool checkCost)
        {
            if (m_roleInfo.vocations != null)
            {
                for (int i = 0, size = m_roleInfo.vocations.Count; i < size; ++i)
                {
                    if (hasCanUpgradeSkill(m_roleInfo.vocations[i], checkCost) != SkillIndex.None)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Applies a skill upgrade reply and shows the unlock screen for each slot whose skill
        /// level goes from 0 to above 0. voc.skillIDs needs at least as many entries as oldIDs, or
        /// the index in the loop fails.
        /// </summary>
        void recvSkillUpgrade(CMessage msg)
        {
            var voc = (VocationData)msg.GetProtoObj(typeof(VocationData));
            var lastVocData = m_roleInfo.getVocData((Vocation)voc.vocation);
            // The old skill ID list is taken before skillUpdate runs, so that each slot can be
            // compared with its new ID afterwards.
            var oldIDs = lastVocData.skillIDs;

            lastVocData.skillUpdate(voc);
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            // The raw reply is forwarded after lRoleInfoUpdate, so its listeners see role data
            // that is already updated.
            sendMsg(msg);

            for (int i = 0, size = oldIDs.Count; i < size; ++i)
            {
                var oldInfo = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(oldIDs[i]);
                var newIfno = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(voc.skillIDs[i]);
                if (oldInfo.level == 0 && newIfno.level > 0)
                {
                    IBaseUI<UIUnlockSkill>.simpleShow((Vocation)voc.vocation, newIfno.id, 0);
                }
            }
        }

        //=================================================
        // social
        //=================================================
        void clearSocial()
        {
            // Resets the friend cache and the timers. The -999 values make the next
            // getSocialInfoList and getRecommendSocialInfoList calls send at once.
            m_socialInfoList = null;
            m_lastRequestSocialTime = -999;
            m_lastRecommendRequestSocialTime = -999;
            m_socialSoloRoleInfo = null;
            m_socialPresentFriends.Clear();
        }

        public SocialInfoList getSocialInfoList()
        {
            // Uses Time.time, which follows the game's time scale. It allows one FriendList
            // request per 30 seconds, and the reply arrives later in recvSocialInfoList.
            if ((Time.time - m_lastRequestSocialTime) > 30.0f)    //改为30秒，不然UI打开的时候会重复调用
            {
                m_lastRequestSocialTime = Time.time;
                MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.FriendList);
            }
            return m_socialInfoList;
        }

        public int getSocialInfoCount()
        {
            // Before the first list arrives, this starts a request and reports 0 friends.
            if (m_socialInfoList == null)
            {
                getSocialInfoList();
                return 0;
            }
            return m_socialInfoList.socialInfos == null ? 0 : m_socialInfoList.socialInfos.Count;
        }

        public SocialInfoList getRecommendSocialInfoList(bool force = false)
        {
            // force skips the 30-second wait, so a caller can refresh the recommendations on
            // demand.
            if ((force == true) || (Time.time - m_lastRecommendRequestSocialTime) > 30.0f)   //改为30秒，不然UI打开的时候会重复调用
            {
                m_lastRecommendRequestSocialTime = Time.time;
                MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.RecommendFriendList);
            }
            return m_recommendSocialInfoList;
        }

        public bool isFriendByDbid(uint dbid)
        {
            // Does a linear scan of the cached list and may start a throttled refresh. It answers
            // false while no list has arrived.
            var list = getSocialInfoList();
            for (int i = 0, count = (list == null || list.socialInfos == null) ? 0 : list.socialInfos.Count; i < count; ++i)
            {
                if (list.socialInfos[i].dbid == dbid)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isFriendByName(string name)
        {
            var list = getSocialInfoList();
            for (int i = 0, count = (list == null || list.socialInfos == null) ? 0 : list.socialInfos.Count; i < count; ++i)
            {
                // Uses ordinal string equality, so the name must match exactly, including case.
                if (list.socialInfos[i].name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public void winSocialSolo()
        {
            // Stops the timer screen and then shows the PVP win screen with an empty reward.
            IBaseUI<UITime>.Instance.stop();
            IBaseUI<UIWinPVP>.simpleShow(new MapDoneReward(), 0, 0);
        }

        public void loseSocialSolo()
        {
            IBaseUI<UITime>.Instance.stop();
            // Stops the timer screen and then hands the loss to loseMap.
            loseMap();
        }

        void recvSocialInfoList(CMessage msg)
        {
            // The whole cached list is replaced by the server's list.
            m_socialInfoList = (SocialInfoList)msg.GetProtoObj(typeof(SocialInfoList));
            sendMsg(new CMessage(CmdEnum.lSocialUpdate));
        }

        void recvRecommendSocialInfoList(CMessage msg)
        {
            m_recommendSocialInfoList = (SocialInfoList)msg.GetProtoObj(typeof(SocialInfoList));
            sendMsg(new CMessage(CmdEnum.lSocialUpdate));
        }

        void recvSocialInfoAdd(CMessage msg)
        {
            // The list is created on demand, so an add that arrives before the full list is still
            // kept.
            if (m_socialInfoList == null)
            {
                m_socialInfoList = new SocialInfoList();
            }
            if (m_socialInfoList.socialInfos == null)
            {
                m_socialInfoList.socialInfos = new List<SocialInfo>();
            }
            SocialInfo info = (SocialInfo)msg.GetProtoObj(typeof(SocialInfo));
            // Any existing entry with the same dbid is removed before the append. Entries stay
            // unique by dbid, and an updated friend moves to the end of the list.
            for (int i = m_socialInfoList.socialInfos.Count - 1; i >= 0; --i)
            {
                if (m_socialInfoList.socialInfos[i].dbid == info.dbid)
                {
                    m_socialInfoList.socialInfos.RemoveAt(i);
                    break;
                }
            }
            m_socialInfoList.socialInfos.Add(info);
            sendMsg(new CMessage(CmdEnum.lSocialUpdate));
        }

        void recvSocialInfoDel(CMessage msg)
        {
            // A delete is ignored while no list is cached, since there is nothing to remove it
            // from.
            if (m_socialInfoList == null)
            {
                return;
            }
            if (m_socialInfoList.socialInfos == null)
            {
                return;
            }
            SocialInfo info = (SocialInfo)msg.GetProtoObj(typeof(SocialInfo));
            for (int i = m_socialInfoList.socialInfos.Count - 1; i >= 0; --i)
            {
                if (m_socialInfoList.socialInfos[i].dbid == info.dbid)
                {
                    m_socialInfoList.socialInfos.RemoveAt(i);
                    break;
                }
            }
            // lSocialUpdate is broadcast even when no entry with that dbid was found.
            sendMsg(new CMessage(CmdEnum.lSocialUpdate));
        }

        public void loadSpriteLevelTable(StringReader reader)
        {
            // The list is cleared first, so a reload replaces the old data. A null reader leaves
            // the list empty.
            SpriteLevelNeedExpList.Clear();
            if (reader == null)
                return;

            string str;
            int nLine = 0;
            while ((str = reader.ReadLine()) != null)
            {
                ++nLine;
                // Empty lines and lines starting with '#' are skipped. Each other line adds one
                // entry, so entry k-1 holds the experience for level k.
                if (0 < str.Length && str[0] != '#')
                {
                    try
                    {
                        string[] handVals = str.Split(new char[] { ',' });

                        // Only the second comma-separated column is read. For example, the line
                        // "3,1500" adds 1500. The level is given by row order, not by the first
                        // column.
                        SpriteLevelNeedExpList.Add((uint)ConfigUtility.ParseInt(handVals[1].Trim()));
                    }
                    catch (System.Exception inner)
                    {
                        // A line that is short or cannot be parsed is logged and skipped. All
                        // later levels then move up one place in the list.
                        d.DebugLog.Log(d.A.b, "loadTable(loadSpriteLevelTable) has wrong line(" + nLine + "):" + str + "\n whole error info:" + inner);
                    }
                }
            }
            reader.Close();
            return;
        }

        /// <summary>
        /// The highest sprite level is the number of experience rows that loaded.
        /// </summary>
        public int MaxSpriteLevel
        {
            get
            {
                return SpriteLevelNeedExpList.Count;
            }
        }

        public int MaxSpriteStage
        {
            get
            {
                // The stage count is the number of rows in the sprite stage table.
                var list = MonoSingleton<ResTableMng>.Instance.getTable<SpriteStageInfoTab>();
                return list.Count;
            }
        }

        /// <summary>
        /// Returns the owned sprite with this baseID. Otherwise it returns a new level-1 SpriteInfo
        /// that is not added to the role, so changes to it are not stored.
        /// </summary>
        public SpriteInfo getSpriteInfo(int baseID)
        {
            if (m_roleInfo.spriteInfos != null)
            {
                foreach (var info in m_roleInfo.spriteInfos)
                {
                    if (info.baseID == baseID)
                    {
                        return info;
                    }
                }
            }

            SpriteInfo ret = new SpriteInfo();
            ret.baseID = baseID;
            ret.level = 1;
            return ret;
        }

        public uint getSpriteLevelExp(int level)
        {
            // Level 1 maps to index 0. Level 0, negative levels and levels above MaxSpriteLevel
            // give 0.
            if (level >= 1 && level <= MaxSpriteLevel)
            {
                return SpriteLevelNeedExpList[level - 1];
            }

            return 0;
        }

        /// <summary>
        /// True when any owned sprite is below the role's level. When checkCost is set, the bag
        /// must also hold at least one of item 202001. That check is the same for every sprite.
        /// </summary>
        public bool hasCanSpriteLevelUpgrade(bool checkCost)
        {
            if (m_roleInfo.spriteInfos != null)
            {
                for (int i = 0, size = m_roleInfo.spriteInfos.Count; i < size; ++i)
                {
                    var tempInfo = m_roleInfo.spriteInfos[i];

                    if (tempInfo.level < m_roleInfo.level)
                    {
                        if (checkCost == true)
                        {
                            if (MonoSingleton<LocalMng>.Instance.getBagItemCountByID(202001) > 0)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public bool hasCanSpriteImprove(bool checkCost)
        {
            // Improvement currently means the same thing as a level upgrade.
            return hasCanSpriteLevelUpgrade(checkCost);
        }

        /// <summary>
        /// Plays the level-up effect and sound, then forwards the server message to listeners.
        /// </summary>
        void recvSpriteLevelUp(CMessage msg)
        {
            MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_sprite_lv_up", new Vector3(0, 100, 0), null);
            MonoSingleton<AudioMng>.Instance.playUISE("se_ui_sprite_lv_up");

            sendMsg(msg);
        }

        //=================================================
        // store
        //=================================================
        void clearStore()
        {
            // With the timer at -999, the next getStoreItemList sends its request at once.
            m_storeItemList = null;
            m_lastRequestStoreTime = -999;
        }

        /// <summary>
        /// Returns the first item with a matching baseID. It returns null while the store list is
        /// not loaded, and the lookup also starts that request.
        /// </summary>
        public StoreItem getStoreItem(int baseID)
        {
            var items = getStoreItemList();
            if ((items != null) && (items.storeItems != null))
            {
                for (int i = 0, size = items.storeItems.Count; i < size; ++i)
                {
                    if (items.storeItems[i].baseID == baseID)
                        return items.storeItems[i];
                }
            }
            return null;
        }

        public StoreItemList getStoreItemList()
        {
            // Once loaded, the cached list is returned without refreshing. Later changes come only
            // through recvStoreUpdate and recvStoreRandomRefresh. A null item list is replaced
            // with an empty one.
            if (m_storeItemList != null)
            {
                if(m_storeItemList.storeItems == null)
                {
                    m_storeItemList.storeItems = new List<StoreItem>();
                }
                return m_storeItemList;
            }
            else
            {
                // Before the first reply, a GetStoreItemList request is sent at most once per 5
                // seconds, and null is returned.
                if ((Time.time - m_lastRequestStoreTime) > 5.0f)
                {
                    m_lastRequestStoreTime = Time.time;
                    MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GetStoreItemList);
                }
                return null;
            }
        }

        public List<StoreItem> getStoreItemsByType(StoreType storeType, bool a)
        {
            List<StoreItem> list = new List<StoreItem>();
            var items = getStoreItemList();
            if ((items != null) && (items.storeItems != null))
            {
                foreach (var item in items.storeItems)
                {
                    var info = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(item.baseID);
                    // Items whose baseID has no StoreInfoTab row are left out.
                    if (info != null && info.storeType == storeType)
                    {
                        list.Add(item);
                    }
                }
            }
            // When a is true, the list is sorted by rebate ascending, with 0 (no rebate) treated
            // as 10, and then by baseID. For example, rebates 0, 8 and 5 are treated as 10, 8 and
            // 5, which gives the order 5, 8, 0.
            if (a)
            {
                list.Sort(delegate (StoreItem left, StoreItem right)
                {
                    uint rebateA = left.rebate;
                    uint rebateB = right.rebate;
                    if (rebateA == 0) rebateA = 10;
                    if (rebateB == 0) rebateB = 10;
                    if (rebateA < rebateB)
                        return -1;
                    else if (rebateA > rebateB)
                        return 1;
                    else if (left.baseID < right.baseID)
                        return -1;
                    else if (left.baseID > right.baseID)
                        return 1;
                    return 0;
                });
            }
            return list;
        }

        public void quickStoreBuy(int storeID)
        {
            var storeInfo = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeID);
            if (storeInfo != null)
            {
                // Charge items go to PlatformMng.Pay. Every other store type opens the quantity
                // dialog.
                if (storeInfo.storeType == StoreType.eCharge)
                {
                    MonoSingleton<PlatformMng>.Instance.Pay(storeID);
                }
                else
                {
                    var storeItem = MonoSingleton<LocalMng>.Instance.getStoreItem(storeInfo.id);
                    int newNumber = storeInfo.singlePrice.Count;
                    if (storeItem != null && storeItem.rebate > 0)
                    {
                        // The unit price is scaled by rebate/10 and rounded up. A price of 95 with
                        // rebate 8 gives 76. A price of 99 with rebate 7 gives 69.3, which rounds
                        // up to 70. A rebate of 0 keeps the full price.
                        newNumber = Mathf.CeilToInt(storeInfo.singlePrice.Count * storeItem.rebate / 10.0f);
                    }
                    // Without a VIP purchase limit the cap is 9999. With a limit, the cap is the
                    // server's remainCount, or 0 if the item is not in the store list.
                    int maxNum = 9999;
                    if (storeInfo.buyCountWithVIP > 0)
                    {
                        maxNum = (storeItem == null ? 0 : storeItem.remainCount);
                    }
                    // UIInputNum.option is shared static state, so it is reset before it is
                    // filled. Otherwise values from an earlier dialog could carry over.
                    UIInputNum.option.reset();
                    UIInputNum.option.strTitle = "购买商品";
                    UIInputNum.option.callbackObj = gameObject;
                    // This string names the callback method below, so renaming
                    // callbackQuickStoreBuy requires changing this string too.
                    UIInputNum.option.callbackFun = "callbackQuickStoreBuy";
                    UIInputNum.option.callbackParam = storeInfo;
                    UIInputNum.option.viewItem = storeInfo.TempItem;
                    UIInputNum.option.maxNum = maxNum;
                    UIInputNum.option.singlePrice = new CommonFlagData(storeInfo.singlePrice.Flag, newNumber);
                    UIInputNum.option.compareMoney = true;
                    IBaseUI<UIInputNum>.simpleShow(0, 0, 0);
                }
            }
        }

        /// <summary>
        /// The dialog passes the chosen count in args[1] and the callbackParam storeInfo in
        /// args[2]. Only a StoreBuy request is sent, and no local state changes here.
        /// </summary>
        void callbackQuickStoreBuy(System.Object[] args)
        {
            int count = (int)args[1];
            var storeInfo = (StoreInfoTab)args[2];
            var item = new StoreItem();
            item.baseID = storeInfo.id;
            item.buyCount = (uint)count;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreBuy, item);
        }

        void recvStoreItemList(CMessage msg)
        {
            // The whole store cache is replaced. Listeners are told through lStoreUpdate.
            m_storeItemList = (StoreItemList)msg.GetProtoObj(typeof(StoreItemList));
            sendMsg(new CMessage(CmdEnum.lStoreUpdate));
        }

        void recvStoreUpdate(StoreItemList storeItemList)
        {
            // Partial updates are dropped until the full list is cached, because there is nothing
            // to merge them into.
            var allStores = getStoreItemList();
            if (allStores == null || allStores.storeItems == null)
            {
                return;
            }

            if (storeItemList.storeItems == null)
            {
                return;
            }
            foreach (var newStore in storeItemList.storeItems)
            {
                // size is read once, but the break right after RemoveAt keeps the loop from
                // reaching the old length. Each incoming item replaces its old entry and moves to
                // the end of the list.
                for (int i = 0, size = allStores.storeItems.Count; i < size; ++i)
                {
                    if (allStores.storeItems[i].baseID == newStore.baseID)
                    {
                        allStores.storeItems.RemoveAt(i);
                        break;
                    }
                }
                allStores.storeItems.Add(newStore);
            }

            sendMsg(new CMessage(CmdEnum.lStoreUpdate));
        }

        /// <summary>
        /// Replaces every cached item of one store type with a refreshed set. The type is taken
        /// from the first refreshed item, so all items in one refresh are taken to share that type.
        /// </summary>
        void recvStoreRandomRefresh(CMessage msg)
        {
            var allStores = getStoreItemList();
            if (allStores == null || allStores.storeItems == null)
            {
                return;
            }

            var refreshedStores = (StoreItemList)msg.GetProtoObj(typeof(StoreItemList));
            if (refreshedStores.storeItems == null || refreshedStores.storeItems.Count == 0)
            {
                Debug.LogWarning("recvStoreRandomRefresh empty.");
                return;
            }

            var refreshedType = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(refreshedStores.storeItems[0].baseID);
            if (refreshedType == null)
                return;
            StoreType storeType = refreshedType.storeType;
            // The loop runs backwards so that RemoveAt does not skip the entry after each one
            // removed. For example, 3 items of the refreshed type plus 2 of another type, with 4
            // refreshed items, leave 2 old items plus 4 new ones.
            for (int i = allStores.storeItems.Count - 1; i >= 0; --i)
            {
                var tempInfo = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(allStores.storeItems[i].baseID);
                if (tempInfo.storeType == storeType)
                {
                    allStores.storeItems.RemoveAt(i);
                }
            }
            allStores.storeItems.AddRange(refreshedStores.storeItems);

            sendMsg(new CMessage(CmdEnum.lStoreUpdate));
        }

        //=================================================
        // 称号
        //=================================================
        void recvTitleDressed(CMessage msg)
        {
            // Listeners get lRoleInfoUpdate first, then the original title message.
            sendMsg(new CMessage(CmdEnum.lRoleInfoUpdate));
            sendMsg(msg);
        }

        /// <summary>
        /// A title counts as gained only when the role owns an entry with that baseID that has not
        /// timed out.
        /// </summary>
        public bool isTitleGain(int titleID)
        {
            if (LocalMng.Instance.m_roleInfo.titles == null)
            {
                return false;
            }
            foreach (var item in LocalMng.Instance.m_roleInfo.titles)
            {
                if (item.baseID == titleID && !item.isTimeout)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one line per attrUps entry, each ending in " \n". It returns null when the table
        /// row or its attrUps list is missing. getTitlePower ignores the string and uses the
        /// attribute set it passes in.
        /// </summary>
        public string getTitleAttr(UnitAttrSet unitAttrSet, TitleInfoTab titleInfoTab)
        {
            if (titleInfoTab == null)
            {
                return null;
            }
            if (titleInfoTab.attrUps == null)
            {
                return null;
            }

            string strAttrUps = string.Empty;
            foreach (var item in titleInfoTab.attrUps)
            {
                strAttrUps += string.Format("{0} \n", LocalMng.Instance.genAttrFromCommonData(unitAttrSet, item, true));
            }

            return strAttrUps;
        }

        /// <summary>
        /// Gives a title's power, computed once per title id and then kept in titlesPowerCache. A
        /// null row gives 0 and is not cached.
        /// </summary>
        public int getTitlePower(TitleInfoTab titleInfoTab)
        {
            int nRetPower = 0;
            if (titleInfoTab == null)
            {
                return nRetPower;
            }

            if (titlesPowerCache.ContainsKey(titleInfoTab.id))
            {
                titlesPowerCache.TryGetValue(titleInfoTab.id, out nRetPower);
                return nRetPower;
            }

            // The attribute set is zeroed and then passed through getTitleAttr before the script
            // formula reads it.
            UnitAttrSet attr = new UnitAttrSet();
            attr.zero();
            getTitleAttr(attr, titleInfoTab);
            // The result of the CSItemPower formula2 script is multiplied by the number of
            // vocations. For example, 120 with 3 vocations gives 360. Because the cache key is
            // only the title id, later changes to the vocation count do not update stored values.
            nRetPower = LocalMng.Instance.m_roleInfo.vocations.Count * (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemPower", "formula2", new object[] { attr });
            titlesPowerCache.Add(titleInfoTab.id, nRetPower);
            return nRetPower;
        }

        /// <summary>
        /// True when any owned title that has not timed out has strictly more power than the worn
        /// title, or than 0 when no title is worn. The worn title itself never passes the strict
        /// comparison.
        /// </summary>
        public bool hasBetterTitle()
        {
            if (LocalMng.Instance.m_roleInfo.titles != null)
            {
                int currentPower = 0;
                if (LocalMng.Instance.m_roleInfo.curTitle != null)
                {
                    currentPower = getTitlePower(MonoSingleton<ResTableMng>.Instance.getInfo<TitleInfoTab>(LocalMng.Instance.m_roleInfo.curTitle.baseID));
                }
                for (int i = 0, size = LocalMng.Instance.m_roleInfo.titles.Count; i < size; ++i)
                {
                    var title = LocalMng.Instance.m_roleInfo.titles[i];
                    var base_title = MonoSingleton<ResTableMng>.Instance.getInfo<TitleInfoTab>(title.baseID);
                    if (title.isTimeout == false && getTitlePower(base_title) > currentPower)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //=================================================
        // top
        //=================================================
        void clearTop()
        {
            // The self-rank arrays keep their length. Only their entries are set to null.
            m_dictTopPages.Clear();
            for (int i = 0, size = m_selfTopInfos.Length; i < size; ++i)
            {
                m_selfTopInfos[i] = null;
            }
            for (int i = 0, size = m_selfTopContexts.Length; i < size; ++i)
            {
                m_selfTopContexts[i] = null;
            }
        }

        /// <summary>
        /// Pages run from 1 to 10, and out-of-range values are clamped, so 0 becomes 1 and 15
        /// becomes 10. An empty placeholder page is created and returned until the reply fills that
        /// slot.
        /// </summary>
        public TopPage getTopPage(TopType topType, int a)//page从1开始
        {
            TopPage[] topPages;
            if (!m_dictTopPages.TryGetValue(topType, out topPages))
            {
                topPages = new TopPage[10];
                m_dictTopPages.Add(topType, topPages);
            }
            a = Mathf.Clamp(a, 1, 10);
            TopPage topPage = topPages[a - 1];
            if (topPage == null)
            {
                topPage = new TopPage();
                topPage.topType = topType;
                topPage.page = a;
                topPages[a - 1] = topPage;
            }
            // A page is re-requested once more than 5 real seconds have passed since its last
            // request or reply. The request uses a separate TopPage so the cached object is never
            // sent.
            if ((Time.realtimeSinceStartup - topPage.lastRequestTime) > 5.0f)
            {
                topPage.lastRequestTime = Time.realtimeSinceStartup;
                var getAllTopPage = new TopPage();
                getAllTopPage.topType = topType;
                getAllTopPage.page = a;
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GetTopPage, getAllTopPage);
            }
            return topPage;
        }

        public TopInfo getSelfTopInfo(TopType topType, bool a = true)
        {
            // The arrays are indexed by topType - 1, so TopType values must start at 1.
            TopPage topPage = m_selfTopInfos[(int)topType - 1];
            // The first call for a type stores a placeholder, sends SelfTopInfo and returns null.
            // The reply later replaces the placeholder in recvSelfTopInfo.
            if (topPage == null)
            {
                topPage = new TopPage();
                topPage.topType = topType;
                topPage.lastRequestTime = Time.realtimeSinceStartup;
                m_selfTopInfos[(int)topType - 1] = topPage;
                {
                    var getSelfTopInfo = new TopPage();
                    getSelfTopInfo.topType = topType;
                    MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SelfTopInfo, getSelfTopInfo);
                }
                return null;
            }
            // When a is false, data already stored is returned without a refresh.
            if (a && (Time.realtimeSinceStartup - topPage.lastRequestTime) > 5.0f)
            {
                topPage.lastRequestTime = Time.realtimeSinceStartup;
                var getSelfTopInfo = new TopPage();
                getSelfTopInfo.topType = topType;
                MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SelfTopInfo, getSelfTopInfo);
            }
            if (topPage.topInfos != null && topPage.topInfos.Count > 0)
            {
                // Only the entry with the player's own dbid is returned. If it is missing, the
                // result is null.
                foreach (var info in topPage.topInfos)
                {
                    if (info.dbid == m_roleInfo.dbid)
                    {
                        return info;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Asks for a window of the ranking around the player's own rank. It returns the cached
        /// window only if that window contains the player.
        /// </summary>
        public TopPage getSelfTopContext(TopType topType, int range, bool force = true)
        {
            TopPage topPage = m_selfTopContexts[(int)topType - 1];
            if (topPage == null)
            {
                topPage = new TopPage();
                topPage.topType = topType;
                m_selfTopContexts[(int)topType - 1] = topPage;
            }
            if (force || ((Time.realtimeSinceStartup - topPage.lastRequestTime) > 5.0f))
            {
                // The window depends on the player's own rank. While that rank is unknown, no
                // context request is sent, and lastRequestTime stays unchanged, so later calls
                // retry.
                var selfTopInfo = getSelfTopInfo(topType, force);
                if (selfTopInfo != null)
                {
                    topPage.lastRequestTime = Time.realtimeSinceStartup;

                    var getSelfTopContext = new TopPage();
                    getSelfTopContext.topType = topType;
                    // The window starts range places above the player's rank, but never before
                    // rank 1, and spans 2 * range places. Rank 50 with range 5 gives 45 to 55.
                    // Rank 3 gives 1 to 11.
                    getSelfTopContext.startIndex = Mathf.Max(1, (int)selfTopInfo.rank - range);
                    getSelfTopContext.endIndex = getSelfTopContext.startIndex + range * 2;
                    MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SelfTopContext, getSelfTopContext);
                }
            }
            if (topPage.topInfos != null && topPage.topInfos.Count > 0)
            {
                foreach (var info in topPage.topInfos)
                {
                    if (info.dbid == m_roleInfo.dbid)
                    {
                        return topPage;
                    }
                }
            }
            return null;
        }

        void recvTopPage(CMessage msg)
        {
            var top = (TopPage)msg.GetProtoObj(typeof(TopPage));
            // Stamping the arrival time makes getTopPage wait another 5 seconds before requesting
            // the page again.
            top.lastRequestTime = Time.realtimeSinceStartup;

            TopPage[] topPages;
            if (!m_dictTopPages.TryGetValue(top.topType, out topPages))
            {
                topPages = new TopPage[10];
                m_dictTopPages.Add(top.topType, topPages);
            }
            // The server's page number must be from 1 to 10 to fit this slot array. The reply
            // replaces any placeholder in that slot.
            topPages[top.page - 1] = top;
            sendMsg(new CMessage(CmdEnum.lTopUpdate));
        }

        void recvSelfTopInfo(CMessage msg)
        {
            var top = (TopPage)msg.GetProtoObj(typeof(TopPage));
            top.lastRequestTime = Time.realtimeSinceStartup;
            // The reply replaces the placeholder that getSelfTopInfo created, so later calls
            // return real data.
            m_selfTopInfos[(int)top.topType - 1] = top;

            sendMsg(new CMessage(CmdEnum.lTopUpdate));
        }

        void recvSelfTopContext(CMessage msg)
        {
            var top = (TopPage)msg.GetProtoObj(typeof(TopPage));
            top.lastRequestTime = Time.realtimeSinceStartup;
            // Replaces the context page for this type. getSelfTopContext returns it only if it
            // contains the player.
            m_selfTopContexts[(int)top.topType - 1] = top;

            sendMsg(new CMessage(CmdEnum.lTopUpdate));
        }

        //=================================================
        // town aoi
        //=================================================
        public Vector3 LastTownAoiPos
        {
            get
            {
                // The saved position is used only when both scene ids give the same value after
                // integer division by 10, as with 1012 and 1019, which both give 101. Otherwise
                // the result is zero.
                if (m_lastTownAoiData.sceneID / 10 == MonoSingleton<SceneMng>.Instance.m_curSceneID / 10)
                {
                    return m_lastTownAoiData.pos;
                }
                else
                {
                    return Vector3.zero;
                }
            }
        }

        void clearTownAoi()
        {
            // With the timer at -999, the next updateTownAoi call sends at once.
            m_lastTownAoiTime = -999;
            m_lastTownAoiData.pos = Vector3.zero;
        }

        /// <summary>
        /// In a town scene with role data and a controlled unit, this records the unit's position
        /// on every call. It sends a TownAoi update on the chat session at most once per
        /// m_townAoiTimeGap while moving on the nav mesh, and once per twice that gap while
        /// standing.
        /// </summary>
        void updateTownAoi()
        {
            if (!MonoSingleton<SceneMng>.Instance.isTownScene)
              return;

            if (m_roleInfo == null)
              return;

            var unit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
            if (unit == null)
              return;

            Vector3 currPos = unit.m_cachedTransform.localPosition;
            // The position is stored before the throttle checks, so LastTownAoiPos stays current
            // even when nothing is sent.
            m_lastTownAoiData.pos = currPos;

            if (unit.IsNavMoving)
            {
                if ((Time.realtimeSinceStartup - m_lastTownAoiTime) < m_townAoiTimeGap)
                    return;
            }
            else
            {
                // Standing still doubles the interval. A gap of 0.5 seconds means 0.5 seconds
                // between sends while moving and 1 second while idle.
                if ((Time.realtimeSinceStartup - m_lastTownAoiTime) < (m_townAoiTimeGap * 2))
                    return;
            }

            m_lastTownAoiTime = Time.realtimeSinceStartup;

            // The record is rebuilt from the role info, so the scene id and position are set again
            // afterwards, before sending.
            m_lastTownAoiData = TownAoiData.fromRoleInfo(m_roleInfo);
            m_lastTownAoiData.sceneID = MonoSingleton<SceneMng>.Instance.m_curSceneID;
            m_lastTownAoiData.pos = currPos;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.TownAoi, m_lastTownAoiData, MonoSingleton<NetMng>.Instance.m_chatTcpSession);
        }
    }
}
