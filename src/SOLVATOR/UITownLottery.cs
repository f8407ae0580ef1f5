/*
 * The town lottery screen. Each button sends MapLottery with the kind of draw. Messages come from
 * LocalMng: a MapLottery reply shows a top tip with the item's name, and both that reply and
 * lRoleInfoUpdate refresh the free labels. Each label shows text only while LocalMng reports that
 * draw as free.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    // the town lottery: coin, ingot and devil draws, free when their time has come
    [AddComponentMenu("GUISingletons/UITownLottery")]
    public class UITownLottery : IBaseUI<UITownLottery>
    {
        public UIButton m_btnLotteryCoin;
        public UIButton m_btnLotteryIngot;
        public UIButton m_btnLotteryDevil;
        public UILabel m_labelFreeCoin;
        public UILabel m_labelFreeIngot;
        public UILabel m_labelFreeDevil;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            // Listens to LocalMng messages, not to NetMng.
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            LocalMng lm = MonoSingleton<LocalMng>.Instance;
            m_labelFreeCoin.text = lm.hasFreeTownLotteryCoin() ? "本次免费" : string.Empty;
            m_labelFreeIngot.text = lm.hasFreeTownLotteryIngot() ? "本次免费" : string.Empty;
            m_labelFreeDevil.text = lm.hasFreeTownLotteryDevil() ? "本次免费" : string.Empty;
        }

        void onSendLocalMsg(CMessage msg)
        {
            // Updates are skipped while the screen is hidden, and reset reads LocalMng again the
            // next time it opens.
            if (!isShow())
                return;
            if (msg.m_protoBody.cmd == CmdEnum.MapLottery)
            {
                Item item = (Item)msg.GetProtoObj(typeof(Item));
                IBaseUI<UIFloatMng>.Instance.genTopTip(string.Format("获得 {0}", item.name), 28);
            }
            // A draw or a role update can change whether a draw is free, so the labels are
            // rebuilt.
            if (msg.m_protoBody.cmd == CmdEnum.MapLottery || msg.m_protoBody.cmd == CmdEnum.lRoleInfoUpdate)
            {
                reset(0, 0, 0);
            }
        }

        // kind: 1 coin, 2 ingot, 3 devil
        void draw(int kind)
        {
            // The draw kind travels as ProtoInt.param.
            ProtoInt req = new ProtoInt();
            req.param = kind;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.MapLottery, req);
        }

        public void onClickLotteryCoin()
        {
            draw(1);
        }

        public void onClickLotteryIngot()
        {
            draw(2);
        }

        public void onClickLotteryDevil()
        {
            draw(3);
        }
    }
}
