using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
	// a titled grid of item slots (bag, recover list)
	[AddComponentMenu("GUIWidgets/PanelItems")]
	public class PanelItems : MonoBehaviour
	{
		public UISprite m_bg;
		public UILabel m_labelTitle;
		public UILabel m_labelCount;
		public UIScrollView m_scrollView;

		protected List<ItemSlot> m_slots = new List<ItemSlot>();
		protected List<Item> m_items;

		public float Alpha
		{
			get { return m_bg.alpha; }
			set { m_bg.alpha = value; }
		}

		public void setData(string title, VocationData vocData, List<Item> items, int num, int capacity, bool resetScroll, GameObject callBackObj, string callBackFun)
		{
			m_items = items;
			m_labelTitle.text = title;
			m_labelCount.text = capacity > 0 ? string.Format("{0}/{1}", num, capacity) : string.Empty;
			for (int i = 0, imax = Mathf.Max(items.Count, m_slots.Count); i < imax; i++)
			{
				if (i >= m_slots.Count)
				{
					ItemSlot slot = ItemSlot.dynamicCreate(null, null, m_bg.depth, true, m_scrollView.panel.cachedTransform, callBackObj, callBackFun);
					slot.cacheTrans.localPosition = new Vector3(-150f + i % 4 * 100f, 150f - i / 4 * 100f, 0f);
					m_slots.Add(slot);
				}
				// flag 1: stronger than what its hero wears there; flag 2: only stronger at the same strengthen level
				Item item = i < items.Count ? items[i] : null, worn = wornOf(item);
				bool better = worn != null && item.power > worn.power;
				m_slots[i].setData(item, null, better ? "up" : null, null, worn != null && !better && item.powerMax > worn.powerMax ? "up2" : null);
			}
			if (resetScroll)
			{
				m_scrollView.InvalidateBounds();
				m_scrollView.SetDragAmount(0f, 0f, false);
			}
		}

		// the equipment the item's hero wears in the item's part (none for other items)
		static Item wornOf(Item item)
		{
			ItemInfoTab tab = item == null ? null : item.itemBase;
			VocationData voc = tab == null || tab.type != ItemType.Equip ? null : MonoSingleton<LocalMng>.Instance.m_roleInfo.getVocData(tab.needVocation);
			return voc == null ? null : voc.equips[(byte)tab.equipPart - 1];
		}

		// the shown copy of an item (same dbid) after the list was refreshed
		public Item findNewItem(Item item)
		{
			if (item == null || m_items == null)
			{
				return null;
			}
			return m_items.Find(delegate(Item one) { return one.dbid == item.dbid; });
		}
	}
}
