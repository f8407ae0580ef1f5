/*
 * Shows the result of a wave-based stage: finish time, waves reached, a pass or no-pass flag, and
 * the reward items. Everything is filled in reset from the stored reward and LocalMng's last-fight
 * data, and the confirm button returns to the town scene.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIWinEmzc")]
    public class UIWinEmzc : IBaseUI<UIWinEmzc>
    {
        public UISprite m_imgWin;

        public UISprite m_imgFlag;

        public UILabel m_costTime;

        public UILabel m_wave;

        public ItemSlot[] m_itemSlots;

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

            // A null reward is logged and replaced with an empty one, so the item layout below
            // still runs.
            m_mapDoneReward = (MapDoneReward)param1;
            if (m_mapDoneReward == null)
            {
                Debug.LogWarning("map reward is null.");
                m_mapDoneReward = new MapDoneReward();
            }

            MonoSingleton<AudioMng>.Instance.playBG(null);
            m_costTime.text = string.Format("{0:00}:{1:00}",
                MonoSingleton<LocalMng>.Instance.m_lastWinCostTime / 60,
                MonoSingleton<LocalMng>.Instance.m_lastWinCostTime % 60);
            // The wave label shows m_lastWinStarCount, and the same value decides the flag below.
            m_wave.text = MonoSingleton<LocalMng>.Instance.m_lastWinStarCount.ToString();
            int emzcWaves =
                MonoSingleton<LocalMng>.Instance.getEmzcWavesByMapID(
                    MonoSingleton<LocalMng>.Instance.m_lastFightMap.baseID
                );
            // Reaching at least the map's wave count is a pass: the pass flag bounces in from
            // three times its size with the win sound. Otherwise the no-pass flag does the same
            // with the lose sound.
            if (
                MonoSingleton<LocalMng>.Instance.m_lastWinStarCount >=
                emzcWaves
            )
            {
                MonoSingleton<AudioMng>.Instance.playUISE("win");
                m_imgFlag.spriteName = "pass";
                Vector3 passScale = m_imgFlag.cachedTransform.localScale;
                m_imgFlag.cachedTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
                iTween.ScaleTo(
                    m_imgFlag.gameObject,
                    iTween.Hash(
                        "islocal", true,
                        "scale", passScale,
                        "time", 0.3f,
                        "easetype", iTween.EaseType.easeInBounce
                    )
                );
            }
            else
            {
                MonoSingleton<AudioMng>.Instance.playUISE("lose");
                m_imgFlag.spriteName = "no_pass";
                Vector3 noPassScale = m_imgFlag.cachedTransform.localScale;
                m_imgFlag.cachedTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
                iTween.ScaleTo(
                    m_imgFlag.gameObject,
                    iTween.Hash(
                        "islocal", true,
                        "scale", noPassScale,
                        "time", 0.3f,
                        "easetype", iTween.EaseType.easeInBounce
                    )
                );
            }
            // Uses the same centring as the other result panels: shown items sit 100 units apart,
            // so two items land at -50 and 50.
            int itemCount = m_mapDoneReward.rewardItems == null ? 0 : m_mapDoneReward.rewardItems.Count;
            itemCount = Mathf.Min(m_itemSlots.Length, itemCount);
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
        }

        public void OnClickOK()
        {
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID, 0f, false);
        }
    }
}
