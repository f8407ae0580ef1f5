/*
 * Shows the map's task target once and shrinks it away after a short pause. On every reset it
 * lists the score conditions passed in as an array, one per line, and onHideScoreCond toggles that
 * list on and off.
 */
using System.Collections;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIMapTarget")]
    public class UIMapTarget : IBaseUI<UIMapTarget>
    {
        public GameObject m_objTaskTarget;
        public UILabel m_txtTarget;
        public UILabel m_txtScoreCond;
        public GameObject m_objHideScoreCond;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Set on the first reset and not cleared here, so later resets only refresh the
        /// conditions.
        /// </summary>
        bool hadShowTarget = false;
        private bool isShowScoreCond = true;

        public override void reset(object param1, object param2, object param3)
        {
            //base方法不能删
            base.reset(param1, param2, param3);
            if (!hadShowTarget)
            {
                hadShowTarget = true;
                m_txtTarget.text = (string)param1;

                StopCoroutine("delayHideTaskTarget");
                StartCoroutine("delayHideTaskTarget");
            }

            string condStr = string.Empty;
            if (param2 != null)
            {
                string[] params1 = (string[])param2;
                // Joins every entry but the last with newlines, then adds the last one: {"a","b"}
                // gives "a\nb". A null or empty array leaves the text empty.
                for (int i = 0, iMax = params1.Length - 1; i < iMax; ++i)
                {
                    condStr += params1[i] + "\n";
                }
                if (params1.Length > 0)
                {
                    condStr += params1[params1.Length - 1];
                }
            }
            m_txtScoreCond.text = condStr;
        }

        private IEnumerator delayHideTaskTarget()
        {
            Transform tf = m_objTaskTarget.transform;
            tf.localScale = Vector3.one;
            yield return new WaitForSeconds(1.5f);
            // After the 1.5 s pause the target shrinks over 0.3 s, and after 0.5 s its scale is
            // forced to zero so it ends fully hidden.
            iTween.ScaleTo(m_objTaskTarget, iTween.Hash("islocal", true, "scale", new Vector3(0f, 0, 0), "time", 0.3f));
            yield return new WaitForSeconds(0.5f);
            tf.localScale = Vector3.zero;
            yield return 0;
        }

        public void onHideScoreCond()
        {
            // Each click flips the visibility, which starts as shown.
            isShowScoreCond = !isShowScoreCond;
            m_objHideScoreCond.gameObject.SetActive(isShowScoreCond);
        }
    }
}
