/*
 * Shows the random shop. reset() writes the local role's money and vip money labels, then lays out
 * one ItemStore cell per random-shop entry from LocalMng, reusing cells already created and
 * blanking any surplus. Role and store update messages rebuild the shop without moving the scroll.
 * Each refresh button asks for confirmation in UIMsgbox before sending StoreRandomRefresh, one
 * paying with an item and the other with diamonds.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITownRandomShop")]
	public class UITownRandomShop : IBaseUI<UITownRandomShop>
	{
		public UILabel m_labelMoney;
		public UILabel m_labelVipMoney;
		public UIScrollView m_storeScrollView;
		public UISprite m_storePanelBg;
		protected List<ItemStore> m_itemStores = new List<ItemStore>();
		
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
		
		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			// A true param3 keeps the scroll position; the update handler passes true, while false
			// or 0 scrolls back to the top.
			bool bResetScroll = !System.Convert.ToBoolean(param3);
			m_labelMoney.text = MonoSingleton<LocalMng>.Instance.m_roleInfo.money.ToString();
			m_labelVipMoney.text = MonoSingleton<LocalMng>.Instance.m_roleInfo.vipMoney.ToString();
			List<StoreItem> storeItems = MonoSingleton<LocalMng>.Instance.getStoreItemsByType(StoreType.eRandomShop, true);
			int num = storeItems.Count;
			int count = m_itemStores.Count;
			// Runs to the larger of entry count and cell count: existing cells get new data,
			// missing cells are created, and leftover cells are cleared with null rather than
			// destroyed.
			for (int i = 0, max = Mathf.Max(count, num); i < max; i++)
			{
				ItemStore itemStore = null;
				if (i < num)
				{
					StoreItem storeItem = storeItems[i];
					if (i < count)
					{
						itemStore = m_itemStores[i];
						itemStore.setData(storeItem, null, null);
					}
					else
					{
						itemStore = ItemStore.dynamicCreate(storeItem, null, m_storePanelBg.depth, true, m_storeScrollView.panel.cachedTransform);
						// Two columns 410 apart and rows 145 apart: for example, i = 3 lands in
						// column 1, row 1, at (205, -30).
						itemStore.cacheTrans.localPosition = new Vector3(-205f+(i%2)*410f, 115f-145*(i/2), 0f);
						m_itemStores.Add(itemStore);
					}
				}
				else if (i < count)
				{
					m_itemStores[i].setData(null, null, null);
				}
			}
			if (bResetScroll)
			{
				m_storeScrollView.InvalidateBounds();
				m_storeScrollView.SetDragAmount(0f, 0f, false);
			}
		}
		
		private void onSendLocalMsg(GameNet.Protocol.CMessage msg)
		{
			if (!isShow())
			{
				return;
			}
			switch (msg.m_protoBody.cmd)
			{
				case CmdEnum.lRoleInfoUpdate:
				case CmdEnum.lStoreUpdate:
				{
					reset(0, 0, true);
				}
					break;
				default:
					break;
			}
		}
		
		public void onClickRefreshByItem()
		{
			ItemInfoTab itemBase = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(205001);
			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
			UIMsgbox.option.strContent = string.Format("确定要刷新商店吗？\n需要消耗1个{0}\n[00ff00](每天00:00点自动刷新)", itemBase.formatName);
			UIMsgbox.option.callbackObj = gameObject;
			// UIMsgbox calls this method on the object by its string name, so the name must match
			// the private callback.
			UIMsgbox.option.callbackFun = "callbackRefreshByItem";
			UIMsgbox.option.contentLineWidth = 600;
			IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
			IBaseUI<UIMsgbox>.Instance.setParentUI(this);
		}
		
		private void callbackRefreshByItem(UIMsgbox.Ret ret)
		{
			if (ret.bOK)
			{
				ProtoInt param = new ProtoInt();
				// param 1 marks the item-paid refresh and param 0 the diamond-paid one; param2 is
				// 6 in both.
				param.param = 1;
				param.param2 = 6;
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreRandomRefresh, param);
			}
		}
		
		public void onClickRefreshByMoney()
		{
			int cost = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getRandomShopRefreshCost", new object[]{ StoreType.eRandomShop });
			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
			// {1} holds the colour tag, green when vip money covers the cost and red otherwise,
			// and {0} holds the cost.
			UIMsgbox.option.strContent = string.Format("确定要刷新商店吗？\n需要消耗{1}{0}钻石\n[00ff00](每天00:00点自动刷新)",
			                                           cost,
			                                           MonoSingleton<LocalMng>.Instance.m_roleInfo.vipMoney >= cost ? "[00ff00]" : "[ff0000]");
			UIMsgbox.option.callbackObj = gameObject;
			UIMsgbox.option.callbackFun = "callbackRefreshByMoney";
			UIMsgbox.option.contentLineWidth = 600;
			IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
			IBaseUI<UIMsgbox>.Instance.setParentUI(this);
		}
		
		private void callbackRefreshByMoney(UIMsgbox.Ret ret)
		{
			if (ret.bOK)
			{
				ProtoInt param = new ProtoInt();
				param.param = 0;
				param.param2 = 6;
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StoreRandomRefresh, param);
			}
		}
	}
}
