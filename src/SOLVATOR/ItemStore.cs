/*
 * Shows one shop or top-up entry: an item slot, name, discounted price, original price or promo
 * text, a purchase-limit line, a badge and an action button. dynamicCreate clones the prefab,
 * calls setParent to set draw depths and attach it under a parent, then calls setData to bind a
 * StoreItem and its StoreInfoTab row. setData fills the widgets from those two fields and from the
 * computed price and limit properties. Clicking the button either passes a top-up id to the
 * platform payment call or opens the shared quantity dialog, whose confirmation comes back through
 * onBuyOK and sends a buy request to the server.
 */
using UnityEngine;

namespace SOLVATOR
{
    /// <summary>
    /// 交易栏的所有商品.
    /// </summary>
    [AddComponentMenu("GUIWidgets/ItemStore")]
    public class ItemStore : MonoBehaviour
    {
        /// <summary>
        /// Per-player state holding the rebate, the remaining purchase count and the table id. It
        /// may be null, in which case prices get no rebate and the limit counts as zero.
        /// </summary>
        public StoreItem storeItem;						// 有一个持久化的购买物品结构.
        /// <summary>
        /// Static table row for the entry. When it is null, setData hides the widget and both
        /// computed properties return 0.
        /// </summary>
        public StoreInfoTab storeItemBase;				// 交易品的基础表.
        // 基础组件
        public Transform cacheTrans;					// Transform
        public UISprite bg;                             // 背景
        // 物品栏组件
        public ItemSlot slotView;                       // 物品栏
        public UISprite imgNameBg;                      // 名称背景
        public UILabel labelName;                       // 名称栏
        public UISprite imgVipMoney1;                   // 价格栏1的背景
        public UILabel labelVipMoney1;                  // 价格栏1
        public UILabel labelVipMoney2;                  // 价格栏2
        public UILabel labelRemain;                     // 剩余限购次数
        public UISprite imgFlag;                        // 标识栏
        public UISprite btnImg;                         // 按钮栏
        public UILabel btnLabel;                        // 按钮文字
        public UIButton btnOK;                          // 按钮

        // -- 统计
        // 获得经过打折后的价格.
        protected int CurSinglePrice
        {
            get
            {
                if (storeItemBase != null)
                {
                    // The rebate is in tenths of the full price, and the result rounds up. For
                    // example, price 99 with rebate 7 gives 99*7/10 = 69.3, shown as 70. A rebate
                    // of 0 or less means no discount.
                    if (storeItem != null && storeItem.rebate > 0)
                    {
                        return Mathf.CeilToInt(storeItemBase.singlePrice.Count * storeItem.rebate / 10.0f);
                    }
                    else
                    {
                        return storeItemBase.singlePrice.Count;
                    }
                }
                return 0;
            }
        }
        protected int MaxBuyCount
        {
            get
            {
                if (storeItemBase != null)
                {
                    // A positive buyCountWithVIP marks a limited item, whose bound is the player's
                    // remainCount (0 when there is no StoreItem). Unlimited items are capped at
                    // 9999 so the quantity dialog still gets a finite maximum.
                    if (storeItemBase.buyCountWithVIP > 0)
                    {
                        if (storeItem == null)
                            return 0;
                        else
                            return storeItem.remainCount;
                    }
                    else
                    {
                        return 9999;
                    }
                }
                return 0;
            }
        }

        // -- 动态创建
        public static ItemStore dynamicCreate(StoreItem item, StoreInfoTab baseData, int depth, bool isDragable, Transform parent)
        {
            // setParent places and layers the clone before setData runs, and setData activates it
            // only when a table row is found.
            ItemStore itemView = IBaseUIShareData.cloneUIPrefab("ItemStore").GetComponent<ItemStore>();
            itemView.setParent(depth, isDragable, parent, Vector3.zero, Vector3.one);
            itemView.setData(item, baseData);
            return itemView;
        }

        // -- 生命周期
        void Awake()
        {
            // The entry starts hidden, so a created but unbound entry never shows empty widgets.
            gameObject.SetActive(false);
        }

