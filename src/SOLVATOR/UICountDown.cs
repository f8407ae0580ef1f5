/*
 * Plays a pre-fight countdown. reset clamps param1 to 1..9, and runCountDownAni then steps the
 * index down once per second to 0. Each step swaps the sprite, scales it in with a tween and plays
 * a sound. Index 0 is the "start" frame, after which the screen hides itself.
 */
using UnityEngine;
using System.Collections;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UICountDown")]
    public class UICountDown : IBaseUI<UICountDown>
    {
        public UISprite m_imgCountDown;

        /// <summary>
        /// All three arrays are indexed by the remaining count: index 0 is the final "start" step
        /// and indexes 1..9 are the digit steps.
        /// </summary>
        protected string[] CountDownImgs = new string[] { "start", "101", "102", "103", "104", "105", "106", "107", "108", "109" };
        protected string[] CountDownSEs = new string[] { "se_kuang", "se_da", "se_da", "se_da", "se_da", "se_da", "se_da", "se_da", "se_da", "se_da" };
        protected float[] CountDownScales = new float[] { 1f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f };

        protected override void Awake()
        {
            base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // param1 must be a boxed int. The clamp turns 12 into 9 and 0 into 1, so there is
            // always at least one digit before "start".
            StartCoroutine(runCountDownAni(Mathf.Clamp((int)param1, 1, 9)));
        }

        IEnumerator runCountDownAni(int second = 9)
        {
            // Counts down to 0 inclusive, so N seconds show N+1 frames. An input of 3 shows 3, 2,
            // 1, then start, and hides after about 4 s.
            for (; second >= 0; second--)
            {
                m_imgCountDown.spriteName = CountDownImgs[second];
                m_imgCountDown.MakePixelPerfect();
                Vector3 scale = new Vector3(CountDownScales[second], CountDownScales[second], 1f);
                // Each frame starts at three times its target scale and tweens down over 0.3 s.
                // The "start" frame goes from 3 to 1, and digits go from 6 to 2.
                m_imgCountDown.cachedTransform.localScale = new Vector3(CountDownScales[second] * 3, CountDownScales[second] * 3, 1f);
                iTween.ScaleTo(m_imgCountDown.gameObject, iTween.Hash("islocal", true,
                                                                      "scale", scale,
                                                                      "time", 0.3f,
                                                                      "easetype", iTween.EaseType.easeOutBack));
                MonoSingleton<AudioMng>.Instance.playUISE(CountDownSEs[second]);
                yield return new WaitForSeconds(1f);
            }

            hide();
        }
    }
}
