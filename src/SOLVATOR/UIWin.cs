/*
 * Shows the stage-clear result. reset stores the reward, hides every result element, fills the
 * time targets for two and three stars, stops background music and starts runWinAnimation. That
 * coroutine bounces the win banner in and pops in one star for each star earned. It then reveals
 * the remaining elements, lays out the reward items and counts experience and money up to their
 * totals. The confirm button hands the reward to LocalMng for processing.
 */
using System.Collections;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIWin")]
    public class UIWin : IBaseUI<UIWin>
    {
        public UISprite m_imgWin;

        public UISprite[] m_imgStars;

        public Transform m_lightTrans;

        public UILabel m_costTime;

        public UILabel m_exp;

        public UILabel m_money;

        public GameObject m_groupItems;

        public ItemSlot[] m_itemSlots;
        public UILabel m_labelNoItem;

        public GameObject m_groupStar2;

        public UILabel m_star2Need;

        public GameObject m_groupStar3;

        public UILabel m_star3Need;

        public UIButton m_btnOK;

        protected MapDoneReward m_mapDoneReward;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // param1 should be a MapDoneReward. A null is logged and replaced by an empty reward,
            // so the animation and the OK button still work.
            m_mapDoneReward = (MapDoneReward)param1;
            if (m_mapDoneReward == null)
            {
                Debug.LogWarning("map reward is null.");
                m_mapDoneReward = new MapDoneReward();
            }
            for (int i = 0, len = m_imgStars.Length; i < len; ++i)
            {
                m_imgStars[i].gameObject.SetActive(false);
            }
            m_lightTrans.gameObject.SetActive(false);
            m_costTime.gameObject.SetActive(false);
            m_exp.gameObject.SetActive(false);
            m_money.gameObject.SetActive(false);
            m_groupItems.gameObject.SetActive(false);
            m_groupStar2.gameObject.SetActive(false);
            m_groupStar3.gameObject.SetActive(false);

            // The part before the colon is the value divided by 60; the part after is the
            // remainder, padded to two digits.
            m_star2Need.text = string.Format("{0}:{1:00}",
                MonoSingleton<LocalMng>.Instance.m_lastScore2Need / 60,
                MonoSingleton<LocalMng>.Instance.m_lastScore2Need % 60);
            m_star3Need.text = string.Format("{0}:{1:00}",
                MonoSingleton<LocalMng>.Instance.m_lastScore3Need / 60,
                MonoSingleton<LocalMng>.Instance.m_lastScore3Need % 60);

            m_btnOK.gameObject.SetActive(false);

            MonoSingleton<AudioMng>.Instance.playBG(null);
            MonoSingleton<AudioMng>.Instance.playUISE("win");
            StartCoroutine(runWinAnimation());
        }

        private IEnumerator runWinAnimation()
        {
            float winTime = 0.3f;
            Vector3 winOriScale = m_imgWin.cachedTransform.localScale;
            // The banner starts at three times its size and bounces down to its scene scale, which
            // is captured just above, over winTime.
            m_imgWin.cachedTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
            iTween.ScaleTo(
                m_imgWin.gameObject,
                iTween.Hash(
                    "islocal", true,
                    "scale", winOriScale,
                    "time", winTime,
                    "easetype", iTween.EaseType.easeInBounce
                )
            );
            yield return new WaitForSeconds(winTime);

            float starTime = 0.3f;
            int starCount = MonoSingleton<LocalMng>.Instance.m_lastWinStarCount;
            // Stars appear one by one, each with a sound and a 0.3 s pause. The loop stops at the
            // first index not earned.
            for (int i = 0, len = m_imgStars.Length; i < len; ++i)
            {
                if (i < starCount)
                {
                    UISprite star = m_imgStars[i];
                    star.gameObject.SetActive(true);
                    Vector3 starOriScale = star.cachedTransform.localScale;
                    star.cachedTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
                    iTween.ScaleTo(
                        star.gameObject,
                        iTween.Hash(
                            "islocal", true,
                            "scale", starOriScale,
                            "time", starTime,
                            "easetype", iTween.EaseType.easeInBounce
                        )
                    );
                    MonoSingleton<AudioMng>.Instance.playUISE("star_1");
                    yield return new WaitForSeconds(starTime);
                }
                else
                {
                    break;
                }
            }

            m_lightTrans.gameObject.SetActive(true);
            m_costTime.gameObject.SetActive(true);
            m_exp.gameObject.SetActive(true);
            m_money.gameObject.SetActive(true);
            m_groupItems.gameObject.SetActive(true);
            m_groupStar2.gameObject.SetActive(true);
            m_groupStar3.gameObject.SetActive(true);
            m_btnOK.gameObject.SetActive(true);

            // A cost of 125 shows as 02:05.
            m_costTime.text = string.Format("{0:00}:{1:00}",
                MonoSingleton<LocalMng>.Instance.m_lastWinCostTime / 60,
                MonoSingleton<LocalMng>.Instance.m_lastWinCostTime % 60);

            // Items beyond the number of slots are not shown.
            int itemCount = m_mapDoneReward.rewardItems == null ? 0 : m_mapDoneReward.rewardItems.Count;
            itemCount = Mathf.Min(m_itemSlots.Length, itemCount);
            // Centres the shown slots 100 units apart. Three items start at -100 (-100, 0, 100);
            // four items start at -150 (-150, -50, 50, 150).
            int startX = 0;
            if (itemCount % 2 != 0)
            {
                startX -= (itemCount / 2) * 100;
            }
            else
            {
                startX -= (itemCount / 2) * 100 - 50;
            }
            for (int i = 0, len = m_itemSlots.Length; i < len; ++i)
            {
                if (i < itemCount)
                {
                    m_itemSlots[i].setData(m_mapDoneReward.rewardItems[i]);
                    m_itemSlots[i].cacheTrans.localPosition =
                        new Vector3(startX + i * 100, 0, 0);
                }
                else
                {
                    m_itemSlots[i].setData(null);
                }
            }
            m_labelNoItem.gameObject.SetActive(itemCount == 0);

            float numTime = 0.05f;
            uint remain = 0;
            uint val = 0;
            uint scrollExp = 0;
            uint scrollMoney = 0;
            // Each tick adds to each counter the place value of the lowest nonzero digit of what
            // is still missing, so the number rolls up digit by digit and lands exactly on the
            // total. For an exp of 1234 the steps are +1 four times, +10 three times, +100 twice
            // and +1000 once, ten ticks in all. When nothing is missing, val stays 0.
            while (true)
            {
                remain = m_mapDoneReward.exp - scrollExp;
                val = 0;
                while (remain > 0)
                {
                    val = (val == 0) ? 1 : val * 10;
                    if (remain % 10 != 0)
                    {
                        break;
                    }
                    remain /= 10;
                }
                scrollExp += val;

                remain = m_mapDoneReward.money - scrollMoney;
                val = 0;
                while (remain > 0)
                {
                    val = (val == 0) ? 1 : val * 10;
                    if (remain % 10 != 0)
                    {
                        break;
                    }
                    remain /= 10;
                }
                scrollMoney += val;

                m_exp.text = scrollExp.ToString();
                m_money.text = scrollMoney.ToString();

                // Both counters advance in the same ticks, so the loop lasts as long as the one
                // with the larger digit sum. The coin sound plays on every tick except the last.
                if (scrollExp == m_mapDoneReward.exp && scrollMoney == m_mapDoneReward.money)
                {
                    break;
                }
                MonoSingleton<AudioMng>.Instance.playUISE("coin");
                yield return new WaitForSeconds(numTime);
            }
            yield return 0;
        }

        public void OnClickOK()
        {
            // The reward is processed only when the player confirms, not when the panel opens.
            hide();
            MonoSingleton<LocalMng>.Instance.processMapDoneReward(m_mapDoneReward);
        }
    }
}
