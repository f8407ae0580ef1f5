/*
 * Shows a short level-up tip naming the level at which the next feature arrives, then hides itself
 * after three seconds. The level comes from param1 or the local role. The tip text comes from
 * getNextGuildInfo, and a null result hides the panel at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UILevelUp")]
    public class UILevelUp : IBaseUI<UILevelUp>
    {
        public UILabel m_txtTips;

        protected override void Awake()
        {
            base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // 获取人物等级
            int iUnitLevel = 1;
            // With no param1, the role's level is used, or 1 if there is no role info. A non-null
            // param1 must be a boxed int, or the unboxing cast throws InvalidCastException.
            if (param1 == null)
            {
                if (MonoSingleton<LocalMng>.Instance.m_roleInfo != null)
                {
                    iUnitLevel = MonoSingleton<LocalMng>.Instance.m_roleInfo.level;
                }
            }
            else
            {           
                iUnitLevel = (int)param1;
            }

            // Entry 0 is shown as the level and entry 1 as the feature name.
            string[] ArrInfo = MonoSingleton<LocalMng>.Instance.getNextGuildInfo(iUnitLevel);
            if(ArrInfo == null)
            {
                hide();
                return;
            }

            // A leading "#" selects the wording where the feature is guided, and the "#" is
            // stripped before display.
            if (ArrInfo[1].StartsWith("#"))
            {
                m_txtTips.text = string.Format("[f0f040]勇者厉害哦，又升级了！\n继续战斗吧，在[00ff00]{0}[-]级[00ff00]{1}[-]功能将由我指引~[-]"
                                                , ArrInfo[0], ArrInfo[1].Substring(1));
            }
            else
            {
                m_txtTips.text = string.Format("[f0f040]勇者厉害哦，又升级了！\n继续战斗吧，在[00ff00]{0}[-]级有[00ff00]{1}[-]功能开放哦![-]"
                                                , ArrInfo[0], ArrInfo[1]);
            }            
            
            // Stopping by name before starting restarts the three-second hide timer on each
            // level-up.
            StopCoroutine("delayHideTaskTarget");
            StartCoroutine("delayHideTaskTarget");
        }

        private IEnumerator delayHideTaskTarget()
        {
            yield return new WaitForSeconds(3f);
            hide();
            yield return 0;
        }

        public void onHideScoreCond()
        {
            
        }
    }
}
