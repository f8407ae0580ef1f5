/*
 * Runs the buff-pick screen shown after a map is finished. reset takes a MapDoneReward, fills each
 * card slot from the first buff of its list, hides the cards and the OK button, and starts
 * runAnimation1 to pop the cards in one at a time. One of the three OnChooseBuff handlers sends a
 * single ChooseBuff request, guarded by m_choosed. The reply comes back through the LocalMng
 * listener onSendLocalMsg, which starts runAnimation2 to enlarge the matching card and then show
 * OK. OK loads the town scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIChooseBuff")]
    public class UIChooseBuff : IBaseUI<UIChooseBuff>
    {
        /// <summary>
        /// Parallel arrays indexed by card slot. reset loops over m_imgBuffBGs.Length and reads the
        /// other arrays and m_chooseBuffBaseListList at the same index, so each of them needs at
        /// least that many entries.
        /// </summary>
        public UISprite[] m_imgBuffBGs;
        public UISprite[] m_imgBuffFronts;
        public UILabel[] m_imgBuffNames;
        public UILabel[] m_imgBuffAttrs;
        public UILabel m_labelTip;
        public UIButton m_btnOK;

        protected MapDoneReward m_mapDoneReward;
        /// <summary>
        /// Holds one list per card slot. Only element [0] of each list is read: its name and desc
        /// fill the card, and its id is sent and matched.
        /// </summary>
        protected List<List<BuffInfoTab>> m_chooseBuffBaseListList;

        protected Vector3[] m_lotteryItemOriPoss;
        /// <summary>
        /// Set by the first OnChooseBuff call and cleared only in reset, so at most one ChooseBuff
        /// request goes out per showing of the screen.
        /// </summary>
        protected bool m_choosed;

        protected override void Awake()
        {
            base.Awake();

            int len = m_imgBuffBGs.Length;
            m_lotteryItemOriPoss = new Vector3[len];
            for (int i = 0; i < len; i++)
            {
                m_lotteryItemOriPoss[i] = m_imgBuffBGs[i].cachedTransform.localPosition;
            }

            IBaseUIShareData.regeditSceneReleaseUI(this);

            // The listener stays registered for the life of the component. Messages that arrive
            // while the screen is hidden are dropped in onSendLocalMsg.
            LocalMng.Instance.regeditListener(onSendLocalMsg);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Checks HasInstance so the release runs only while LocalMng still exists, for example
            // during scene teardown.
            if (LocalMng.HasInstance)
            {
                LocalMng.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            m_mapDoneReward = (MapDoneReward)param1;
            m_chooseBuffBaseListList = m_mapDoneReward.chooseBuffBaseListList;
            // The star count fills both {0} slots, so 3 stars gives "3星评价获得3级BUFF".
            m_labelTip.text = string.Format("{0}星评价获得{0}级BUFF", LocalMng.Instance.m_lastWinStarCount);

            for (int i = 0, iMax = m_imgBuffBGs.Length; i < iMax; i++)
            {
                // Reads slot i of the reward's list, so the reward must carry at least as many
                // buff lists as there are cards.
                BuffInfoTab firstBuffBase = m_chooseBuffBaseListList[i][0];
                m_imgBuffBGs[i].spriteName = "empty";
                // Each card starts with the "empty" sprite, turned 180° about Y and inactive.
                // runAnimation1 activates the cards one by one.
                m_imgBuffBGs[i].cachedTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                m_imgBuffNames[i].text = firstBuffBase.name;
                m_imgBuffAttrs[i].text = firstBuffBase.desc;
                m_imgBuffBGs[i].gameObject.SetActive(false);
            }
            m_btnOK.gameObject.SetActive(false);

            m_choosed = false;

            StartCoroutine(runAnimation1());
        }

        IEnumerator runAnimation1()
        {
            int len = m_imgBuffBGs.Length;
            float scaleTime = 0.2f;
            // Each card is activated, set to scale 2 and tweened to scale 1 over 0.2 s, and the
            // loop waits 0.2 s before the next card. Three cards take about 0.6 s in all.
            for (int i = 0; i < len; i++)
            {
                m_imgBuffBGs[i].gameObject.SetActive(true);

                m_imgBuffBGs[i].cachedTransform.localScale = new Vector3(2f, 2f, 1f);
                iTween.ScaleTo(m_imgBuffBGs[i].gameObject,
                               iTween.Hash("islocal", true,
                                           "scale", Vector3.one,
                                           "time", scaleTime,
                                           "easetype", iTween.EaseType.easeOutBack));
                MonoSingleton<AudioMng>.Instance.playUISE("pai_1", -1f);
                yield return new WaitForSeconds(scaleTime);
            }
        }
        IEnumerator runAnimation2(Map chooseBuff)
        {
            // Finds the card whose first buff id equals the buffSet in the server reply, tweens it
            // from scale 2 to 1.2, and stops at the first match. If no card matches, no card is
            // tweened.
            for (int i = 0, iMax = m_imgBuffBGs.Length; i < iMax; i++)
            {
                List<BuffInfoTab> buffBaseList = m_chooseBuffBaseListList[i];
                if (chooseBuff.buffSet == buffBaseList[0].id)
                {
                    float scaleTime = 0.2f;
                    m_imgBuffBGs[i].cachedTransform.localScale = new Vector3(2f, 2f, 1f);
                    iTween.ScaleTo(m_imgBuffBGs[i].gameObject,
                                   iTween.Hash("islocal", true,
                                               "scale", new Vector3(1.2f, 1.2f, 1f),
                                               "time", scaleTime,
                                               "easetype", iTween.EaseType.easeOutBack));
                    MonoSingleton<AudioMng>.Instance.playUISE("xuanpai", -1f);
                    yield return new WaitForSeconds(scaleTime);
                    break;
                }
            }

            // OK is shown whether or not a card matched, so the player can always leave once the
            // reply arrives.
            m_btnOK.gameObject.SetActive(true);
            yield return 0;
        }

        void onSendLocalMsg(CMessage msg)
        {
            // Hidden screens ignore every command, including a stray ChooseBuff reply.
            if (!isShow())
                return;

            CmdEnum cmd = msg.m_protoBody.cmd;
            switch (cmd)
            {
                case CmdEnum.ChooseBuff:
                    // The reply body is decoded as a Map and must carry buffSet for runAnimation2
                    // to match a card.
                    StartCoroutine(runAnimation2((Map)msg.GetProtoObj(typeof(Map))));
                    break;
            }
        }

        /// <summary>
        /// The three handlers differ only in the slot they send: 0, 1 or 2. Only the first click
        /// goes through, because m_choosed blocks the rest.
        /// </summary>
        public void OnChooseBuff1()
        {
            if (m_choosed)
                return;

            m_choosed = true;

            Map chooseBuffReq = new Map();
            chooseBuffReq.buffSet = m_chooseBuffBaseListList[0][0].id;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ChooseBuff, chooseBuffReq);
        }
        public void OnChooseBuff2()
        {
            if (m_choosed)
                return;

            m_choosed = true;

            Map chooseBuffReq = new Map();
            chooseBuffReq.buffSet = m_chooseBuffBaseListList[1][0].id;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ChooseBuff, chooseBuffReq);
        }
        public void OnChooseBuff3()
        {
            if (m_choosed)
                return;

            m_choosed = true;

            Map chooseBuffReq = new Map();
            chooseBuffReq.buffSet = m_chooseBuffBaseListList[2][0].id;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ChooseBuff, chooseBuffReq);
        }

        public void OnClickOK()
        {
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID);
        }
    }
}
