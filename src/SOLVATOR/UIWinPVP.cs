/*
 * Shows the PVP victory screen and plays its reveal. reset takes the MapDoneReward from param1,
 * hides everything but the win image, plays the win sound and starts runWinAnimation. The
 * coroutine scales in the win image, then the score, then reveals exp, money, items and the OK
 * button while counting exp and money up. OnClickOK hands the same reward object to
 * LocalMng.processMapDoneReward.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIWinPVP")]
    public class UIWinPVP : IBaseUI<UIWinPVP>
    {
        //member define
        public UISprite m_imgWin;
        public Transform m_lightTrans;
        public UILabel m_pvpScore;
        public UILabel m_exp;
        public UILabel m_money;
        public GameObject m_groupItems;
        public UIButton m_btnOK;

        //data
        protected MapDoneReward m_mapDoneReward;


        //function
        protected override void Awake()
        {
            base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1,object param2,object param3)
        {
            base.reset(param1, param2, param3);

            //set map done reward data
            m_mapDoneReward = (MapDoneReward)param1;
            // param1 must be a MapDoneReward or null, since any other type fails the cast. A null
            // value is replaced with a fresh MapDoneReward after a warning, so the animation and
            // OnClickOK still have an object to read.
            if (m_mapDoneReward == null)
            {
                Debug.LogWarning("map reward is null.");
                m_mapDoneReward = new MapDoneReward();
            }

            //ui set
            m_lightTrans.gameObject.SetActive(false);
            // Everything except the win image starts hidden; runWinAnimation reveals the parts
            // step by step.
            m_pvpScore.gameObject.SetActive(false);
            m_exp.gameObject.SetActive(false);
            m_money.gameObject.SetActive(false);
            m_groupItems.gameObject.SetActive(false);
            m_btnOK.gameObject.SetActive(false);

            //play music
            AudioMng.Instance.playBG(null);
            AudioMng.Instance.playUISE("win");

            //run win animation coroutines
            StartCoroutine(runWinAnimation());
        }

        System.Collections.IEnumerator runWinAnimation()
        {
            //display win
            {
                float winTime = 0.3f;
                // The current scale is saved as the tween target before the image is blown up to
                // 3x, so it shrinks back to its own size over winTime.
                Vector3 winOriScale = m_imgWin.cachedTransform.localScale;
                m_imgWin.cachedTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
                iTween.ScaleTo(m_imgWin.gameObject, iTween.Hash("islocal", true, "scale", winOriScale, "time", winTime
                    , "easetype", iTween.EaseType.easeInBounce));
                // Waiting for the tween's duration keeps the reveal steps in sequence.
                yield return new WaitForSeconds(winTime);
            }

            //pvp score
            {
                m_pvpScore.gameObject.SetActive(true);
                m_pvpScore.text = string.Format("{0}", m_mapDoneReward.pvpScore);

                // Same shrink-in as the win image, played with its own sound effect.
                float scoreTime = 0.3f;
                Vector3 scoreOriScale = m_pvpScore.cachedTransform.localScale;
                m_pvpScore.cachedTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
                iTween.ScaleTo(m_pvpScore.gameObject, iTween.Hash("islocal", true, "scale", scoreOriScale, "time", scoreTime
                    , "easetype", iTween.EaseType.easeInBounce));
                AudioMng.Instance.playUISE("star_1");
                yield return new WaitForSeconds(scoreTime);
            }

            //contribute and money of reward
            {
                m_lightTrans.gameObject.SetActive(true);
                m_exp.gameObject.SetActive(true);
                m_money.gameObject.SetActive(true);
                m_groupItems.gameObject.SetActive(true);
                m_btnOK.gameObject.SetActive(true);

                float numTime = 0.05f;
                uint remain = 0;
                uint val = 0;
                uint scrollExp = 0;
                uint scrollMoney = 0;
                // Counts exp and money up together, one tick every numTime seconds. Each tick adds
                // the place value of the lowest non-zero digit of what is still missing, so an
                // amount takes as many ticks as its digit sum: 1230 goes 10, 20, 30, 130, 230,
                // 1230 in six ticks. A counter that has reached its total adds nothing while the
                // other continues.
                while (true)
                {
                    //contribute
                    remain = m_mapDoneReward.exp - scrollExp;
                    val = 0;
                    while (remain > 0)
                    {
                        // val grows 1, 10, 100 and so on while trailing zeros are stripped from
                        // remain, and stays 0 when remain is 0.
                        val = (val == 0) ? 1 : (val * 10);
                        if (remain % 10 == 0)
                        {
                            remain /= 10;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // val always divides the missing amount and is never larger than it, so the
                    // running total cannot pass the target.
                    scrollExp += val;

                    //money
                    remain = m_mapDoneReward.money - scrollMoney;
                    val = 0;
                    while (remain > 0)
                    {
                        val = (val == 0) ? 1 : (val * 10);
                        if (remain % 10 == 0)
                        {
                            remain /= 10;
                        }
                        else
                        {
                            break;
                        }
                    }
                    scrollMoney += val;

                    //display
                    m_exp.text = scrollExp.ToString();
                    m_money.text = scrollMoney.ToString();

                    //check end
                    if (scrollExp == m_mapDoneReward.exp && scrollMoney == m_mapDoneReward.money)
                    {
                        // When both totals are zero, the first tick shows 0 and ends here without
                        // a sound or a wait.
                        break;
                    }

                    //wait
                    AudioMng.Instance.playUISE("coin");
                    // Every tick except the final one plays the coin sound before this wait.
                    yield return new WaitForSeconds(numTime);
                }
            }

            yield return 0;
        }

        #region button
        public void OnClickOK()
        {
            // Passes on the reward object that was shown, which may be the fresh one made for a
            // null param1.
            LocalMng.Instance.processMapDoneReward(m_mapDoneReward);
        }
        #endregion
    }
}
