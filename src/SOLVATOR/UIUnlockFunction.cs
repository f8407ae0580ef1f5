/*
 * Plays an unlock animation. The target icon's sprite is copied onto a central image and shown
 * with an effect and a sound. After a pause the image flies to where the target sits on screen,
 * then the panel hides and runs the caller's callback. reset supplies the target sprite and the
 * callback and starts runAni. runAni reads both fields again after its waits, so they must stay
 * set until it finishes.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIUnlockFunction")]
    public class UIUnlockFunction : IBaseUI<UIUnlockFunction>
    {
        public UISprite m_imgFunction;

        protected UISprite m_imgTarget;
        protected Action m_callbackFun;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        /// <summary>
        /// param1 must be a UISprite (the element being unlocked) and param2 an Action or null. A
        /// null target hides the panel at once, with no animation and no callback.
        /// </summary>
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            m_imgTarget = (UISprite)param1;
            m_callbackFun = (Action)param2;
            if (m_imgTarget == null)
            {
                hide();
                return;
            }

            m_imgFunction.spriteName = m_imgTarget.spriteName;
            // Starts the copied icon at the panel's centre, so each run flies from the same place.
            m_imgFunction.cachedTransform.localPosition = Vector3.zero;
            StartCoroutine(runAni());
            MonoSingleton<EffectMng>.Instance.playUIEffect(
                "eft_ui_unlock",
                new Vector3(0, 0, 0)
            );
            MonoSingleton<AudioMng>.Instance.playUISE("se_ui_unlock");
        }

        private IEnumerator runAni()
        {
            yield return new WaitForSeconds(1.8f);
            Vector2 screenPos = ConfigUtility.GetScreenPosition(
                                    m_imgTarget.cachedTransform.position,
                                    UICamera.mainCamera,
                                    true
                                );
            Vector3 nguiPos = Vector3.zero;
            // Moves the origin from the screen corner to the UI centre. For example, screen point
            // (100, 50) on a 1280×720 UI becomes (-540, -310), which is the local position the
            // tween needs.
            nguiPos.x = screenPos.x - ConfigUtility.uiWidth * 0.5f;
            nguiPos.y = screenPos.y - ConfigUtility.uiHeight * 0.5f;
            iTween.MoveTo(
                m_imgFunction.gameObject,
                iTween.Hash(
                    "islocal", true,
                    "position", nguiPos,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.spring
                )
            );
            // This second wait outlasts the 1 s spring tween, so the icon has landed before the
            // panel hides and the callback runs.
            yield return new WaitForSeconds(1.8f);
            hide();
            if (m_callbackFun != null)
            {
                m_callbackFun();
            }
        }
    }
}
