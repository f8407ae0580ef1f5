/*
 * Settings panel that keeps its toggles (background music, sound effects, one per graphics quality
 * level) in step with the audio and quality settings. reset copies the current state into the
 * toggles while m_resetting is true, so the change callbacks those assignments fire write nothing
 * back. Any later change by the user runs onChangeSetting, which pushes every toggle value through
 * Config. The other buttons open the about or announcement panel, or hide the panel and log out.
 */
using UnityEngine;

namespace SOLVATOR
{
    // settings: music, sounds, picture quality; about, announcement, log out
    [AddComponentMenu("GUISingletons/UITownSystem")]
    public class UITownSystem : IBaseUI<UITownSystem>
    {
        public UIToggle m_toggleBG;
        public UIToggle m_toggleSE;
        public UIToggle[] m_toggleQualitys;
        /// <summary>
        /// True only while reset assigns toggle values; onChangeSetting returns at once while it is
        /// set.
        /// </summary>
        protected bool m_resetting;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            // All toggles share one handler, so a change to any toggle reapplies music, sound and
            // quality together.
            m_toggleBG.onChange.Add(new EventDelegate(onChangeSetting));
            m_toggleSE.onChange.Add(new EventDelegate(onChangeSetting));
            for (int i = 0; i < m_toggleQualitys.Length; i++)
            {
                m_toggleQualitys[i].onChange.Add(new EventDelegate(onChangeSetting));
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // the toggles take the settings as they are: nothing is applied meanwhile
            m_resetting = true;
            m_toggleBG.value = MonoSingleton<AudioMng>.Instance.EnableBG;
            m_toggleSE.value = MonoSingleton<AudioMng>.Instance.EnableSE;
            for (int i = 0; i < m_toggleQualitys.Length; i++)
            {
                // Toggle i stands for quality level MinGraphicQualittyLevel + i, so at most one
                // toggle is on; e.g. with a minimum of 1 and current level 3, only toggle 2 is
                // set.
                m_toggleQualitys[i].value = QualitySettings.GetQualityLevel() == Config.MinGraphicQualittyLevel + i;
            }
            m_resetting = false;
        }

        void onChangeSetting()
        {
            // Changes made while the panel is hidden are ignored as well as those made by reset.
            if (!isShow() || m_resetting)
                return;
            Config config = MonoSingleton<Config>.Instance;
            config.applyBG(m_toggleBG.value, true);
            config.applySE(m_toggleSE.value, true);
            for (int i = 0; i < m_toggleQualitys.Length; i++)
            {
                // Quality toggles are checked in index order, so if several were on, the highest
                // index would be applied last.
                if (m_toggleQualitys[i].value)
                    config.applyGraphicQuality(Config.MinGraphicQualittyLevel + i, true);
            }
        }

        public void onClickAbout()
        {
            IBaseUI<UITownAbout>.simpleShow(0, 0, 0);
        }

        public void onClickAnnouncement()
        {
            IBaseUI<UIAnnouncement>.simpleShow(null, 0, 0);
        }

        public void onClickLogout()
        {
            hide();
            MonoSingleton<PlatformMng>.Instance.LoginOut();
        }
    }
}
