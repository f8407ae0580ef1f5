/*
 * Shows the skills of one of the role's vocations as icons with levels and details for the picked
 * skill, and sends upgrade requests for it or for every skill that can be upgraded. Skill slots
 * are 1-based: icon i shows skillIDs[i + 1], and index 0 of skillIDs is never shown. reset and the
 * click handlers set the vocation and skill indexes and call refresh, which redraws from the role
 * data; role-info updates call refresh again.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    // the skills of a vocation: pick one, learn its next level or all at once
    [AddComponentMenu("GUISingletons/UITownSkill")]
    public class UITownSkill : IBaseUI<UITownSkill>
    {
        public UIToggle[] m_toggleJobs;
        public UISprite[] m_skillIcons;
        public UILabel[] m_skillLevels;
        public UILabel m_labelName;
        public UILabel m_labelDesc;
        public UILabel m_labelCost;
        public UIButton m_btnUpgrade;
        public UIButton m_btnUpgradeAll;

        protected int m_curVocIndex;
        /// <summary>
        /// Index into the current vocation's skillIDs, kept in 1..Count-1.
        /// </summary>
        protected int m_curSkill = 1;

        protected VocationData CurVocData
        {
            // Read on each use, so it always reflects the latest role info and the current index.
            get { return MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations[m_curVocIndex]; }
        }

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
            for (int i = 0; i < m_skillIcons.Length; i++)
            {
                UIEventListener.Get(m_skillIcons[i].gameObject).onClick = onClickSkill;
            }
            for (int i = 0; i < m_toggleJobs.Length; i++)
            {
                UIEventListener.Get(m_toggleJobs[i].gameObject).onClick = onClickJob;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        // A: vocation index (-1: the first), a: SkillIndex to select
        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            int count = MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations.Count;
            // Clamped to the role's vocations, so -1 selects the first.
            m_curVocIndex = Mathf.Clamp((int)param1, 0, count - 1);
            // SkillIndex.Skill1 maps to 1 and each later value one higher, clamped to the skills
            // the vocation has.
            m_curSkill = Mathf.Clamp((int)(SkillIndex)param2 - (int)SkillIndex.Skill1 + 1, 1, CurVocData.skillIDs.Count - 1);
            refresh();
        }

        void refresh()
        {
            VocationData voc = CurVocData;
            for (int i = 0; i < m_toggleJobs.Length; i++)
            {
                // Toggles beyond the role's vocation count are hidden.
                m_toggleJobs[i].gameObject.SetActive(i < MonoSingleton<LocalMng>.Instance.m_roleInfo.vocations.Count);
                m_toggleJobs[i].value = i == m_curVocIndex;
            }
            for (int i = 0; i < m_skillIcons.Length; i++)
            {
                // Icons beyond the vocation's skills are hidden.
                SkillInfoTab info = i + 1 < voc.skillIDs.Count ? MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(voc.skillIDs[i + 1]) : null;
                m_skillIcons[i].gameObject.SetActive(info != null);
                if (info != null)
                {
                    m_skillIcons[i].spriteName = info.icon;
                    m_skillLevels[i].text = string.Format("Lv.{0}", info.level);
                }
            }
            SkillInfoTab cur = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>(voc.skillIDs[m_curSkill]);
            SkillInfoTab next;
            // The next level is the table entry with the next id; when there is none the cost
            // shows the max-level text.
            bool hasNext = MonoSingleton<ResTableMng>.Instance.tryGetInfo(cur.id + 1, out next);
            m_labelName.text = string.Format("{0} Lv.{1}", cur.name, cur.level);
            m_labelDesc.text = cur.desc;
            m_labelCost.text = hasNext ? string.Format("需要等级 {0}  消耗 {1}{2}", next.learnLevel, next.learnCost.Name, next.learnCost.Count) : "已满级";
            m_btnUpgrade.isEnabled = MonoSingleton<LocalMng>.Instance.isSkillCanUpgrade(cur.id, true);
            m_btnUpgradeAll.isEnabled = MonoSingleton<LocalMng>.Instance.hasCanUpgradeSkill(voc, true) != SkillIndex.None;
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && msg.m_protoBody.cmd == CmdEnum.lRoleInfoUpdate)
            {
                refresh();
            }
        }

        void onClickSkill(GameObject go)
        {
            // Icon i selects skill i + 1.
            m_curSkill = System.Array.IndexOf(m_skillIcons, go.GetComponent<UISprite>()) + 1;
            refresh();
        }

        void onClickJob(GameObject go)
        {
            m_curVocIndex = System.Array.IndexOf(m_toggleJobs, go.GetComponent<UIToggle>());
            // Clamped again because the new vocation may have fewer skills.
            m_curSkill = Mathf.Clamp(m_curSkill, 1, CurVocData.skillIDs.Count - 1);
            refresh();
        }

        void sendUpgrade(int skill)
        {
            ProtoInt req = new ProtoInt();
            req.param = (int)CurVocData.vocation;
            req.param2 = skill;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.UpgradeSkill, req);
        }

        public void onClickUpgrade()
        {
            sendUpgrade(m_curSkill);
        }

        /// <summary>
        /// One request per skill that can be upgraded now, each raising it by one level.
        /// </summary>
        public void onClickUpgradeAll()
        {
            VocationData voc = CurVocData;
            for (int i = 1; i < voc.skillIDs.Count; i++)
            {
                if (MonoSingleton<LocalMng>.Instance.isSkillCanUpgrade(voc.skillIDs[i], true))
                    sendUpgrade(i);
            }
        }
    }
}
