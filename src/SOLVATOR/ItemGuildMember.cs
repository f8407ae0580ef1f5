/*
 * Shows one guild member with photo, level, name coloured by online state, VIP level, power, total
 * contribution and a job flag. The info button is hidden on the local player's own row. Clicking
 * it picks one of several player menus from the local player's job and the clicked member's job.
 * dynamicCreate clones the prefab, calls setParent, then calls setData.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemGuildMember")]
    public class ItemGuildMember : MonoBehaviour
    {
        /// <summary>
        /// A RoleInfo whose nested guildMemberInfo holds the guild fields (contribution, job flag,
        /// job); setData and onClickInfo read it without a null check.
        /// </summary>
        public RoleInfo guildMemberInfo;

        public Transform cacheTrans;
        public UISprite bg;
        public UISprite photoFrame;
        public UISprite photo;
        public UISprite lvFrame;
        public UILabel lv;
        public UILabel labelName;
        public UILabel labelVip;
        public UILabel labelPower;
        public UILabel labelPresent;
        public UIButton btnInfo;
        public UISprite imgInfoBg;
        public UISprite imgInfo;
        public UISprite imgFlag;

        public static ItemGuildMember dynamicCreate(RoleInfo guildMemberInfo, int depthBase, bool drag, Transform parent)
        {
            var obj = IBaseUIShareData.cloneUIPrefab("ItemGuildMember").GetComponent<ItemGuildMember>();
            obj.setParent(depthBase, drag, parent, Vector3.zero, Vector3.one);
            obj.setData(guildMemberInfo);
            return obj;
        }

        /// <summary>
        /// Rows stay hidden until setData receives a member.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Depths are offsets from depthBase: photo under its frame, frame under the level badge,
        /// and the flag above the labels.
        /// </summary>
        public void setParent(int depthBase, bool drag, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            bg.depth = depthBase + 1;
            photo.depth = depthBase + 2;
            photoFrame.depth = depthBase + 3;
            lvFrame.depth = depthBase + 4;
            lv.depth = depthBase + 5;
            labelName.depth = depthBase + 3;
            labelVip.depth = depthBase + 3;
            labelPower.depth = depthBase + 3;
            labelPresent.depth = depthBase + 3;
            imgInfoBg.depth = depthBase + 2;
            imgInfo.depth = depthBase + 3;
            imgFlag.depth = depthBase + 4;

            {
                // The drag component is removed before it is optionally re-added, so repeated
                // setParent calls leave only one.
                UIDragScrollView scroll = gameObject.GetComponent<UIDragScrollView>();
                if (scroll != null) GameObject.Destroy(scroll);
            }

            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;

            if (drag) gameObject.AddComponent<UIDragScrollView>();
        }

        public void setData(RoleInfo guildMemberInfo)
        {
            this.guildMemberInfo = guildMemberInfo;
            
            if (guildMemberInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            this.photo.spriteName = guildMemberInfo.photo;
            this.lv.text = guildMemberInfo.level.ToString();
            // Names are green for online members and grey for offline ones.
            this.labelName.text = string.Format("{0}{1}",
                (guildMemberInfo.online ? "[00aa00]" : "[777777]"),guildMemberInfo.formatName);
            // A null VIP value is shown as VIP 0.
            this.labelVip.text = string.Format("VIP {0}", guildMemberInfo.vip == null ? 0U : guildMemberInfo.vip);
            this.labelPower.text = string.Format("战力: {0}", guildMemberInfo.power);
            this.labelPresent.text = string.Format("总贡献: {0}", guildMemberInfo.guildMemberInfo.selfWholePresent);

            this.imgFlag.spriteName = guildMemberInfo.guildMemberInfo.JobFlag;

            // Ids are compared by dbid, so the button is hidden only on the local player's own
            // entry.
            btnInfo.gameObject.SetActive(LocalMng.Instance.m_roleInfo.dbid != guildMemberInfo.dbid);
        }

        public void onClickInfo()
        {
            var guildInfo = LocalMng.Instance.m_roleInfo.guildMemberInfo;
            // Does nothing while the local player has no guild record or a guildID of 0.
            if(guildInfo == null || guildInfo.guildID == 0)
            {
                return;
            }

            // Job values are compared as plain numbers; only 2 and 1 get their own menus, and
            // every other value falls through to showMenu_1.
            if(guildInfo.job == 2)
            {
                // 副会长可以任免族人和弹劾会长 故来显示特定菜单
                if(guildMemberInfo.guildMemberInfo.job == 1)
                {
                    // 点击的是族长
                    UIPlayerMenu.showMenu_5(guildMemberInfo.dbid, guildMemberInfo.name);
                }
                else
                {
                    // 点击的不是族长
                    UIPlayerMenu.showMenu_4(guildMemberInfo.dbid, guildMemberInfo.name);
                }
            }
            else if(guildInfo.job == 1)
            {
                // With job 1, showMenu_3 is chosen only for members whose job number is below the
                // local player's; all others get showMenu_1.
                if(guildMemberInfo.guildMemberInfo.job < guildInfo.job)
                {
                    UIPlayerMenu.showMenu_3(guildMemberInfo.dbid, guildMemberInfo.name);
                }
                else
                {
                    UIPlayerMenu.showMenu_1(guildMemberInfo.dbid, guildMemberInfo.name);
                }
            }
            else
            {
                // 普通显示
                UIPlayerMenu.showMenu_1(guildMemberInfo.dbid, guildMemberInfo.name);
            }
        }
    }
}
