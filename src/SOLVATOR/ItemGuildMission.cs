/*
 * Shows one guild task with icon, name, description, optional cost and remaining uses. Its button
 * either buys one unit from a store entry or starts a battle on a map, depending on which id the
 * task's table row sets. dynamicCreate clones the prefab, then calls setParent and setData. The
 * button is enabled only while uses remain.
 */
using UnityEngine;
using System;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemGuildMission")]
    public class ItemGuildMission : MonoBehaviour
    {
        /// <summary>
        /// A table row that also carries live values, remainCount and maxCount, which setData reads
        /// each time it runs.
        /// </summary>
        public GuildMissionInfoTab guildMissionBase;

        public Transform cacheTrans;
        public UISprite bg;
        public UISprite iconBg;
        public UISprite icon;
        public UILabel labelName;
        public UILabel labelDesc;
        public UILabel costNum;
        public UISprite costIcon;
        public UILabel costStatic;
        public UILabel remainCount;
        public UISprite btnImg;
        public UILabel btnLabel;
        public UIButton btnOK;

        public static ItemGuildMission dynamicCreate(GuildMissionInfoTab guildMissionBase, int depthBase, bool drag, Transform parent)
        {
            ItemGuildMission obj = IBaseUIShareData.cloneUIPrefab("ItemGuildMission").GetComponent<ItemGuildMission>();
            obj.setParent(depthBase, drag, parent, Vector3.zero, Vector3.one);
            obj.setData(guildMissionBase);
            return obj;
        }

        /// <summary>
        /// Prefab clones start hidden and become visible only when setData receives a row.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Offsetting each depth from depthBase keeps the background lowest, the button image above
        /// the labels, and the button label on top.
        /// </summary>
        public void setParent(int depthBase, bool drag, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            bg.depth = depthBase + 1;
            iconBg.depth = depthBase + 2;
            icon.depth = depthBase + 3;
            labelName.depth = depthBase + 3;
            labelDesc.depth = depthBase + 3;
            costNum.depth = depthBase + 3;
            costIcon.depth = depthBase + 3;
            costStatic.depth = depthBase + 3;
            remainCount.depth = depthBase + 3;
            btnImg.depth = depthBase + 4;
            btnLabel.depth = depthBase + 5;

            {
                // Any drag component from a previous call is removed first, so repeated calls
                // never leave two.
                UIDragScrollView scroll = gameObject.GetComponent<UIDragScrollView>();
                if (scroll != null) GameObject.Destroy(scroll);
            }

            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;

            if (drag) gameObject.AddComponent<UIDragScrollView>();
        }

        public void setData(GuildMissionInfoTab guildMissionBase)
        {
            this.guildMissionBase = guildMissionBase;
            
            if (guildMissionBase == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            this.icon.spriteName = guildMissionBase.icon;
            this.labelName.text = guildMissionBase.name;
            this.labelDesc.text = "[333333]" + guildMissionBase.desc;

            var flagData = guildMissionBase.costFlagData;
            // With no cost data, the cost count is hidden; costIcon keeps whatever sprite it had.
            if(flagData != null)
            {
                // 数值需求
                this.costNum.gameObject.SetActive(true);

                this.costIcon.spriteName = flagData.BaseIcon;
                // The colour code goes first and the count second, for example [00bb00]x5. It is
                // green when LocalMng finds enough of the cost, red otherwise.
                this.costNum.text = string.Format("{1}x{0}", flagData.Count
                    , (LocalMng.Instance.checkCommonFlagDataCount(flagData) ? "[00bb00]" : "[cc0000]"));
            }
            else
            {
                this.costNum.gameObject.SetActive(false);
            }

            // The remaining count is red at 0 or below, and green otherwise.
            this.remainCount.text = string.Format("[333333]次数: {2}{0}/{1}", guildMissionBase.remainCount, guildMissionBase.maxCount
                , (guildMissionBase.remainCount <= 0 ? "[cc0000]" : "[00bb00]") );
            // The label depends only on storeID, matching the order onClickOK checks.
            this.btnLabel.text = (guildMissionBase.storeID <= 0 ? "前往" : "捐献");

            this.btnOK.isEnabled = (guildMissionBase.remainCount > 0);
        }

        /// <summary>
        /// storeID is checked before mapID, so a row that sets both always buys; a row with neither
        /// set does nothing.
        /// </summary>
        public void onClickOK()
        {
            if (guildMissionBase.storeID > 0)
            {
                // 点击捐献跳转
                var toStore = new StoreItem();
                toStore.baseID = guildMissionBase.storeID;
                // Exactly one unit is bought per click; no count is taken from the row.
                toStore.buyCount = 1;
                NetMng.Instance.SendProto(CmdEnum.StoreBuy, toStore);
            }
            else if (guildMissionBase.mapID > 0)
            {
                // 点击挑战
                var toMap = new Map();
                toMap.baseID = guildMissionBase.mapID;
                NetMng.Instance.SendProto(CmdEnum.BattleStart, toMap);
            }
        }
    }
}
