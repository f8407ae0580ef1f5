/*
 * Shows the revive-wait panel: a countdown to a free revive and a paid-revive price. Callers set
 * the static countdown, price, revive count and both callbacks before showing it. Update refreshes
 * the countdown every frame; at zero it hides the panel and runs the free-revive callback. A paid
 * revive sends a request and waits for the server's MapReborn reply, which hides the panel and
 * runs the paid callback.
 */
using System;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIWaitForReborn")]
    public class UIWaitForReborn : IBaseUI<UIWaitForReborn>
    {
        public static float freeCountDown;

        public static int costVipMoneyCount;

        public static int costRebornCount;

        public static Action callbackRebornFree;

        public static Action callbackRebornCost;

        public UILabel m_freeCountDown;
        public UILabel m_costVipMoney;

        /// <summary>
        /// Absolute Utility.curTime at which the free revive fires, fixed in reset.
        /// </summary>
        private float m_freeCountDownEnd;

        #region 私有成员
        private int freeRemainSecond
        {
            get
            {
                if (m_freeCountDownEnd > Utility.curTime)
                {
                    // Rounds up, so 4.2 s left shows as 5, and the value reaches 0 only once the
                    // end time has passed.
                    return Mathf.CeilToInt(m_freeCountDownEnd - Utility.curTime);
                }
                return 0;
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            // Registered once per instance and released in OnDestroy.
            MonoSingleton<NetMng>.Instance.regeditListener(onPostNetMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // HasInstance is checked first so teardown does not go through Instance when no NetMng
            // exists.
            if (MonoSingleton<NetMng>.HasInstance)
            {
                MonoSingleton<NetMng>.Instance.releaseListener(onPostNetMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            m_freeCountDownEnd = Utility.curTime + freeCountDown;
            m_freeCountDown.text = string.Format(
                "免费复活倒计时: [00ff00]{0}秒", freeRemainSecond);
            // The price is tinted red when it exceeds the player's current vipMoney and green
            // otherwise.
            m_costVipMoney.text = string.Format(
                "{0}{1}",
                costVipMoneyCount > MonoSingleton<LocalMng>.Instance.m_roleInfo.vipMoney ?
                    "[ff0000]" : "[00ff00]",
                costVipMoneyCount
            );
        }

        private void onPostNetMsg(CMessage msg)
        {
            // Messages that arrive while the panel is hidden are ignored, so a MapReborn reply
            // that lands after the free revive has fired does not run the paid callback too.
            if (!isShow())
            {
                return;
            }
            CmdEnum cmd = msg.m_protoBody.cmd;
            switch (cmd)
            {
                case CmdEnum.MapReborn:
                    {
                        hide();
                        callbackRebornCost();
                    }
                    break;
                default:
                    break;
            }
        }

        protected override void Update()
        {
            base.Update();

            m_freeCountDown.text = string.Format(
                "免费复活倒计时: [00ff00]{0}秒", freeRemainSecond);

            if (freeRemainSecond == 0)
            {
                hide();
                callbackRebornFree();
            }
        }

        #region UI事件处理
        public void OnClickOK()
        {
            ProtoInt protoInt = new ProtoInt();
            // Sends the revive count plus one, the ordinal of the revive being bought.
            protoInt.param = costRebornCount + 1;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.MapReborn, protoInt);
        }

        /// <summary>
        /// Asks for confirmation and shows the seconds still left. CallbackQuit acts only when the
        /// player confirms.
        /// </summary>
        public void OnClickQuit()
        {
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = string.Format(
                "[00ff00]{0}秒[-]后免费复活\n确定要退出？", freeRemainSecond);
            UIMsgbox.option.callbackDelegate = CallbackQuit;
            UIMsgbox.option.contentLineWidth = 600;
            IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
            UIMsgbox.Instance.setParentUI(this);
        }
        #endregion

        private void CallbackQuit(bool ret, object param)
        {
            if (ret)
            {
                hide();
                MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID, 0.0f, false);
            }
        }
    }
}
