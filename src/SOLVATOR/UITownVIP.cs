/*
 * Shows the player's VIP level, their charge progress toward the next level, and the privilege
 * text of one VIP level the player can page through. reset recomputes everything from LocalMng's
 * role info and VIP table. param0 picks the level to view, and a negative value means the player's
 * own level. The page buttons and a role-info update message call reset with the viewed level, so
 * the browsing position survives refreshes. The charge button opens the store on its charge tab.
 */
using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UITownVIP")]
    public class UITownVIP : IBaseUI<UITownVIP>
    {
        public UILabel m_curVip;
        public UISlider m_nextVipProcessBar;
        public UILabel m_nextVipProcessLabel;
        public UILabel m_nextVip;
        public UILabel m_curViewVipPower;
        public UIScrollView m_descScrollView;
        public UILabel m_curViewVipDesc;
        public UIButton m_pageUp;
        public UIButton m_pageDown;

        /// <summary>
        /// Level whose privileges are shown, clamped to 0 through the maximum VIP level.
        /// </summary>
        protected int m_curViewVipLevel;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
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

        public override void reset(object param0, object param1, object param2)
        {
            base.reset(param0, param1, param2);

            RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.m_roleInfo;
            int vipLevel = (int)roleInfo.vip.Value;
            int maxi = MonoSingleton<LocalMng>.Instance.getMaxVipLevel();
            // Next level, capped at the maximum; it is read only while the player is below the
            // maximum.
            int vipLevelN = Mathf.Clamp(vipLevel + 1, 0, maxi);

            m_curVip.text = string.Format("VIP{0}", roleInfo.vip);
            if (vipLevel < maxi)
            {
                VipInfoTab baseVipN = MonoSingleton<LocalMng>.Instance.getBaseVipByVipLevel(vipLevelN);
                // The fill is total charge over the next level's requirement. For example, 300
                // charged of 500 needed gives a fill of 0.6, the label 300/500 and a hint of 200
                // more.
                m_nextVipProcessBar.value = ConfigUtility.safeDivide(roleInfo.totalChargeRmb, baseVipN.needRMB);
                m_nextVipProcessLabel.text = string.Format("{0}/{1}", roleInfo.totalChargeRmb, baseVipN.needRMB);
                m_nextVip.text = string.Format("再冲{0}元成为VIP{1}", baseVipN.needRMB - roleInfo.totalChargeRmb,
                    vipLevelN);
            }
            else
            {
                // At the maximum level the bar is full, the amount label is empty and a fixed text
                // replaces the hint.
                m_nextVipProcessBar.value = 1;
                m_nextVipProcessLabel.text = string.Empty;
                m_nextVip.text = "已经是最高级VIP";
            }

            // Convert.ToInt32 accepts any boxed integer and turns null into 0, so showing the
            // panel with a null param0 views VIP0.
            int paramVipLevel = System.Convert.ToInt32(param0);
            if (paramVipLevel >= 0)
            {
                m_curViewVipLevel = paramVipLevel;
            }
            else
            {
                m_curViewVipLevel = vipLevel;
            }
            // At level 0 the up button is hidden, because its -1 would fall into the own-level
            // branch above and not simply stay at 0.
            m_curViewVipLevel = Mathf.Clamp(m_curViewVipLevel, 0, maxi);

            VipInfoTab curViewVipBase = MonoSingleton<LocalMng>.Instance.getBaseVipByVipLevel(m_curViewVipLevel);

            m_curViewVipPower.text = string.Format("VIP{0}特权", m_curViewVipLevel);
            // Table text stores line breaks as a backslash followed by n, and they become real
            // newlines here.
            m_curViewVipDesc.text = curViewVipBase.powerDesc.Replace("\\n", "\n");
            UIHelper.hideCalNotification(m_curViewVipDesc.gameObject);

            // Each page button appears only when a neighbouring level exists in that direction.
            m_pageUp.gameObject.SetActive(m_curViewVipLevel > 0);
            m_pageDown.gameObject.SetActive(m_curViewVipLevel < maxi);

            m_descScrollView.InvalidateBounds();
            m_descScrollView.SetDragAmount(0, 0, false);
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (!isShow())
                return;

            CmdEnum curCmd = msg.m_protoBody.cmd;
            if (curCmd == CmdEnum.lRoleInfoUpdate)
            {
                // A role change redraws progress and keeps the viewed level.
                reset(m_curViewVipLevel, 0, 0);
            }
        }

        public void onPageUp()
        {
            reset(m_curViewVipLevel - 1, 0, 0);
        }

        public void onPageDown()
        {
            reset(m_curViewVipLevel + 1, 0, 0);
        }

        public void onClickCharge()
        {
            IBaseUI<UITownStore>.simpleShow(StoreType.eCharge, 0, 0);
        }
    }
}
