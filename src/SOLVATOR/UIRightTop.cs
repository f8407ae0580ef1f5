/*
 * Keeps a top-right in-battle bar in step with the unit the scene camera controls. An auto-battle
 * toggle mirrors that unit's AIEnable flag, and a home button asks for confirmation before loading
 * the town scene. Awake registers the view for scene release and subscribes to LocalMng messages,
 * and OnDestroy unsubscribes. An lCtrlUnit message re-runs reset, so the toggle follows a change
 * of controlled unit.
 */
using UnityEngine;

namespace SOLVATOR {
    [AddComponentMenu("GUISingletons/UIRightTop")]
    public class UIRightTop : IBaseUI<UIRightTop> {
        /// <summary>
        /// 自动战斗状态按钮
        /// </summary>
        public UIToggle m_autoAttack = null;

        protected override void Awake() {
            base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI(this);
            // network or message
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // network or message
            if (MonoSingleton<LocalMng>.HasInstance) {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param1, object param2, object param3) {
            base.reset(param1, param2, param3);

            Unit mainUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
            // With no controlled unit, the toggle keeps whatever state it already had.
            if (mainUnit != null) {
                m_autoAttack.value = mainUnit.AIEnable;
            }
        }

        void onSendLocalMsg(GameNet.Protocol.CMessage msg) {
            if (!isShow()) {
                return;
            }

            CmdEnum cmd = msg.m_protoBody.cmd;
            switch (cmd) {
            case CmdEnum.lCtrlUnit:
                reset(0, 0, 0);
                break;
            default:
                // do nothing
                break;
            }
        }
        
        public void OnClickHome() {
            // option is reached through the type, so it is cleared first to drop fields left by an
            // earlier caller.
            UIMsgbox.option.reset();
            UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
            UIMsgbox.option.strContent = (string)MonoSingleton<CSLightMng>.Instance.callCurEntryMemberFun("mapQuitTip");
            UIMsgbox.option.callbackObj = gameObject;
            // The callback is found by name on callbackObj, so renaming callbackClickHome breaks
            // the link with no compile error.
            UIMsgbox.option.callbackFun = "callbackClickHome";
            UIMsgbox.option.contentLineWidth = 600;
            IBaseUI<UIMsgbox>.simpleShow();
            IBaseUI<UIMsgbox>.Instance.setParentUI(this);
        }
        void callbackClickHome(UIMsgbox.Ret ret) {
            if (ret.bOK) {
                // go main city
                MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID, 0f);
            }
        }

        public void OnClickAuto() {
            Unit mainUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
            // Copies the toggle into the unit, the reverse direction of reset.
            if (mainUnit != null) {
                mainUnit.AIEnable = m_autoAttack.value;
            }
        }
	}
}
