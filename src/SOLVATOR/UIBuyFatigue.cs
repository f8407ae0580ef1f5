/*
 * Handles buying fatigue in two modes, chosen by the Tab passed to reset. eShow fills a
 * description panel with the remaining purchases, the recovery interval, and countdowns to the
 * next point and to full. eBuy instead opens a UIMsgbox that offers the purchase, or a visit to
 * the VIP panel when no purchases remain. The message box calls back by method name on this
 * GameObject, and LocalMng updates redraw the current mode while the panel is shown.
 */
namespace SOLVATOR {
	using UnityEngine;
	
	[AddComponentMenu("GUISingletons/UIBuyFatigue")]
	public class UIBuyFatigue : IBaseUI<UIBuyFatigue> {
		public enum Tab {
			eShow,
			eBuy
		}
		
		public UISprite m_imgDesc;
		public UILabel m_labelDesc;
		
		protected Tab m_curTab;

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
			
			// param1 must be a boxed Tab; the refresh paths pass m_curTab back to keep the same
			// mode.
			m_curTab = (Tab) param1;
			
			VipInfoTab curVIPInfo = MonoSingleton<LocalMng>.Instance.getCurBaseVip();
			int storeID = (int) MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getBuyFatigueStoreID");
			StoreItem hadBuyItem = MonoSingleton<LocalMng>.Instance.getStoreItem(storeID);
			int hadBuyCount = hadBuyItem == null ? 0 : (int) hadBuyItem.hadBuyCount;
			// Clamped to the range 0 to the allowance, so purchases beyond the allowance show 0
			// rather than a negative count.
			int remainCount = Mathf.Clamp(curVIPInfo.buyFatigueCount - hadBuyCount, 0, curVIPInfo.buyFatigueCount);

			if (m_curTab == Tab.eShow)
			{
				m_imgDesc.gameObject.SetActive(true);
				int fatigueUpdateSecs = (int) MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFatigueUpdateSecs");
				string mTempDesc = string.Empty;
				mTempDesc += string.Format("可购买次数: {2}{0}/{1}[-]\n", remainCount, curVIPInfo.buyFatigueCount, remainCount <= 0 ? "[ff0000]" : "[00ff00]");
				// Seconds are shown as whole minutes, so 330 seconds becomes 5.
				mTempDesc += string.Format("恢复间隔: [00ff00]{0}分钟[-]\n", fatigueUpdateSecs / 60);
				
				int fullFatigue = (int) MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFullFatigue");
				if (MonoSingleton<LocalMng>.Instance.m_roleInfo.fatigueSimulation >= fullFatigue)
				{
					mTempDesc += "[ff0000]体力已恢复满";
				}
				else
				{
					int hh = MonoSingleton<LocalMng>.Instance.m_roleInfo.fatigueNextNeedTime;
					// Splits seconds into hh:mm:ss; for example, 3725 gives 01:02:05.
					mTempDesc += string.Format("下点恢复: {0:00}:{1:00}:{2:00}\n", hh / 3600, hh % 3600 / 60, hh % 60);
					int hh2 = MonoSingleton<LocalMng>.Instance.m_roleInfo.fatigueFullNeedTime;
					mTempDesc += string.Format("全部回满: {0:00}:{1:00}:{2:00}", hh2 / 3600, hh2 % 3600 / 60, hh2 % 60);
				}
				
				m_labelDesc.text = mTempDesc;
			}
			else
			{
				m_imgDesc.gameObject.SetActive(false);
				if (remainCount > 0)
				{
					BuyCountCostInfoTab curBaseBuyCost = MonoSingleton<LocalMng>.Instance.getBuyCountCostBase(hadBuyCount + 1);
					string mTempDesc = string.Format("是否花费{0}钻石购买{1}体力？", curBaseBuyCost.buyFatigueCost.Count, curBaseBuyCost.buyFatigueGain);
					mTempDesc += string.Format("\n(可购买次数: {2}{0}/{1}[-])", remainCount, curVIPInfo.buyFatigueCount, remainCount <= 0 ? "[ff0000]" : "[00ff00]");
					UIMsgbox.option.reset();
					UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
					UIMsgbox.option.strContent = mTempDesc;
					UIMsgbox.option.callbackObj = gameObject;
					// Given as a string together with callbackObj, so it must match the method
					// name below; renaming that method breaks the OK path.
					UIMsgbox.option.callbackFun = "callbackBuyFatigue";
					UIMsgbox.option.contentLineWidth = 600;
					UIMsgbox.option.delayHide = true;
					UIMsgbox.simpleShow(0, 0, 0);
					setParentUI(IBaseUI<UIMsgbox>.Instance);
				}
				else
				{
					UIMsgbox.option.reset();
					UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
					UIMsgbox.option.strContent = "[ff0000]今日购买次数已经用完\n[ffffff](提升VIP可以增加购买次数)";
					UIMsgbox.option.callbackObj = gameObject;
					UIMsgbox.option.callbackFun = "callbackGotoVipPanel";
					UIMsgbox.option.contentLineWidth = 600;
					UIMsgbox.option.delayHide = true;
					UIMsgbox.simpleShow(0, 0, 0);
					setParentUI(IBaseUI<UIMsgbox>.Instance);
				}
			}
		}
		
		protected override void Update()
		{
			base.Update();
			if (m_curTab == Tab.eShow)
			{
				// In eShow, any touch re-runs reset to redraw the countdowns, and the back key
				// closes the panel; eBuy relies on the message box instead.
				if (ConfigUtility.isTouchDown())
				{
					reset(m_curTab, 0, 0);
				}

				if (ConfigUtility.isBackKeyDown())
				{
					hide();
				}
			}
		}
		
		void onSendLocalMsg(GameNet.Protocol.CMessage m)
		{
			if (!isShow())
			{
				return;
			}
			switch (m.m_protoBody.cmd)
			{
				case CmdEnum.lRoleInfoUpdate:
				case CmdEnum.lStoreUpdate:
					// Passes m_curTab so a redraw keeps the current mode; in eBuy this opens the
					// message box again.
					reset(m_curTab, 0, 0);
					break;
			}
		}
		/// <summary>
		/// Sends a one-unit buy for the fatigue store entry only when OK was chosen; the panel
		/// hides on either answer.
		/// </summary>
		void callbackBuyFatigue(UIMsgbox.Ret ret)
		{
			if (ret.bOK)
			{
				int storeID = (int) MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getBuyFatigueStoreID");
				
				StoreItem buyItem = new StoreItem();
				buyItem.baseID = storeID;
				buyItem.buyCount = 1;
				
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreBuy, buyItem);
			}
			hide();
		}
		void callbackGotoVipPanel(UIMsgbox.Ret ret)
		{
			if (ret.bOK)
			{
				UITownVIP.simpleShow(-1, 0, 0);
			}
			hide();
		}
	}
}
