/*
 * Shows details for one equipment item: slot icon, name, type, level need, power and a text that
 * joins its stat lines with the base description. The panel listens to local messages for its
 * whole life and plays effect and sound when an equipment upgrade result arrives while it is
 * visible.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/PanelEquipStr")]
	public class PanelEquipStr : MonoBehaviour {

		public Transform m_cacheTrans;

		public ItemSlot m_curViewItemSlot;
		public UILabel m_labelViewItemName;
		public UILabel m_labelViewItemType;
		public UILabel m_labelViewItemNeedLevel;
		public UILabel m_labelViewItemPower;
		public UILabel m_labelViewItemDesc;
		public UIScrollView m_scrollViewItemAttr;

		public GameObject m_groupEquipStrCost;
		public UILabel m_labelCostMoney;
		public ItemSlot m_slotCostStuff1;
		public ItemSlot m_slotCostStuff2;
		public UIButton m_equipStrBtnOK;
		
		public UIButton m_btnClose;

		protected Transform m_eftBtnOK;

		/// <summary>
		/// The listener is registered on Awake and released in OnDestroy, so it stays live while
		/// the panel is hidden.
		/// </summary>
		void Awake()
		{
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}

		void OnDestroy()
		{
			// Release only while the singleton still exists, since it may already be gone during
			// shutdown.
			if(MonoSingleton<LocalMng>.HasInstance)
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}

		/// <summary>
		/// The slot is filled first because every later field is read back from m_curViewItemSlot.
		/// </summary>
		public void setData(VocationData vocData, Item item, bool showNext = true)
		{
			m_curViewItemSlot.setData(item, null, null, null, null);
			// With no base item, the text fields are cleared, apart from the type label, and the
			// method returns before the scroll reset.
			if (m_curViewItemSlot.itemBase == null)
			{
				m_labelViewItemName.text = string.Empty;
				m_labelViewItemNeedLevel.text = string.Empty;
				m_labelViewItemPower.text = string.Empty;
				m_labelViewItemDesc.text = string.Empty;

				m_groupEquipStrCost.SetActive(false);
				return;
			}
			else
			{
				m_labelViewItemName.text = m_curViewItemSlot.item.name;
				m_labelViewItemType.text = string.Format("类别: {0}", m_curViewItemSlot.itemBase.typeName);
				m_labelViewItemNeedLevel.text = m_curViewItemSlot.itemBase.formatNeed(vocData, MonoSingleton<LocalMng>.Instance.m_roleInfo.level);
				int power = m_curViewItemSlot.item.power;
				m_labelViewItemPower.text = (power <= 0) ? string.Empty : string.Format("战斗力 {0}", power);

				string desc = string.Empty;
				// showNext picks the stat text that also includes next-level values.
				if(showNext)
				{
					desc += m_curViewItemSlot.item.attrDescWithNext(vocData);
				}
				else
				{
					desc += m_curViewItemSlot.item.attrDesc(vocData);
				}
				
				if (!string.IsNullOrEmpty(m_curViewItemSlot.itemBase.desc))
				{
					// A blank line is inserted only when both parts exist, so a single part has no
					// stray gap.
					if (!string.IsNullOrEmpty(desc))
					{
						desc += "\n\n";
					}
					desc += m_curViewItemSlot.itemBase.desc;
				}
				m_labelViewItemDesc.text = desc;
				
				// The cost group is hidden in both branches of this method.
				m_groupEquipStrCost.SetActive(false);
			}

			UIHelper.hideCalNotification(m_labelViewItemDesc.gameObject);

			m_scrollViewItemAttr.InvalidateBounds();
			m_scrollViewItemAttr.SetDragAmount(0.0f, 0.0f, false);
		}
		
		public void onEquipStrOK()
		{
		}

		private void onSendLocalMsg(GameNet.Protocol.CMessage recvMsg)
		{
			// Messages that arrive while the panel is hidden are ignored, since the listener stays
			// registered.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			CmdEnum cmd = recvMsg.m_protoBody.cmd;
			if (cmd == CmdEnum.StrengthenEquip)
			{
				MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_xulie_5", Vector3.zero, m_curViewItemSlot.cacheTrans, -1.0f, -1.0f);
				MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_qingahua", new Vector3(0, 100, 0), null, -1.0f, -1.0f);
				MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_1", -1.0f);
			}
		}
	}
}
