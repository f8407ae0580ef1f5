/*
 * Lists sprites from the sprite table, either all of them or only the bought ones, shows the
 * chosen one as a model with its level, attributes and skill, and sends the buy or level-up
 * request. reset reuses a pool of list items and keeps the previous choice when it is still
 * listed. onClickSprite fills the detail side, and role-info or level-up replies run reset again
 * on the same tab.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    // sprites: mine or all, the chosen one as a model, buy or level it up
    [AddComponentMenu("GUISingletons/UITownSprite")]
    public class UITownSprite : IBaseUI<UITownSprite>
    {
        public enum Tab
        {
            eMySprite,
            eAllSprite,
        }

        public UISprite m_spriteListBg;
        public UIScrollView m_spriteScrollView;
        public PanelModelView m_modelViewPanel;
        public UILabel m_labelName;
        public UILabel m_labelLevel;
        public UILabel m_labelAttr;
        public UILabel m_labelOK;
        public GameObject m_groupSkill;

        protected Tab m_curTab;
        protected SpriteStageInfoTab m_curSprite;
        /// <summary>
        /// Pooled list items, grown on demand; extras are hidden, not destroyed.
        /// </summary>
        protected List<ItemSprite> m_itemSprites = new List<ItemSprite>();
        protected ItemSpriteSkill m_itemSpriteSkill;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // Only the tab is read; the first argument is unused here.
            m_curTab = (Tab)param2;
            List<SpriteStageInfoTab> stages = new List<SpriteStageInfoTab>();
            foreach (SpriteStageInfoTab stage in MonoSingleton<ResTableMng>.Instance.getTable<SpriteStageInfoTab>().Values)
            {
                // The mine tab keeps only sprites whose info says bought.
                if (m_curTab == Tab.eAllSprite || MonoSingleton<LocalMng>.Instance.getSpriteInfo(stage.id).isBuyed)
                    stages.Add(stage);
            }
            for (int i = 0, imax = Mathf.Max(stages.Count, m_itemSprites.Count); i < imax; i++)
            {
                // A new item is only needed when i is past the pool, and then i is within the
                // list.
                if (i >= m_itemSprites.Count)
                {
                    m_itemSprites.Add(ItemSprite.dynamicCreate(stages[i], MonoSingleton<LocalMng>.Instance.getSpriteInfo(stages[i].id), m_spriteListBg.depth, true,
                        m_spriteScrollView.panel.cachedTransform, gameObject, "onClickSprite"));
                    // Items are 110 apart from y 180 down: item 2 sits at -40.
                    m_itemSprites[i].cacheTrans.localPosition = new Vector3(0f, 180f - 110f * i, 0f);
                }
                else if (i < stages.Count)
                {
                    m_itemSprites[i].setData(stages[i], MonoSingleton<LocalMng>.Instance.getSpriteInfo(stages[i].id));
                }
                m_itemSprites[i].gameObject.SetActive(i < stages.Count);
            }
            if (stages.Count > 0)
            {
                // Keeps the sprite chosen before if it is still in the list; otherwise selects the
                // first.
                int sel = m_curSprite != null ? stages.FindIndex(s => s.id == m_curSprite.id) : -1;
                onClickSprite(m_itemSprites[Mathf.Max(sel, 0)]);
            }
        }

        public override void clear()
        {
            // Clears the model view.
            m_modelViewPanel.clear();
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && (msg.m_protoBody.cmd == CmdEnum.lRoleInfoUpdate || msg.m_protoBody.cmd == CmdEnum.SpriteLevelUp))
            {
                reset(null, m_curTab, true);
            }
        }

        void onClickSprite(ItemSprite item)
        {
            m_curSprite = item.spriteBase;
            SpriteInfo info = MonoSingleton<LocalMng>.Instance.getSpriteInfo(m_curSprite.id);
            m_modelViewPanel.setNormalData(m_curSprite.modelID, "CSAI_idle");
            m_labelName.text = m_curSprite.name;
            m_labelLevel.text = info.isBuyed ? string.Format("Lv.{0}", info.level) : string.Empty;
            m_labelAttr.text = info.attrDesc;
            // The button caption is the level-up text for a bought sprite and the buy text
            // otherwise.
            m_labelOK.text = info.isBuyed ? "升  级" : "购  买";
            // its skill at its level, with the level the next one comes at
            if (m_itemSpriteSkill == null)
                m_itemSpriteSkill = ItemSpriteSkill.dynamicCreate(info, m_spriteListBg.depth, false, m_groupSkill.transform, null, null);
            else
                m_itemSpriteSkill.setData(info);
        }

        public void onClickTabMine()
        {
            reset(null, Tab.eMySprite, true);
        }

        public void onClickTabAll()
        {
            reset(null, Tab.eAllSprite, true);
        }

        public void onClickOK()
        {
            SpriteInfo req = new SpriteInfo();
            // One request for both buying and levelling up, carrying only the sprite id.
            req.baseID = m_curSprite.id;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SpriteLevelUp, req);
        }
    }
}
