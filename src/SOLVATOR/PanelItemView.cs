/*
 * Wraps PanelItemShow with use and sell buttons: setData keeps the item, marks it equipped when
 * not local, and shows each button only for local items that allow it; the clicks send the item to
 * the server.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
	// an item of the bag or of an equipment slot, with use and sell for the local player
	[AddComponentMenu("GUIWidgets/PanelItemView")]
	public class PanelItemView : MonoBehaviour
	{
		public Transform m_cacheTrans;
		public PanelItemShow m_itemShow;
		public UIButton m_btnUse;
		public UIButton m_btnSell;
		public UIButton m_btnClose;

		protected Item m_item;

		public void setData(VocationData vocData, Item item, bool isLocal)
		{
			m_item = item;
			m_itemShow.setData(vocData, item, !isLocal, null);
			ItemInfoTab itemBase = m_itemShow.m_slot.itemBase;
			// Use shows for items usable from the bag and for all equipment; sell needs a positive
			// price; a missing table entry hides both buttons.
			m_btnUse.gameObject.SetActive(isLocal && itemBase != null && (itemBase.canBagUse || itemBase.type == ItemType.Equip));
			m_btnSell.gameObject.SetActive(isLocal && itemBase != null && itemBase.sellPrice > 0);
		}

		public void onClickUse()
		{
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ItemUse, m_item);
		}

		public void onClickSell()
		{
			// Selling sends an ItemList that holds just this item.
			ItemList items = new ItemList();
			items.items = new List<Item>();
			items.items.Add(m_item);
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.ItemSell, items);
		}
	}
}
