/*
 * Shows one purchase option for a wing: the duration, the price and the currency icon, with a
 * toggle marking the choice. dynamicCreate fills it from a CommonThreeFlag, and clicks are relayed
 * with the item itself to a callback object and method name that the caller sets on the public
 * fields.
 */
using UnityEngine;

namespace SOLVATOR
{
    /// <summary>
    /// 翅膀购买标签栏.
    /// </summary>
    [AddComponentMenu("GUIWidgets/ItemWingBuy")]
    public class ItemWingBuy : MonoBehaviour
    {
        /// <summary>
        /// Read by setData for the day count and price, and kept so the callback receiver can read
        /// the chosen option.
        /// </summary>
        public CommonThreeFlag ctf;                 // 需花费的金钱以及购买的时效

        // -- 基础组件
        public Transform cacheTrans;				// Transform

        // -- 购买栏
        public UILabel txtDay;                      // 时效
        public UILabel txtMoney;                    // 花费的金钱
        public UISprite imgMoney;                   // 金钱类型图标
        public UIToggle toggle;                     // 本购买栏的标识
        
        // -- 点击回调
        public GameObject callBackObj;				// 点击后回调对象
        public string callBackFun;					// 点击后回调函数

        // -- 动态创建
        public static ItemWingBuy dynamicCreate(CommonThreeFlag ctf, Transform parent)
        {
            ItemWingBuy itemWingBuy = IBaseUIShareData.cloneUIPrefab("ItemWingBuy").GetComponent<ItemWingBuy>();
            // Depth 1 and dragging are fixed for every purchase option created this way.
            itemWingBuy.setParent(1, true, parent, Vector3.zero, Vector3.one);
            itemWingBuy.setData(ctf);
            return itemWingBuy;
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

        public void setData(CommonThreeFlag ctf)
        {
            this.ctf = ctf;
            if (ctf == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // A count of zero shows the permanent text; any other count is shown as that many
            // days, e.g. 30 shows 30 with the day suffix.
            if (ctf.count != 0)
            {
                txtDay.text = string.Format("{0}天", ctf.count);
            }
            else
            {
                txtDay.text = string.Format("永久");
            }

            // eCoin gets one currency sprite and every other flag gets the other.
            if (ctf.cfd.Flag == CommonFlag.eCoin)
            {
                imgMoney.spriteName = "jinbi";
            }
            else
            {
                imgMoney.spriteName = "xingzuan";
            }
            txtMoney.text = ctf.cfd.Count.ToString();

            // The toggle is cleared on every fill, so a refilled item never starts selected.
            toggle.value = false;
        }

        private void OnClick()
        {
            // Nothing happens when no callback object is set; a missing method on it is ignored
            // because of DontRequireReceiver.
            if (callBackObj != null)
            {
                callBackObj.SendMessage(callBackFun, this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
