/*
 * Plays the victory screen after a stage is cleared. reset takes the MapDoneReward in param1,
 * hides every result element, fills the three star-requirement texts from LocalMng and starts
 * runWinAnimation. That coroutine pops in the banner and earned stars, reveals time, drops and the
 * OK button, counts exp and money up, and then pops the success flags. Star count, time and score
 * come from LocalMng's last-fight fields, not from the reward. OnClickOK hands the stored reward
 * back to LocalMng.
 */
using UnityEngine;
using System.Collections;
using GameNet.Protocol;

namespace SOLVATOR {
	[AddComponentMenu("GUISingletons/UISFightWin")]
	public class UISFightWin : IBaseUI<UISFightWin> {
		public UISprite m_imgWin = null;
		public UISprite[] m_imgStars = null;
		public Transform m_lightTrans = null;
		public UILabel m_costTime = null;
		public UILabel m_exp = null;
		public UILabel m_money = null;
		public GameObject m_groupItems = null;
		public ItemSlot[] m_itemSlots = null;
		public UILabel m_labelNoItem = null;//"没有掉落奖励"
		public GameObject m_groupStar1 = null;
		public UILabel m_star1Need = null;
		public UISprite m_star1SucFlag = null;
		public GameObject m_groupStar2 = null;
		public UILabel m_star2Need = null;
		public UISprite m_star2SucFlag = null;
		public GameObject m_groupStar3 = null;
		public UILabel m_star3Need = null;
		public UISprite m_star3SucFlag = null;
		public UIButton m_btnOK = null;

        /// <summary>
        /// This is the reward being displayed. reset sets it, and both the coroutine and OnClickOK
        /// read it.
        /// </summary>
        protected MapDoneReward m_mapDoneReward = null;

		protected override void Awake() {
			base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI(this);
		}

        public override void reset(object param1, object param2, object param3) {
            base.reset(param1, param2, param3);

            m_mapDoneReward = (MapDoneReward)param1;
            // A missing reward is replaced by a default one, so the coroutine and OnClickOK never
            // dereference null.
            if (m_mapDoneReward == null) {
                Debug.LogWarning("map reward is null.");
                m_mapDoneReward = new MapDoneReward();
            }

            // hide
            for (int i = 0, len = m_imgStars.Length; i < len; i++) {
                m_imgStars[i].gameObject.SetActive(false);
            }
            m_lightTrans.gameObject.SetActive(false);
            m_costTime.gameObject.SetActive(false);
            m_exp.gameObject.SetActive(false);
            m_money.gameObject.SetActive(false);
            m_groupItems.gameObject.SetActive(false);
            m_groupStar1.gameObject.SetActive(false);
            m_groupStar2.gameObject.SetActive(false);
            m_groupStar3.gameObject.SetActive(false);
            m_star1SucFlag.gameObject.SetActive(false);
            m_star2SucFlag.gameObject.SetActive(false);
            m_star3SucFlag.gameObject.SetActive(false);

            // show
            m_star1Need.text = MonoSingleton<LocalMng>.Instance.m_lastScore1Desc;
            m_star2Need.text = MonoSingleton<LocalMng>.Instance.m_lastScore2Desc;
            m_star3Need.text = MonoSingleton<LocalMng>.Instance.m_lastScore3Desc;
            // OK stays hidden until the banner and stars have played, so the reward cannot be
            // confirmed during the intro.
            m_btnOK.gameObject.SetActive(false);

            // run animation
            MonoSingleton<AudioMng>.Instance.playBG(null);
            MonoSingleton<AudioMng>.Instance.playUISE("win");
            StartCoroutine(runWinAnimation());
        }