        // -- 操作
        // 设置为指定的父物体.
        public void setParent(int baseDepth, bool isDragable, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            // 背景
            bg.depth = baseDepth + 1;
            // 物品栏
            slotView.setParent(baseDepth + 2, isDragable, cacheTrans, slotView.cacheTrans.localPosition, slotView.cacheTrans.localScale);
            // Depths stack above baseDepth: frames at +1 and +3, text at +4 and +5, and the badge
            // at +10, so the badge draws over every other layer set here.
            imgNameBg.depth = baseDepth + 3;
            labelName.depth = baseDepth + 4;  // 名称
            imgVipMoney1.depth = baseDepth + 3;
            labelVipMoney1.depth = baseDepth + 4;
            labelVipMoney2.depth = baseDepth + 4;
            labelRemain.depth = baseDepth + 4;           // 限购物品的限购次数
            imgFlag.depth = baseDepth + 10;
            btnImg.depth = baseDepth + 4;
            btnLabel.depth = baseDepth + 5;

            // 拖动检查
            UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
            // Any existing drag component is removed before reparenting and added back only when
            // isDragable is set. This lets a repeated setParent call switch dragging off and
            // avoids piling up components.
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

        // 设置物品数据.
        public void setData(StoreItem item, StoreInfoTab baseData = null, string flagName = null)
        {
            storeItem = item;
            storeItemBase = baseData;
            // baseData is optional. When it is omitted, the row is looked up by storeItem.baseID,
            // and a baseID of 0 skips the lookup.
            if (storeItemBase == null && storeItem != null && storeItem.baseID != 0)
            {
                storeItemBase = MonoSingleton<ResTableMng>.Instance.getInfo<StoreInfoTab>(storeItem.baseID);
            }
            if (storeItemBase == null)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);

            // The slot, name and later the icon come from the row's template item, not from an
            // owned item.
            Item mockItem = storeItemBase.TempItem;

            // 物品栏
            slotView.setData(mockItem);
            labelName.text = mockItem.name;
            labelVipMoney1.text = CurSinglePrice.ToString();
            // With a rebate, the second price label shows the undiscounted price in
            // strike-through, and the badge uses a sprite named after the rebate value; for
            // example, rebate 8 gives rebate_8. In that case flagName is ignored.
            if (storeItem != null && storeItem.rebate > 0)
            {
                labelVipMoney2.text = string.Format("[333333]原价[s]{0}[/s]", storeItemBase.singlePrice.Count);
                imgFlag.gameObject.SetActive(true);
                imgFlag.spriteName = string.Format("rebate_{0}", storeItem.rebate);
            }
            else
            {
                labelVipMoney2.text = storeItemBase.rebateDesc;
                if (flagName == null)
                {
                    imgFlag.gameObject.SetActive(false);
                }
                else
                {
                    imgFlag.gameObject.SetActive(true);
                    imgFlag.spriteName = flagName;
                }
            }
            // 剩余限购次数
            int remainCount = storeItem == null ? 0 : storeItem.remainCount;
            if (storeItemBase.buyCountWithVIP > 0)
            {
                labelRemain.gameObject.SetActive(true);
                if (storeItemBase.needVip > 0)
                {
                    // The format arguments are out of order: {3} is the required VIP level, {2} is
                    // a color tag that changes when no purchases remain, and {0}/{1} is remaining
                    // over the limit.
                    labelRemain.text = string.Format("[333333]VIP{3}限购一次: {2}{0}/{1}", remainCount, storeItemBase.buyCountWithVIP, remainCount <= 0 ? "[990000]" : "[009900]", storeItemBase.needVip);
                }
                else
                {
                    labelRemain.text = string.Format("[333333]今日可购买: {2}{0}/{1}", remainCount, storeItemBase.buyCountWithVIP, remainCount <= 0 ? "[990000]" : "[009900]");
                }
            }
            else
            {
                labelRemain.gameObject.SetActive(false);
            }

            // Top-up prices are counted in hundredths of a yuan and shown in the largest non-zero
            // unit. For example, 650 shows 6元 (the remaining 50 is not shown), 50 shows 5角, and 5
            // shows 5分.
            if (storeItemBase.storeType == StoreType.eCharge)
            {
                // 充值项目
                int curPriceAll = CurSinglePrice;
                int curPriceYuan = curPriceAll / 100;
                int curPriceJiao = curPriceAll % 100 / 10;
                if (curPriceYuan > 0)
                    labelVipMoney1.text = string.Format("{0}元", curPriceYuan);
                else if (curPriceJiao > 0)
                    labelVipMoney1.text = string.Format("{0}角", curPriceJiao);
                else
                    labelVipMoney1.text = string.Format("{0}分", curPriceAll);
                imgVipMoney1.spriteName = new CommonFlagData(CommonFlag.eMoney, 0).BaseIcon;
                btnLabel.text = "充值";
                btnOK.isEnabled = true;
                // Ids 1 and 2 get a 购买 button and always show their description. Ids 3 to 8 show
                // it only while the matching charge1 to charge6 role flag is false. Any other id
                // keeps the limit line set above.
                if (storeItemBase.id == 1)
                {
                    btnLabel.text = "购买";
                    labelRemain.gameObject.SetActive(true);
                    labelRemain.text = "[aa00aa]" + storeItemBase.simpleDesc;
                }
                else if (storeItemBase.id == 2)
                {
                    btnLabel.text = "购买";
                    labelRemain.gameObject.SetActive(true);
                    labelRemain.text = "[aa00aa]" + storeItemBase.simpleDesc;
                }
                else if ((storeItemBase.id == 3 && !MonoSingleton<LocalMng>.Instance.m_roleInfo.charge1
                    || (storeItemBase.id == 4 && !MonoSingleton<LocalMng>.Instance.m_roleInfo.charge2
                    || (storeItemBase.id == 5 && !MonoSingleton<LocalMng>.Instance.m_roleInfo.charge3
                    || (storeItemBase.id == 6 && !MonoSingleton<LocalMng>.Instance.m_roleInfo.charge4)
                    || (storeItemBase.id == 7 && !MonoSingleton<LocalMng>.Instance.m_roleInfo.charge5)
                    || (storeItemBase.id == 8 && !MonoSingleton<LocalMng>.Instance.m_roleInfo.charge6)
                    ))))
                {
                    labelRemain.gameObject.SetActive(true);
                    labelRemain.text = "[aa00aa]" + storeItemBase.simpleDesc;
                }
            }
            else
            {
                // 商店物品
                imgVipMoney1.spriteName = storeItemBase.singlePrice.BaseIcon;
                btnLabel.text = "购买";
                // Shop items are buyable only while MaxBuyCount is positive and the player's VIP
                // level reaches needVip, whereas top-up buttons above are always enabled.
                btnOK.isEnabled = (MaxBuyCount > 0) && (storeItemBase.needVip <= MonoSingleton<LocalMng>.Instance.m_roleInfo.vip);
            }
        }

