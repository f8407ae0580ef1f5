/*
 * Runs the card lottery shown after a map. reset shuffles the reward preview items onto face-down
 * cards, and runAnimation1 deals and flips the cards, then opens the first pick and a 10-second
 * countdown. A pick through OnChooseLottery only records the card index and sends a MapLottery
 * request. The reply arrives through the LocalMng listener, and runAnimation2 turns that card to
 * reveal the returned item and moves the flags to the next stage. Depending on the VIP table a
 * free second pick follows, then Again and OK appear: Again makes one more request, and OK loads
 * the town.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UILottery")]
    public class UILottery : IBaseUI<UILottery>
    {
        public UISprite m_imgLogo;
        public UISprite m_imgLotteryBg;
        public UISprite[] m_imgLotteryBGs;
        public UILabel[] m_imgLotteryNames;
        public ItemSlot[] m_imgLotteryItems;
        public UILabel m_txtVipChance;
        public UILabel m_labelAgainCost;
        public UILabel m_txtCountDown;
        public UIButton m_btnAgain;
        public UIButton m_btnOK;

        /// <summary>
        /// Its lotteryViewItems list is replaced by a shuffled copy in reset.
        /// </summary>
        protected MapDoneReward m_mapDoneReward = null;

        /// <summary>
        /// Card indexes used by the first pick and the VIP pick, with -1 meaning none; OnClickAgain
        /// and the countdown's auto-pick skip them.
        /// </summary>
        protected int m_chooseVipIndex = -1;
        protected int m_chooseFirstIndex = -1;
        /// <summary>
        /// The card that the next MapLottery reply is shown on; it is set before each request is
        /// sent.
        /// </summary>
        protected int m_chooseIndex;

        /// <summary>
        /// These flags gate each stage: m_chooseFirst and m_chooseVip each allow one
        /// OnChooseLottery request, the Finish flags record replies received, m_chooseSecond allows
        /// one OnClickAgain, and m_chooseOver marks that the Again request was made.
        /// </summary>
        protected bool m_chooseFirst = false;
        protected bool m_chooseFirstFinish = false;
        protected bool m_chooseVipFinish = false;

        protected bool m_chooseVip = false;
        protected bool m_chooseSecond = false;
        protected bool m_chooseOver = false;
        protected bool m_processFinish = false;

        /// <summary>
        /// Layout positions of the cards, taken in Awake, so the deal can gather the cards at the
        /// center and send each one back to its own spot.
        /// </summary>
        protected Vector3[] m_lotteryItemOriPoss = null;

        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();

            int len = m_imgLotteryBGs.Length;
            m_lotteryItemOriPoss = new Vector3[len];
            for (int i = 0; i < len; ++i)
            {
                m_lotteryItemOriPoss[i] = m_imgLotteryBGs[i].cachedTransform.localPosition;
                UIEventTrigger eventTrigger = m_imgLotteryBGs[i].GetComponent<UIEventTrigger>();
                // Each card's click trigger gets its own index as its first parameter, so the
                // click event passes which card was pressed.
                eventTrigger.onClick[0].parameters[0] = new EventDelegate.Parameter(i);
            }

            IBaseUIShareData.regeditSceneReleaseUI(this);
            // Lottery replies come through this listener; OnDestroy removes it, guarded by
            // HasInstance.
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (MonoSingleton<LocalMng>.HasInstance)
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
        }

        public override void reset(object param1, object param2, object param3)
        {
            //base方法不能删
            base.reset(param1, param2, param3);
            m_mapDoneReward = (MapDoneReward)param1;

            //随机卡片显示
            int len = m_mapDoneReward.lotteryViewItems.Count;
            List<Item> itemLs = new List<Item>();
            // Shuffles by drawing a random remaining item into a new list on each pass.
            // Random.Range with ints excludes its upper bound, so i + 1 covers the i + 1 items
            // left; with 3 items it picks from 0..2, then 0..1, then 0. The old list ends empty
            // and is swapped for the new one.
            for (int i = len - 1; i >= 0; i--)
            {
                int index = UnityEngine.Random.Range(0, i + 1);
                itemLs.Add(m_mapDoneReward.lotteryViewItems[index]);
                m_mapDoneReward.lotteryViewItems.RemoveAt(index);
            }
            m_mapDoneReward.lotteryViewItems = itemLs;

            m_chooseFirst = false;
            m_chooseVip = false;
            m_chooseSecond = false;
            m_chooseOver = false;
            m_chooseFirstFinish = false;
            m_chooseVipFinish = false;
            // Each card is set face down (turned 180° on Y, sprite off, hidden) with its shuffled
            // item behind it; lotteryViewItems is indexed per card, so it needs at least as many
            // items as there are cards.
            for (int i = 0, iMax = m_imgLotteryBGs.Length; i < iMax; ++i)
            {
                m_imgLotteryBGs[i].enabled = false;
                m_imgLotteryBGs[i].cachedTransform.localRotation = Quaternion.Euler(0, 180, 0);
                m_imgLotteryItems[i].setData(m_mapDoneReward.lotteryViewItems[i], null, null, null, null);
                m_imgLotteryNames[i].text = m_mapDoneReward.lotteryViewItems[i].name;
                m_imgLotteryBGs[i].gameObject.SetActive(false);
                m_imgLotteryItems[i].setEffectQuality(m_mapDoneReward.lotteryViewItems[i].quality);
            }

            m_btnAgain.gameObject.SetActive(false);
            m_btnOK.gameObject.SetActive(false);

            //处理VIP特权
            RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.m_roleInfo;
            // The Again cost comes from a script function; the label is red when the player's
            // vipMoney is below it and green otherwise, using NGUI color codes.
            int needVipMoney = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getMapLotteryAgainNeed");
            m_labelAgainCost.text = string.Format("{0}{1}", roleInfo.vipMoney < needVipMoney ? "[ff0000]" : "[00ff00]", needVipMoney);
            m_txtCountDown.text = string.Format("00:{0:00}", 10);
            // Finds the lowest VIP level below the maximum whose table row grants the map lottery,
            // skipping missing rows; it stays 0 if no row does.
            int vipLotteryIndex = 0;
            int vipMaxLevel = MonoSingleton<LocalMng>.Instance.getMaxVipLevel();
            for (int i = 0; i < vipMaxLevel; ++i)
            {
                VipInfoTab vip = MonoSingleton<LocalMng>.Instance.getBaseVipByVipLevel(i);
                if (vip == null)
                    continue;
                if (vip.vipMapLottery)
                {
                    vipLotteryIndex = i;
                    break;
                }
            }
            // The hint is green when the player's VIP level reaches that level and red otherwise.
            m_txtVipChance.text = string.Format("{0}VIP{1}及以上用户,可免费再抽一次[-]", MonoSingleton<LocalMng>.Instance.m_roleInfo.vip >= vipLotteryIndex ? "[00ff00]" : "[ff0000]", vipLotteryIndex);
            StartCoroutine(runAnimation1());
        }

        private IEnumerator runAnimation1()
        {
            //翻牌效果
            int len = m_imgLotteryBGs.Length;
            // Cards pop in one after another, each shrinking from double size to its original
            // scale over 0.2 s with a sound.
            float scaleTime = 0.2f;
            for (int i = 0; i < len; ++i)
            {
                m_imgLotteryBGs[i].gameObject.SetActive(true);
                Vector3 starOriScale = m_imgLotteryBGs[i].cachedTransform.localScale;

                m_imgLotteryBGs[i].cachedTransform.localScale = new Vector3(2, 2, 1);
                iTween.ScaleTo(m_imgLotteryBGs[i].gameObject, iTween.Hash("islocal", true, "scale", starOriScale, "time", scaleTime, "easetype", iTween.EaseType.easeInOutSineBack));
                MonoSingleton<AudioMng>.Instance.playUISE("pai_1");
                yield return new WaitForSeconds(scaleTime);
            }

            yield return new WaitForSeconds(1.5f);
            //翻牌消息框效果
            MonoSingleton<AudioMng>.Instance.playUISE("xuanpai");
            // Flips all cards together from 180° to 360°. CeilToInt keeps the step at 1 degree or
            // more; at 60 fps it is about 5 degrees (0.0167 × 300 ≈ 5), so about 36 frames. The
            // card sprite is enabled past 90°, while the cards are edge-on.
            for (int angle = 0; angle < 180; angle += Mathf.CeilToInt(Time.deltaTime * 300))
            {
                for (int i = 0; i < len; ++i)
                {
                    m_imgLotteryBGs[i].cachedTransform.localRotation = Quaternion.Euler(0, 180 + Math.Min(180, angle), 0);
                    if (angle >= 90)
                    {
                        m_imgLotteryBGs[i].enabled = true;
                    }
                }
                yield return new WaitForEndOfFrame();
            }

            float moveTime = 0.3f;
            // All cards move to the local origin over 0.3 s, then fan back out one by one to the
            // positions saved in Awake.
            Vector3 topCenter = new Vector3(0, 0, 0);
            //中心点滚动
            for (int i = 0; i < len; ++i)
            {
                iTween.MoveTo(m_imgLotteryBGs[i].gameObject, iTween.Hash("islocal", true, "position", topCenter, "time", moveTime, "easetype", iTween.EaseType.easeInOutSineBack));
            }
            yield return new WaitForSeconds(moveTime);

            //发散滚动
            moveTime = 0.2f;
            for (int i = 0; i < len; ++i)
            {
                iTween.MoveTo(m_imgLotteryBGs[i].gameObject, iTween.Hash("islocal", true, "position", m_lotteryItemOriPoss[i], "time", moveTime, "easetype", iTween.EaseType.easeInOutSineBack));
                MonoSingleton<AudioMng>.Instance.playUISE("fapai");
                yield return new WaitForSeconds(moveTime);
            }
            // Only from here can a click send the first request, and the countdown starts here.
            m_chooseFirst = true;

            StartCoroutine(winCountDown());
        }

        private IEnumerator runAnimation2(Item chooseItem)
        {
            // The chosen slot is refilled with the item from the server before turning, so the
            // card reveals the drawn item instead of the shuffled preview.
            m_imgLotteryItems[m_chooseIndex].setData(chooseItem, null, null, null, null);
            m_imgLotteryNames[m_chooseIndex].text = chooseItem.name;
            m_imgLotteryItems[m_chooseIndex].setEffectQuality(chooseItem.quality);
            MonoSingleton<AudioMng>.Instance.playUISE("xuanpai");
            // Turns only the chosen card from 0° to 180°, about 4 degrees per frame at 60 fps
            // (0.0167 × 200 ≈ 3.3, rounded up); the card sprite is switched off past 90° to expose
            // the item.
            for (int angle = 0; angle < 180; angle += Mathf.CeilToInt(Time.deltaTime * 200))
            {
                m_imgLotteryBGs[m_chooseIndex].cachedTransform.localRotation = Quaternion.Euler(0, Math.Min(180, angle), 0);
                if (angle >= 90)
                {
                    m_imgLotteryBGs[m_chooseIndex].enabled = false;
                }
                yield return new WaitForEndOfFrame();
            }

            // On the first reply, the current VIP row decides whether a free VIP pick opens
            // (m_chooseVip lets OnChooseLottery send again) or is marked done at once.
            if (!m_chooseFirstFinish)//第一次抽取
            {
                VipInfoTab baseVip = MonoSingleton<LocalMng>.Instance.getCurBaseVip();
                if (baseVip.vipMapLottery)
                {
                    m_chooseVip = true;
                    m_chooseVipFinish = false;
                }
                else
                {
                    m_chooseVip = false;
                    m_chooseVipFinish = true;
                }
                m_chooseFirstFinish = true;
                m_chooseFirstIndex = m_chooseIndex;
            }
            else if (!m_chooseVipFinish)//特权抽取
            {
                // This is the reply to the VIP pick; its card is recorded so later picks avoid it.
                m_chooseVipIndex = m_chooseIndex;
                m_chooseVipFinish = true;
            }

            // Once both picks are done, the first time this is reached the Again and OK buttons
            // show and Again is armed; after the Again reply (m_chooseOver set), Again is only
            // disabled.
            if (m_chooseFirstFinish && m_chooseVipFinish)
            {
                if (!m_chooseOver)//有再抽一次机会
                {
                    m_btnAgain.gameObject.SetActive(true);
                    m_btnAgain.isEnabled = true;
                    m_btnOK.gameObject.SetActive(true);
                    m_chooseSecond = true;
                }
                else
                {
                    m_btnAgain.isEnabled = false;
                }
            }
            yield return 0;
        }

        private IEnumerator winCountDown()
        {
            // Ticks once per second from 10, stopping early once both picks are done or Again was
            // used.
            int countTime = 10;//10s倒计时
            m_txtCountDown.text = string.Format("00:{0:00}", countTime);
            while (countTime > 0 && (!m_chooseOver && (!m_chooseFirstFinish || !m_chooseVipFinish)))
            {
                yield return new WaitForSeconds(1.0f);
                countTime--;
                m_txtCountDown.text = string.Format("00:{0:00}", countTime);
            }

            //时间到，并且未抽
            int len = m_imgLotteryBGs.Length;
            int chooseIndex = -1;
            // If picks are still open when time runs out, this takes the first card not used by an
            // earlier pick and calls OnChooseLottery each frame until the replies arrive. Calls
            // made while a request is pending do nothing, because the stage flag was already
            // cleared.
            while (!m_chooseFirstFinish || !m_chooseVipFinish)
            {
                for (int i = 0; i < len; ++i)
                {
                    if (i != m_chooseFirstIndex && i != m_chooseVipIndex)
                    {
                        chooseIndex = i;
                        break;
                    }
                }
                OnChooseLottery(chooseIndex);
                yield return 0;
            }
        }

        private void onSendLocalMsg(GameNet.Protocol.CMessage msg)
        {
            // Replies are ignored while the panel is hidden; only MapLottery is handled, and its
            // body is read as the drawn Item.
            if (!isShow())
                return;
            switch (msg.m_protoBody.cmd)
            {
                case CmdEnum.MapLottery:
                    {
                        Item item = (Item)msg.GetProtoObj(typeof(Item));
                        StartCoroutine(runAnimation2(item));
                    }
                    break;
            }
        }

        public void OnChooseLottery(int index)
        {
            // Each stage flag is cleared before sending, so each stage sends only one request.
            // Both blocks cannot run in one call, since m_chooseVip is set only by a reply.
            if (m_chooseFirst)
            {
                m_chooseFirst = false;
                m_chooseIndex = index;
                //抽取
                MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.MapLottery);
            }

            if (m_chooseVip)
            {
                m_chooseVip = false;
                m_chooseIndex = index;
                //抽取
                MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.MapLottery);
            }
        }

        public void OnClickAgain()
        {
            // Allowed once, after both picks; m_chooseOver also stops the countdown and makes the
            // next reply disable Again.
            if (!m_chooseSecond)
                return;
            m_chooseSecond = false;
            m_chooseOver = true;
            int len = m_imgLotteryBGs.Length;
            // Draws random card indexes until one is neither earlier pick.
            while (len > 1)
            {
                int index = UnityEngine.Random.Range(0, len);
                if (index != m_chooseFirstIndex && index != m_chooseVipIndex)
                {
                    m_chooseIndex = index;
                    break;
                }
            }
            //抽取
            MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.MapLottery);
        }

        /// <summary>
        /// Loads the town scene straight away, whatever stage the lottery is in.
        /// </summary>
        public void OnClickOK()
        {
            //直接进入小镇
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID);
        }
    }
}
