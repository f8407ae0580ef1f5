/*
 * Runs the client-side game state singleton. On Awake it registers onPostNetMsg with NetMng, which
 * routes each incoming command to a recv handler that updates a cache. Unhandled commands and
 * local update events go to this class's own listener list through sendMsg. Clear,
 * clearWithoutLogin and clearWithoutRoleInfo reset caches in nested layers. Update clears daily
 * data once the server day changes while in town. The file also holds the cache fields and request
 * timestamps shared by the other parts of the class, plus the devil list cache and its upgrade
 * checks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using GameNet.Protocol;

namespace SOLVATOR
{
/// <summary>
/// 应用内主要类，做游戏逻辑
/// 该类需要先于scene，故主动加到游戏中
/// </summary>
public partial class LocalMng : MonoSingleton<LocalMng>
{
    public const float GuildDataValidTime = 5f;
    public const int TopMaxPageCount = 10;
    public const int TopMaxCountOnePage = 10;
    public const float TopDataValidTime = 5f;

    public static int SocialMaxCount = 30;

    public ItemList m_items;
    protected RoleInfoList m_flzdArmsInfos;
    public RoleInfo m_curFlzdInviteArms1;
    public RoleInfo m_curFlzdInviteArms2;
    public RoleInfo m_lastFlzdInviteArms1;
    public RoleInfo m_lastFlzdInviteArms2;
    private bool m_guideInit;
    private List<TownGuideFunInfo> m_guideFunList;
    public GuildInfo m_selfGuildInfo;
    /// <summary>
    /// Boss damage ranking, sorted and ranked on receipt. It stays null until a non-empty reply
    /// arrives.
    /// </summary>
    private GuildBossDamageList m_topDamageList;
    /// <summary>
    /// Server time in seconds of the last ranking request. It starts at 0 and is compared with
    /// unsigned subtraction.
    /// </summary>
    private uint m_lastRequestBossTopDamageTime;
    protected LandList m_landsSelf;
    protected LandList m_landsOther;
    protected LandWarRecordList m_landsWarRecords;
    /// <summary>
    /// The land currently or last fought, set in recvLandStart. loseLandWar reads it without a null
    /// check.
    /// </summary>
    public Land m_lastFightLand;
    public ServerList m_serverInfoList;
    public bool m_isReturnSelectRole;
    /// <summary>
    /// Server time when the game was entered. Update compares its weekday with now to detect a new
    /// day, and clearYesterdayData moves it forward.
    /// </summary>
    protected uint m_enterGameStartTime;
    public MailList m_mailList;
    public int m_lastWinCostTime;
    public int m_lastWinStarCount;
    public int m_lastScore3Need;
    public int m_lastScore2Need;
    public int m_lastSFightScore;
    public string m_lastScore1Desc;
    public string m_lastScore2Desc;
    public string m_lastScore3Desc;
    public List<MapChest> m_openedMapChests;
    public Map m_lastFightMap;
    public MapDoneReward m_lastFightReward;
    protected int m_lastRequestMapDifficulty;
    protected int m_lastRequestMapSection;
    protected List<Dictionary<int, List<Item>>> m_allSuits;
    public MissionList m_missionList;
    public RoleInfo m_pvpTargetData;
    public PVPRecordList m_pvpRecordList;
    public TopPage m_pvpTargetTopInfos;
    public RoleInfo m_pvpTargetData2;
    public PVPRecordList m_pvpRecordList2;
    public TopPage m_pvpTargetTopInfos2;
    public RoleInfo m_roleInfo;
    protected SocialInfoList m_socialInfoList;
    protected SocialInfoList m_recommendSocialInfoList;
    public RoleInfo m_socialSoloRoleInfo;
    public StoreItemList m_storeItemList;
    public WCInfo m_wcInfo;
    protected Dictionary<int, int> m_cacheBagItemCount = new Dictionary<int, int>();
    /// <summary>
    /// Like every -999 timestamp here, this lets the first throttled request pass, because any
    /// current time minus -999 is far above the intervals used.
    /// </summary>
    protected float m_lastRequestItemListTime = -999f;
    private List<BuyCountCostInfoTab> m_buyCountCostBaseInfos = new List<BuyCountCostInfoTab>();
    protected float m_flzdLastRequestTime = -999f;
    private List<string> m_voiceClickStrings = new List<string>();
    public int m_voiceGuideMaxLevel = 11;
    protected PagedList<GuildInfoPage> m_guildInfoPages = new PagedList<GuildInfoPage>();
    protected PagedList<GuildInfoPage> m_guildInfoPageByStringSearch = new PagedList<GuildInfoPage>();
    protected float m_guildLastRequestTime = -999f;
    protected float m_lastRequestLandsSelfTime = -999f;
    protected float m_lastRequestLandsOtherTime = -999f;
    protected float m_lastRequestLandWarRecordsTime = -999f;
    /// <summary>
    /// Experience needed per level at index level-1, filled by loadLevelTable. Its count is
    /// MaxLevel.
    /// </summary>
    private List<uint> LevelNeedExpList = new List<uint>();
    protected float m_lastRequestMailTime = -999f;
    public List<MapList> m_mapDatasList = new List<MapList>();
    /// <summary>
    /// Last finished map ID per difficulty, indexed by the difficulty value directly; 0 means none.
    /// There are ten slots, so difficulties must stay below 10.
    /// </summary>
    public int[] m_lastFinishMapBaseIDs = new int[10];
    /// <summary>
    /// Same size and indexing as the array above; clearMap zeroes both together.
    /// </summary>
    public int[] m_lastHistoryFinishMapBaseIDs = new int[10];
    public int m_lastChooseMapDifficulty = 1;
    protected float m_lastRequestMapListTime = -999f;
    protected float m_lastRequestMissionTime = -999f;
    protected float m_lastPVPTargetTopInfosRequestTime = -999f;
    protected float m_lastPVPRecordListRequestTime = -999f;
    protected float m_lastPVPTargetTopInfosRequestTime2 = -999f;
    protected float m_lastPVPRecordListRequestTime2 = -999f;
    public List<RoleInfo> m_otherRoleInfoList = new List<RoleInfo>();
    protected float m_lastRequestSignInTime = -999f;
    protected float m_lastRequestSocialTime = -999f;
    protected float m_lastRecommendRequestSocialTime = -999f;
    public List<uint> m_socialPresentFriends = new List<uint>();
    private List<uint> SpriteLevelNeedExpList = new List<uint>();
    protected float m_lastRequestStoreTime = -999f;
    private Dictionary<int, int> titlesPowerCache = new Dictionary<int, int>();
    public Dictionary<TopType, TopPage[]> m_dictTopPages = new Dictionary<TopType, TopPage[]>();
    protected TopPage[] m_selfTopInfos = new TopPage[9];
    protected TopPage[] m_selfTopContexts = new TopPage[9];
    public int m_townAoiMaxRoleCount = 15;
    public int m_townAoiMaxRoleCountMax = 30;
    public float m_townAoiMaxRoleDis = 15f;
    public float m_townAoiMaxRoleDis2 = 25f;
    public float m_townAoiMinRoleDis = 2.5f;
    public float m_townAoiTimeGap = 3f;
    public float m_townAoiTimeValid = 10f;
    public float m_townAoiCreateTimeGap = 0.2f;
    protected float m_lastTownAoiTime = -999f;
    protected float m_lastTownAoiCreateTime = -999f;
    public TownAoiData m_lastTownAoiData = new TownAoiData();
    private List<VipInfoTab> m_vipBaseInfos = new List<VipInfoTab>();

    // 账户或角色数据变化监听回调处理
    public delegate void OnSendLocalMsg(GameNet.Protocol.CMessage proto);
    /// <summary>
    /// Multicast delegate of local listeners. It is null when none are registered, which sendMsg
    /// and ListenerCount check for.
    /// </summary>
    private OnSendLocalMsg                          m_onSendLocalMsg;
    // 回调函数个数
    public int ListenerCount
    {
        // Counts invocation entries, so a handler registered twice counts twice.
        get {   return m_onSendLocalMsg == null ? 0 : m_onSendLocalMsg.GetInvocationList().Length;  }
    }
    /// <summary>
    /// Both branches give the same result, since combining with a null delegate yields the handler.
    /// Registering the same handler twice makes it run twice per message.
    /// </summary>
    public void regeditListener(OnSendLocalMsg _Event)
    {
        if (m_onSendLocalMsg == null)
            m_onSendLocalMsg = _Event;
        else
            m_onSendLocalMsg += _Event;
    }
    /// <summary>
    /// Removes one registration of the handler. Removing the last one leaves the delegate null.
    /// </summary>
    public void releaseListener(OnSendLocalMsg _Event)
    {
        if (m_onSendLocalMsg != null)
            m_onSendLocalMsg -= _Event;
    }
    // 发送账户或角色变更数据
    public void sendMsg(GameNet.Protocol.CMessage proto)
    {
        // Listeners run synchronously in registration order. An exception in one propagates to the
        // caller, and the remaining listeners are not run.
        if (m_onSendLocalMsg != null)
            m_onSendLocalMsg(proto);
    }

    protected override void Awake()
    {
        // Registration happens in Awake, so network messages reach this manager as soon as it
        // exists.
        base.Awake();
        NetMng.Instance.regeditListener(onPostNetMsg);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // HasInstance is checked before releasing, because NetMng may already be gone when this
        // object is destroyed.
        if (NetMng.HasInstance)
        {
            NetMng.Instance.releaseListener(onPostNetMsg);
        }
    }

    ///
    /// 不清除: NetMng
    /// 
    public override void Clear()
    {
        // Full reset: login data plus everything clearWithoutLogin drops. NetMng state is not
        // touched.
        base.Clear();
        clearLogin();
        clearWithoutLogin();
    }

    /// <summary>
    /// 登录前先调用该函数，清除构造函数中初始化数据
    ///  任何登录流程会角色逻辑相关的类
    /// </summary>
    public void clearWithoutLogin()
    {
        clearRole();
        clearWithoutRoleInfo();
        // The static world message and item tip queues are emptied too. StopAllCoroutines cancels
        // any pending delayed win or lose window.
        UIGlobal.s_listWorldMsg.Clear();
        UIGlobal.s_listItemTip.Clear();
        // stop all coroutines
        StopAllCoroutines();
    }

    /// <summary>
    /// 清除除了角色外的其他缓存数据
    /// </summary>
    public void clearWithoutRoleInfo()
    {
        // Clears every feature cache but keeps m_roleInfo, login data and registered listeners.
        // Each cleared cache is refetched on its next getter call.
        clearBag();
        clearMap();
        clearMail();
        clearTop();
        clearMission();
        clearStore();
        clearLandWar();
        clearSignIn();
        clearGuide();
        clearSocial();
        clearGuild();
        clearPVP();
        clearPVP2();
        clearDevil();
        clearTownAoi();
        clearMerge();
        clearFlzd();
    }

    public void clearYesterdayData()
    {
        // The entry time is moved to now first, so Update sees matching days on the next frame and
        // does not reset again.
        m_enterGameStartTime = NetMng.Instance.CurServerTime32;
        clearWithoutRoleInfo();
        if (m_roleInfo != null)
        {
            // The role info request carries only the player's dbid.
            RoleInfo roleInfo = new RoleInfo();
            roleInfo.dbid = m_roleInfo.dbid;
            NetMng.Instance.SendProto(CmdEnum.OtherRoleInfo, roleInfo);
        }
    }

    void Update()
    {
        // Both times are shifted back by TomorrowDelaySecond, which moves the day boundary that
        // many seconds later. The reset also waits until the player is in the town scene. For
        // example, entered Monday, now Tuesday past the shift, and in town: the caches are cleared
        // once.
        DayOfWeek start = TCPSession.GetDayOfWeek(m_enterGameStartTime - NetMng.TomorrowDelaySecond);
        DayOfWeek now = TCPSession.GetDayOfWeek(NetMng.Instance.CurServerTime32 - NetMng.TomorrowDelaySecond);
        if (start != now && SceneMng.Instance.isTownScene)
        {
            clearYesterdayData();
        }
        // Guide and town AOI updates run every frame, after the day check.
        updateGuide();
        updateTownAoi();
    }

    private void onPostNetMsg(GameNet.Protocol.CMessage proto)
    {
        // All network messages from NetMng enter here. Known commands go to their recv handler,
        // which usually broadcasts its own local update. The listed pass-through commands and any
        // command without a case reach local listeners unchanged. A command can only reach a recv
        // handler if it has a case here.
        CmdEnum cmd = proto.m_protoBody.cmd;
        switch (cmd)
        {
        case CmdEnum.GetBagInfo:
            recvBagList(proto);
            break;
        case CmdEnum.GetMaps:
            recvMapList(proto);
            break;
        case CmdEnum.GetMailList:
            recvMailList(proto);
            break;
        case CmdEnum.BattleStart:
            recvMapBattleStart(proto);
            break;
        case CmdEnum.BattleFinish:
            recvMapBattleFinish(proto);
            break;
        case CmdEnum.SweepMap:
        case CmdEnum.MapLottery:
        case CmdEnum.ChooseBuff:
            //Wait for response.
            sendMsg(proto);
            break;
        case CmdEnum.UpgradeSkill:
            recvSkillUpgrade(proto);
            break;
        case CmdEnum.StrengthenEquip:
            recvEquipStr(proto);
            break;
        case CmdEnum.StrengthenGem:
            recvGemStr(proto);
            break;
        case CmdEnum.GetTopPage:
            recvTopPage(proto);
            break;
        case CmdEnum.SelfTopInfo:
            recvSelfTopInfo(proto);
            break;
        case CmdEnum.SelfTopContext:
            recvSelfTopContext(proto);
            break;
        case CmdEnum.PVPStart:
            recvPVPStart(proto);
            break;
        case CmdEnum.PVPFinish:
            recvPVPFinish(proto);
            break;
        case CmdEnum.PVPGetRecords:
            recvPVPRecords(proto);
            break;
        case CmdEnum.PVPRefreshTargets:
            recvPVPRefreshTargets(proto);
            break;
        case CmdEnum.PVPStart2:
            recvPVPStart2(proto);
            break;
        case CmdEnum.PVPFinish2:
            recvPVPFinish2(proto);
            break;
        case CmdEnum.PVPGetRecords2:
            recvPVPRecords2(proto);
            break;
        case CmdEnum.PVPRefreshTargets2:
            recvPVPRefreshTargets2(proto);
            break;
        case CmdEnum.GetMissionList:
            recvMissionList(proto);
            break;
        case CmdEnum.GetStoreItemList:
            recvStoreItemList(proto);
            break;
        case CmdEnum.LandsSelf:
            recvLandsSelfList(proto);
            break;
        case CmdEnum.LandsOther:
            recvLandsOtherList(proto);
            break;
        case CmdEnum.LandStart:
            recvLandStart(proto);
            break;
        case CmdEnum.LandRefreshBuff:
            recvLandRefreshBuff(proto);
            break;
        case CmdEnum.LandRecord:
            recvLandRecords(proto);
            break;
        case CmdEnum.RecommendFriendList:
            recvRecommendSocialInfoList(proto);
            break;
        case CmdEnum.SpriteLevelUp:
            recvSpriteLevelUp(proto);
            break;
        case CmdEnum.TitleDressed:
            recvTitleDressed(proto);
            break;
        case CmdEnum.GuildCreate:
        // A guild creation reply carries a full GuildInfo, so it is handled the same way as a
        // fetched guild.
        case CmdEnum.GuildInfoGet:
            recvGuildInfo(proto);
            break;
        case CmdEnum.GuildListGet:
            recvGuildList(proto);
            break;
        case CmdEnum.GuildDelete:
            recvGuildDelete(proto);
            break;
        case CmdEnum.GuildInfoUpdate:
            recvGuildInfoUpdate(proto);
            break;
        case CmdEnum.GuildAssistantUpdate:
            recvGuildAssistantUpdate(proto);
            break;
        case CmdEnum.GuildMemberKick:
            recvGuildMemberKick(proto);
            break;
        case CmdEnum.GuildJoin:
            recvGuildJoin(proto);
            break;
        case CmdEnum.FlzdArmsListGet:
            recvFlzdArmsList(proto);
            break;
        case CmdEnum.Notice:
            recvNotice(proto);
            break;
        case CmdEnum.Exchange:
            recvExchange(proto);
            break;
        case CmdEnum.GetDevilInfoList:
            recvDevilInfoList(proto);
            break;
        case CmdEnum.DevilLevelUp:
            recvDevilLevelUp(proto);
            break;
        case CmdEnum.DevilStageUp:
            recvDevilStageUp(proto);
            break;
        case CmdEnum.DevilStarUp:
            recvDevilStarUp(proto);
            break;
        case CmdEnum.DevilSkillUp:
            recvDevilSkillUp(proto);
            break;
        case CmdEnum.DevilChangeFightOrder:
            recvDevilChangeFightOrder(proto);
            break;
        case CmdEnum.TownAoi:
            recvTownAoi(proto);
            break;
         case CmdEnum.EggEmbed:
            recvEggEmbed(proto);
            break;
        case CmdEnum.WingBuy:
        // Buying and dressing a wing share one handler.
        case CmdEnum.WingDress:
            recvWingChange(proto);
            break;
        case CmdEnum.MapChest:
            recvMapChest(proto);
            break;
        case CmdEnum.MapChestList:
            recvMapChestList(proto);
            break;
        case CmdEnum.StoreRandomRefresh:
            recvStoreRandomRefresh(proto);
            break;
        case CmdEnum.GetCupInfo:
            recvCupInfo(proto);
            break;
        case CmdEnum.JoinCup:
            recvCupRegister(proto);
            break;
        case CmdEnum.Worship:
            recvCupWorship(proto);
            break;
        case CmdEnum.GuildBossDamageTop:
            recvGuildBossDamageTop(proto);
            break;
        case CmdEnum.GuildBossStart:
            recvGuildBossStart(proto);
            break;
        case CmdEnum.FriendList:
            recvSocialInfoList(proto);
            break;
        case CmdEnum.FriendAgree:
            recvSocialInfoAdd(proto);
            break;
        case CmdEnum.FriendDel:
            recvSocialInfoDel(proto);
            break;
        case CmdEnum.ForceReturnTown:
            // A server-forced return only loads the town scene; no cache changes.
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID, 0f, false);
            break;
        default:
            sendMsg(proto);
            break;
        }
    }

    private void recvNotice(GameNet.Protocol.CMessage msg)
    {
        // A notice holds a type and, for the data types, an embedded proto. That proto is parsed
        // as the matching class and passed to its update handler. Unknown types are ignored and
        // not forwarded to listeners.
        NoticeRet noticeRet = (NoticeRet)msg.GetProtoObj(typeof(NoticeRet));
        switch (noticeRet.type)
        {
        case NoticeEnum.Msg:
            recvNotifyMsg(noticeRet);
            break;
        case NoticeEnum.Kick:
            recvKickMsg(noticeRet);
            break;
        case NoticeEnum.RoleInfoUpdate:
            recvRoleInfoUpdate((RoleInfo)noticeRet.GetProtoObj(typeof(RoleInfo)));
            break;
        case NoticeEnum.VocationDataUpdate:
            recvVocationDataUpdate((VocationData)noticeRet.GetProtoObj(typeof(VocationData)));
            break;
        case NoticeEnum.BagItemUpdate:
            recvBagItemUpdate((ItemList)noticeRet.GetProtoObj(typeof(ItemList)));
            break;
        case NoticeEnum.MapUpdate:
            recvMapUpdate((Map)noticeRet.GetProtoObj(typeof(Map)));
            break;
        case NoticeEnum.MailUpdate:
            recvMailUpdate((Mail)noticeRet.GetProtoObj(typeof(Mail)));
            break;
        case NoticeEnum.MissionUpdate:
            recvMissionUpdate((MissionList)noticeRet.GetProtoObj(typeof(MissionList)));
            break;
        case NoticeEnum.StoreUpdate:
            recvStoreUpdate((StoreItemList)noticeRet.GetProtoObj(typeof(StoreItemList)));
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// ret picks how the text is shown. 0 is a top float tip. 1 is a modal box with one OK button,
    /// whose callback object and name come from go and callback. 2 is system chat, 3 a bottom tip,
    /// 4 a speaker line in the world list and chat, 5 the item tip queue, and 6 a got-item window
    /// built from an embedded ItemList. Other values show nothing.
    /// </summary>
    private void recvNotifyMsg(NoticeRet noticeRet, GameObject go = null, string callback = null)
    {
        if (noticeRet.ret == 0)
        {
            // With the town main UI shown, texts containing a shortage marker go to
            // checkCommonFlagDataCostEnough with the matching flag and int.MaxValue, and no tip
            // appears.
            if (IBaseUI<UITownMain>.isSimpleShow())
            {
                if (noticeRet.str.Contains("金币不足"))
                {
                    IBaseUI<UITownMain>.Instance.checkCommonFlagDataCostEnough(new CommonFlagData(CommonFlag.CF_GoldDouble, int.MaxValue));
                    return;
                }
                if (noticeRet.str.Contains("钻石不足"))
                {
                    IBaseUI<UITownMain>.Instance.checkCommonFlagDataCostEnough(new CommonFlagData(CommonFlag.CF_DiamondDouble, int.MaxValue));
                    return;
                }
                if (noticeRet.str.Contains("体力不足"))
                {
                    IBaseUI<UITownMain>.Instance.checkCommonFlagDataCostEnough(new CommonFlagData(CommonFlag.CF_FatigueDouble, int.MaxValue));
                    return;
                }
                if (noticeRet.str.Contains("物品不足"))
                {
                    // The item ID is parsed from the text after the marker; for example, the
                    // marker followed by 2001 gives 2001. Items with a quickObtain entry open
                    // UIQuickObtain; others go to the cost check by item ID.
                    int start = noticeRet.str.IndexOf("物品不足") + "物品不足".Length;
                    int itemID = ConfigUtility.ParseInt(noticeRet.str.Substring(start));
                    ItemInfoTab itemInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(itemID);
                    if (itemInfo != null && !string.IsNullOrEmpty(itemInfo.quickObtain))
                    {
                        IBaseUI<UIQuickObtain>.simpleShow(itemID, null, null);
                    }
                    else
                    {
                        IBaseUI<UITownMain>.Instance.checkCommonFlagDataCostEnough(new CommonFlagData(itemID, int.MaxValue));
                    }
                    return;
                }
            }
            IBaseUI<UIFloatMng>.Instance.genTopTip(noticeRet.str, 28);
        }
        else if (noticeRet.ret == 1)
        {
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
            UIMsgbox.option.strContent = noticeRet.str;
            UIMsgbox.option.callbackObj = go;
            UIMsgbox.option.callbackFun = callback;
            IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
        }
        else if (noticeRet.ret == 2)
        {
            MonoSingleton<ChatMng>.Instance.addLocalChatRecord(ChatDefine.ChatEnum.eSystem, noticeRet.str);
        }
        else if (noticeRet.ret == 3)
        {
            IBaseUI<UIFloatMng>.Instance.genBottomTip(noticeRet.str, 28);
        }
        else if (noticeRet.ret == 4)
        {
            UIGlobal.s_listWorldMsg.Add(ChatDefine.ChatPrefix(ChatDefine.ChatEnum.eSpeaker) + noticeRet.str);
            MonoSingleton<ChatMng>.Instance.addLocalChatRecord(ChatDefine.ChatEnum.eSystem, ChatDefine.ChatPrefix(ChatDefine.ChatEnum.eSpeaker) + noticeRet.str);
        }
        else if (noticeRet.ret == 5)
        {
            UIGlobal.s_listItemTip.Add(noticeRet.str);
        }
        else if (noticeRet.ret == 6)
        {
            ItemList list = (ItemList)noticeRet.GetProtoObj(typeof(ItemList));
            IBaseUI<UIGotItemTip>.simpleShow(list.items, 0, 0);
        }
    }

    private void recvKickMsg(NoticeRet noticeRet)
    {
        // Every TCP session is closed before the box appears. The original ret chooses the
        // callback: 0 gives callbackReturnLogin, any other value gives callbackQuit. ret is then
        // forced to 1 so recvNotifyMsg shows a one-button box bound to NetMng's object.
        NetMng.Instance.closeAllTcpSession();
        string callback = (noticeRet.ret == 0) ? "callbackReturnLogin" : "callbackQuit";
        noticeRet.ret = 1;
        recvNotifyMsg(noticeRet, NetMng.Instance.gameObject, callback);
    }

    // 有 m_devils 和 没有 的情况
    // 有: 拉取更新
    // 没有：每次拉取
    protected float m_lastRequestDevilListTime = -999;
    /// <summary>
    /// Null until the list arrives. Once set, getDevilList returns it without new requests until
    /// clearDevil runs.
    /// </summary>
    public DevilInfoList    m_devils;

    // 清空
    private void clearDevil()
    {
        m_devils = null;
        m_lastRequestDevilListTime = -999;
    }
    // 获取
    public DevilInfoList getDevilList()
    {
        // While uncached, a request goes out at most every 5 seconds of Time.time, and callers get
        // null meanwhile.
        if (m_devils != null) return m_devils;

        if (Time.time - m_lastRequestDevilListTime > 5f)
        {
            m_lastRequestDevilListTime = Time.time;
            NetMng.Instance.SendProto(CmdEnum.GetDevilInfoList);
        }
        return null;
    }
    // 通过ID获取
    public DevilInfo getDevilInfo(int baseID)
    {
        // Linear search by baseID. It returns null when the list is not cached or no devil
        // matches, and the lookup may start the throttled list request.
        DevilInfoList devilList = getDevilList();
        int Count = devilList == null || devilList.devils == null ? 0 : devilList.devils.Count;
        for (int i = 0; i < Count; i++)
        {
            if (devilList.devils[i].baseID == baseID)
                return devilList.devils[i];
        }
        return null;
    }
    // 通过FightOrder获取
    public DevilInfo getFightDevilInfo(int fightOrder)
    {
        // Collects devils with a positive fightOrder, sorts them by fightOrder descending, and
        // returns the one at position fightOrder. For example, orders 1, 3, 2 sort to 3, 2, 1, so
        // 0 returns the order-3 devil and 1 the order-2 devil. An argument of 3 or more returns
        // null.
        List<DevilInfo> devils = new List<DevilInfo>();
        DevilInfoList devilList = getDevilList();
        int Count = devilList == null || devilList.devils == null ? 0 : devilList.devils.Count;
        for (int i = 0; i < Count; i++)
        {
            if (devilList.devils[i].fightOrder > 0)
                devils.Add(devilList.devils[i]);
        }
        if (fightOrder >= devils.Count) return null;
        devils.Sort(delegate(DevilInfo left, DevilInfo right) {
            if (left.fightOrder > right.fightOrder) return -1;
            if (left.fightOrder < right.fightOrder) return 1;
            // When two different devils share an order, a warning is logged; left != right keeps a
            // self-comparison from logging.
            if (left != right && left.fightOrder != 0) Debug.LogWarning("getFightDevilInfo: same order devil happend.");
            return 0;
        });
        return devils[fightOrder];
    }
    /// <summary>
    /// This cost and the stage values below come from a script function in CSVipCfg, called through
    /// CSLightMng and cast from object to int. nextS is the target value being upgraded to.
    /// </summary>
    public int getDevilStarCost(int nextS)
    {
        return (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getDevilStarUpCostCount", nextS);
    }
    public int getDevilStageStuffID(int nextS)
    {
        return (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getDevilStageUpStuffID", nextS);
    }
    public int getDevilStageCost(int nextS)
    {
        return (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getDevilStageUpCostCount", nextS);
    }
    public int getDevilLevelCost(int nextS)
    {
        return (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getDevilLevelUpCostCount", nextS);
    }
    /// <summary>
    ///  获取 baseID 对应魔神的技能升级所需的条件是否满足
    /// </summary>
    public bool isCanDevilSkillUp(int baseID, bool bCheckCost)
    {
        // Returns true as soon as any one skill slot meets its requirements.
        DevilInfo di = getDevilInfo(baseID);
        if (di == null) return false;
        int star = di.star;
        int stage = di.stage;
        int level = di.level;
        DevilInfoTab dit = MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(baseID);
        // The loop stops before the last skillIDs entry because c is Length - 1. Slots whose table
        // skill ID is 0 are skipped.
        for (int i = 0, c = dit.skillIDs.Length - 1; i < c; i++)
        {
            if (dit.skillIDs[i] == 0) continue;
            int skillID = di.skillIDs[i];
            SkillInfoTab skillInfo;
            // The next skill row is looked up as the current skill ID plus 1. When no such row
            // exists, the slot is skipped.
            MonoSingleton<ResTableMng>.Instance.tryGetInfo<SkillInfoTab>(skillID + 1, out skillInfo);
            if (skillInfo == null)
            {
                continue;
            }
            // learnLevel packs star*100000 + stage*1000 + level. For example, 203015 needs star 2,
            // stage 3, level 15.
            int skillStar = skillInfo.learnLevel / 100000;
            int skillStage = skillInfo.learnLevel % 100000 / 1000;
            int skillLevel = skillInfo.learnLevel % 1000;
            if (star < skillStar) continue;
            if (stage < skillStage) continue;
            if (level < skillLevel) continue;

            // With bCheckCost, the bag must hold at least learnCost.Count of item learnCost.ID.
            // Without it, meeting the level requirements is enough.
            if (bCheckCost)
            {
                int haveCount = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(skillInfo.learnCost.ID);
                if (haveCount >= skillInfo.learnCost.Count)
                    return true;
            }
            else
                return true;
        }
        return false;
    }
    /// <summary>
    /// A devil at level 0, or already at the table's endStar, cannot star up. With bCheckCost, the
    /// bag count of starStuffID must reach getDevilStarCost(star + 1).
    /// </summary>
    public bool isCanDevilStarUp(int baseID, bool bCheckCost)
    {
        DevilInfo di = getDevilInfo(baseID);
        if (di == null) return false;
        int star = di.star;
        int level = di.level;
        DevilInfoTab dit = MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(baseID);
        if (level == 0) return false;
        if (star < dit.endStar)
        {
            if (bCheckCost)
            {
                ItemInfoTab ii = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(dit.starStuffID);
                int haveCount = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(ii.id);
                int cost = MonoSingleton<LocalMng>.Instance.getDevilStarCost(star + 1);
                if (haveCount >= cost)
                    return true;
            }
            else
                return true;
        }
        else return false;
        return false;
    }
    /// <summary>
    /// Uses the same packed learnLevel check as the skill loop, for the single superSkillID. It
    /// returns false when no row exists for superSkillID + 1.
    /// </summary>
    public bool isCanDevilSupperSkillUp(int baseID, bool bCheckCost)
    {
        DevilInfo di = getDevilInfo(baseID);
        if (di == null) return false;
        int star = di.star;
        int stage = di.stage;
        int level = di.level;
        int superSkillID = di.superSkillID;
        SkillInfoTab skillInfo;
        MonoSingleton<ResTableMng>.Instance.tryGetInfo<SkillInfoTab>(superSkillID + 1, out skillInfo);
        if (skillInfo != null)
        {
            int skillStar = skillInfo.learnLevel / 100000;
            int skillStage = skillInfo.learnLevel % 100000 / 1000;
            int skillLevel = skillInfo.learnLevel % 1000;
            if (star < skillStar) return false;
            if (stage < skillStage) return false;
            if (level < skillLevel) return false;

            if (bCheckCost)
            {
                int haveCount = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(skillInfo.learnCost.ID);
                if (haveCount >= skillInfo.learnCost.Count)
                    return true;
            }
            else
                return true;
        }
        else return false;
        return false;
    }
    // 是否有魔神可以培养
    public bool hasCanDevilImprove(bool bCheckCost)
    {
        // Walks every devil in the table. An unowned devil counts when its table summonProcess
        // reaches 1. An owned one counts when its star, stage or level progress reaches 1. While
        // the devil list is not cached, every devil is treated as unowned.
        Dictionary<int, DevilInfoTab> dictInfos = MonoSingleton<ResTableMng>.Instance.getTable<DevilInfoTab>();
        foreach (var p in dictInfos)
        {
            DevilInfoTab dit = p.Value;
            DevilInfo di = getDevilInfo(p.Key);
            if (di == null)
            {
                if (dit.summonProcess >= 1.0f)
                {
                    return true;
                }
            }
            else
            {
                if (di.starUpProcess >= 1.0f)
                {
                    return true;
                }
                if (di.stageUpProcess >= 1.0f)
                {
                    return true;
                }
                if (di.levelUpProcess >= 1.0f)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
}
