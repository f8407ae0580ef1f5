/*
 * Fills one ranking-list cell from a TopInfo record. dynamicCreate clones the prefab, setParent
 * stacks the widget depths and reparents it, and setData writes rank, avatar, level, a colored
 * name and a score line chosen by the ranking type. Clicking the avatar opens a player menu for
 * that entry.
 */
using UnityEngine;

namespace SOLVATOR
{
    /// <summary>
    /// 排行榜列表中的每一个单元格.
    /// </summary>
    [AddComponentMenu("GUIWidgets/ItemTop")]
    public class ItemTop : MonoBehaviour
    {
        public TopInfo topInfo;

        public TopType topType;					// 排行榜对应的类型.

        // -- 基础组件
        public Transform cacheTrans;				// Transform

        // -- 排行榜单元格
        public UISprite bg;
        public UILabel rank;
        public UISprite photoFrame;
        public UISprite photo;
        public UISprite lvFrame;
        public UILabel lv;
        public UILabel labelName;
        public UILabel labelPower;

        // -- 动态创建
        public static ItemTop dynamicCreate(TopInfo topInfo, TopType topType, int depth, bool isDragable, Transform parent)
        {
            ItemTop itemView = IBaseUIShareData.cloneUIPrefab("ItemTop").GetComponent<ItemTop>();
            itemView.setParent(depth, isDragable, parent, Vector3.zero, Vector3.one);
            itemView.setData(topInfo, topType);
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
            // Depths rise from baseDepth so later widgets draw over earlier ones; with baseDepth
            // 10 the background gets 11, the photo 13, its frame 14, and the name and score labels
            // share 17.
            bg.depth = baseDepth + 1;
            rank.depth = baseDepth + 2;
            photo.depth = baseDepth + 3;
            photoFrame.depth = baseDepth + 4;
            lvFrame.depth = baseDepth + 5;
            lv.depth = baseDepth + 6;
            labelName.depth = baseDepth + 7;
            labelPower.depth = baseDepth + 7;

            // 拖动检查
            UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
            // Drag handling is reset on each call: the existing component is destroyed and a new
            // one added only when isDragable is true.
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
        public void setData(TopInfo topInfo, TopType topType)
        {
            this.topInfo = topInfo;
            this.topType = topType;
            // Both fields are stored before the null check, so a null record clears them and hides
            // the cell.
            if (topInfo == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            rank.text = string.Format("第 {0} 名", topInfo.rank);
            photo.spriteName = topInfo.photo;
            lv.text = topInfo.level.ToString();
            // The name carries an NGUI color tag, one for the entry whose dbid matches the local
            // role and another for everyone else.
            labelName.text = string.Format("{0}{1}", (topInfo.dbid != MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid ? "[004488]" : "[00aa00]"), topInfo.formatName);
            // eMap shows the score as a star count, eLhmy shows the score as points, and every
            // other type shows the power value instead.
            if (topType == TopType.eMap)
            {
                labelPower.text = string.Format("星数: {0}", topInfo.score);
            }
            else if (topType == TopType.eLhmy)
            {
                labelPower.text = string.Format("积分: {0}", topInfo.score);
            }
            else
            {
                labelPower.text = string.Format("战斗力: {0}", topInfo.power);
            }
        }

        public void onClickPhoto()
        {
            UIPlayerMenu.showMenu_1(topInfo.dbid, topInfo.name);
        }
    }
}
