/*
 * Runs an equipment recycling screen. With refreshData set, reset gathers the bag's equipment into
 * a whole list. It then shows the items not chosen for recycling in the bag panel and the chosen
 * items in the recycle panel, and totals what the chosen items yield into the result slots.
 * Clicking an item moves it between the two lists, sometimes after a confirm box, and each move
 * calls reset without reloading. Bag or role updates reload everything while the screen is shown,
 * and OK sends the chosen list as an ItemSell message.
 */
using UnityEngine;
using GameNet.Protocol;
using System.Collections.Generic;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITownRecover")]
	public class UITownRecover : IBaseUI<UITownRecover>
	{
		public PanelItems m_bagItemsPanel;
		public PanelItems m_recoverItemsPanel;
		public ItemSlot[] m_resultSlots;
		public UILabel[] m_resultNums;
		
		public UIButton m_btnSmartPut;
		public UIButton m_btnOK;

		protected List<Item> m_listWholeItems = new List<Item>();
		protected List<Item> m_listRecoverItem = new List<Item>();
		
		/// <summary>
		/// Rebuilt on every read as the whole list minus the recycle list, so an item appears in
		/// only one panel. Callers get a new list each time.
		/// </summary>
		protected List<Item> m_listBagItem
		{
			get
			{
				List<Item> list = new List<Item>();
				for (int i=0,imax=m_listWholeItems.Count; i<imax; ++i) {
					if (m_listRecoverItem.Contains(m_listWholeItems[i]) == false) {
						list.Add(m_listWholeItems[i]);
					}
				}
				return list;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();

			IBaseUIShareData.regeditSceneReleaseUI(this);

			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if (MonoSingleton<LocalMng>.HasInstance) {
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}

		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);

			// param2 reloads the bag and clears both lists; param3 only drives panel animation.
			// Local moves call reset(0, false, false), which keeps the current recycle choices.
			bool refreshData = System.Convert.ToBoolean(param2);
			bool anim = System.Convert.ToBoolean(param3);

			if (refreshData) {
				m_listWholeItems.Clear();
				m_listRecoverItem.Clear();
				ItemList items = MonoSingleton<LocalMng>.Instance.getBagItemList();
				for (int i=0, imax=(items == null ||  items.items == null) ? 0 : items.items.Count; i <imax; ++i) {
					Item item = items.items[i];
					// Only items with a positive baseID whose table entry is of type Equip are
					// kept; everything else in the bag is skipped.
					if (item.baseID > 0) {
						ItemInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(item.baseID);
						if (tab != null) 
						{
							switch (tab.type) 
							{
							case ItemType.Equip:
								{
									m_listWholeItems.Add(item);
								}
								break;
							}
						}
					}
				}
			}

			List<Item> bagItems = m_listBagItem;

			m_bagItemsPanel.setData(
				"背 包",
				null,
				bagItems,
				0,
				0,
				anim,
				gameObject,
				"onClickBagItem"
			);

			m_recoverItemsPanel.setData(
				"回 收",
				null,
				m_listRecoverItem,
				0,
				0,
				anim,
				gameObject,
				"onClickRecoverItem"
			);
			
			m_btnSmartPut.isEnabled = bagItems.Count > 0;

			resetResults();
		}

		private void resetResults()
		{
			List<CommonFlagData> listResults = new List<CommonFlagData>();
			
			// Four result rows are seeded at zero: coin, two fixed IDs and the universal fragment
			// ID from the script call. They always occupy the first slots, even with nothing
			// chosen.
			listResults.Add(new CommonFlagData(CommonFlag.IRCoin, 0));
			listResults.Add(new CommonFlagData(201001, 0));
			listResults.Add(new CommonFlagData(201002, 0));
			int UnivrsalFragmentID = (int)(MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getUniversalFragmentID"));
			listResults.Add(new CommonFlagData(UnivrsalFragmentID, 0));
			
			foreach (Item item in m_listRecoverItem) {
				// resolves holds the coin amount at index 0, then (id, count) pairs. For {50,
				// 201001, 3, 999, 2}, (5-1)/2 = 2 pairs: coin +50, row 201001 +3, and a new row
				// for 999 with 2.
				int[] resolves = item.resolves;
				if (resolves != null) {
					listResults[0].Count += resolves[0];
					for (int j=0, jmax=(resolves.Length - 1) / 2; j<jmax; ++j) {
						int itemID = resolves[j * 2 + 1];
						int cnt = resolves[j * 2 + 2];
						if (itemID == 0 || cnt == 0)
							continue;
						System.Predicate<CommonFlagData> pred = (CommonFlagData commonFlagData) => {
							return commonFlagData.ID == itemID;
						};
						CommonFlagData data = listResults.Find(pred);
						if (data == null) {
							listResults.Add(new CommonFlagData(itemID, cnt));
						} else {
							data.Count += cnt;
						}
					}
				}
			}
			
			int listResultsCnt = listResults.Count; 
			
			for (int i=0, imax=m_resultSlots.Length; i<imax; ++i) {
				if (i < listResultsCnt) {
					CommonFlagData data = listResults[i];
					int cnt = data.Count;
					// The slot is given a count of 1 and the real total goes to the label instead.
					// The list is local, so this change is not kept.
					data.Count = 1;
					m_resultSlots[i].setDataEx(data);

					m_resultNums[i].text = string.Format(": x{0}",cnt);
				} else {
					// Slots past the number of results are cleared; results past the number of
					// slots are not shown.
					m_resultSlots[i].setDataEx(null);
					m_resultNums[i].text = ": ";
				}
			}

			m_btnOK.isEnabled = m_listRecoverItem.Count > 0;
		}
		
		private void onSendLocalMsg(CMessage cmd)
		{
			if (isShow() == false)
				return;
			
			switch (cmd.m_protoBody.cmd) {
			case CmdEnum.lRoleInfoUpdate:
			case CmdEnum.lBagItemUpdate:
				reset(0, true, true);
				break;
			}
		}
		
		public void onClickBagItem(ItemSlot slot)
		{
			// flag2 is checked before flag1, so an item showing both flags gets the same-level
			// warning.
			if (slot.flag2.gameObject.activeSelf) {
				UIMsgbox.option.reset();
				
				UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
				UIMsgbox.option.strContent = string.Format("确定将{1}{0}[-]放入回收栏中?\n[ff0000](该装备与穿戴装备强化等级相同时\n该装备战力更高)",
					slot.item.name, Quality.color(slot.item.quality));
				UIMsgbox.option.callbackObj = gameObject;
				UIMsgbox.option.callbackFun = "callbackClickBagItem";
				UIMsgbox.option.callbackParam = slot.item;	
				UIMsgbox.option.contentLineWidth = 600;
				
				IBaseUI<UIMsgbox>.simpleShow();
			} else if (slot.flag1.gameObject.activeSelf) {
				UIMsgbox.option.reset();
				
				UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
				UIMsgbox.option.strContent = string.Format("确定将{1}{0}[-]放入回收栏中?\n[ff0000](该装备比穿戴装备战力高)",
					slot.item.name, Quality.color(slot.item.quality));
				UIMsgbox.option.callbackObj = gameObject;
				UIMsgbox.option.callbackFun = "callbackClickBagItem";
				UIMsgbox.option.callbackParam = slot.item;
				UIMsgbox.option.contentLineWidth = 600;
				
				IBaseUI<UIMsgbox>.simpleShow();
			} else {
				// With neither flag set, a confirmed result is built and the callback runs
				// directly, with no dialog.
				UIMsgbox.Ret r = new UIMsgbox.Ret();
				r.bOK = true;
				r.callBackParam = slot.item;
				callbackClickBagItem(r);
			}
		}

		private void callbackClickBagItem(UIMsgbox.Ret r)
		{
			if (r.bOK) {
				Item item = (Item)r.callBackParam;
				m_listRecoverItem.Add(item);
				reset(0, false, false);
			}
		}

		public void onClickRecoverItem(ItemSlot slot)
		{	
			// After removal, reset puts the item back into the bag panel because the bag list is
			// derived.
			m_listRecoverItem.Remove(slot.item);
			reset(0, false, false);
		}

		public void onClickSmartPutin()
		{
			// The property returns a fresh copy, so adding to the recycle list inside the loop
			// does not disturb the enumeration.
			foreach (Item item in m_listBagItem) {
				ItemInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(item.baseID);
				VocationData vocData = MonoSingleton<LocalMng>.Instance.m_roleInfo.getVocData(tab.needVocation);
				if (vocData != null) {
					// equipPart is used as a 1-based index into equips. An item stays in the bag
					// if its power or powerMax beats the equipped piece. Without vocation data it
					// is always added.
					if (item.power > vocData.equips[(byte)tab.equipPart - 1].power) {
						continue;
					} else if (item.powerMax > vocData.equips[(byte)tab.equipPart - 1].powerMax) {
						continue;
					}
				}
				
				m_listRecoverItem.Add(item);
			}
			
			reset(0, false, false);
		}
		
		public void onClickRecoverOK()
		{
			if (m_listRecoverItem.Count == 0)
				return;

			ItemList items = new ItemList();
			// The recycle list itself is sent and is not cleared here. It is only emptied by a
			// reset with refreshData set.
			items.items = m_listRecoverItem;
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ItemSell, items);
		}
	}
}
