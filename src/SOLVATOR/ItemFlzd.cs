/*
 * Shows one player in an invite list, with photo, level, name and power, plus an invite button
 * whose label and enabled state come from the local player's current invites. A flag marks players
 * who are friends of the local player. dynamicCreate clones the prefab, then calls setParent to
 * layer and place it and setData to fill it. Clicking the photo opens a player menu, and clicking
 * the button passes the player to LocalMng.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemFlzd")]
    public class ItemFlzd : MonoBehaviour
    {
        /// <summary>
        /// Held so the click handlers know which player the row stands for.
        /// </summary>
        public RoleInfo roleInfo;

        public Transform cacheTrans;
        public UISprite bg;
        public UISprite photoFrame;
        public UISprite photo;
        public UISprite lvFrame;
        public UILabel lv;
        public UILabel labelName;
        public UILabel labelPower;
        public UISprite imgInvite;
        public UILabel labelInvite;
        public UIButton btnInvite;
        public UISprite imgFlag;

        public static ItemFlzd dynamicCreate(RoleInfo roleInfo, int depthBase, bool drag, Transform parent)
        {
            var obj = IBaseUIShareData.cloneUIPrefab("ItemFlzd").GetComponent<ItemFlzd>();
            obj.setParent(depthBase, drag, parent, Vector3.zero, Vector3.one);
            obj.setData(roleInfo);
            return obj;
        }

        /// <summary>
        /// Rows stay hidden until setData receives a non-null player.
        /// </summary>
        void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Depths rise from the background, through photo and frame, to the level badge; the flag
        /// sits at the top, at depthBase + 6.
        /// </summary>
        public void setParent(int depthBase, bool drag, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            bg.depth = depthBase + 1;
            photo.depth = depthBase + 2;
            photoFrame.depth = depthBase + 3;
            lvFrame.depth = depthBase + 4;
            lv.depth = depthBase + 5;
            labelName.depth = depthBase + 2;
            labelPower.depth = depthBase + 2;
            imgInvite.depth = depthBase + 2;
            labelInvite.depth = depthBase + 3;
            imgFlag.depth = depthBase + 6;

            {
                // Removing the old drag component first keeps repeated calls from adding a second
                // one.
                UIDragScrollView scroll = gameObject.GetComponent<UIDragScrollView>();
                if (scroll != null) GameObject.Destroy(scroll);
            }

            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;

            if (drag) gameObject.AddComponent<UIDragScrollView>();
        }

        public void setData(RoleInfo roleInfo)
        {
            this.roleInfo = roleInfo;

            if (roleInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            photo.spriteName = roleInfo.photo;
            lv.text = roleInfo.level.ToString();
            labelName.text = string.Format("[004488]{0}", roleInfo.formatName);
            labelPower.text = string.Format("战力: {0}", roleInfo.power);

            // Already invited: the button shows a cancel label and stays clickable, so the same
            // handler can undo the invite.
            if (LocalMng.Instance.isInviteFlzdArms(roleInfo))
            {
                labelInvite.text = string.Format("[ffaa00]取 消");
                btnInvite.isEnabled = true;
            }
            else
            {
                labelInvite.text = string.Format("邀 请");
                // Otherwise a new invite is possible only while m_curFlzdInviteArms2 is empty,
                // which allows a single pending invite slot.
                btnInvite.isEnabled = (LocalMng.Instance.m_curFlzdInviteArms2 == null);
            }

            // The friend flag is looked up by database id, not by name.
            imgFlag.gameObject.SetActive(LocalMng.Instance.isFriendByDbid(roleInfo.dbid));
        }

        public void onClickPhoto()
        {
            UIPlayerMenu.showMenu_1(roleInfo.dbid, roleInfo.name);
        }

        /// <summary>
        /// Invite and cancel share this call; which of the two happens is decided inside LocalMng.
        /// </summary>
        public void onClickInvite()
        {
            LocalMng.Instance.inviteFlzdArms(roleInfo);
        }
    }
}
