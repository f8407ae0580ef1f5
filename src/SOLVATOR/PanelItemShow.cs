/*
 * Fills an item's detail panel: the slot finds the item's table entry, then the labels get name,
 * kind, needs, power and attribute text for a vocation.
 */
using UnityEngine;

namespace SOLVATOR
{
	// an item's name, kind, needs, power and attributes
	[AddComponentMenu("GUIWidgets/PanelItemShow")]
	public class PanelItemShow : MonoBehaviour
	{
		public Transform m_cacheTrans;
		public ItemSlot m_slot;
		public UILabel m_labelName;
		public UILabel m_labelType;
		public UILabel m_labelNeed;
		public UILabel m_labelPower;
		public UILabel m_labelDesc;
		public UISprite m_imgEquipped;
		public UIButton m_btnClose;

		public void setData(VocationData vocData, Item item, bool isEquipped, string flagSprite)
		{
			m_slot.setData(item, null, flagSprite);
			ItemInfoTab itemBase = m_slot.itemBase;
			// Without a table entry the panel hides itself and no label is filled.
			if (itemBase == null)
			{
				gameObject.SetActive(false);
				return;
			}
			RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.m_roleInfo;
			// With no vocation given, the local role's vocation that the item needs is used for
			// the needs and attribute text.
			if (vocData == null)
			{
				vocData = roleInfo.getVocData(itemBase.needVocation);
			}
			m_labelName.text = item.name;
			m_labelType.text = string.Format("类别: {0}", itemBase.typeName);
			m_labelNeed.text = itemBase.formatNeed(vocData, roleInfo.level);
			// Zero or negative power leaves the label blank.
			m_labelPower.text = item.power <= 0 ? string.Empty : string.Format("战斗力 {0}", item.power);
			string desc = item.attrDesc(vocData);
			if (!string.IsNullOrEmpty(itemBase.desc))
			{
				// The table description comes after the attribute text with a blank line between
				// them; with no attribute text, no separator is added.
				desc += (string.IsNullOrEmpty(desc) ? string.Empty : "\n\n") + itemBase.desc;
			}
			m_labelDesc.text = desc;
			m_imgEquipped.gameObject.SetActive(isEquipped);
		}
	}
}
