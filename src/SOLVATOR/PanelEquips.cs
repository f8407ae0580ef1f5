/*
 * Shows eight equipment slots for a vocation and moves one shared highlight onto the chosen slot.
 * Slot index i maps to EquipPart value i + 1. Clicks on a slot come back into onClickEquip, which
 * moves the highlight and passes the clicked slot on to the panel's own callback object.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/PanelEquips")]
	public class PanelEquips : MonoBehaviour {

		public Transform m_cacheTrans;
		/// <summary>
		/// These arrays, and vocData.equips, are read at indexes 0 to 7, so each needs at least
		/// eight entries.
		/// </summary>
		public ItemSlot[] m_equipSlots;
		public UISprite[] m_equipFlags;
		public UISprite m_imgSelected;
	
		protected GameObject m_callbackObj;
		
		public EquipPart m_curSelectEp;

		void Awake()
		{
			m_imgSelected.gameObject.SetActive(false);
		}
		
		public void setData(VocationData vocData, EquipPart curSelectEp, bool showNewEquipFlag,GameObject callbackObj)
		{
			m_callbackObj = callbackObj;

			// Background name for each empty slot, in the same order as the slot index.
			string[] SELECTIMG_BACKGROUND ={"1003", "1005", "1022", "1000",
				"1021", "1002", "1020", "1001"};

			
			for (int i = 0; i < 8; ++i)
			{
				Item currEquip = vocData.equips[i];
				m_equipSlots[i].setData(currEquip, null, null, SELECTIMG_BACKGROUND[i], null);
				// Each slot reports its clicks to this panel, not directly to callbackObj.
				m_equipSlots[i].callBackObj = gameObject;
				m_equipSlots[i].callBackFun = "onClickEquip";
				m_equipFlags[i].gameObject.SetActive(false);
				// Only a selection between 1 and 8 moves the highlight here; otherwise setData
				// leaves the highlight as it was.
				if (i == (byte)curSelectEp - 1)
				{
					select(curSelectEp);
				}
			}
		}
		
		/// <summary>
		/// The highlight is reparented under the slot and its local transform reset, so it sits
		/// exactly on that slot. A part outside 1 to 8 hides it, and m_curSelectEp keeps its
		/// previous value.
		/// </summary>
		public void select(EquipPart ep)
		{
			for (int i = 0; i < 8; ++i)
			{
				if (i == (byte)ep - 1)
				{
					m_imgSelected.gameObject.SetActive(true);
					m_imgSelected.cachedTransform.parent = m_equipSlots[i].cacheTrans;
					m_imgSelected.cachedTransform.localPosition = Vector3.zero;
					m_imgSelected.cachedTransform.localRotation = Quaternion.identity;
					m_imgSelected.cachedTransform.localScale = Vector3.one;
					m_curSelectEp = ep;
					return;
				}
			}
			
			m_imgSelected.gameObject.SetActive(false);
		}
		
		
		private void onClickEquip(ItemSlot slot)
		{
			EquipPart selectEp = EquipPart.None;
			for (int i = 0; i < 8; ++i)
			{
				if (m_equipSlots[i] == slot)
				{
					// Index 2 becomes EquipPart 3, which is the reverse of the i == ep - 1 test in
					// select.
					selectEp = (EquipPart)(byte)(i + 1);
					break;
				}
			}
			
			// A slot not found here leaves selectEp as None, which hides the highlight.
			select(selectEp);
			
			if (m_callbackObj != null)
			{
				// The clicked slot is forwarded, not the EquipPart.
				m_callbackObj.SendMessage("onClickEquip", slot, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