        /// <summary>
        /// 点击售卖按钮.
        /// </summary>
        public void onClickOK()
        {
            // Top-up entries go straight to the platform payment with the table id.
            if (storeItemBase.storeType == StoreType.eCharge)
            {
                // 平台支付。
                MonoSingleton<PlatformMng>.Instance.Pay(storeItemBase.id);
            }
            else
            {
                // 全局变量填充。
                UIInputNum.option.reset();
                // option is static state read by the dialog. The reset above clears settings left
                // by earlier callers, and everything must be filled before simpleShow opens the
                // dialog.
                UIInputNum.option.strTitle = "购买商品";
                UIInputNum.option.callbackObj = gameObject;
                // The dialog reports back through the method named here on callbackObj, which
                // names onBuyOK below.
                UIInputNum.option.callbackFun = "onBuyOK";
                UIInputNum.option.viewItem = slotView.item;
                UIInputNum.option.maxNum = MaxBuyCount;
                // The unit price keeps the currency flag of the table row but uses the discounted
                // amount, so the dialog works with the same price shown on the entry.
                UIInputNum.option.singlePrice = new CommonFlagData(storeItemBase.singlePrice.Flag, CurSinglePrice);
                UIInputNum.option.compareMoney = true;

                IBaseUI<UIInputNum>.simpleShow(0, 0, 0);
            }
        }

        /// <summary>
        /// 点击购买确认按钮确认要购买后的回调函数.
        /// </summary>
        void onBuyOK(object[] args)
        {
            // args[1] holds the chosen quantity as a boxed int. The request carries only the table
            // id and the count, and remainCount is not changed here, so the limit line changes
            // only when setData runs again.
            int buyCount = (int)args[1];
            StoreItem buyItem = new StoreItem();
            buyItem.baseID = storeItemBase.id;
            buyItem.buyCount = (uint)buyCount;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreBuy, buyItem);
        }
    }
}
