/*
 * Shows how many coin purchases remain against the VIP allowance, and what the next purchase costs
 * and gives; on confirm it sends a buy request. It listens to LocalMng messages: role or store
 * updates redraw the panel, and a BuyCoinCrit message plays an effect and a sound. The listener is
 * registered in Awake and released in OnDestroy, but only while LocalMng still exists.
 */
namespace SOLVATOR {
	using UnityEngine;
	
	[AddComponentMenu("GUISingletons/UIBuyCoin")]
	public class UIBuyCoin : IBaseUI<UIBuyCoin> {
		public ItemSlot m_itemSlot;
		public UILabel m_labelRemainCount;
		public UILabel m_labelVipMoney;
		public UILabel m_labelMoney;
		public UIButton m_btnOK;
		public UIButton m_btnGotoVip;

		protected override void Awake()
		{
			base.Awake();
			IBaseUIShareData.regeditSceneReleaseUI(this);
			
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if( MonoSingleton<LocalMng>.HasInstance )
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}

		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			
			m_itemSlot.setData(null, null, null, "2120");
			VipInfoTab curVIPInfo = MonoSingleton<LocalMng>.Instance.getCurBaseVip();
			int storeID = (int) MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getBuyCoinStoreID");
			StoreItem hadBuyItem = MonoSingleton<LocalMng>.Instance.getStoreItem(storeID);
			// No store record means nothing has been bought yet.
			int hadBuyCount = hadBuyItem == null ? 0 : (int) hadBuyItem.hadBuyCount;
			// Example: an allowance of 5 with 2 bought shows 3/5 and the OK button; 7 bought
			// clamps to 0/5 and shows the VIP button instead.
			int remainCount = Mathf.Clamp(curVIPInfo.buyCoinCount - hadBuyCount, 0, curVIPInfo.buyCoinCount);
			if (remainCount > 0)
			{
				m_labelRemainCount.text = string.Format("[00ff00]{0}/{1}", remainCount, curVIPInfo.buyCoinCount);
				m_btnOK.gameObject.SetActive(true);
				m_btnGotoVip.gameObject.SetActive(false);
			}
			else
			{
				m_labelRemainCount.text = string.Format("[ff0000]{0}/{1}", remainCount, curVIPInfo.buyCoinCount);
				m_btnOK.gameObject.SetActive(false);
				m_btnGotoVip.gameObject.SetActive(true);
			}
			
			// The cost is looked up for the next purchase, hadBuyCount + 1, so the shown price
			// follows the tier of the coming buy.
			BuyCountCostInfoTab curBaseBuyCost = MonoSingleton<LocalMng>.Instance.getBuyCountCostBase(hadBuyCount + 1);
			m_labelVipMoney.text = curBaseBuyCost.buyCoinCost.Count.ToString();
			m_labelMoney.text = curBaseBuyCost.buyCoinGain.ToString();
		}
		
		void onSendLocalMsg(GameNet.Protocol.CMessage m)
		{
			// A hidden panel ignores messages, so updates that arrive while it is hidden are not
			// drawn until reset runs again.
			if (!isShow())
			{
				return;
			}
			switch (m.m_protoBody.cmd)
			{
				case CmdEnum.lRoleInfoUpdate:
				case CmdEnum.lStoreUpdate:
					reset(0, 0, 0);
					break;
				case CmdEnum.BuyCoinCrit:
				{
					MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_buyCoinCrit", new Vector3(0, 100), null, -1, -1);
					MonoSingleton<AudioMng>.Instance.playUISE("se_ui_buyCoinCrit");
				}
					break;
			}
		}

		public void onOK()
		{
			int storeID = (int) MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getBuyCoinStoreID");
			
			StoreItem buyItem = new StoreItem();
			buyItem.baseID = storeID;
			buyItem.buyCount = 1;
			
			// This only sends the request; the labels change when a later lStoreUpdate or
			// lRoleInfoUpdate message triggers reset.
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreBuy, buyItem);
		}
		
		public void onGotoVipPanel()
		{
			hide();
			
			UITownVIP.simpleShow(-1, 0, 0);
		}
	}
}
