/*
 * A single message box whose whole setup lives in the shared static `option`. Callers fill it in,
 * then reset lays out the title, content, background and controls from it and sets the NGUI
 * depths. Update then reacts to the loading screen, runs the countdown to an automatic answer, and
 * animates a trailing "...". onOK and onCancel hide the box, either at once or on the next frame,
 * and report the answer to a delegate or through SendMessage with a Ret.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIMsgbox")]
    public class UIMsgbox : IBaseUI<UIMsgbox>
    {
        /// <summary>
        /// Payload sent through SendMessage when no delegate is set. onOK sets bOK to true, while
        /// onCancel leaves it at its default of false.
        /// </summary>
        public class Ret
        {
            public bool bOK;
            public object callBackParam;
        };

        /// <summary>
        /// When set, this delegate takes precedence, and SendMessage is not used at all.
        /// </summary>
        public delegate void MsgboxCallback(bool ret, object param);

        /// <summary>
        /// Chooses which controls reset shows, which label carries the countdown text, and which
        /// handler onTimeOut calls. NONE shows no control, yet a countdown still ends in onOK.
        /// </summary>
        public enum Style
        {
            NONE,
            ONE_OK_BTN,
            ONE_CANCEL_BTN,
            OK_CANCEL_BTN,
            CANCEL_OK_BTN,
            ONE_LABEL_OTHER
        }

        public class Option
        {
            public Style style = Style.NONE;
            public string strTitle = string.Empty;
            public string strContent = string.Empty;
            /// <summary>
            /// Seconds before onTimeOut fires. Any value of zero or below turns the countdown off.
            /// </summary>
            public float fCountdown = -1f;
            public GameObject callbackObj = null;
            public string callbackFun = string.Empty;
            public object callbackParam = null;
            public MsgboxCallback callbackDelegate = null;
            public string strBtnOK = "确  定";
            public string strBtnCancel = "取  消";
            public string strLabelOther = string.Empty;
            public bool monopolize = true;            // 是否独占
            public bool destoryWhenLoading = false;   // 切换界面是否关闭
            public bool hideWhenLoading = true;       // 切换界面是否隐藏
            public bool contentLeft = false;          // 内容是否靠左
            public int contentLineWidth = 240;
            public int contentFontSize = 24;
            /// <summary>
            /// Base depth for the box. Its widgets take this value plus 0 to 5, with the mask
            /// lowest and the button labels highest.
            /// </summary>
            public int nguiDepth = 600;
            public bool showMask = true;
            /// <summary>
            /// When true, the button handlers only flag the hide, and the next Update performs it.
            /// </summary>
            public bool delayHide = false;
            /// <summary>
            /// When true, clicking the mask hides the box without calling any callback.
            /// </summary>
            public bool maskClose = false;
            /// <summary>
            /// The countdown is measured from this time. Only reset() sets it, so a timed box needs
            /// Option.reset() called before its fields are filled.
            /// </summary>
            public float startTime;

            public void reset()
            {
                style = Style.NONE;
                strTitle = string.Empty;
                strContent = string.Empty;
                fCountdown = -1;
                callbackObj = null;
                callbackFun = string.Empty;
                callbackParam = null;
                callbackDelegate = null;
                strBtnOK = "确  定";
                strBtnCancel = "取  消";
                strLabelOther = string.Empty;
                monopolize = true;
                destoryWhenLoading = false;
                hideWhenLoading = true;
                contentLeft = false;
                contentLineWidth = 240;
                contentFontSize = 24;
                nguiDepth = 600;
                showMask = true;
                delayHide = false;
                maskClose = false;
                startTime = Time.realtimeSinceStartup;
            }
        };

        /// <summary>
        /// Shared by every use of the box. Update and the handlers read it live, so changing it
        /// while the box is open affects that box.
        /// </summary>
        public static Option option = new Option();
        public UILabel m_labelContent;
        public Transform m_btnOK;
        public UILabel m_labelOK;
        public Transform m_btnCancel;
        public UILabel m_labelCancel;
        public UILabel m_labelOther;
        public UISprite m_imgMask;
        /// <summary>
        /// Set by onOK or onCancel when delayHide is on, and cleared by reset.
        /// </summary>
        bool m_nextFrameHide = false;

        /// <summary>
        /// The checks run in order: a pending hide, then the destroy-on-loading case, then the
        /// hide-on-loading case. Each returns early, so while loading keeps the box transparent
        /// neither the countdown nor the dots update.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            //自动隐藏
            if (m_nextFrameHide)
            {
                hide();
                return;
            }

            //加载时销毁
            if (option.destoryWhenLoading && IBaseUI<UILoading>.isSimpleShow())
            {
                hide();
                return;
            }

            //加载时是否隐藏
            if (option.hideWhenLoading && IBaseUI<UILoading>.isSimpleShow())
            {
                // The box stays active but invisible. Time keeps running from startTime, so if the
                // countdown has expired by the end of loading, it fires on the first visible
                // frame.
                m_uiWidget.alpha = 0;
                return;
            }
            else
            {
                m_uiWidget.alpha = 1;
            }

            if (option.fCountdown > 0)
            {
                float pastTime = Time.realtimeSinceStartup - option.startTime;
                if (pastTime >= option.fCountdown)
                {
                    onTimeOut();
                    return;
                }
                // With fCountdown 5 and 2.3 s past, (int)2.7 + 1 gives "(3)", and at 4.9 s it
                // shows "(1)". "(0)" never appears because onTimeOut runs first.
                string sCountDown = string.Format("({0})", (int)(option.fCountdown - pastTime) + 1);
                switch (option.style)
                {
                    case Style.ONE_OK_BTN:
                    case Style.CANCEL_OK_BTN:
                        m_labelOK.text = option.strBtnOK + sCountDown;
                        break;
                    case Style.ONE_CANCEL_BTN:
                    case Style.OK_CANCEL_BTN:
                        m_labelCancel.text = option.strBtnCancel + sCountDown;
                        break;
                    case Style.ONE_LABEL_OTHER:
                        m_labelOther.text = option.strLabelOther + sCountDown;
                        break;
                }
            }

            //省略号效果
            const int nFrameCount = 30;
            // The dot animation advances only on every 30th frame.
            int nInterCount = Time.frameCount % nFrameCount;
            if (nInterCount == 0
                && option.strContent != null
                && option.strContent.Length >= 3)
            {
                // Index where the last three characters start. Only content that ends in "..." is
                // animated.
                int nStrLen = option.strContent.Length - 3;
                if (option.strContent.Substring(nStrLen) == "...")
                {
                    // Reads the label as displayed, which reset set to the full content, so its
                    // length matches. A "..." or ".  " ending becomes ".. ". Otherwise, the parity
                    // of frameCount / 60 picks ".  " or "...", and that parity flips between those
                    // ticks. The ending therefore cycles ".  ", ".. ", "...", ".. ".
                    string strCurrState = m_labelContent.text.Substring(nStrLen);
                    if (strCurrState == ".  " || strCurrState == "...")
                    {
                        m_labelContent.text = option.strContent.Substring(0, nStrLen) + ".. ";
                    }
                    else
                    {
                        int interval = Time.frameCount / 60 % 2;
                        m_labelContent.text = option.strContent.Substring(0, nStrLen) + (interval == 0 ? ".  " : "...");
                    }
                }
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            m_nextFrameHide = false;

            // Lays out the box from the static option, so option has to be filled before this
            // runs.
            TitleLable.text = option.strTitle;

            m_labelContent.text = option.strContent;
            m_labelContent.pivot = option.contentLeft ? 
                UIWidget.Pivot.Left:UIWidget.Pivot.Center;
            m_labelContent.width = option.contentLineWidth;
            m_labelContent.fontSize = option.contentFontSize;
            // printedSize is read only after width and font size are set, because it depends on
            // both.
            Vector2 v2ContentSize = m_labelContent.printedSize;
            // Printed text of 180x60, for example, is raised to 300x100, which makes the
            // background 350x200.
            v2ContentSize.x = Mathf.Max(300, v2ContentSize.x);
            v2ContentSize.y = Mathf.Max(100, v2ContentSize.y);
            BgSprite.width = (int)(v2ContentSize.x + 50);
            BgSprite.height = (int)(v2ContentSize.y + 100);
            m_labelContent.cachedTransform.localPosition =
                new Vector3(option.contentLeft ? v2ContentSize.x * -0.5f : 0, option.style == Style.NONE ? 0 : 20, 0);
            
            TitleLable.cachedTransform.localPosition =
                new Vector3(TitleLable.cachedTransform.localPosition.x, v2ContentSize.y * 0.5f + 20, 0);
            
            m_labelOK.text = option.strBtnOK;
            m_labelCancel.text = option.strBtnCancel;

            // Controls sit just below the content. For content 100 high, y is -60.
            float y = v2ContentSize.y * -0.5f - 10;
            switch (option.style)
            {
                case Style.NONE:
                    m_btnOK.gameObject.SetActive(false);
                    m_btnCancel.gameObject.SetActive(false);
                    m_labelOther.gameObject.SetActive(false);
                    break;
                case Style.ONE_OK_BTN:
                    m_btnOK.gameObject.SetActive(true);
                    m_btnCancel.gameObject.SetActive(false);
                    m_labelOther.gameObject.SetActive(false);
                    m_btnOK.localPosition = new Vector3(0, y, 0);
                    break;
                case Style.ONE_CANCEL_BTN:
                    m_btnOK.gameObject.SetActive(false);
                    m_btnCancel.gameObject.SetActive(true);
                    m_labelOther.gameObject.SetActive(false);
                    m_btnCancel.localPosition = new Vector3(0, y, 0);
                    break;
                case Style.OK_CANCEL_BTN:
                case Style.CANCEL_OK_BTN:
                    m_btnOK.gameObject.SetActive(true);
                    m_btnCancel.gameObject.SetActive(true);
                    m_labelOther.gameObject.SetActive(false);
                    // For content 300 wide, OK sits at x 75 and Cancel at x -75. Both two-button
                    // styles share this layout and differ only in countdown and timeout handling.
                    m_btnOK.localPosition = new Vector3(v2ContentSize.x * 0.25f, y, 0);
                    m_btnCancel.localPosition = new Vector3(v2ContentSize.x * -0.25f, y, 0);
                    break;
                case Style.ONE_LABEL_OTHER:
                    m_btnOK.gameObject.SetActive(false);
                    m_btnCancel.gameObject.SetActive(false);
                    m_labelOther.gameObject.SetActive(true);
                    m_labelOther.text = option.strLabelOther;
                    m_labelOther.cachedTransform.localPosition = new Vector3(0, y, 0);
                    break;
            }

            // The mask handler is reassigned on every reset, so a previous box's maskClose setting
            // does not carry over.
            if (option.maskClose)
            {
                UIEventListener.Get(m_imgMask.gameObject).onClick = onClickMask;
            }
            else
            {
                UIEventListener.Get(m_imgMask.gameObject).onClick = null;
            }            

            resetZOrder();
        }

        //重置深度
        void resetZOrder()
        {
            m_imgMask.depth = option.nguiDepth;
            BgSprite.depth = option.nguiDepth + 1;
            TitleLable.depth = option.nguiDepth + 2;
            m_labelContent.depth = option.nguiDepth + 2;
            m_labelOther.depth = option.nguiDepth + 3;

            UISprite s = null;
            UILabel l = null;

            s = m_btnOK.GetComponentInChildren<UISprite>();
            l = m_btnOK.GetComponentInChildren<UILabel>();
            if (s != null) { s.depth = option.nguiDepth + 4; }
            if (l != null) { l.depth = option.nguiDepth + 5; }

            s = m_btnCancel.GetComponentInChildren<UISprite>();
            l = m_btnCancel.GetComponentInChildren<UILabel>();
            if (s != null) { s.depth = option.nguiDepth + 4; }
            if (l != null) { l.depth = option.nguiDepth + 5; }

            // The mask is active only when monopolize is set.
            m_imgMask.gameObject.SetActive(option.monopolize);

            // Without showMask, the mask keeps an alpha of 0.01 instead of being turned off, so it
            // stays in place while nearly invisible.
            m_imgMask.alpha = option.showMask ? 0.78f : 0.01f;          
        }

        /// <summary>
        /// The hide, or the flag for it, happens before the callback. The delegate wins over
        /// SendMessage, and no callback runs when both are unset.
        /// </summary>
        public void onOK()
        {
            if (option.delayHide)
            {
                m_nextFrameHide = true;
            }
            else
            {
                hide();
            }

            if (option.callbackDelegate != null)
            {
                option.callbackDelegate(true, option.callbackParam);
            }
            else if (option.callbackObj != null && !option.callbackObj.Equals(null))
            {
                Ret retOk = new Ret();
                retOk.bOK = true;
                retOk.callBackParam = option.callbackParam;
                // DontRequireReceiver means that if no method named callbackFun exists, no error
                // is raised.
                option.callbackObj.SendMessage(option.callbackFun, retOk, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void onCancel()
        {
            if (option.delayHide)
            {
                m_nextFrameHide = true;
            }
            else
            {
                hide();
            }

            if (option.callbackDelegate != null)
            {
                option.callbackDelegate(false, option.callbackParam);
            }
            else if (option.callbackObj != null && !option.callbackObj.Equals(null))
            {
                // bOK is left false here, which marks the answer as a cancel.
                Ret retCanel = new Ret();
                retCanel.callBackParam = option.callbackParam;
                option.callbackObj.SendMessage(option.callbackFun, retCanel, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// The styles that show OK with a countdown answer OK, and those that show Cancel answer
        /// Cancel. NONE and ONE_LABEL_OTHER fall to the default and answer OK.
        /// </summary>
        void onTimeOut()
        {
            switch (option.style)
            {
                case Style.ONE_OK_BTN:
                case Style.CANCEL_OK_BTN:
                    onOK();
                    break;
                case Style.ONE_CANCEL_BTN:
                case Style.OK_CANCEL_BTN:
                    onCancel();
                    break;
                default:
                    onOK();
                    break;
            }
        }

        /// <summary>
        /// This hides immediately, ignoring delayHide, and no callback is sent.
        /// </summary>
        void onClickMask(GameObject go)
        {
            hide();
        }
    }
}
