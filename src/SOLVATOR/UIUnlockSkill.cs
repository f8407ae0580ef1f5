/*
 * Shows a skill-unlock notice for a few seconds. reset fills the character portrait, skill icon
 * and skill name from the vocation and the skill ID. Update hides the panel once three seconds of
 * real time have passed since that reset.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIUnlockSkill")]
    public class UIUnlockSkill : IBaseUI<UIUnlockSkill>
    {
        public UISprite m_imgPhoto;
        public UISprite m_imgSkill;
        public UILabel m_labelSkillName;

        protected Vocation m_vocation;
        protected int m_skillID;
        protected float m_startTime;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // param1 is unboxed as an int before the conversion, and param2 must be a boxed int
            // skill ID. Vocations other than the three checked below leave the portrait sprite as
            // it was from the last show.
            m_vocation = (Vocation)(int)param1;
            m_skillID = (int)param2;
            if (m_vocation == Vocation.warrior)
            {
                m_imgPhoto.spriteName = "5030";
            }
            else if (m_vocation == Vocation.assassin)
            {
                m_imgPhoto.spriteName = "5031";
            }
            else if (m_vocation == Vocation.magician)
            {
                m_imgPhoto.spriteName = "5032";
            }

            SkillInfoTab skillInfo =
                MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(m_skillID);
            m_imgSkill.spriteName = skillInfo.icon;
            m_labelSkillName.text = skillInfo.name;

            // realtimeSinceStartup keeps counting while Time.timeScale is zero, so the
            // three-second timeout still holds when game time is paused.
            m_startTime = Time.realtimeSinceStartup;
        }

        protected override void Update()
        {
            base.Update();

            if (Time.realtimeSinceStartup - m_startTime > 3.0f)
            {
                hide();
            }
        }
    }
}
