/*
 * Shows one title entry in a list. dynamicCreate clones the shared prefab, places it under a
 * parent with setParent, then fills it with setData, which also reads the title's power from
 * LocalMng and compares it with the role's current title. The instance stays hidden until setData
 * gets a non-null record. Clicks are passed to the UITownTitle window, but only while it is shown.
 */
using UnityEngine;
namespace SOLVATOR
{
    /// <summary>
    /// 称号栏.
    /// </summary>
    [AddComponentMenu("GUIWidgets/ItemTitle")]
    public class ItemTitle : MonoBehaviour
    {
        /// <summary>
        /// Kept from the last setData call, null included, so it stays readable on the item handed
        /// to UITownTitle.onClickItem.
        /// </summary>
        public TitleInfoTab titleTab;				// 称号的基础表.

        // -- 基础组件
        public Transform cacheTrans;				// Transform

        // -- 称号栏
        public UISprite bg;
        public UIButton btnBG;				        // 按钮背景
        public UISprite imgIcon;					// 头像

        public UILabel txtPower;					// 评分
        public UISprite imgGained;					// 获得状态
        public UISprite imgFlag;					// 装备标识

        // -- 动态创建
        public static ItemTitle dynamicCreate(TitleInfoTab titleTab, bool isHaveGot, bool isHaveChanged, int depth, bool isDragable, Transform parent)
        {
            ItemTitle itemTitle = IBaseUIShareData.cloneUIPrefab("ItemTitle").GetComponent<ItemTitle>();
            itemTitle.setParent(depth, isDragable, parent, Vector3.zero, Vector3.one);
            itemTitle.setData(titleTab, isHaveGot, isHaveChanged);
            return itemTitle;
        }

        // -- 生命周期
        void Awake()
        {
            // Hides a freshly cloned instance; setData is what shows it, and only for a non-null
            // title.
            gameObject.SetActive(false);
        }

        // -- 操作
        // 设置为指定的父物体.
        /// <summary>
        /// 物品切换父物体.
        /// </summary>
        /// <param name="baseDepth">Depth.</param>
        /// <param name="isDragable">If set to <c>true</c> is dragable.</param>
        /// <param name="parent">Parent.</param>
        public void setParent(int baseDepth, bool isDragable, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            // 拖动检查
            UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
            // Any old drag component is removed before reparenting, and a new one is added
            // afterwards only when asked for, so a reused item does not keep drag behaviour it was
            // not given this time.
            if (null != dragScrollView)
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

        public void setData(TitleInfoTab titleTab, bool isHaveGot, bool isHaveChanged)
        {
            this.titleTab = titleTab;
            // A null title hides the item and skips every widget update, so the previous texts
            // stay in place.
            if (titleTab == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // 背景按钮.
            btnBG.SetState(UIButtonColor.State.Normal, true);
            // 头像
            imgIcon.spriteName = titleTab.icon;
            // The equip flag starts hidden on every call and is turned on only by the checks
            // below.
            imgFlag.gameObject.SetActive(false);
            // 评分
            int power = MonoSingleton<LocalMng>.Instance.getTitlePower(titleTab);
            txtPower.text = string.Format("战力 {0}", power.ToString());
            // 获得状态
            if (isHaveChanged)
            {
                // isHaveChanged takes precedence over isHaveGot; with both false the gained sprite
                // is disabled rather than blanked.
                imgGained.enabled = true;
                imgGained.spriteName = "cbyzb";
            }
            else if (isHaveGot)
            {
                imgGained.enabled = true;
                imgGained.spriteName = "yhd";
            }
            else
            {
                imgGained.enabled = false;
            }

            // Flag rule: an owned title is flagged when the role wears no title, or when its power
            // is strictly higher than the worn title's; for example 500 against a worn 400 shows
            // the flag, 400 against 400 does not. Unowned titles are not flagged.
            if (MonoSingleton<LocalMng>.Instance.m_roleInfo.curTitle == null)
            {
                if (isHaveGot)
                {
                    imgFlag.gameObject.SetActive(true);
                }
            }
            if (MonoSingleton<LocalMng>.Instance.m_roleInfo.curTitle != null)
            {
                if (isHaveGot)
                {
                    // The worn title's table row is found by its baseID; if no row is found the
                    // flag stays hidden.
                    TitleInfoTab tmptitle = MonoSingleton<ResTableMng>.Instance.getInfo<TitleInfoTab>(MonoSingleton<LocalMng>.Instance.m_roleInfo.curTitle.baseID);
                    if (tmptitle != null && power > MonoSingleton<LocalMng>.Instance.getTitlePower(tmptitle))
                    {
                        imgFlag.gameObject.SetActive(true);
                    }
                }
            }

            gameObject.SetActive(true);
        }

        public void onClickItem()
        {
            if (IBaseUI<UITownTitle>.Instance.isShow())
            {
                IBaseUI<UITownTitle>.Instance.onClickItem(this);
            }
        }
    }
}
