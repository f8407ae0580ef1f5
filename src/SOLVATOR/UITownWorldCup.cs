/*
 * Drives the world-cup tournament screen: a 16-player bracket with colored advancement lines,
 * per-match watch buttons, a weekly schedule slider, and side panels for battle records, rewards,
 * rules text and a paged guild ranking. The bracket data comes from
 * LocalMng.Instance.m_wcInfo.vsInfos, where list position is bracket position and rank is the best
 * stage a player reached (16, 8, 4, 2 or 1). reset rebuilds the main panel from that shared state.
 * onSendLocalMsg re-enters reset or the panel builders when server replies arrive. Button handlers
 * either toggle panels locally or send a request whose reply comes back through onSendLocalMsg.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;
using System;

namespace SOLVATOR
{
    /// <summary>
    /// Singleton UI component; IBaseUI supplies the show/reset lifecycle and isShow, which the
    /// message handler uses to ignore replies while the screen is hidden.
    /// </summary>
    [AddComponentMenu("GUISingletons/UITownWorldCup")]
    public class UITownWorldCup : IBaseUI<UITownWorldCup> {
        public GameObject m_objMainPanel;

        /// <summary>
        /// Name labels indexed by bracket position, filled in vsInfos order by initName.
        /// </summary>
        public UILabel[] m_txtPersonNames;
        /// <summary>
        /// One line per bracket slot; initLine tints slot i red when player i got past the first
        /// round, and slot i/2, i/4, i/8 in the deeper arrays for later rounds.
        /// </summary>
        public UISprite[] m_imgline16s;
        public UISprite[] m_imgline8s;
        public UISprite[] m_imgline4s;
        public UISprite[] m_imgline2s;

        public UIButton[] m_btnWatch8s;
        public UIButton[] m_btnWatch4s;
        public UIButton[] m_btnWatch2s;

        public UISlider m_sliderWeek;
        public UISprite[] m_imgWeekDot;
        public UILabel[] m_txtWeekDot;

        public UIButton m_btnCenterHead;
        public UILabel m_txtCenterName;
        public UIButton m_btnBaoming;

        //我的战况
        public GameObject m_objMyZhanKuang;

        public UIScrollView m_ScrollView;
        public UISprite m_PanelBg;

        public List<ItemZhankuang> m_myZhankuang = new List<ItemZhankuang>();
        public UIWidget m_widgetBottom;
        public UILabel m_zk_txtTitle;//战况标题(战况?或 对战信息?)


        /// <summary>
        /// Sample bracket and record data filled only by test; the live screen reads LocalMng's
        /// world-cup info instead.
        /// </summary>
        public List<TopInfo> wcPersons = new List<TopInfo>();
        public List<WCRecord> wcVsInfos = new List<WCRecord>();

        /// <summary>
        /// Each value pairs a watch-button group (8, 4, 2, or the final as 1) with a position
        /// inside it; watchRecord maps each value to a slice of the bracket and a rank threshold.
        /// </summary>
        public enum WatchRecordIndex
        {
            w81     =   81,
            w82     =   82,
            w83     =   83,
            w84     =   84,
            w85     =   85,
            w86     =   86,
            w87     =   87,
            w88     =   88,
            w41     =   41,
            w42     =   42,
            w43     =   43,
            w44     =   44,
            w21     =   21,
            w22     =   22,
            w1      =   1,
        }

        //奖励界面
        public Transform[] m_objRewardParents;
        public GameObject m_objRewardPanel;
        /// <summary>
        /// Set once the reward icons are built, so reopening the reward panel does not create
        /// duplicate ItemSlot objects.
        /// </summary>
        private bool hasGenRewardItem = false;

        public UIButton m_btnWorship;
        public UIButton m_btnRegister;
        public UILabel m_txtLastChampion;
        public UILabel m_txtRegistered;

        //被膜拜奖励
        public GameObject m_objWorshipPanel;
        public UILabel m_txtWorshipCount;
        public UILabel m_txtCupPoint;

        //说明
        public GameObject m_objCupDesc;
        public UILabel m_txtCupDesc;

        //联赛积分
        public GameObject m_objGuildReward;
        /// <summary>
        /// Current guild-ranking page, 1-based; resetGuildRankReward clamps it to 1..10 before use,
        /// so onPageUp/onPageDown may step it past either end.
        /// </summary>
        public int m_curTopPage = 0;
        public List<ItemWCGuildRank> m_itemGuildRankList = new List<ItemWCGuildRank>();
        public UILabel[] m_txtGuildRankScores;
        public UIScrollView m_guildRankView;
        /// <summary>
        /// Lazily created "more" entries placed above and below the ranking list; each calls back
        /// onPageUp or onPageDown on this object.
        /// </summary>
        protected ItemMore m_itemMoreUp;
        protected ItemMore m_itemMoreDown;
        public UISprite m_worldCupScorePanelBg;

        /// <summary>
        /// Registers the screen for release on scene change and subscribes to local messages;
        /// OnDestroy undoes the subscription.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            LocalMng.Instance.regeditListener(onSendLocalMsg);
        }

        /// <summary>
        /// Every time the screen opens, the guild ranking starts again from page 1.
        /// </summary>
        public override void show(object param1, object param2, object param3) {
            base.show(param1, param2, param3);
            m_curTopPage = 1;
        }

        /// <summary>
        /// Fills wcPersons with 16 sample players using a fixed rank pattern and adds three sample
        /// records with rounds 2, 4 and 8 (2^(i+1)).
        /// </summary>
        void test() {
            uint[] lvs = new uint[16] { 16, 8, 4, 16, 8, 16, 4, 16, 16, 8, 4, 16, 8, 16, 4, 16 };
            for (int i = 0; i < 16; ++i) {
                TopInfo ti = new TopInfo();
                ti.name = "WTH" + i;
                ti.rank = lvs[i];
                ti.dbid = (uint)i;
                ti.photoID = (uint)(5030 + i);
                wcPersons.Add(ti);
            }
            for (int i = 0; i < 3; ++i) {
                WCVSInfo me = new WCVSInfo();
                me.name = "hello" + i;
                me.lv = 50;
                me.power = (uint)(30000 + UnityEngine.Random.Range(1, 10000));
                me.hpRemain = 50;
                me.hpRemain2 = 30;
                me.hpRemain3 = 20;
                WCVSInfo enemy = new WCVSInfo();
                enemy.name = "hello" + i;
                enemy.lv = 50;
                enemy.power = 30000 + (uint)UnityEngine.Random.Range(1, 10000);
                enemy.hpRemain = 0;
                enemy.hpRemain2 = 0;
                enemy.hpRemain3 = 0;
                WCRecord record = new WCRecord();
                record.round = (uint)Math.Pow(2, i + 1);
                record.me = me;
                record.enemy = enemy;
                wcVsInfos.Add(record);
            }
        }

        /// <summary>
        /// Unsubscribes only when LocalMng still has an instance, so teardown order between the two
        /// objects does not matter.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            if (LocalMng.HasInstance) {
                LocalMng.Instance.releaseListener(onSendLocalMsg);
            }
        }

        /// <summary>
        /// param1 is read as a bool. Only true sends GetCupInfo, and the reply calls reset(null,
        /// ...) again, which redraws without sending another request.
        /// </summary>
        public override void reset(object param1, object param2, object param3) {
            bool bSendToServer = (param1 != null) ? (bool)param1 : false;
            if (bSendToServer) {
                NetMng.Instance.SendProto(CmdEnum.GetCupInfo);
            }

            // Closes every sub-panel and shows the main one, so a refresh always returns to the
            // bracket view.
            m_objRewardPanel.gameObject.SetActive(false);
            m_objMyZhanKuang.gameObject.SetActive(false);
            m_objCupDesc.gameObject.SetActive(false);
            m_objMainPanel.gameObject.SetActive(true);
            // Without cup info the bracket widgets keep whatever they last showed. initName runs
            // before initWatchBtn because it clears the center name that initWatchBtn may then
            // fill with the champion.
            if (LocalMng.Instance.m_wcInfo != null) {
                initLine(LocalMng.Instance.m_wcInfo.vsInfos);
                initName(LocalMng.Instance.m_wcInfo.vsInfos);
                initWeek();
                initWatchBtn(LocalMng.Instance.m_wcInfo.vsInfos);

                initSth(LocalMng.Instance.m_wcInfo);
            }
        }

        /// <summary>
        /// Sets the worship, register and last-champion widgets from the cup info and always hides
        /// the guild-reward panel.
        /// </summary>
        private void initSth(WCInfo wcInfo)
        {
            if (wcInfo != null)
            {
                // Worship is possible only when a previous champion exists and the player has not
                // worshipped yet.
                m_btnWorship.isEnabled = !wcInfo.isWorshiped && wcInfo.lastChampion != null;
                // The register button and the registered label are shown exclusively, depending on
                // isRegisterd.
                m_btnRegister.gameObject.SetActive(!wcInfo.isRegisterd);
                m_txtRegistered.gameObject.SetActive(wcInfo.isRegisterd);
                if (wcInfo.lastChampion != null)
                {
                    // The color tag is markup read by the label, placed in front of the champion's
                    // name.
                    m_txtLastChampion.text = string.Format("[ff8c00]{0}", wcInfo.lastChampion.formatName);
                }
                else
                {
                    // With no previous champion the label shows a red "not decided yet" text.
                    m_txtLastChampion.text = "[ff0000]未决出";
                }
            }
            else
            {
                m_btnWorship.isEnabled = false;
                m_btnRegister.gameObject.SetActive(false);
                m_txtRegistered.gameObject.SetActive(false);
            }

            m_objGuildReward.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets every line to white, then tints red the path each player advanced along, based on
        /// their rank.
        /// </summary>
        private void initLine(List<TopInfo> wcPerson)
        {
            for (int i = 0; i < m_imgline16s.Length; ++i)
            {
                m_imgline16s[i].color = Color.white;
            }
            for (int i = 0; i < m_imgline8s.Length; ++i)
            {
                m_imgline8s[i].color = Color.white;
            }
            for (int i = 0; i < m_imgline4s.Length; ++i)
            {
                m_imgline4s[i].color = Color.white;
            }
            for (int i = 0; i < m_imgline2s.Length; ++i)
            {
                m_imgline2s[i].color = Color.white;
            }

            // With null data the lines stay white; a list shorter than 16 just leaves the later
            // lines white.
            if (wcPerson == null)
            {
                return;
            }

            
            // A rank of 16 means eliminated in the first round, so no line is tinted. Example: i =
            // 5 with rank 2 tints line16s[5], line8s[2] and line4s[1], the path up to the
            // semifinal.
            for (int i = 0; i < wcPerson.Count; ++i)
            {
                if (wcPerson[i].rank == 8)
                {
                    //16强人员

                    if (i < m_imgline16s.Length)
                    {
                        m_imgline16s[i].color = Color.red;
                    }
                    continue;
                }
                else if (wcPerson[i].rank == 4)
                {
                    //16 进8
                    if (i < m_imgline16s.Length)
                    {
                        m_imgline16s[i].color = Color.red;
                    }
                    // The integer division i / 2 already floors, so FloorToInt does not change the
                    // index; players 2k and 2k+1 share line8s[k].
                    if (Mathf.FloorToInt(i / 2) < m_imgline8s.Length)
                    {
                        m_imgline8s[Mathf.FloorToInt(i / 2)].color = Color.red;
                    }
                    continue;

                }
                else if (wcPerson[i].rank == 2)
                {
                    //16 进8 进4
                    if (i < m_imgline16s.Length)
                    {
                        m_imgline16s[i].color = Color.red;
                    }
                    if (Mathf.FloorToInt(i / 2) < m_imgline8s.Length)
                    {
                        m_imgline8s[Mathf.FloorToInt(i / 2)].color = Color.red;
                    }
                    if (Mathf.FloorToInt(i / 4) < m_imgline4s.Length)
                    {
                        m_imgline4s[Mathf.FloorToInt(i / 4)].color = Color.red;
                    }
                    continue;
                }
                else if (wcPerson[i].rank == 1)
                {
                    //16 进8 进4 进2
                    if (i < m_imgline16s.Length)
                    {
                        m_imgline16s[i].color = Color.red;
                    }
                    if (Mathf.FloorToInt(i / 2) < m_imgline8s.Length)
                    {
                        m_imgline8s[Mathf.FloorToInt(i / 2)].color = Color.red;
                    }
                    if (Mathf.FloorToInt(i / 4) < m_imgline4s.Length)
                    {
                        m_imgline4s[Mathf.FloorToInt(i / 4)].color = Color.red;
                    }
                    if (Mathf.FloorToInt(i / 8) < m_imgline2s.Length)
                    {
                        m_imgline2s[Mathf.FloorToInt(i / 8)].color = Color.red;
                    }
                    continue;
                }

            }
        }

        /// <summary>
        /// Disables every watch button, then enables a whole round's buttons as soon as any
        /// player's rank shows that round has been played.
        /// </summary>
        private void initWatchBtn(List<TopInfo> wcPerson)
        {
            for (int i = 0; i < m_btnWatch8s.Length; ++i)
            {
                m_btnWatch8s[i].isEnabled = false;
            }
            for (int i = 0; i < m_btnWatch4s.Length; ++i)
            {
                m_btnWatch4s[i].isEnabled = false;
            }
            for (int i = 0; i < m_btnWatch2s.Length; ++i)
            {
                m_btnWatch2s[i].isEnabled = false;
            }

            //首先把中间那个图标搞成问号
            m_btnCenterHead.normalSprite = "5015";
            // Null or empty bracket data leaves all buttons disabled and the placeholder center
            // sprite in place.
            if (wcPerson == null)
            {
                return;
            }
            //看下哪个人的rank最小
            uint minRank = 999;
            int minIndex = -1;
            for (int i = 0, imax = wcPerson.Count; i < imax; ++i)
            {
                if (wcPerson[i].rank < minRank)
                {
                    minIndex = i;
                    minRank = wcPerson[i].rank;
                }
            }
            if (minIndex < 0)
            {
                return;
            }

            // minRank <= 8 means the round of 16 is done, so all eight first-round match buttons
            // become watchable; the 4 and 2 groups follow the same pattern one stage later.
            for (int i = 0; i < m_btnWatch8s.Length; ++i)
            {
                if (minRank <= 8)
                {
                    m_btnWatch8s[i].isEnabled = true;
                }
            }
            for (int i = 0; i < m_btnWatch4s.Length; ++i)
            {
                if (minRank <= 4)
                {
                    m_btnWatch4s[i].isEnabled = true;
                }
            }
            for (int i = 0; i < m_btnWatch2s.Length; ++i)
            {
                if (minRank <= 2)
                {
                    m_btnWatch2s[i].isEnabled = true;
                }
            }
            // A rank of 1 marks the champion: their photo and name go in the center and the
            // register button is hidden.
            if (minRank <= 1)
            {
                m_btnCenterHead.normalSprite = wcPerson[minIndex].photo;
                m_txtCenterName.text = wcPerson[minIndex].formatName;
                m_btnBaoming.gameObject.SetActive(false);
            }
            else
            {
                m_btnCenterHead.normalSprite = "5015";
                m_txtCenterName.text = string.Empty;
            }
        }

        /// <summary>
        /// Clears every name label and the center name, then writes names in list order, stopping
        /// at whichever of labels or players runs out first.
        /// </summary>
        private void initName(List<TopInfo> wcPerson)
        {
            for (int i = 0, imax = m_txtPersonNames.Length; i < imax; ++i)
            {
                m_txtPersonNames[i].text = string.Empty;
            }
            m_txtCenterName.text = string.Empty;

            if (wcPerson == null)
            {
                return;
            }

            for (int i = 0, imax = Mathf.Min(m_txtPersonNames.Length, wcPerson.Count); i < imax; ++i)
            {
                m_txtPersonNames[i].text = wcPerson[i].formatName;
            }
        }

        /// <summary>
        /// Fills the weekly schedule: slider position, lit or unlit dots, and up to six time
        /// captions from getProgress.
        /// </summary>
        private void initWeek()
        {
            string[] arrDesc = new string[6];
            // getProgress fills arrDesc as a side effect; Clamp01 keeps the slider in 0..1 even if
            // the configured progress values exceed it.
            float progress = Mathf.Clamp01(getProgress(arrDesc));
            m_sliderWeek.value = progress;
            for (int i = 0; i < m_imgWeekDot.Length; ++i)
            {
                // Dot i covers progress i * 0.2; the slightly smaller factor makes an exact sum
                // such as 0.2 still light dot 1. Progress 0 lights no dot, and 0.45 lights dots 0
                // to 2.
                if (progress > i * 0.199999f)
                {
                    m_imgWeekDot[i].spriteName = "dian_h";
                }
                else
                {
                    m_imgWeekDot[i].spriteName = "dian_n";
                }
                // Captions are written only for the first six dots, the size of arrDesc;
                // m_txtWeekDot needs at least that many entries.
                if (i < arrDesc.Length)
                {
                    m_txtWeekDot[i].text = arrDesc[i];
                }
            }
        }

        /// <summary>
        /// Finds how far the week's schedule has advanced. The current server time is converted to
        /// minutes within the week, the matching day segment of the script config is chosen, and
        /// progress is interpolated between entries of that segment. It also writes one caption per
        /// entry into arrStringDesc.
        /// </summary>
        private float getProgress(string[] arrStringDesc)
        {
            //首先需要计算当前是周几的时间
            uint curTime = 0;

            System.DayOfWeek dayOfWeek = NetMng.Instance.CurServerDayOfWeek;
            // Sunday (enum 0) is mapped to 7, so the week runs Monday = 1 to Sunday = 7. Example:
            // Wednesday 10:30 gives 3*1440 + 630 = 4950.
            curTime += (uint)((dayOfWeek == 0 ? 7 : (int)dayOfWeek) * 24 * 60);

            curTime += NetMng.Instance.CurServerDaySeconds / 60;

            // The config is segments separated by '-', each holding entries separated by ';', each
            // entry "a:b:c?progress". The three fields are weighted as day, hour and minute
            // (a*1440 + b*60 + c), the same scale as curTime.
            string allConfig = (string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getWorldCupDayConfig");

            string[] day = allConfig.Split(new char[] { '-' });

            int curCount = 0;
            // Counts the leading segments whose last entry is already in the past, stopping at the
            // first one not yet finished; that index is the current segment.
            foreach (string tmpDay in day)
            {
                string[] each = tmpDay.Split(new char[] { ';' });
                string lastEachItemTime = each[each.Length - 1].Split(new char[] { '?' })[0];
                uint tmpHour = uint.Parse(lastEachItemTime.Split(new char[] { ':' })[0]);
                uint tmpMin = uint.Parse(lastEachItemTime.Split(new char[] { ':' })[1]);
                uint tmpSec = uint.Parse(lastEachItemTime.Split(new char[] { ':' })[2]);
                uint tmpTotalTime = 0;
                tmpTotalTime += tmpHour * 24 * 60 + tmpMin * 60 + tmpSec;

                if (curTime > tmpTotalTime)
                {
                    //还要继续往后配置查找
                    curCount++;
                }
                else
                {
                    break;
                }
            }
            // When every segment is over, the index falls back to the last segment instead of
            // running past the array.
            if (curCount >= day.Length)
            {
                curCount--;
            }
            //found cur
            string[] each1 = day[curCount].Split(new char[] { ';' });
            float lastProgress = 0;
            int whichIndex = 0;
            int lastY = -1;
            int whichY = -1;
            // Each entry already reached sets progress to its configured value. The first entry
            // not reached adds the elapsed fraction of the gap times one fifth. Example: last
            // reached at 4920 with 0.4, next at 4980, now 4950 gives 0.4 + 0.5*0.2 = 0.5.
            foreach (string tmpEach in each1)
            {
                string[] time_progress = tmpEach.Split(new char[] { '?' });
                string time = time_progress[0];
                string progress = time_progress[1];
                uint tmpHour = uint.Parse(time.Split(new char[] { ':' })[0]);
                uint tmpMin = uint.Parse(time.Split(new char[] { ':' })[1]);
                uint tmpSec = uint.Parse(time.Split(new char[] { ':' })[2]);
                uint tmpTotalTime = 0;
                tmpTotalTime += tmpHour * 24 * 60 + tmpMin * 60 + tmpSec;

                if (curTime >= tmpTotalTime)
                {
                    lastProgress = float.Parse(progress, System.Globalization.CultureInfo.InvariantCulture);
                    lastY = (int)tmpTotalTime;
                }
                else
                {
                    // lastY > 0 means some entry was already reached; before the segment's first
                    // entry, no partial step is added. whichY < 0 limits interpolation to the
                    // first future entry.
                    if (lastY > 0 && whichY < 0)
                    {
                        //first found
                        whichY = (int)tmpTotalTime;

                        float tmpProgress = (((float)curTime - lastY) / (whichY - lastY)) * (1f / 5);

                        lastProgress += tmpProgress;

                    }

                }
                // Every entry gets a caption whether reached or not; a segment with more than six
                // entries would overrun the six-slot array that initWeek passes.
                arrStringDesc[whichIndex++] = getTimeDesc(tmpHour, tmpMin, tmpSec);
            }
            return lastProgress;
        }

        /// <summary>
        /// Despite the parameter names, the first value is the day of week (1..7 gives a weekday
        /// label, anything else no label), the second is shown as hours and the third as two-digit
        /// minutes. Example: (3, 9, 5) gives the Wednesday label followed by "9:05".
        /// </summary>
        private string getTimeDesc(uint timeDay, uint timeHour, uint timeMin)
        {
            string ret = string.Empty;
            if (timeDay == 7)
            {
                ret += "周日";
            }
            else if (timeDay == 1)
            {
                ret += "周一";
            }
            else if (timeDay == 2)
            {
                ret += "周二";
            }
            else if (timeDay == 3)
            {
                ret += "周三";
            }
            else if (timeDay == 4)
            {
                ret += "周四";
            }
            else if (timeDay == 5)
            {
                ret += "周五";
            }
            else if (timeDay == 6)
            {
                ret += "周六";
            }
            ret += string.Format("{0}:{1:00}", timeHour, timeMin);

            return ret;
        }

        //打开战况
        private void OpenZhankuang(List<WCRecord> zhankuang, string strTitle)
        {
            // Items stack downward from y = -38 in 260-unit steps: three records land at -38, -298
            // and -558.
            int startY = -38;//初始的 Y
            int offsetY = 260;


            m_objMyZhanKuang.gameObject.SetActive(true);
            m_zk_txtTitle.text = strTitle;

            int newItemCount = zhankuang.Count;
            // The pool of record items only grows. Missing items are created under the scroll
            // view's panel with the background's depth, and surplus items are hidden rather than
            // destroyed.
            if (m_myZhankuang.Count < newItemCount)
            {
                for (int i = 0, imax = newItemCount - m_myZhankuang.Count; i < imax; i++)
                {
                    var newItem = ItemZhankuang.dynamicCreate(null, m_PanelBg.depth, true, m_ScrollView.panel.cachedTransform);
                    m_myZhankuang.Add(newItem);
                }
            }
            for (int i = 0, imax = Math.Max(newItemCount, m_myZhankuang.Count); i < imax; i++)
            {
                if (i < newItemCount)
                {
                    m_myZhankuang[i].gameObject.SetActive(true);
                    m_myZhankuang[i].setData(zhankuang[i]);
                    m_myZhankuang[i].cacheTrans.localPosition = new Vector3(0, startY - i * offsetY, 0);
                }
                else
                {
                    m_myZhankuang[i].gameObject.SetActive(false);
                }
            }

            // The bottom widget's height is the pool size times the row step, which sets the
            // scrollable extent.
            m_widgetBottom.height = m_myZhankuang.Count * offsetY;
        }

        /// <summary>
        /// Shows the reward panel and, the first time only, fills each parent with the icons of one
        /// item group from the resource table.
        /// </summary>
        private void initReward()
        {
            m_objRewardPanel.gameObject.SetActive(true);
            if (hasGenRewardItem)
            {
                return;
            }
            //car = 040001

            int startY = -78;
            // Parents map to table ids in reverse: with three parents, parent 0 reads 40003 and
            // parent 2 reads 40001.
            for (int i = 0, imax = m_objRewardParents.Length; i < imax; ++i)
            {
                //index = flag-1 倒着来
                int tmpIndex = 40001 + imax - 1 - i;
                ItemGroupInfoTab infoGroup = ResTableMng.Instance.getInfo<ItemGroupInfoTab>(tmpIndex);
                if (infoGroup != null && infoGroup.flagDatas != null)
                {
                    int imageWidth = 150;
                    // Centers the row of icons around x = 0, 150 units apart: three icons sit at
                    // -150, 0 and 150.
                    float sX = -1 * (infoGroup.flagDatas.Length - 1) / 2f * imageWidth;
                    for (int j = 0, jmax = infoGroup.flagDatas.Length; j < jmax; ++j)
                    {
                        ItemSlot iconItem = ItemSlot.dynamicCreate(null, null, 100, true, m_objRewardParents[i]);
                        iconItem.cacheTrans.localPosition = new Vector3(sX + imageWidth * j, startY, 0);
                        iconItem.setDataEx(infoGroup.flagDatas[j]);
                    }
                }
            }
            hasGenRewardItem = true;
        }

        /// <summary>
        /// Shows the guild-ranking panel. It fills the rank score labels from script config, then
        /// lays out the current page of the guild top list with optional page-up and page-down
        /// entries and scrolls back to the top.
        /// </summary>
        private void resetGuildRankReward()
        {
            m_objGuildReward.gameObject.SetActive(true);
            // The script must return at least as many scores as there are score labels, because
            // each label indexes the array directly.
            int[] guildScore = (int[])MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getWCGuildRankScore");
            for (int i = 0, imax = m_txtGuildRankScores.Length; i < imax; ++i)
            {
                m_txtGuildRankScores[i].text = guildScore[i].ToString();
            }
            m_curTopPage = Mathf.Clamp(m_curTopPage, 1, 10);
            TopPage tp = LocalMng.Instance.getTopPage(TopType.eWorldCupGuildReward, (byte)m_curTopPage);
            // An empty or missing page returns after the panel and scores are set, so rows from
            // the previously shown page stay as they were.
            if (tp == null || tp.topInfos == null || tp.topInfos.Count == 0)
            {
                return;
            }
            List<TopInfo> arrRankInfos = tp.topInfos;


            int oldItemCount = m_itemGuildRankList.Count;
            int newItemCount = arrRankInfos.Count;
            // The pool grows to the page size and is never shrunk; every pooled row is cleared
            // with null data before the current page is written.
            for (int i = oldItemCount, imax = Mathf.Max(oldItemCount, newItemCount); i < imax; ++i)
            {
                ItemWCGuildRank newRank = ItemWCGuildRank.dynamicCreate(null, 60, true, m_guildRankView.transform);
                m_itemGuildRankList.Add(newRank);
            }
            for (int i = 0, imax = m_itemGuildRankList.Count; i < imax; ++i)
            {
                m_itemGuildRankList[i].setData(null);
            }
            //setdata
            float startY = 152;
            float offset = 50;

            float beginY = startY;
            if (m_curTopPage > 1)
            {
                if (m_itemMoreUp == null)
                {
                    m_itemMoreUp = ItemMore.dynamicCreate(m_worldCupScorePanelBg.depth, true, m_guildRankView.panel.cachedTransform, this.gameObject, "onPageUp");
                }
                m_itemMoreUp.gameObject.SetActive(true);
                m_itemMoreUp.cacheTrans.localPosition = new Vector3(0f, beginY, 0);
                m_itemMoreUp.cacheTrans.localScale = new Vector3(0.8f, 0.8f, 1);
                beginY -= offset;
            }
            else if (m_itemMoreUp != null)
            {
                m_itemMoreUp.gameObject.SetActive(false);
            }
            for (int i = 0, imax = arrRankInfos.Count; i < imax; ++i)
            {
                m_itemGuildRankList[i].setData(arrRankInfos[i]);
                m_itemGuildRankList[i].cacheTrans.localPosition = new Vector3(0f, beginY, 0);
                beginY -= offset;
            }
            // A next page is offered only below page 10 and only when the server marks this page
            // as full.
            if (m_curTopPage < 10 &&  tp.isFull)
            {
                if (m_itemMoreDown == null)
                {
                    m_itemMoreDown = ItemMore.dynamicCreate(m_worldCupScorePanelBg.depth, true, m_guildRankView.panel.cachedTransform, this.gameObject, "onPageDown");
                }
                m_itemMoreDown.gameObject.SetActive(true);
                m_itemMoreDown.cacheTrans.localPosition = new Vector3(0f, beginY, 0);
                m_itemMoreDown.cacheTrans.localScale = new Vector3(0.8f, 0.8f, 1);
            }
            else if (m_itemMoreDown != null)
            {
                m_itemMoreDown.gameObject.SetActive(false);
            }
            // Bounds must be recalculated after repositioning, otherwise the scroll view keeps the
            // old content size; SetDragAmount then resets the scroll position to the top.
            m_guildRankView.InvalidateBounds();
            m_guildRankView.SetDragAmount(0, 0, false);
        }
        #region network

        /// <summary>
        /// Central reply handler; while the screen is hidden, replies are dropped and the screen is
        /// only rebuilt the next time it is reset.
        /// </summary>
        private void onSendLocalMsg(CMessage cmsg) {
            if (!isShow()) {
                return;
            }

            switch (cmsg.m_protoBody.cmd) {
                // Cup info, worship and register replies all redraw through reset with a null
                // param1, so no new GetCupInfo request is sent.
                case CmdEnum.GetCupInfo:
                    reset(null, null, null);
                    break;
                case CmdEnum.Worship: //膜拜
                    reset(null, null, null);
                    break;
                case CmdEnum.lTopUpdate:
                    resetGuildRankReward();
                    break;
                case CmdEnum.JoinCup://报名成功
                    UIFloatMng.Instance.genTopTip("[00ff00]报名成功");
                    reset(null, null, null);
                    break;
                // Record replies come from both onClickMyZhankuang (no parameters) and watchRecord
                // (two player ids); each opens the record panel with the returned list.
                case CmdEnum.GetCupRecord: //战况
                    WCRecordList info = (WCRecordList)cmsg.GetProtoObj(typeof(WCRecordList));
                    if (info != null && info.records != null) {
                        OpenZhankuang(info.records, "战况");
                    }
                    break;
            }
        }

        #endregion

        #region UI response

        public void onClickMyZhankuang() {
            NetMng.Instance.SendProto(CmdEnum.GetCupRecord);
        }

        public void onClickReward() {
            initReward();
        }
        
        public void onCloseReward() {
            m_objRewardPanel.gameObject.SetActive(false);
        }

        public void onCloseMyZhankuang() {
            m_objMyZhanKuang.gameObject.SetActive(false);
        }

        /// <summary>
        /// The rules text is read from the script config each time the panel opens.
        /// </summary>
        public void onClickCupDesc() {
            m_objCupDesc.gameObject.SetActive(true);
            m_txtCupDesc.text = (string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getWorldCupDesc");
        }

        public void onClickWorldCupScore() {
            resetGuildRankReward();
        }

        public void onCloseWorldCupScore() {
            m_objGuildReward.gameObject.SetActive(false);
        }

        /// <summary>
        /// Paging only changes the page number; resetGuildRankReward clamps it and redraws, so it
        /// must be the next call.
        /// </summary>
        public void onPageUp() {
            --m_curTopPage;
            resetGuildRankReward();
        }

        public void onPageDown() {
            ++m_curTopPage;
            resetGuildRankReward();
        }

        public void onCloseCupDesc()
        {
            m_objCupDesc.gameObject.SetActive(false);
        }

        //点击杯子、膜拜、报名
        //点击战况!
        public void onClickWatchBtn() {
            WCVSInfo me = new WCVSInfo();
            me.name = "hello";
            me.lv = 50;
            me.power = (uint)(30000 + UnityEngine.Random.Range(1, 10000));
            me.hpRemain = 50;
            me.hpRemain2 = 30;
            me.hpRemain3 = 20;
            WCVSInfo enemy =new WCVSInfo();
            enemy.name = "hello";
            enemy.lv = 50;
            enemy.power = 30000 + (uint)UnityEngine.Random.Range(1, 10000);
            enemy.hpRemain = 0;
            enemy.hpRemain2 = 0;
            enemy.hpRemain3 = 0;
            WCRecord record = new WCRecord();
            record.round = 4;
            record.me = me;
            record.enemy = enemy;
            var tmpList = new List<WCRecord>();
            tmpList.Add(record);
            OpenZhankuang(tmpList, "对战信息");
        }


        //观战
        public void onClickWatchRecord81() {
            watchRecord(WatchRecordIndex.w81);
        }
        public void onClickWatchRecord82() {
            watchRecord(WatchRecordIndex.w82);
        }
        public void onClickWatchRecord83() {
            watchRecord(WatchRecordIndex.w83);
        }
        public void onClickWatchRecord84() {
            watchRecord(WatchRecordIndex.w84);
        }
        public void onClickWatchRecord85() {
            watchRecord(WatchRecordIndex.w85);
        }
        public void onClickWatchRecord86() {
            watchRecord(WatchRecordIndex.w86);
        }
        public void onClickWatchRecord87() {
            watchRecord(WatchRecordIndex.w87);
        }
        public void onClickWatchRecord88() {
            watchRecord(WatchRecordIndex.w88);
        }

        public void onClickWatchRecord41() {
            watchRecord(WatchRecordIndex.w41);
        }
        public void onClickWatchRecord42() {
            watchRecord(WatchRecordIndex.w42);
        }
        public void onClickWatchRecord43() {
            watchRecord(WatchRecordIndex.w43);
        }
        public void onClickWatchRecord44() {
            watchRecord(WatchRecordIndex.w44);
        }

        public void onClickWatchRecord21() {
            watchRecord(WatchRecordIndex.w21);
        }
        public void onClickWatchRecord22() {
            watchRecord(WatchRecordIndex.w22);
        }

        public void onClickWatchRecord1() {
            watchRecord(WatchRecordIndex.w1);
        }

        /// <summary>
        /// Maps a watch button to its slice of the bracket and the rank needed to have played that
        /// match, then asks the server for the record between the first two qualifying players.
        /// </summary>
        private void watchRecord(WatchRecordIndex whichIndex) {
            if (LocalMng.Instance.m_wcInfo == null || LocalMng.Instance.m_wcInfo.vsInfos == null) {
                return;
            }
            List<TopInfo> tmpWcPerson = LocalMng.Instance.m_wcInfo.vsInfos;

            int indexBegin = 0;
            int sum = 0;
            int enoughRank = 0;
            // Example: w42 scans positions 4..7 and needs rank <= 8, which picks the two players
            // from that quarter who reached the round of 8 and met there. w1 scans all 16 and
            // needs rank <= 2, which picks the two finalists.
            switch (whichIndex) {
                case WatchRecordIndex.w81:
                    indexBegin = 0; sum = 2; enoughRank = 16;
                    break;
                case WatchRecordIndex.w82:
                    indexBegin = 2; sum = 2; enoughRank = 16;
                    break;
                case WatchRecordIndex.w83:
                    indexBegin = 4; sum = 2; enoughRank = 16;
                    break;
                case WatchRecordIndex.w84:
                    indexBegin = 6; sum = 2; enoughRank = 16;
                    break;
                case WatchRecordIndex.w85:
                    indexBegin = 8; sum = 2; enoughRank = 16;
                    break;
                case WatchRecordIndex.w86:
                    indexBegin = 10; sum = 2; enoughRank = 16;
                    break;
                case WatchRecordIndex.w87:
                    indexBegin = 12; sum = 2; enoughRank = 16;
                    break;
                case WatchRecordIndex.w88:
                    indexBegin = 14; sum = 2; enoughRank = 16;
                    break;

                case WatchRecordIndex.w41:
                    indexBegin = 0; sum = 4; enoughRank = 8;
                    break;
                case WatchRecordIndex.w42:
                    indexBegin = 4; sum = 4; enoughRank = 8;
                    break;
                case WatchRecordIndex.w43:
                    indexBegin = 8; sum = 4; enoughRank = 8;
                    break;
                case WatchRecordIndex.w44:
                    indexBegin = 12; sum = 4; enoughRank = 8;
                    break;

                case WatchRecordIndex.w21:
                    indexBegin = 0; sum = 8; enoughRank = 4;
                    break;
                case WatchRecordIndex.w22:
                    indexBegin = 8; sum = 8; enoughRank = 4;
                    break;

                case WatchRecordIndex.w1:
                    indexBegin = 0; sum = 16; enoughRank = 2;
                    break;
            }
            //搞个精细点的
            //key point in each unit
            TopInfo player1 = null, player2 = null;
            // Stops at the second match; if fewer than two qualify, for instance before the round
            // is played, no request is sent.
            for (int i = indexBegin, imax = indexBegin + sum; i < imax; ++i) {
                if (i < tmpWcPerson.Count && tmpWcPerson[i].rank <= enoughRank) {
                    if (player1 == null) {
                        player1 = tmpWcPerson[i];
                    }
                    else if (player2 == null) {
                        player2 = tmpWcPerson[i];
                        break;
                    }
                }
            }
            if (player1 != null && player2 != null) {
                ProtoInt pro = new ProtoInt();
                pro.param = (int)player1.dbid;
                pro.param2 = (int)player2.dbid;
                NetMng.Instance.SendProto(CmdEnum.GetCupRecord, pro);
            }

        }
        #endregion

        #region uibtn

        /// <summary>
        /// The cup-point line is half the worship count: 7 worships show 3.5.
        /// </summary>
        public void openWorshipPanel(WCInfo wcInfo) {
            if (wcInfo == null || wcInfo.lastChampion == null) {
                return;
            }
            m_objWorshipPanel.gameObject.SetActive(true);
            m_txtCupPoint.text = string.Format("总共可以获取联赛点:[ff8c00]{0}", wcInfo.worshipCount * 0.5f);
            m_txtWorshipCount.text = string.Format("你被[00ff00]{0}人膜拜了", wcInfo.worshipCount);
        }

        /// <summary>
        /// The reigning champion cannot worship; tapping the button shows how often they were
        /// worshipped instead, and everyone else sends a Worship request.
        /// </summary>
        public void onClickWorship() {
            if (LocalMng.Instance.m_roleInfo == null || LocalMng.Instance.m_wcInfo == null || LocalMng.Instance.m_wcInfo.lastChampion == null) {
                return;
            }
            if (LocalMng.Instance.m_roleInfo.dbid == LocalMng.Instance.m_wcInfo.lastChampion.dbid) {
                openWorshipPanel(LocalMng.Instance.m_wcInfo);
                return;
            }
            //膜拜
            NetMng.Instance.SendProto(CmdEnum.Worship);
        }

        public void onClickRegister() {
            NetMng.Instance.SendProto(CmdEnum.JoinCup);
        }
        #endregion


    }
}
