/*
 * Shows one guild row of the world cup ranking: rank, name, score and the reward for that rank.
 * dynamicCreate places the row at 0.9 scale and fills it; unlike the other cells it keeps no
 * reference to the TopInfo it shows.
 */
using UnityEngine;

namespace SOLVATOR
{
    /// <summary>
    /// 世界杯排行榜单元格.
    /// </summary>
    [AddComponentMenu("GUIWidgets/ItemWCGuildRank")]
    public class ItemWCGuildRank : MonoBehaviour
    {
        // -- 基础组件
        public Transform cacheTrans;				// Transform

        // --世界杯榜单元格
        public UISprite bg;
        public UILabel rank;
        public UILabel labelName;
        public UILabel labelScore;
        public UILabel labelReward;
        public UISprite imgRewardType;

        // -- 动态创建
        public static ItemWCGuildRank dynamicCreate(TopInfo topInfo, int depth, bool isDragable, Transform parent)
        {
            ItemWCGuildRank itemView = IBaseUIShareData.cloneUIPrefab("ItemWCGuildRank").GetComponent<ItemWCGuildRank>();
            // Rows are scaled to 0.9 on every axis, where the other list cells use 1.
            itemView.setParent(depth, isDragable, parent, Vector3.zero, new Vector3(0.9f, 0.9f, 0.9f));
            itemView.setData(topInfo);
            return itemView;
        }

        // -- 生命周期
        void Awake()
        {
            gameObject.SetActive(false);
        }

        // -- 操作
        // 设置为指定的父物体
        public void setParent(int baseDepth, bool isDragable, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            // Depth order from bottom to top: background, rank, score, reward, name, reward icon.
            bg.depth = baseDepth + 1;
            rank.depth = baseDepth + 2;
            labelScore.depth = baseDepth + 3;
            labelReward.depth = baseDepth + 4;
            labelName.depth = baseDepth + 5;
            imgRewardType.depth = baseDepth + 6;

            // 拖动检查
            UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
            if (dragScrollView != null)
            {
                Destroy(dragScrollView);
            }
            // 更改父物体.
            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;
            // 拖动检查
            if (isDragable)
            {
                gameObject.AddComponent<UIDragScrollView>();
            }
        }

        // 设置数据信息
        public void setData(TopInfo topInfo)
        {
            // A null record hides the row and leaves its labels as they were.
            if (topInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            rank.text = string.Format("第{0}名", topInfo.rank);

            // The player's own guild is matched by name, not by id, and only when LocalMng holds
            // guild info; a match gets a different color tag.
            if (null != MonoSingleton<LocalMng>.Instance.m_selfGuildInfo && topInfo.name == MonoSingleton<LocalMng>.Instance.m_selfGuildInfo.guildName)
            {
                labelName.text = string.Format("{0}{1}", "[00aa00]", topInfo.name);
            }
            else
            {
                labelName.text = string.Format("{0}{1}", "[404040]", topInfo.name);
            }
            
            labelScore.text = topInfo.score.ToString();
            // The reward row is looked up with the rank as its key, so rank 3 reads row 3; the
            // amount is wrapped as guild money to get its icon and display count.
            int reward = MonoSingleton<ResTableMng>.Instance.getInfo<WorldCupGuildRankTab>((int)topInfo.rank).reward;
            CommonFlagData cfd = new CommonFlagData(CommonFlag.eGuildMoney, reward);
            imgRewardType.spriteName = cfd.BaseIcon;
            labelReward.text = cfd.Count.ToString();
        }
    }
}
