/*
 * Number-entry dialog that takes its setup from the static option object and returns the count by
 * SendMessage. reset lays out either a price view or a name view and shows the starting count.
 * resetInput clamps the typed number, updates the total price and its color, and enables or
 * disables the step buttons. The step handlers change the text by one, and onOK clamps again
 * before handing the count to the caller's object.
 */
using UnityEngine;
using System;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIInputNum")]
    public class UIInputNum : IBaseUI<UIInputNum>
    {
        public UILabel m_labelTitle;
        public ItemSlot m_itemSlot;
        public UILabel m_labelName;
        public GameObject m_groupMode1;
        public GameObject m_groupMode2;
        public UILabel m_labelSinglePrice;
        public UISprite m_imgSinglePrice;
        public UILabel m_labelWholePrice;
        public UISprite m_imgWholePrice;
        public UIInput m_inputNum;
        public UIButton m_reduceBtn;
        public UIButton m_addBtn;
        public UILabel m_labelOK;
        /// <summary>
        /// Static, so every opening of the dialog shares it. Fields keep the previous caller's
        /// values unless Option.reset is called, so callers fill it before the dialog is shown.
        /// </summary>
        public static Option option = new Option();

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            m_labelTitle.text = option.strTitle;
            m_itemSlot.setData(option.viewItem);

            // A non-null singlePrice picks the price layout: the unit price and the total, each
            // with the currency icon. Otherwise the item's name is shown.
            if (option.singlePrice != null)
            {
                // 多价格模式
                m_groupMode1.SetActive(false);
                m_groupMode2.SetActive(true);
                m_labelSinglePrice.text = option.singlePrice.Count.ToString();
                m_imgSinglePrice.spriteName = option.singlePrice.BaseIcon;
                m_imgWholePrice.spriteName = option.singlePrice.BaseIcon;
            }
            else
            {
                // 单价格模式
                m_groupMode1.SetActive(true);
                m_groupMode2.SetActive(false);
                m_labelName.text = option.viewItem.name;
            }

            // curNum is written as given; resetInput clamps it straight after.
            m_inputNum.value = option.curNum.ToString();
            m_labelOK.text = option.strBtnOK;

            resetInput();
        }

        private void resetInput()
        {
            // 检查输入框数值
            int num = Mathf.Clamp(ConfigUtility.ParseInt(m_inputNum.value), option.minNum, option.maxNum);
            // The text is parsed with ConfigUtility.ParseInt, clamped to minNum through maxNum and
            // written back, so out-of-range text is corrected.
            m_inputNum.value = num.ToString();

            if (option.singlePrice != null)
            {
                // 刷新金额
                int wholePrice = option.singlePrice.Count * num;
                // The red tag is added only when compareMoney is set and the owned money of the
                // price's Flag type is below the total. Example: price 50 times 3 gives 150; with
                // 120 owned it shows "[ff0000]150".
                string color = !option.compareMoney                 ? string.Empty :
                               MonoSingleton<LocalMng>.Instance.m_roleInfo.getMoney(option.singlePrice.Flag) >= wholePrice ? string.Empty : "[ff0000]";
                m_labelWholePrice.text = color + wholePrice.ToString();
            }


            // Each step button is disabled at its bound.
            m_reduceBtn.isEnabled = num > option.minNum;
            m_addBtn.isEnabled = num < option.maxNum;
        }

        public void onOK()
        {
            // Clamps again, so the callback never receives an out-of-range count. Equals(null)
            // also catches a destroyed GameObject. The receiver gets one object[] holding
            // viewItem, num and callbackParam, and DontRequireReceiver means a missing method
            // raises no error.
            int num = Mathf.Clamp(ConfigUtility.ParseInt(m_inputNum.value), option.minNum, option.maxNum);
            if (option.callbackObj != null && !option.callbackObj.Equals(null))
            {
                option.callbackObj.SendMessage(option.callbackFun, new object[] { option.viewItem, num, option.callbackParam }, SendMessageOptions.DontRequireReceiver);
            }
            hide();
        }

        public void onNumChange()
        {
            resetInput();
        }

        public void onNumReduce()
        {
            // 检查输入框数值
            int num = Mathf.Clamp(ConfigUtility.ParseInt(m_inputNum.value), option.minNum, option.maxNum);
            // The stepped value is not clamped here; at maxNum 9999 the text becomes 10000 until
            // resetInput or onOK clamps it.
            num -= 1;
            m_inputNum.value = num.ToString();
        }

        public void onNumAdd()
        {
            // 检查输入框数值
            int num = Mathf.Clamp(ConfigUtility.ParseInt(m_inputNum.value), option.minNum, option.maxNum);
            // Same stepping as onNumReduce, one upward, with no clamp after the step.
            num += 1;
            m_inputNum.value = num.ToString();
        }

        /// <summary>
        /// Settings a caller fills before showing the dialog; the defaults allow 1 to 9999 starting
        /// at 1.
        /// </summary>
        public class Option
        {
            public string strTitle = string.Empty;
            public GameObject callbackObj;
            public string callbackFun = string.Empty;
            public object callbackParam;
            public string strBtnOK = "确定";
            public Item viewItem;
            public CommonFlagData singlePrice;
            public int minNum = 1;
            public int maxNum = 9999;
            public int curNum = 1;
            public bool compareMoney;
            /// <summary>
            /// Restores every field to its declared default.
            /// </summary>
            public void reset()
            {
                this.strTitle = string.Empty;
                this.callbackObj = null;
                this.callbackFun = string.Empty;
                this.callbackParam = null;
                this.strBtnOK = "确定";
                this.viewItem = null;
                this.singlePrice = null;
                this.minNum = 1;
                this.maxNum = 9999;
                this.curNum = 1;
                this.compareMoney = false;
            }
        }
    }
}
