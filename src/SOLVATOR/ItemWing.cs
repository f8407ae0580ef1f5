/*
 * Displays one wing in the wing list, for owned and unowned wings alike. dynamicCreate clones the
 * prefab, places it, fills it from the table row and the optional owned Wing, then stores a
 * callback target and method name. The icon slot is pointed back at this object's OnClick, which
 * forwards the item to that callback with SendMessage. setData chooses between an owned view
 * showing remaining time and an unowned view with an optional VIP badge.
 */
using UnityEngine;
namespace SOLVATOR
{
    /// <summary>
    /// 翅膀栏.
    /// </summary>
    [AddComponentMenu("GUIWidgets/ItemWing")]
    public class ItemWing : MonoBehaviour
    {
        /// <summary>
        /// Both are kept from the last setData, so the callback receiver can read them from the
        /// item it is sent.
        /// </summary>
        public WingInfoTab wingInfoTab;				    // 翅膀的基础表.
        public Wing wing;					            // 拥有的翅膀

        // -- 基础组件
        public Transform cacheTrans;				    // Transform

        // -- 翅膀栏
        public UISprite bg;
        public ItemSlot slotIcon;                       // 图标
        public UILabel title;					        // 名称
        public UILabel needStar;					    // 星数
        public UILabel txtState;					    // 状态
        public UILabel txtAttr;					        // 属性
        public UISprite imgFlag;					    // 成就或者vip标志
        public UILabel labelFlag;					    // 成就或者vip标识栏内字
        public UIButton btnBG;				            // 按钮背景

        // 按钮回调参数
        public GameObject callBackObj;
        public string callBackFun;

        // -- 动态创建
        public static ItemWing dynamicCreate(WingInfoTab wingInfoTab, Wing wing, int depth, bool isDragable, Transform parent,
                                                GameObject callBackObj, string callBackFun)
        {
            ItemWing itemWing = IBaseUIShareData.cloneUIPrefab("ItemWing").GetComponent<ItemWing>();
            itemWing.setParent(depth, isDragable, parent, Vector3.zero, Vector3.one);
            itemWing.setData(wingInfoTab, wing);
            // The callback is stored after setData; it is only read when OnClick runs, so this
            // order does not affect the display.
            itemWing.callBackObj = callBackObj;
            itemWing.callBackFun = callBackFun;
            return itemWing;
        }

        // -- 生命周期
        void Awake()
        {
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

        public void setData(WingInfoTab wingInfoTab, Wing wing)
        {
            this.wingInfoTab = wingInfoTab;
            this.wing = wing;
            if (wingInfoTab == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            title.text = string.Format("{0}{1}", Quality.color(wingInfoTab.iq), wingInfoTab.name);

            // Each attribute-up entry is turned into text against a fresh empty attribute set, and
            // three spaces follow each entry, the last one included.
            UnitAttrSet dummyAttr = new UnitAttrSet();
            string tempStr = string.Empty;
            for (int i = 0, count = wingInfoTab.attrUPs.Length; i < count; i++)
            {
                tempStr = tempStr + MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(dummyAttr, wingInfoTab.attrUPs[i], true) + "   ";
            }
            txtAttr.text = tempStr;

            // A throwaway item record carrying only the wing's icon and quality lets the generic
            // ItemSlot draw it.
            ItemInfoTab tempItemInfo = new ItemInfoTab();
            tempItemInfo.icon = wingInfoTab.icon;
            tempItemInfo.quality = wingInfoTab.iq;
            slotIcon.setData(null, tempItemInfo, null);
            // The slot is given this object and the name OnClick as its callback, so a slot click
            // can reach the private OnClick below.
            slotIcon.callBackObj = gameObject;
            slotIcon.callBackFun = "OnClick";

            // A wing counts as owned only when present and not timed out; an expired wing falls
            // through to the unowned view.
            if (wing != null && !wing.isTimeout)
            {
                if (wing.isDressed)
                {
                    imgFlag.spriteName = "cbyzb";
                }
                else
                {
                    imgFlag.spriteName = "yhd";
                }

                uint curTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
                uint timeOut = MonoSingleton<NetMng>.Instance.utcToLocalTime(wing.timeout);
                // The times are unsigned, so the difference is taken only while the timeout is
                // still ahead; otherwise timeLeft stays 0 instead of wrapping around.
                uint timeLeft = 0;
                if (timeOut > curTime)
                {
                    timeLeft = timeOut - curTime;
                }
                // A converted timeout of zero shows the permanent text instead of a countdown.
                if (timeOut == 0)
                {
                    txtState.text = string.Format("永久拥有");
                }
                else if (timeLeft >= 24 * 3600)
                {
                    // A day or more shows days and hours, e.g. 90000 seconds gives 1 day 1 hour;
                    // below a day it shows hours and minutes, e.g. 5400 gives 1 hour 30 minutes.
                    txtState.text = string.Format("剩余:{0}天{1}时",
                                                  timeLeft / (24 * 3600),
                                                  (timeLeft % (24 * 3600)) / 3600);
                }
                else
                {
                    txtState.text = string.Format("剩余:{0}时{1}分",
                                                  timeLeft / 3600,
                                                  (timeLeft % 3600) / 60);
                }
                labelFlag.text = string.Empty;
            }
            else
            {
                // Unowned wings show a VIP badge with the required level when it is above zero,
                // and the empty badge otherwise.
                if (wingInfoTab.needVipLv > 0)
                {
                    imgFlag.spriteName = "jiaobiao";
                    labelFlag.text = string.Format("VIP{0}", wingInfoTab.needVipLv);
                }
                else
                {
                    imgFlag.spriteName = "empty";
                    labelFlag.text = string.Empty;
                }
                txtState.text = "未拥有";
            }
        }

        private void OnClick()
        {
            if (callBackObj != null)
            {
                // DontRequireReceiver makes a missing callback method be ignored rather than
                // reported.
                callBackObj.SendMessage(callBackFun, this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
