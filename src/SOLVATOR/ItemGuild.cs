/*
 * Shows one guild in a guild list, with rank, name, leader, level requirement and member count.
 * The join button is visible only while the local player is in no guild. onClickJoin sends a join
 * request and, if the town guild view is open, sets its tab to eAuto. The second class adapts
 * ItemGuildMember rows to UIGridDyn's recycled grid: it lays out each prefab once when the grid
 * creates it, binds the stored member each time the row is shown, and tells a caller about show
 * and hide through SendMessage.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemGuild")]
    public class ItemGuild : MonoBehaviour
    {
        public GuildInfo guildInfo;

        public Transform cacheTrans;
        public UISprite bg;
        public UISprite rankFrame;
        public UILabel rank;
        public UILabel labelName;
        public UILabel labelManager;
        public UILabel labelDesc;
        public UILabel labelCount;
        public UIButton btnJoin;
        public UISprite btnJoinImg;
        public UILabel btnJoinLabel;

        /// <summary>
        /// Clones the prefab, places it under parent at the origin with unit scale, then fills it;
        /// the row stays hidden when guildInfo is null.
        /// </summary>
        public static ItemGuild dynamicCreate(GuildInfo guildInfo, int depthBase, bool drag, Transform parent)
        {
            ItemGuild obj = IBaseUIShareData.cloneUIPrefab("ItemGuild").GetComponent<ItemGuild>();
            obj.setParent(depthBase, drag, parent, Vector3.zero, Vector3.one);
            obj.setData(guildInfo);
            return obj;
        }

        void Awake()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Depths are offsets from depthBase, keeping the background under the rank frame and the
        /// labels under the join text.
        /// </summary>
        public void setParent(int depthBase, bool drag, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            bg.depth = depthBase + 1;
            rankFrame.depth = depthBase + 2;
            rank.depth = depthBase + 3;
            labelName.depth = depthBase + 3;
            labelManager.depth = depthBase + 3;
            labelDesc.depth = depthBase + 3;
            labelCount.depth = depthBase + 3;
            btnJoinImg.depth = depthBase + 3;
            btnJoinLabel.depth = depthBase + 4;

            {
                // Deleting any earlier drag component first means at most one remains after this
                // call.
                UIDragScrollView scroll = gameObject.GetComponent<UIDragScrollView>();
                if (scroll != null) GameObject.Destroy(scroll);
            }

            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;

            if (drag) gameObject.AddComponent<UIDragScrollView>();
        }

        public void setData(GuildInfo guildInfo)
        {
            this.guildInfo = guildInfo;
            
            if (guildInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            rank.text = string.Format("{0}", guildInfo.rank);
            labelName.text = guildInfo.guildName;
            // The name under the leader label is read from the first entry of guildMembers.
            labelManager.text = string.Format("会长: {0}", guildInfo.guildMembers[0].formatName);
            labelDesc.text = string.Format("加入条件: Lv.{0}", guildInfo.needLevel);
            labelCount.text = string.Format("人数: {0}/{1}", guildInfo.MemberCount, guildInfo.MaxMemberCount);

            // No member record, or a guildID of 0, counts as having no guild.
            btnJoin.gameObject.SetActive(LocalMng.Instance.m_roleInfo.guildMemberInfo == null
                || LocalMng.Instance.m_roleInfo.guildMemberInfo.guildID == 0);
        }

        public void onClickJoin()
        {
            // Only the guild id is filled in; the server works out the rest of the join.
            var toGuildInfo = new GuildInfo();
            toGuildInfo.guildID = guildInfo.guildID;
            NetMng.Instance.SendProto(CmdEnum.GuildJoin, toGuildInfo);

            // The tab is changed only when the guild view is already showing, so
            // UITownGuild.Instance is not touched otherwise.
            if(IBaseUI<UITownGuild>.isSimpleShow())
            {
                UITownGuild.Instance.m_curTab = UITownGuild.Tab.eAuto;
            }
        }
    }

    /// <summary>
    /// Holds one member's data and layout settings for a grid cell, because UIGridDyn reuses cell
    /// objects as the list scrolls.
    /// </summary>
    public class GridDynItemGuildMember : UIGridDyn.IDynItem
    {
        public RoleInfo guildMemberInfo;
        int depthBase;
        bool drag;

        GameObject callBackObj;
        string callBackShow;
        string callBackHide;
        
        public GridDynItemGuildMember(RoleInfo guildMemberInfo, int depthBase, bool drag, GameObject callBackObj, string callBackShow, string callBackHide)
            : base()
        {
            this.guildMemberInfo = guildMemberInfo;
            this.depthBase = depthBase;
            this.drag = drag;
            this.callBackObj = callBackObj;
            this.callBackShow = callBackShow;
            this.callBackHide = callBackHide;
        }

        /// <summary>
        /// Runs when the grid creates a cell from the prefab, so depth, drag and parenting are set
        /// once here rather than on every show.
        /// </summary>
        public void OnCreate(string strItemName, GameObject prefabObj, Transform itemTrans)
        {
            ItemGuildMember itemObj = prefabObj.GetComponent<ItemGuildMember>();
            itemObj.setParent(depthBase, drag, itemTrans, Vector3.zero, Vector3.one);
        }

        public void OnItemShow(string strItemName, GameObject itemObj)
        {
            ItemGuildMember itemObjUI = itemObj.GetComponent<ItemGuildMember>();
            // A reused cell is rebound to this entry's member each time it becomes visible.
            itemObjUI.setData(this.guildMemberInfo);

            // The show and hide callbacks are each sent only when both the target object and that
            // method name are set.
            if (callBackObj != null && !string.IsNullOrEmpty(callBackShow))
            {
                callBackObj.SendMessage(callBackShow, itemObjUI, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void OnItemHide(string strItemName, GameObject goItem)
        {
            ItemGuildMember itemObj = goItem.GetComponent<ItemGuildMember>();

            if (callBackObj != null && !string.IsNullOrEmpty(callBackHide))
            {
                callBackObj.SendMessage(callBackHide, itemObj, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