        IEnumerator runWinAnimation() {
            // for win 
            float winTime = 0.3f;
            Vector3 winOriScale = m_imgWin.cachedTransform.localScale;
            // Each pop-in sets the scale to 3x and tweens back to the scale captured just before
            // it, so the sprite ends at its authored size.
            m_imgWin.cachedTransform.localScale = new Vector3(3f, 3f, 1f);
            iTween.ScaleTo(m_imgWin.gameObject, iTween.Hash(
                "islocal", true, 
                "scale", winOriScale, 
                "time", winTime, 
                "easetype", iTween.EaseType.easeInBounce
            ));
            // Waiting exactly the tween's duration keeps the steps strictly in sequence.
            yield return new WaitForSeconds(winTime);

            // for star
            float starTime = 0.3f;
            int starCount = MonoSingleton<LocalMng>.Instance.m_lastWinStarCount;
            for (int i = 0, len = m_imgStars.Length; i < len; i++) {
                // Only the first starCount stars are shown. For example, 2 earned with 3 sprites
                // shows stars 0 and 1, and the third stays hidden from reset.
                if (i >= starCount) {
                    break;
                }
                UISprite star = m_imgStars[i];
                star.gameObject.SetActive(true);

                Vector3 starOriScale = star.cachedTransform.localScale;
                star.cachedTransform.localScale = new Vector3(3f, 3f, 1f);
                iTween.ScaleTo(star.gameObject, iTween.Hash(
                    "islocal", true, 
                    "scale", starOriScale, 
                    "time", starTime, 
                    "easetype", iTween.EaseType.easeInBounce
                ));
                MonoSingleton<AudioMng>.Instance.playUISE("star_1");
                yield return new WaitForSeconds(starTime);
            }

            // show more
            m_lightTrans.gameObject.SetActive(true);
            m_costTime.gameObject.SetActive(true);
            m_exp.gameObject.SetActive(true);
            m_money.gameObject.SetActive(true);
            m_groupItems.gameObject.SetActive(true);
            m_groupStar1.gameObject.SetActive(true);
            m_groupStar2.gameObject.SetActive(true);
            m_groupStar3.gameObject.SetActive(true);
            m_btnOK.gameObject.SetActive(true);
            // The cost time is split into minutes and seconds, each padded to two digits; for
            // example, 125 gives 02:05.
            m_costTime.text = string.Format(
                "{0:00}:{1:00}",
                MonoSingleton<LocalMng>.Instance.m_lastWinCostTime / 60,
                MonoSingleton<LocalMng>.Instance.m_lastWinCostTime % 60
            );

            int itemCount = m_mapDoneReward.rewardItems == null ? 0 : m_mapDoneReward.rewardItems.Count;
            // No more rewards are shown than there are slots.
            itemCount = Mathf.Min(m_itemSlots.Length, itemCount);
            // The shown slots are placed 100 units apart and centred on x = 0. Three items start
            // at -100, giving -100, 0 and 100. Four items start at -(200 - 50) = -150, giving
            // -150, -50, 50 and 150.
            int startX = 0;
            if (itemCount % 2 != 0) {
                startX -= (itemCount / 2) * 100;
            }
            else {
                startX -= (itemCount / 2) * 100 - 50;
            }
            for (int i = 0, len = m_itemSlots.Length; i < len; i++) {
                if (i < itemCount) {
                    m_itemSlots[i].setData(m_mapDoneReward.rewardItems[i]);
                    m_itemSlots[i].cacheTrans.localPosition = new Vector3(startX + i * 100f, 0, 0);
                }
                else {
                    // Slots beyond itemCount are cleared with null data.
                    m_itemSlots[i].setData(null);
                }
            }
            m_labelNoItem.gameObject.SetActive(itemCount == 0);

            // split exp,money
            float numTime = 0.05f;
            uint remain = 0;
            uint val = 0;
            uint scrollExp = 0;
            uint scrollMoney = 0;
            // Both numbers count up together, one step per tick, until both equal their targets. A
            // value already reached adds 0, so the slower of the two sets the loop length.
            while (true) {
                // for exp
                remain = m_mapDoneReward.exp - scrollExp;
                val = 0;
                while (remain > 0) {
                    val = val == 0 ? 1 : val * 10;
                    if (remain % 10 != 0) {
                        break;
                    }
                    remain /= 10;
                }
                scrollExp += val;
                // for money
                remain = m_mapDoneReward.money - scrollMoney;
                val = 0;
                while (remain > 0) {
                    val = val == 0 ? 1 : val * 10;
                    if (remain % 10 != 0) {
                        break;
                    }
                    remain /= 10;
                }
                scrollMoney += val;
                // apply
                m_exp.text = scrollExp+"";
                m_money.text = scrollMoney+"";

                // The break comes before the sound and wait, so the final tick is silent. With
                // both totals 0, the loop ends on its first pass showing 0 and 0.
                if (scrollExp == m_mapDoneReward.exp && scrollMoney == m_mapDoneReward.money) {
                    break;
                }
                MonoSingleton<AudioMng>.Instance.playUISE("coin");
                yield return new WaitForSeconds(numTime);
            }

            // The first success flag always plays. Its original scale is also the target scale for
            // flags 2 and 3.
            Vector3 sucFlagOriScale = m_star1SucFlag.cachedTransform.localScale;
            m_star1SucFlag.cachedTransform.localScale = new Vector3(3f, 3f, 1f);
            m_star1SucFlag.gameObject.SetActive(true);
            iTween.ScaleTo(m_star1SucFlag.gameObject, iTween.Hash(
                "islocal", true, 
                "scale", sucFlagOriScale, 
                "time", starTime, 
                "easetype", iTween.EaseType.easeInBounce
            ));
            yield return new WaitForSeconds(starTime);
            // Flags 2 and 3 follow the tens and ones digits of m_lastSFightScore. A score of 110
            // shows flag 2 only, 101 shows flag 3 only, and 111 shows both.
            if ((MonoSingleton<LocalMng>.Instance.m_lastSFightScore % 100) / 10 > 0) {
                m_star2SucFlag.gameObject.SetActive(true);
                m_star2SucFlag.cachedTransform.localScale = new Vector3(3f, 3f, 1f);
                iTween.ScaleTo(m_star2SucFlag.gameObject, iTween.Hash(
                    "islocal", true, 
                    "scale", sucFlagOriScale, 
                    "time", starTime, 
                    "easetype", iTween.EaseType.easeInBounce
                ));
                yield return new WaitForSeconds(starTime);
            }
            if ((MonoSingleton<LocalMng>.Instance.m_lastSFightScore % 10) > 0) {
                m_star3SucFlag.gameObject.SetActive(true);
                m_star3SucFlag.cachedTransform.localScale = new Vector3(3f, 3f, 1f);
                iTween.ScaleTo(m_star3SucFlag.gameObject, iTween.Hash(
                    "islocal", true, 
                    "scale", sucFlagOriScale, 
                    "time", starTime, 
                    "easetype", iTween.EaseType.easeInBounce
                ));
                yield return new WaitForSeconds(starTime);
            }

			yield return 0;
		}

		public void OnClickOK() {
            // Passes the same reward that reset stored, or its default substitute.
            MonoSingleton<LocalMng>.Instance.processMapDoneReward(m_mapDoneReward);
		}
	}
}
