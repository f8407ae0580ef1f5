/*
 * Builds one row of a devil's skill list: it shows the skill's icon, name and level, plus either
 * the requirement that blocks the next level or the material that level costs. dynamicCreate
 * clones the prefab, calls setParent to layer and place it, then calls setData to fill it. setData
 * reads the devil from the local player's data, or falls back to its table row when the player has
 * none. It then looks up the table row at skillID + 1 and gates the learn button against it. A
 * click on the row is forwarded by SendMessage to a caller-chosen object, while onClickOK sends
 * the level-up request to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemDevilSkill")]
    public class ItemDevilSkill : MonoBehaviour
    {
        /// <summary>
        /// Null when the local player has no record for this devil; setData then uses the starting
        /// values from devilBase.
        /// </summary>
        public DevilInfo devilInfo;
        public DevilInfoTab devilBase;
        public int skillID;
        public int unlockStage;

        public Transform cacheTrans;
        public UISprite bg;
        public UISprite icon;
        public UILabel title;
        public UILabel level;
        public UILabel needStar;
        public UILabel needStuff;
        public UIButton btnOK;
        public UISprite btnOKImg;
        public UILabel btnOKLabel;

        public GameObject callBackObj;
        public string callBackFun;

        /// <summary>
        /// The callback is assigned after setData runs, so any click before this returns reaches no
        /// receiver.
        /// </summary>
        public static ItemDevilSkill dynamicCreate(int baseID, int skillID, int unlockStage, int depthBase, bool drag, Transform parent, GameObject callbackObj, string callbackFn)
        {
            var obj = IBaseUIShareData.cloneUIPrefab("ItemDevilSkill").GetComponent<ItemDevilSkill>();
            obj.setParent(depthBase, drag, parent, Vector3.zero, Vector3.one);
            obj.setData(baseID, skillID, unlockStage);
            obj.callBackObj = callbackObj;
            obj.callBackFun = callbackFn;
            return obj;
        }

        /// <summary>
        /// Prefab clones start hidden, and setData alone decides whether the row becomes visible.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Each part's depth is offset from depthBase so that background, icon, text and button
        /// stack in that order above whatever lies at depthBase.
        /// </summary>
        public void setParent(int depthBase, bool drag, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            bg.depth = depthBase + 1;
            icon.depth = depthBase + 2;
            title.depth = depthBase + 3;
            level.depth = depthBase + 3;
            needStar.depth = depthBase + 3;
            needStuff.depth = depthBase + 3;
            btnOKImg.depth = depthBase + 4;
            btnOKLabel.depth = depthBase + 5;

            {
                // Any drag component left from an earlier call is removed first, so calling
                // setParent again never stacks a second one.
                UIDragScrollView scroll = gameObject.GetComponent<UIDragScrollView>();
                if (scroll != null) GameObject.Destroy(scroll);
            }

            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;

            // The drag component is added only when the row sits in a scrollable list, so a drag
            // on the row scrolls that list.
            if (drag) gameObject.AddComponent<UIDragScrollView>();
        }

        public void setData(int baseID, int skillID, int unlockStage)
        {

            // A zero base or skill id means an empty slot, so the row stays hidden and none of the
            // fields below are updated.
            if (baseID == 0 || skillID == 0)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            devilInfo = LocalMng.Instance.getDevilInfo(baseID);
            devilBase = ResTableMng.Instance.getInfo<DevilInfoTab>(baseID);
            this.skillID = skillID;
            this.unlockStage = unlockStage;

            var toTab = ResTableMng.Instance.getInfo<SkillInfoTab>(skillID);
            icon.spriteName = toTab.icon;
            title.text = toTab.name;
            level.text = string.Format("Lv.{0}", toTab.level);

            SkillInfoTab nextTab;
            // The row for skillID + 1 is taken to be the next level of this skill; nextTab stays
            // null when no such row exists, which marks the maximum level.
            ResTableMng.Instance.tryGetInfo<SkillInfoTab>(skillID + 1, out nextTab);

            // A devil the player does not own is judged by its table's starting star and stage,
            // with level 0.
            var nowStar = (devilInfo == null ? devilBase.startStar : devilInfo.star);
            var nowStage = (devilInfo == null ? devilBase.startStage : devilInfo.stage);
            var nowLevel = (devilInfo == null ? 0 : devilInfo.level);

            // Only the needStuff label ever carries text here; the needStar label is always
            // hidden.
            needStar.gameObject.SetActive(false);
            needStuff.gameObject.SetActive(true);

            if (nextTab != null)
            {
                // learnLevel packs three thresholds as star*100000 + stage*1000 + level; for
                // example 305020 gives star 3, stage 5, level 20. Inside this block the name
                // needStar is the local int, not the label field.
                int needStar = nextTab.learnLevel / 100000;
                int needStage = nextTab.learnLevel % 100000 / 1000;
                int needLevel = nextTab.learnLevel % 1000;
                // The checks run in the order star, stage, level, and only the first unmet
                // requirement is shown, with the button disabled.
                if (nowStar < needStar)
                {
                    needStuff.text = string.Format("[333333]需要魔灵[aa0000]{0}[-]星", needStar);
                    btnOK.isEnabled = false;
                    btnOKLabel.text = "学 习";
                }
                else if (nowStage < needStage)
                {
                    needStuff.text = string.Format("[333333]需要魔灵[aa0000]{0}[-]级", Quality.nameDevil(needStage));
                    btnOK.isEnabled = false;
                    btnOKLabel.text = "学 习";
                }
                else if (nowLevel < needLevel)
                {
                    needStuff.text = string.Format("[333333]需要魔灵[aa0000]{0}[-]级", needLevel);
                    btnOK.isEnabled = false;
                    btnOKLabel.text = "学 习";
                }
                else
                {
                    // The material count is coloured red when the bag holds fewer than the cost
                    // and green otherwise, but the button is enabled either way.
                    int cnt = LocalMng.Instance.getBagItemCountByID(nextTab.learnCost.ID);
                    needStuff.text = string.Format("[333333]升级材料: [aa00aa]{0} {2}x{1}", nextTab.learnCost.Name, nextTab.learnCost.Count
                        , (cnt < nextTab.learnCost.Count ? "[aa0000]" : "[00aa00]"));

                    btnOK.isEnabled = true;
                    btnOKLabel.text = "学 习";
                }
            }
            else
            {
                // With no next-level row, the row reports maximum level and the button stays
                // disabled.
                needStuff.text = "[00aa00]已经是最高级";
                btnOK.isEnabled = false;
                btnOKLabel.text = "学 习";
            }
        }

        /// <summary>
        /// NGUI delivers OnClick for the row itself, and this passes the whole component to the
        /// callback. DontRequireReceiver keeps the send silent when no method matches.
        /// </summary>
        void OnClick()
        {
            if (callBackObj != null)
            {
                callBackObj.SendMessage(callBackFun, this, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Only the devil's base id and the current skill id are sent; the server is left to
        /// resolve the next level. Nothing here refreshes the row until setData is called again.
        /// </summary>
        public void onClickOK()
        {
            // 发起升级学习
            var devilInfo2 = new DevilInfo();
            devilInfo2.baseID = devilBase.id;
            devilInfo2.skillIDs = new List<int>();
            devilInfo2.skillIDs.Add(skillID);
            NetMng.Instance.SendProto(CmdEnum.DevilSkillUp, devilInfo2);
        }
    }
}
