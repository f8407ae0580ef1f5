/*
 * Presents newly gained companions, spirits or devils one at a time. Callers fill the static
 * option and then show the panel. reset copies the option, and if an animation is already running
 * the copy is queued in m_options instead. runAni lays out the title, stars and 3D model, grows
 * the model into view and then reveals the close button. onClose hides the panel, runs the current
 * entry's callback, moves the next queued entry into the static option and shows the panel again,
 * so queued entries play in arrival order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIUnlockVoc")]
    public class UIUnlockVoc : IBaseUI<UIUnlockVoc>
    {
        public UILabel m_title;
        public UISprite[] m_stars;
        public UIButton m_btnClose;
        public PanelModelView m_modelViewPanel;

        /// <summary>
        /// True from the start of an entry's animation until hide. It decides whether reset queues
        /// the entry or plays it.
        /// </summary>
        protected bool m_isDoing;
        protected List<Option> m_options = new List<Option>();
        /// <summary>
        /// Copy of the entry on screen, kept so onClose can still run its callback after the static
        /// option has been replaced by a queued entry.
        /// </summary>
        private Option m_current;

        #region 公共函数
        /// <summary>
        /// Shared input read by reset and runAni. Callers fill it before showing the panel.
        /// </summary>
        public static Option option = new Option();

        public class Option
        {
            public Vocation vocation;
            public int spriteID;
            public DevilInfo devilInfo;
            public Action callbackFun;

            /// <summary>
            /// Checks vocation first, then spriteID, then devilInfo, so the first one set decides
            /// the title. With none set the title is empty.
            /// </summary>
            public string name
            {
                get
                {
                    if (vocation != Vocation.None)
                    {
                        return "你解救了伙伴[ffff00]" + VocationData.staticName(vocation);
                    }
                    if (spriteID != 0)
                    {
                        SpriteStageInfoTab spriteInfo = 
                            MonoSingleton<ResTableMng>.Instance.getInfo<SpriteStageInfoTab>(spriteID);
                        return "你召唤了精灵" + spriteInfo.name;
                    }
                    if (devilInfo != null)
                    {
                        DevilInfoTab devilInfoTab =
                            MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(devilInfo.baseID);
                        return "你解锁了魔灵" + Quality.colorDevil(devilInfo.stage) + devilInfoTab.name;
                    }
                    return string.Empty;
                }
            }

            /// <summary>
            /// Uses the same order as name. A companion shows zero stars.
            /// </summary>
            public int starCount
            {
                get
                {
                    if (vocation != Vocation.None)
                    {
                        return 0;
                    }
                    if (spriteID != 0)
                    {
                        return spriteID;
                    }
                    if (devilInfo != null)
                    {
                        return devilInfo.star;
                    }
                    return 0;
                }
            }

            public void reset()
            {
                vocation = Vocation.None;
                spriteID = 0;
                devilInfo = null;
                callbackFun = null;
            }

            /// <summary>
            /// Shallow copy. Reassigning the static option's fields later does not reach a queued
            /// copy, but the DevilInfo object and the callback are shared.
            /// </summary>
            public Option clone()
            {
                Option o = new Option();
                o.vocation = vocation;
                o.spriteID = spriteID;
                o.devilInfo = devilInfo;
                o.callbackFun = callbackFun;
                return o;
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        /// <summary>
        /// Hides any stage-up panel first so it does not sit over this one.
        /// </summary>
        public override void show(object param1, object param2, object param3)
        {
            IBaseUI<UIStageUp>.simpleHide();
            base.show(param1, param2, param3);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            if (m_isDoing)
            {
                m_options.Add(option.clone());
            }
            else
            {
                m_isDoing = true;
                m_current = option.clone();
                StartCoroutine(runAni());
            }
        }

        private IEnumerator runAni()
        {
            // Hides the title, the stars' parent container and the close button until the model
            // has grown in. The container is reached through the first star, so m_stars needs at
            // least one element.
            m_title.gameObject.SetActive(false);
            m_stars[0].cachedTransform.parent.gameObject.SetActive(false);
            m_btnClose.gameObject.SetActive(false);

            m_title.text = option.name;
            int starCount = option.starCount;
            int startX = 0;
            // Centres the active stars 36 units apart. Three stars start at -36 (positions -36, 0,
            // 36); two stars start at -18 (positions -18, 18).
            if (starCount % 2 != 0)
            {
                startX -= (starCount / 2) * 36;
            }
            else
            {
                startX -= (starCount / 2) * 36 - 18;
            }

            // Stars past starCount are hidden. A count larger than the array leaves every star
            // shown.
            for (int i = 0, len = m_stars.Length; i < len; ++i)
            {
                if (i < starCount)
                {
                    m_stars[i].gameObject.SetActive(true);
                    m_stars[i].cachedTransform.localPosition =
                        new Vector3(startX + i * 36, 0, 0);
                }
                else
                {
                    m_stars[i].gameObject.SetActive(false);
                }
            }

            if (option.vocation != Vocation.None)
            {
                // Each branch sets its own offset, tilt and scale for the model before loading it.
                // A companion uses the player model in its idle pose; spirits and devils load a
                // model ID from their tables.
                m_modelViewPanel.m_scale.localPosition = new Vector3(0.0f, -300.0f, 440.0f);
                m_modelViewPanel.m_scale.localRotation = Quaternion.Euler(0.0f, -180.0f, 0.0f);
                m_modelViewPanel.m_scale.localScale = new Vector3(360.0f, 360.0f, 360.0f);
                m_modelViewPanel.setPlayerData(
                    new VocationData { vocation = (uint)option.vocation },
                        "CSAI_idle"
                );                
                MonoSingleton<EffectMng>.Instance.playUIEffect(
                    "eft_ui_hbjs",
                    new Vector3(0, 0, 0)
                );
            }
            else if (option.spriteID != 0)
            {
                m_modelViewPanel.m_scale.localPosition = new Vector3(0.0f, -450.0f, 150.0f);
                m_modelViewPanel.m_scale.localRotation = Quaternion.Euler(0.0f, -180.0f, 0.0f);
                m_modelViewPanel.m_scale.localScale = new Vector3(360.0f, 360.0f, 360.0f);
                m_modelViewPanel.setNormalData(
                    MonoSingleton<ResTableMng>.Instance.getInfo<SpriteStageInfoTab>(
                        option.spriteID).modelID,
                    string.Empty
                );
                MonoSingleton<EffectMng>.Instance.playUIEffect(
                    "eft_ui_devil_summon",
                    new Vector3(0, 100, 0)
                );
            }
            else if (option.devilInfo != null)
            {
                m_modelViewPanel.m_scale.localPosition = new Vector3(0.0f, -450.0f, 150.0f);
                m_modelViewPanel.m_scale.localRotation = Quaternion.Euler(-15.0f, -180.0f, 0.0f);
                m_modelViewPanel.m_scale.localScale = new Vector3(360.0f, 360.0f, 360.0f);
                m_modelViewPanel.setNormalData(
                    MonoSingleton<ResTableMng>.Instance.getInfo<DevilInfoTab>(option.devilInfo.baseID).modelID,
                    string.Empty
                );
                MonoSingleton<EffectMng>.Instance.playUIEffect(
                    "eft_ui_devil_summon",
                    new Vector3(0, 100, 0)
                );
            }

            MonoSingleton<EffectMng>.Instance.playUIEffect(
                "eft_ui_get",
                new Vector3(0, 0, 0)
            );
            MonoSingleton<AudioMng>.Instance.playUISE("se_ui_unlock");

            // The panel starts at zero scale and turned 180 degrees on Z. It then scales up and
            // rotates upright together over waitTime, which is also how long the controls stay
            // hidden.
            m_modelViewPanel.m_cacheTrans.localScale = new Vector3(0.0f, 0.0f, 0.0f);
            m_modelViewPanel.m_cacheTrans.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
            float waitTime = 0.5f;
            iTween.ScaleTo(
                m_modelViewPanel.gameObject,
                iTween.Hash(
                    "islocal", true,
                    "scale", Vector3.one,
                    "time", waitTime,
                    "easetype", iTween.EaseType.easeInBounce
                )
            );
            iTween.RotateTo(
                m_modelViewPanel.gameObject,
                new Vector3(0.0f, 0.0f, 0.0f),
                waitTime
            );
            
            yield return new WaitForSeconds(waitTime);

            m_title.gameObject.SetActive(true);
            m_stars[0].cachedTransform.parent.gameObject.SetActive(true);
            m_btnClose.gameObject.SetActive(true);

            yield return 0;
        }

        public override void hide()
        {
            base.hide();
            m_modelViewPanel.clear();
            // Clearing this flag lets the next reset start a fresh animation instead of queuing
            // the entry.
            m_isDoing = false;
        }

        /// <summary>
        /// Order matters here. hide clears m_isDoing before show is called, so the queued entry
        /// plays rather than being queued again, and the callback runs before the next entry
        /// replaces m_current.
        /// </summary>
        public void onClose()
        {
            hide();
            if (m_current != null && m_current.callbackFun != null)
            {
                m_current.callbackFun();
            }
            if (m_options.Count > 0)
            {
                option = m_options[0];
                m_options.RemoveAt(0);
                // This class's reset does not read the arguments; the entry travels through the
                // static option instead.
                show(0, 0, 0);
            }
        }
    }
}
