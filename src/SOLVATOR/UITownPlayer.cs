/*
 * Drives the town character screen for either the local player or another role. reset() takes the
 * role, tab and vocation index, picks the selected equip part and switches panels on or off, then
 * refreshes each panel; every refresh helper does nothing unless its panel is already active.
 * Clicks on bag items, equip slots and gem slots open secondary panels (item view, equip
 * strengthen, item source) beside a dimmed main panel. hideCurSecondPanel() closes them all and
 * clears the shared selection fields m_curSelectedEP, m_curViewItem and m_curSourceItem. Role and
 * bag update messages from LocalMng re-run reset() with the current arguments, keeping the bag
 * scroll and the chosen gem slot.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITownPlayer")]
	public class UITownPlayer : IBaseUI<UITownPlayer>
	{
		/// <summary>
		/// Indexed in step with m_togJobBgs, m_togJobFronts, m_togJobFlags and the viewed role's
		/// vocations list; resetToggles hides entries past the vocation count.
		/// </summary>
		public UIToggle[] m_togJobs;
		public UISprite[] m_togJobBgs;
		public UISprite[] m_togJobFronts;
		public UISprite[] m_togJobFlags;
		public GameObject m_groupBase;	//装备预览，装备宝石面板的组合
		public UILabel m_name;
		public UILabel m_power;
		public UIWidget m_mainPanel;
		public PanelEquips m_equipsPanel;
		public PanelEquipStr m_equipStrPanel;
		public PanelGems m_gemsPanel;
		public PanelGemStr m_gemStrPanel;
		public PanelModelView m_modelViewPanel;
		public PanelAttrView m_attrViewPanel;
		public PanelItemView m_itemViewPanel;
		public PanelItemSource m_itemSourcePanel;
		public PanelItems m_bagItemsPanel;
		/// <summary>
		/// Bag filter toggles: index 0 shows all items, and each onClickBagItems handler below
		/// reads its own index and acts only when that toggle is on.
		/// </summary>
		public UIToggle[] m_togBagItems;
		public UISprite[] m_togBagItemsBgs;
		public UIButton m_btnGemStrAll;
		/// <summary>
		/// onClickItem activates m_cldLeft and onClickEquip activates m_cldRight;
		/// hideCurSecondPanel turns both off again.
		/// </summary>
		public GameObject m_cldLeft;
		public GameObject m_cldRight;
		
		/// <summary>
		/// Set in reset(), which falls back to LocalMng's own role when param1 is null;
		/// IsLocalPlayer compares this role's dbid with that one.
		/// </summary>
		protected RoleInfo m_viewRoleInfo;
		protected Tab m_curTab;
		protected int m_curVocDataIndex;
		protected Item m_curViewItem;
		protected Item m_curSourceItem;
		/// <summary>
		/// None means no slot is selected. Equips are indexed by (byte)part - 1, so the lookups
		/// below check for None first, and reset() replaces None with a default part.
		/// </summary>
		protected EquipPart m_curSelectedEP = EquipPart.Weapon;
		/// <summary>
		/// Bitmask over item types: a bag item is listed when bit (1 &lt;&lt; type) is set here, so
		/// uint.MaxValue lets every type through.
		/// </summary>
		protected uint m_curBagItemFilters = uint.MaxValue;
		/// <summary>
		/// One-shot flags: onSendLocalMsg clears them before calling reset() so the bag keeps its
		/// scroll and the gem panel keeps its slot, and the helpers set them back to true once
		/// used.
		/// </summary>
		protected bool m_resetBagScroll = true;
		protected bool m_resetGemStrIndex = true;
		
		//查看自己
		public bool IsLocalPlayer
		{
			get { return m_viewRoleInfo.dbid == MonoSingleton<LocalMng>.Instance.m_roleInfo.dbid; }
		}
		protected VocationData CurVocData
		{
			// Valid only after reset() has set m_viewRoleInfo and clamped m_curVocDataIndex.
			get { return m_viewRoleInfo.vocations[m_curVocDataIndex]; }
		}
		protected int VocDataCount
		{
			get { return m_viewRoleInfo.vocations == null ? 0 : m_viewRoleInfo.vocations.Count; }
		}
		public bool IsGemPanel
		{
			get { return m_curTab == Tab.eGem; }
		}

		protected override void Awake()
		{
			// Every panel starts inactive because each reset helper skips inactive panels; reset()
			// and the click handlers turn on the ones that are needed.
			base.Awake();
			m_equipsPanel.gameObject.SetActive(false);
			m_equipStrPanel.gameObject.SetActive(false);
			m_gemsPanel.gameObject.SetActive(false);
			m_gemStrPanel.gameObject.SetActive(false);
			m_modelViewPanel.gameObject.SetActive(false);
			m_attrViewPanel.gameObject.SetActive(false);
			m_itemViewPanel.gameObject.SetActive(false);
			m_itemSourcePanel.gameObject.SetActive(false);
			m_bagItemsPanel.gameObject.SetActive(false);
			m_cldLeft.SetActive(false);
			m_cldRight.SetActive(false);
			IBaseUIShareData.regeditSceneReleaseUI(this);
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// LocalMng may already be gone during teardown, so the listener registered in Awake is
			// released only if an instance still exists.
			if (MonoSingleton<LocalMng>.HasInstance)
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}

		public override void show(object param1, object param2, object param3)
		{
			// The filter goes back to all item types before the base show runs, matching toggle 0
			// being switched on afterwards.
			m_curBagItemFilters = uint.MaxValue;
			base.show(param1, param2, param3);
			m_togBagItems[0].value = true;
			playVocVoice((Vocation)CurVocData.vocation);
		}
		
		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			m_viewRoleInfo = param1 == null ? MonoSingleton<LocalMng>.Instance.m_roleInfo : (RoleInfo)param1;
			// Another player's screen is forced onto the gem tab whatever param2 asks for.
			m_curTab = IsLocalPlayer ? (Tab)param2 : Tab.eGem;
			m_curVocDataIndex = Mathf.Clamp((int)param3, 0, VocDataCount-1);
			// With no part selected, the local player on the gem tab lands on the part of the gem
			// LocalMng reports as upgradable, or Weapon if there is none; every other case falls
			// back to Weapon.
			if (m_curTab == Tab.eGem && m_curSelectedEP == EquipPart.None)
			{
				if (IsLocalPlayer)
				{
					Gem upGem = MonoSingleton<LocalMng>.Instance.hasCanUpgradeGem(CurVocData);
					m_curSelectedEP = upGem != null ? upGem.equipPart : EquipPart.Weapon;
				}
				else
				{
					m_curSelectedEP = EquipPart.Weapon;
				}
			}
			else if (m_curSelectedEP == EquipPart.None)
			{
				m_curSelectedEP = EquipPart.Weapon;
			}
			// Only the tab panels and the model view are switched here; the strengthen, attribute,
			// item view and source panels keep the state the click handlers left them in.
			m_equipsPanel.gameObject.SetActive(m_curTab == Tab.eEquip);
			m_gemsPanel.gameObject.SetActive(m_curTab == Tab.eGem);
			m_gemStrPanel.gameObject.SetActive(m_curTab == Tab.eGem);
			m_modelViewPanel.gameObject.SetActive(true);
			m_bagItemsPanel.gameObject.SetActive(m_curTab == Tab.eEquip);
			
			// The bag is refreshed before the item view because the item view looks its item up
			// again through the bag panel; when that item is gone, the item view closes every
			// secondary panel.
			resetBagItemsPanel();
			resetEquipsPanel();
			resetEquipStrPanel();
			resetGemsPanel();
			resetGemStrPanel();
			resetModelViewPanel();
			resetAttrViewPanel();
			resetItemViewPanel();
			resetItemSourcePanel();
			resetToggles();
			
			m_name.text = string.Format("Lv.{0} {1}", m_viewRoleInfo.level, m_viewRoleInfo.formatName);
			m_power.text = string.Format("战斗力: {0}", CurVocData.power);
			// The equip and gem group is hidden only while the attribute panel is open.
			m_groupBase.SetActive(!m_attrViewPanel.gameObject.activeSelf);
		}
		
		private void resetEquipsPanel()
		{
			if (!m_equipsPanel.gameObject.activeSelf)
				return;
			m_equipsPanel.setData(CurVocData, m_curSelectedEP, IsLocalPlayer, gameObject);
		}
		
		private void resetEquipStrPanel()
		{
			if (!m_equipStrPanel.gameObject.activeSelf)
				return;
			
			Item selectOne = null;
			VocationData selectVoc = null;
			// The comparison equip always comes from the local player's own role, even when
			// viewing someone else. With a selected part it is that slot for the current vocation;
			// otherwise it is the slot and vocation that the viewed bag equip needs.
			if (m_curSelectedEP != EquipPart.None)
			{
				selectVoc = MonoSingleton<LocalMng>.Instance.m_roleInfo.getVocData((Vocation)CurVocData.vocation);
				if (selectVoc != null)
					selectOne = selectVoc.equips[(byte)m_curSelectedEP-1];
			}
			else if (m_curViewItem != null)
			{
				var itemBase = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(m_curViewItem.baseID);
				if (itemBase != null && itemBase.type == ItemType.Equip)
				{
					selectVoc = MonoSingleton<LocalMng>.Instance.m_roleInfo.getVocData(itemBase.needVocation);
					if (selectVoc != null)
						selectOne = selectVoc.equips[(byte)itemBase.equipPart-1];
				}
			}
			// An empty slot (null or baseID 0) closes the panel instead of filling it with empty
			// data.
			if (selectOne == null || selectOne.baseID == 0)
			{
				m_equipStrPanel.gameObject.SetActive(false);
				return;
			}
			m_equipStrPanel.setData(selectVoc, selectOne, !m_itemViewPanel.gameObject.activeSelf);
		}
		
		private void resetGemsPanel()
		{
			if (!m_gemsPanel.gameObject.activeSelf)
				return; 
			
			m_gemsPanel.setData(CurVocData, m_curSelectedEP, IsLocalPlayer, gameObject);
			m_btnGemStrAll.gameObject.SetActive(IsLocalPlayer);
		}
		
		private void resetGemStrPanel()
		{
			if (!m_gemStrPanel.gameObject.activeSelf)
				return;
			
			int selectedIndex = 0;
			// On a fresh reset, the local player gets the first of the three gem slots on this
			// part that LocalMng says can upgrade. For example, if slots 0 and 1 cannot upgrade
			// and slot 2 can, index 2 is chosen. Otherwise, and always for other players, slot 0
			// is used.
			if (m_resetGemStrIndex)
			{
				if (IsLocalPlayer)
				{
					for (int i = 0; i < 3; i++)
					{
						Gem gem = CurVocData.getGem(m_curSelectedEP, i);
						if (MonoSingleton<LocalMng>.Instance.isGemCanUpgrade(gem, CurVocData))
						{
							selectedIndex = i;
							break;
						}
					}
				}
			}
			else
			{
				// After an update message the panel keeps the slot it already had selected.
				selectedIndex = m_gemStrPanel.CurSelectedIndex;
			}
			m_gemStrPanel.setData(CurVocData, m_curSelectedEP, selectedIndex, IsLocalPlayer);
			m_resetGemStrIndex = true;
		}

		private void resetModelViewPanel()
		{
			if (!m_modelViewPanel.gameObject.activeSelf)
				return;
			m_modelViewPanel.setPlayerData(CurVocData);
		}

		private void resetAttrViewPanel()
		{
			if (!m_attrViewPanel.gameObject.activeSelf)
				return;
			m_attrViewPanel.setData(CurVocData);
		}
		
		private void resetItemViewPanel()
		{
			if (!m_itemViewPanel.gameObject.activeSelf)
				return;
			
			if (IsLocalPlayer)
			{
				// The viewed item is looked up again through the bag panel's findNewItem; a null
				// or baseID 0 result closes all secondary panels.
				m_curViewItem = m_bagItemsPanel.findNewItem(m_curViewItem);
				if (m_curViewItem == null || m_curViewItem.baseID == 0)
				{
					hideCurSecondPanel();
					return;
				}
				var itemBase = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(m_curViewItem.baseID);
				// An equip is shown against the vocation it requires, and any other item against
				// the current vocation.
				if (itemBase != null && itemBase.type == ItemType.Equip)
					m_itemViewPanel.setData(MonoSingleton<LocalMng>.Instance.m_roleInfo.getVocData(itemBase.needVocation), m_curViewItem, true);
				else
					m_itemViewPanel.setData(CurVocData, m_curViewItem, true);
			}
			else 
			{
				Item selectOne = null;
				// Another player's view shows the equip in the selected slot of the viewed
				// vocation.
				if (m_curSelectedEP != EquipPart.None)
					selectOne = CurVocData.equips[(byte)m_curSelectedEP-1];
				if (selectOne == null || selectOne.baseID == 0)
				{
					hideCurSecondPanel();
					return;
				}
				m_itemViewPanel.setData(CurVocData, selectOne, false);
			}
		}
		
		private void resetItemSourcePanel()
		{
			if (!m_itemSourcePanel.gameObject.activeSelf)
				return;
			
			m_itemSourcePanel.setData(CurVocData, m_curSourceItem);
		}
		
		private void resetBagItemsPanel()
		{
			if (!m_bagItemsPanel.gameObject.activeSelf)
				return;
			
			// Always the local player's bag. The bag panel is only active on the equip tab, which
			// only the local player can reach.
			ItemList itemBag = MonoSingleton<LocalMng>.Instance.getBagItemList();
			List<Item> newList = new List<Item>();
			if (itemBag != null && itemBag.items != null)
			{
				for (int i = 0, max = itemBag.items.Count; i < max; i++)
				{
					var item = itemBag.items[i];
					var itemBase = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(item.baseID);
					// Example: with the filter at uint.MaxValue every type passes; with the filter
					// at 8 only type value 3 passes, since 1 << 3 is 8.
					if ((((1 << (byte)itemBase.type) & m_curBagItemFilters)) > 0)
						newList.Add(item);
				}
			}

			int num = newList.Count;
			int feed = MonoSingleton<LocalMng>.Instance.m_roleInfo.bagCapacity;
			// The panel calls back onClickItem on this object by that string name, so the two must
			// stay in step. The count passed is the filtered count, while the capacity is the full
			// bag size.
			m_bagItemsPanel.setData("背 包", CurVocData, newList, num, feed, m_resetBagScroll, gameObject, "onClickItem");
			m_resetBagScroll = true;
		}

		private void resetToggles()
		{
			for (int i = 0, max = m_togJobs.Length; i < max; i++)
			{
				if (i < VocDataCount)
				{
					m_togJobs[i].gameObject.SetActive(true);
					m_togJobs[i].value = m_curVocDataIndex == i;
					VocationData voc = m_viewRoleInfo.vocations[i];
					// The front sprite copies the background, so a vocation outside these three
					// keeps whatever sprite the slot already had.
					if (voc.vocation == (byte)Vocation.warrior)
						m_togJobBgs[i].spriteName = "wa_label";
					else if (voc.vocation == (byte)Vocation.magician)
						m_togJobBgs[i].spriteName = "ra_label";
					else if (voc.vocation == (byte)Vocation.assassin)
						m_togJobBgs[i].spriteName = "ga_label";
					m_togJobFronts[i].spriteName = m_togJobBgs[i].spriteName;

					// The flag marks an unselected vocation that has something to do, and only for
					// the local player: a recommended equip on the equip tab, or an upgradable gem
					// on the gem tab.
					if (m_curTab == Tab.eEquip)
					{
						m_togJobFlags[i].gameObject.SetActive(!m_togJobs[i].value && IsLocalPlayer && MonoSingleton<LocalMng>.Instance.hasRecommendEquip(voc));
					}
					else
					{
						m_togJobFlags[i].gameObject.SetActive(!m_togJobs[i].value && IsLocalPlayer && MonoSingleton<LocalMng>.Instance.hasCanUpgradeGem(voc) != null);
					}
				}
				else
				{
					m_togJobs[i].gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Returns whether any secondary panel was actually open; onCloseByMask uses that to choose
		/// between closing panels and closing the screen. In either case it restores full alpha,
		/// sets the selected part to None, clears the items and shows the base group. Passing false
		/// leaves the attribute panel open.
		/// </summary>
		private bool hideCurSecondPanel(bool hideAttrView = true)
		{
			bool bHide = false;
			if (m_equipStrPanel.gameObject.activeSelf)
			{
				m_equipStrPanel.gameObject.SetActive(false);
				bHide = true;
			}
			if (hideAttrView && m_attrViewPanel.gameObject.activeSelf)
			{
				m_attrViewPanel.gameObject.SetActive(false);
				bHide = true;
			}
			if (m_itemViewPanel.gameObject.activeSelf)
			{
				m_itemViewPanel.gameObject.SetActive(false);
				bHide = true;
			}
			if (m_itemSourcePanel.gameObject.activeSelf)
			{
				m_itemSourcePanel.gameObject.SetActive(false);
				bHide = true;
			}
			m_mainPanel.alpha = 1f;
			m_gemStrPanel.Alpha = 1f;
			m_bagItemsPanel.Alpha = 1f;
			m_curSelectedEP = EquipPart.None;
			m_curViewItem = null;
			m_curSourceItem = null;
			m_cldLeft.SetActive(false);
			m_cldRight.SetActive(false);
			m_groupBase.SetActive(true);
			return bHide;
		}
		
		private void playVocVoice(Vocation vocation)
		{
			if (vocation == Vocation.warrior)
				MonoSingleton<AudioMng>.Instance.playUniqueSE("se_wa_v1");
			else if (vocation == Vocation.assassin)
				MonoSingleton<AudioMng>.Instance.playUniqueSE("se_ga_v1");
			else if (vocation == Vocation.magician)
				MonoSingleton<AudioMng>.Instance.playUniqueSE("se_ra_v1");
		}
		
		public override void hide()
		{
			base.hide();
			// Clears the selections so the next reset() starts by choosing a default part.
			hideCurSecondPanel();
			m_modelViewPanel.clear();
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
			case CmdEnum.lBagItemUpdate:
			{
				// Keep the bag scroll and the gem slot through this refresh, then rebuild with the
				// current role, tab and vocation.
				m_resetBagScroll = false;
				m_resetGemStrIndex = false;
				reset(m_viewRoleInfo, m_curTab, m_curVocDataIndex);
			}
				break;
			// Map changes only touch the item source panel.
			case CmdEnum.lMapUpdate:
			{
				resetItemSourcePanel();
			}
				break;
			default:
				break;
			}
		}

		public void onCloseByMask()
		{
			if (!hideCurSecondPanel())
			{
				hide();
			}
		}
		
		public void onChooseJob1()
		{
			// Only the toggle that was switched on acts.
			if (m_togJobs[0].value)
			{
				// Passing false keeps the attribute panel open across the vocation switch; the
				// selected part becomes None, so reset() picks a default part.
				hideCurSecondPanel(false);
				reset(m_viewRoleInfo, m_curTab, 0);
				playVocVoice((Vocation)m_viewRoleInfo.vocations[0].vocation);
			}
		}
		
		public void onChooseJob2()
		{
			if (m_togJobs[1].value)
			{
				hideCurSecondPanel(false);
				reset(m_viewRoleInfo, m_curTab, 1);
				playVocVoice((Vocation)m_viewRoleInfo.vocations[1].vocation);
			}
		}
		
		public void onChooseJob3()
		{
			if (m_togJobs[2].value)
			{
				hideCurSecondPanel(false);
				reset(m_viewRoleInfo, m_curTab, 2);
				playVocVoice((Vocation)m_viewRoleInfo.vocations[2].vocation);
			}
		}

		public void onClickBagItemsAll()
		{
			if (m_togBagItems[0].value)
			{
				// The other filter handlers set fixed masks, which resetBagItemsPanel tests in the
				// same way.
				m_curBagItemFilters = uint.MaxValue;
				resetBagItemsPanel();
			}
		}
		
		public void onClickBagItemsEquip()
		{
			if (m_togBagItems[1].value)
			{
				m_curBagItemFilters = 1152u;
				resetBagItemsPanel();
			}
		}
		
		public void onClickBagItemsDevil()
		{
			if (m_togBagItems[2].value)
			{
				m_curBagItemFilters = 768u;
				resetBagItemsPanel();
			}
		}
		
		public void onClickBagItemsGemEgg()
		{
			if (m_togBagItems[3].value)
			{
				m_curBagItemFilters = 8u;
				resetBagItemsPanel();
			}
		}
		
		public void onClickBagItemsCost()
		{
			if (m_togBagItems[4].value)
			{
				m_curBagItemFilters = 18u;
				resetBagItemsPanel();
			}
		}
		
		public void onClickBagItemsOther()
		{
			if (m_togBagItems[5].value)
			{
				m_curBagItemFilters = 4294965349u;
				resetBagItemsPanel();
			}
		}

		public void onClickItem(ItemSlot itemSlot)
		{
			// Clearing first sets m_curSelectedEP to None, so resetEquipStrPanel compares against
			// the viewed item's own slot and vocation.
			hideCurSecondPanel();
			m_curViewItem = itemSlot.item;
			m_mainPanel.alpha = 0.3f;
			m_cldLeft.SetActive(true);
			m_itemViewPanel.gameObject.SetActive(true);
			// The item view sits left of centre with the main panel dimmed; for an equip, the
			// strengthen panel goes further left without its own close button.
			m_itemViewPanel.m_cacheTrans.localPosition = new Vector3(-157f, 0f, 0f);
			m_itemViewPanel.m_btnClose.gameObject.SetActive(true);
			resetItemViewPanel();
			
			if (itemSlot.itemBase.type == ItemType.Equip)
			{
				m_equipStrPanel.gameObject.SetActive(true);
				m_equipStrPanel.m_cacheTrans.localPosition = new Vector3(-468f, 0f, 0f);
				m_equipStrPanel.m_btnClose.gameObject.SetActive(false);
				resetEquipStrPanel();
			}
		}

		public void onClickEquip(ItemSlot itemSlot)
		{
			hideCurSecondPanel();
			// An empty slot only opens the item source panel, and only for the local player. Its
			// item comes from the CSItemSource script function named after the lower-cased
			// selected part, and it becomes null when its baseID is not in the item table.
			if (itemSlot.itemBase == null)
			{
				if (IsLocalPlayer)
				{
					m_curSourceItem = (Item)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemSource", m_equipsPanel.m_curSelectEp.ToString().ToLower(), new object[]{ CurVocData, null });
					if (!MonoSingleton<ResTableMng>.Instance.hasKey<ItemInfoTab>(m_curSourceItem.baseID))
						m_curSourceItem = null;
					m_itemSourcePanel.gameObject.SetActive(true);
					m_itemSourcePanel.m_cacheTrans.localPosition = new Vector3(157f, 0f, 0f);
					resetItemSourcePanel();
					if (m_itemSourcePanel.gameObject.activeSelf)
					{
						m_gemStrPanel.Alpha = 0.3f;
						m_bagItemsPanel.Alpha = 0.3f;
					}
				}
				return;
			}
			// A filled slot selects its part, dims the gem and bag panels, and opens two panels to
			// the right at x 157 and 468.
			m_curSelectedEP = itemSlot.itemBase.equipPart;
			m_gemStrPanel.Alpha = 0.3f;
			m_bagItemsPanel.Alpha = 0.3f;
			m_cldRight.SetActive(true);
			if (IsLocalPlayer)
			{
				Item curEquip = CurVocData.equips[(byte)m_curSelectedEP-1];
				m_curSourceItem = (Item)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSItemSource", m_curSelectedEP.ToString().ToLower(), new object[]{ CurVocData, curEquip });
				if (!MonoSingleton<ResTableMng>.Instance.hasKey<ItemInfoTab>(m_curSourceItem.baseID))
					m_curSourceItem = null;
				m_equipStrPanel.gameObject.SetActive(true);
				m_equipStrPanel.m_cacheTrans.localPosition = new Vector3(157f, 0f, 0f);
				// The strengthen panel gets its own close button only when no source item was
				// found.
				m_equipStrPanel.m_btnClose.gameObject.SetActive(m_curSourceItem == null);
				resetEquipStrPanel();
				
				m_itemSourcePanel.gameObject.SetActive(true);
				m_itemSourcePanel.m_cacheTrans.localPosition = new Vector3(468f, 0f, 0f);
				resetItemSourcePanel();
			}
			else
			{
				m_itemViewPanel.gameObject.SetActive(true);
				m_itemViewPanel.m_cacheTrans.localPosition = new Vector3(157f, 0f, 0f);
				m_itemViewPanel.m_btnClose.gameObject.SetActive(false);
				resetItemViewPanel();
				
				m_equipStrPanel.gameObject.SetActive(true);
				m_equipStrPanel.m_cacheTrans.localPosition = new Vector3(468f, 0f, 0f);
				m_equipStrPanel.m_btnClose.gameObject.SetActive(true);
				resetEquipStrPanel();

				//如果打开了强化面板储不显示
				m_itemViewPanel.m_btnClose.gameObject.SetActive(!m_equipStrPanel.gameObject.activeSelf);
			}
		}
		
		public void onClickGem(EquipPart equipPart)
		{
			if (IsLocalPlayer)
			{
				hideCurSecondPanel();
				m_curSelectedEP = equipPart;
				resetGemStrPanel();
			}
			else 
			{
				// onClickEquip leaves the part at None when the slot is empty, so the part is set
				// again afterwards before the gem strengthen panel refreshes.
				onClickEquip(m_gemsPanel.m_gemSlots[(byte)equipPart-1]);
				m_curSelectedEP = equipPart;
				resetGemStrPanel();
			}
		}

		public void onClickAttrView()
		{
			// Acts as a toggle: an open attribute panel is closed along with the other secondary
			// panels, otherwise it opens and the base group is hidden.
			bool bHide = m_attrViewPanel.gameObject.activeSelf;
			hideCurSecondPanel();
			if (bHide)
				return;
			m_attrViewPanel.gameObject.SetActive(true);
			resetAttrViewPanel();
			m_groupBase.SetActive(false);
		}

		public void onClickEquipStr()
		{
			IBaseUI<UITownEquipStr>.simpleShow(m_curVocDataIndex, m_curSelectedEP, false);
			hide();
		}

		public void onGemStrAll()
		{
			// The request carries only the current vocation, with baseID 0 rather than a specific
			// gem.
			Gem oneKey = new Gem();
			oneKey.baseID = 0;
			oneKey.vocation = CurVocData.vocation;
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StrengthenGem, oneKey);
		}

		/// <summary>
		/// Values arrive boxed in reset's param2 and are cast back directly.
		/// </summary>
		public enum Tab
		{
			eEquip,
			eGem,
		}
	}
}
