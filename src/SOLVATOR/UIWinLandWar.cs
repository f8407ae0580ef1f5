/*
 * Shows the result of a won land battle. reset fills the gold and VIP-currency gains and a default
 * message from the Land passed in, hides the details, and starts an animation that bounces the
 * banner in and then reveals them. Confirming loads the town scene and sends a LandFinish request
 * carrying the land's IDs, the win flag and the message.
 */
using System.Collections;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIWinLandWar")]
    public class UIWinLandWar : IBaseUI<UIWinLandWar>
    {
        public UISprite m_imgWin;

        public Transform m_lightTrans;

        public UILabel m_money;

        public UILabel m_vipMoney;

        public GameObject m_groupItems;

        public UIInput m_inputMsg;

        public UIButton m_btnOK;

        public GameObject m_groupToggles;

        public UIToggle[] m_toggles;

        protected Land m_land;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // param1 must be a Land. Its baseMoney also seeds the editable message.
            m_land = (Land)param1;
            m_money.text = string.Format("+{0}", m_land.baseMoney);
            m_vipMoney.text = string.Format("+{0}", m_land.vipMoney);
            m_inputMsg.value = string.Format("{0}金币我收下了哈~", m_land.baseMoney);
            // Selects the first toggle each time the panel opens.
            m_toggles[0].value = true;

            m_lightTrans.gameObject.SetActive(false);
            m_money.gameObject.SetActive(false);
            m_vipMoney.gameObject.SetActive(false);
            m_groupItems.gameObject.SetActive(false);
            m_inputMsg.gameObject.SetActive(false);
            m_btnOK.gameObject.SetActive(false);
            m_groupToggles.gameObject.SetActive(false);

            MonoSingleton<AudioMng>.Instance.playBG(null);
            MonoSingleton<AudioMng>.Instance.playUISE("win");
            StartCoroutine(runWinAnimation());
        }

        private IEnumerator runWinAnimation()
        {
            float winTime = 0.3f;
            Vector3 winOriScale = m_imgWin.cachedTransform.localScale;
            // The banner starts at three times its size and shrinks back to the scale captured
            // just above over winTime. The details are revealed only after that wait.
            m_imgWin.cachedTransform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
            iTween.ScaleTo(
                m_imgWin.gameObject,
                iTween.Hash(
                    "islocal", true,
                    "scale", winOriScale,
                    "time", winTime,
                    "easetype", iTween.EaseType.easeInBounce
                )
            );
            yield return new WaitForSeconds(winTime);

            m_lightTrans.gameObject.SetActive(true);
            m_money.gameObject.SetActive(true);
            m_vipMoney.gameObject.SetActive(true);
            m_groupItems.gameObject.SetActive(true);
            m_inputMsg.gameObject.SetActive(true);
            m_btnOK.gameObject.SetActive(true);

            yield return 0;
        }

        public void OnClickOK()
        {
            MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID, 0.0f, false);
            // Only the identifying fields, the win flag and the player's edited message go into
            // the request, not the money values.
            Land temp = new Land();
            temp.baseID = m_land.baseID;
            temp.dbid = m_land.dbid;
            temp.isWin = true;
            temp.msg = ConfigUtility.fixString(m_inputMsg.value);
            MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.LandFinish, temp);
        }
    }
}
