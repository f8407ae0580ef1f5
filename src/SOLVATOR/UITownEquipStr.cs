/*
 * Drives an equipment-strengthening screen for one of the role's vocations. reset picks the
 * vocation index and the equipment part, refreshes the job toggles, and calls setData, which fills
 * the eight equip slots and selects one; selecting fills the detail panel with the strengthening
 * cost. Strengthening one item, or all of them, sends a StrengthenEquip request, and the reply
 * arrives through the local-message listener registered in Awake, which plays effects and calls
 * reset again. Before the all-items request, onAllEquipStrOK snapshots power, money, total level,
 * items and stuff counts, so that showPanelStrFinishLate can show the differences two seconds
 * after the reply.
 */
using GameNet.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITownEquipStr")]
	public class UITownEquipStr : IBaseUI<UITownEquipStr>
	{
		/// <summary>
		/// Index j matches index j of the role's vocations list; onChooseJob1 to onChooseJob3 read
		/// entries 0 to 2.
		/// </summary>
		public UIToggle[] m_toggleJobs;
		public UISprite[] m_togJobBgs;
		/// <summary>
		/// A flag shows only on an unselected job whose vocation has an equip that can be upgraded.
		/// </summary>
		public UISprite[] m_togJobFlags;
		/// <summary>
		/// Eight slots, where slot i holds equips[i] and stands for part Weapon + i.
		/// </summary>
		public ItemSlot[] m_equipSlots;
		public UISprite[] m_equipFlags;
		/// <summary>
		/// Highlight that select reparents onto the chosen equip slot.
		/// </summary>
		public UISprite m_imgSelected;
		public UILabel m_txtTitle;
		/// <summary>
		/// Shows the selected item; onEquipStrOK strengthens whatever item this slot holds.
		/// </summary>
		public ItemSlot m_curViewItemSlot;
		public UISprite m_imgAttrResult;
		public UILabel m_txtAttrCur;
		public UILabel m_txtAttrAfter;
		public UILabel m_txtCostMoneyStatic;
		public UILabel m_txtCostMoney;
		/// <summary>
		/// Slot k shows strengthenCost entry k + 1, because entry 0 is the money cost.
		/// </summary>
		public ItemSlot[] m_stuffSlots;
		public UIButton m_btnStrOK;
		public UIButton m_btnStrAllOK;
		public UILabel m_txtWarning;
		public GameObject m_panelDetail;
		public GameObject m_groupEquipStrCost;
		/// <summary>
		/// The m_psf_ fields belong to the summary panel that showPanelStrFinishLate fills after
		/// strengthening all items.
		/// </summary>
		public UILabel m_psf_txtPowerUp;
		public UILabel m_psf_txtMoney;
		public ItemSlot[] m_psf_stuffSlots;
		public UILabel m_psf_strNum;
		public GameObject m_objPanelStrFinish;
		/// <summary>
		/// EquipPart.None makes reset choose a part by itself.
		/// </summary>
		public EquipPart m_curSelectEp;
		/// <summary>
		/// Index into LocalMng's vocations list, clamped by reset.
		/// </summary>
		protected int m_curVocDataIndex;
		/// <summary>
		/// Set by resetDetailPanel to the first cost material the bag holds too little of; while it
		/// is non-null, onEquipStrOK opens a buy prompt instead of sending the request.
		/// </summary>
		protected Item m_stuffItemLack;
		/// <summary>
		/// Holds -1 when no purchase is pending; ShowBuyStuffWnd sets it and onBuyOK consumes it.
		/// </summary>
		protected int m_stuffItemLackStoreID = -1;
		/// <summary>
		/// The old* fields are snapshots that onAllEquipStrOK takes before sending, compared after
		/// the reply.
		/// </summary>
		protected int oldPower;
		protected int oldMoney;
		protected uint oldTotalLv;
		protected Dictionary<int, int> oldStuffs;
		protected List<Item> oldItems;
		protected VocationData CurVocData
		{
			get
			{
				return LocalMng.Instance.m_roleInfo.vocations[this.m_curVocDataIndex];
			}
		}
		protected List<int> cacheStuffIDs;
		/// <summary>
		/// Built once from every ItemUpTab row and then reused; each costs array skips index 0, so
		/// costs [c0, A, B] adds A and B, and Contains keeps each ID only once.
		/// </summary>
		protected List<int> stuffIDs
		{
			get
			{
				if (this.cacheStuffIDs == null)
				{
					this.cacheStuffIDs = new List<int>();
					Dictionary<int, ItemUpTab> table = ResTableMng.Instance.getTable<ItemUpTab>();
					foreach (KeyValuePair<int, ItemUpTab> current in table)
					{
						for (int i = 1; i < current.Value.costs.Length; i++)
						{
							if (!this.cacheStuffIDs.Contains(current.Value.costs[i].ID))
							{
								this.cacheStuffIDs.Add(current.Value.costs[i].ID);
							}
						}
					}
				}
				return this.cacheStuffIDs;
			}
		}
		protected override void Awake()
		{
			base.Awake();
			IBaseUIShareData.regeditSceneReleaseUI(this);
			// Paired with releaseListener in OnDestroy.
			LocalMng.Instance.regeditListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Skips the release when the LocalMng singleton no longer exists.
			if (LocalMng.HasInstance)
			{
				LocalMng.Instance.releaseListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
			}
		}
		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			// param1 must be a boxed int; it is clamped to a valid vocation index, so 5 with three
			// vocations becomes 2.
			this.m_curVocDataIndex = Mathf.Clamp((int)param1, 0, LocalMng.Instance.m_roleInfo.vocations.Count - 1);
			// A null param2 keeps the previous part, while EquipPart.None triggers the automatic
			// pick below.
			this.m_curSelectEp = ((param2 == null) ? this.m_curSelectEp : ((EquipPart)param2));
			if (this.m_curSelectEp == EquipPart.None)
			{
				// Picks the part of the first equipped item that is not at max level, falling back
				// to Weapon.
				for (int i = 0; i < 8; i++)
				{
					Item item = this.CurVocData.equips[i];
					if (item != null && item.baseID != 0 && !item.isMaxLevel)
					{
						ItemInfoTab info = ResTableMng.Instance.getInfo<ItemInfoTab>(item.baseID);
						this.m_curSelectEp = info.equipPart;
						break;
					}
				}
				if (this.m_curSelectEp == EquipPart.None)
				{
					this.m_curSelectEp = EquipPart.Weapon;
				}
			}
			// The toggles are set first, then setData refills the slots and the detail panel.
			this.resetToggles();
			this.setData(this.CurVocData, this.m_curSelectEp);
		}
		private void resetToggles()
		{
			int count = LocalMng.Instance.m_roleInfo.vocations.Count;
			for (int i = 0; i < this.m_toggleJobs.Length; i++)
			{
				this.m_toggleJobs[i].gameObject.SetActive(true);
			}
			for (int j = 0; j < this.m_toggleJobs.Length; j++)
			{
				// Toggles beyond the number of vocations are hidden.
				if (j < count)
				{
					this.m_toggleJobs[j].gameObject.SetActive(true);
					this.m_toggleJobs[j].value = (this.m_curVocDataIndex == j);
					VocationData vocationData = LocalMng.Instance.m_roleInfo.vocations[j];
					UISprite uISprite = ConfigUtility.FindInChildren<UISprite>(this.m_toggleJobs[j].transform, "Background");
					UISprite uISprite2 = ConfigUtility.FindInChildren<UISprite>(this.m_toggleJobs[j].transform, "Checkmark");
					// Vocation values 1, 2 and 3 get their own sprite; any other value keeps the
					// current sprite.
					if (vocationData.vocation == 1u)
					{
						uISprite.spriteName = "wa_label";
					}
					else if (vocationData.vocation == 2u)
					{
						uISprite.spriteName = "ra_label";
					}
					else if (vocationData.vocation == 3u)
					{
						uISprite.spriteName = "ga_label";
					}
					uISprite2.spriteName = uISprite.spriteName;
					this.m_togJobFlags[j].gameObject.SetActive(!this.m_toggleJobs[j].value && LocalMng.Instance.hasCanUpgradeEquip(vocationData, true) != EquipPart.None);
				}
				else
				{
					this.m_toggleJobs[j].gameObject.SetActive(false);
				}
			}
		}
		public void setData(VocationData vocData, EquipPart equipPart)
		{
			// Every refresh hides the summary panel, so hidePSF works by calling reset.
			this.m_objPanelStrFinish.gameObject.SetActive(false);
			// The button starts disabled; it turns on once any equipped item is neither isMaxLevel
			// nor isCurMaxLevel.
			this.m_btnStrAllOK.isEnabled = false;
			// One string per slot index, passed to ItemSlot.setData as its fourth argument.
			string[] array = new string[]
			{
				"1003",
				"1005",
				"1022",
				"1000",
				"1021",
				"1002",
				"1020",
				"1001"
			};
			for (int i = 0; i < 8; i++)
			{
				Item item = vocData.equips[i];
				this.m_equipSlots[i].setData(item, null, null, array[i], null);
				this.m_equipSlots[i].callBackObj = base.gameObject;
				this.m_equipSlots[i].callBackFun = "onClickEquip";
				this.m_equipFlags[i].gameObject.SetActive(LocalMng.Instance.isEquipCanUpgrade(item, true, false));
				// Part minus Weapon gives the slot index, the mapping that onClickEquip inverts
				// with (EquipPart)(1 + i).
				if (i == equipPart - EquipPart.Weapon)
				{
					this.select(equipPart);
				}
				if (!this.m_btnStrAllOK.isEnabled && item != null && item.baseID != 0 && !item.isMaxLevel && !item.isCurMaxLevel)
				{
					this.m_btnStrAllOK.isEnabled = true;
				}
			}
		}
		public void select(EquipPart equipPart)
		{
			for (int i = 0; i < 8; i++)
			{
				// A part with no matching slot, such as None, only hides the highlight and leaves
				// m_curSelectEp and the panel as they were.
				if (i == equipPart - EquipPart.Weapon)
				{
					this.m_imgSelected.gameObject.SetActive(true);
					// Reparents the highlight and then resets its local transform, so it sits
					// centred on the slot at unit scale.
					this.m_imgSelected.cachedTransform.parent = this.m_equipSlots[i].cacheTrans;
					this.m_imgSelected.cachedTransform.localPosition = Vector3.zero;
					this.m_imgSelected.cachedTransform.localRotation = Quaternion.identity;
					this.m_imgSelected.cachedTransform.localScale = Vector3.one;
					// Must be set before resetDetailPanel, which reads m_curSelectEp.
					this.m_curSelectEp = equipPart;
					this.resetDetailPanel();
					return;
				}
			}
			this.m_imgSelected.gameObject.SetActive(false);
		}
		private void resetDetailPanel()
		{
			if (this.m_curSelectEp == EquipPart.None)
			{
				return;
			}
			// Cleared on every refresh so that a stale material does not trigger the buy prompt.
			this.m_stuffItemLack = null;
			// Default visible state; the branches below hide parts of it.
			this.m_panelDetail.gameObject.SetActive(true);
			this.m_groupEquipStrCost.SetActive(true);
			this.m_txtWarning.gameObject.SetActive(false);
			this.m_btnStrOK.gameObject.SetActive(true);
			Item item = null;
			VocationData vocationData = null;
			// Looks the vocation up by its vocation value, not by m_curVocDataIndex.
			vocationData = LocalMng.Instance.m_roleInfo.getVocData((Vocation)this.CurVocData.vocation);
			if (vocationData != null)
			{
				item = vocationData.equips[this.m_curSelectEp - EquipPart.Weapon];
			}
			ItemInfoTab itemInfoTab = (item == null || item.baseID == 0) ? null : ResTableMng.Instance.getInfo<ItemInfoTab>(item.baseID);
			// Empty slots and non-equip items hide the whole detail panel.
			if (item == null || item.baseID == 0 || itemInfoTab == null || itemInfoTab.type != ItemType.Equip)
			{
				this.m_panelDetail.gameObject.SetActive(false);
				return;
			}
			this.m_curViewItemSlot.setData(item, null, null, null, null);
			this.m_txtTitle.text = item.name;
			this.m_txtAttrCur.text = item.attrDescBrief;
			this.m_txtAttrAfter.text = string.Format("[00ff00]{0}", item.attrDescWithNextBrief);
			// At max level there is no cost and no button, only the warning.
			if (item.isMaxLevel)
			{
				this.m_groupEquipStrCost.SetActive(false);
				this.m_btnStrOK.gameObject.SetActive(false);
				this.m_txtWarning.gameObject.SetActive(true);
				this.m_txtWarning.text = "已经达到最大等级";
				return;
			}
			// isCurMaxLevel means the next level is locked by vocation level; the required level
			// comes from the ItemUpTab row keyed by level + 1, so an item at level 9 reads row 10.
			if (item.isCurMaxLevel)
			{
				int needVocLv = ResTableMng.Instance.getInfo<ItemUpTab>((int)item.level + 1).needVocLv;
				this.m_groupEquipStrCost.SetActive(false);
				this.m_btnStrOK.gameObject.SetActive(false);
				this.m_txtWarning.gameObject.SetActive(true);
				this.m_txtWarning.text = string.Format("需要人物等级达到[ff0000]{0}级后可强化!", needVocLv);
				return;
			}
			CommonFlagData[] strengthenCost = item.strengthenCost;
			if (strengthenCost != null)
			{
				this.m_groupEquipStrCost.SetActive(true);
				// Entry 0 is the money cost: green when the role's money covers it, red otherwise.
				this.m_txtCostMoney.text = string.Format("{0}{1}", (LocalMng.Instance.m_roleInfo.money >= strengthenCost[0].Count) ? "[00ff00]" : "[ff0000]", strengthenCost[0].Count);
				int num = 0;
				for (int i = 1; i < strengthenCost.Length; i++)
				{
					Item item2 = new Item();
					item2.baseID = strengthenCost[i].ID;
					item2.curCount = new uint?((uint)strengthenCost[i].Count);
					this.m_stuffSlots[i - 1].setData(item2, null, null, null, null);
					int bagItemCountByID = LocalMng.Instance.getBagItemCountByID(item2.baseID);
					uint? curCount = item2.curCount;
					// Entries with a null or zero count still get setData, but they are not
					// counted in num and do not set m_stuffItemLack.
					if (curCount != null && curCount.GetValueOrDefault() != 0u)
					{
						this.m_stuffSlots[i - 1].num.gameObject.SetActive(true);
						this.m_stuffSlots[i - 1].num.text = item2.curCount.ToString();
						// Red when the bag holds fewer than needed.
						this.m_stuffSlots[i - 1].num.color = ((bagItemCountByID < strengthenCost[i].Count) ? Color.red : Color.green);
						this.m_stuffSlots[i - 1].num.fontSize = 26;
						num++;
						// Only the first lacking material is kept.
						if (this.m_stuffItemLack == null)
						{
							uint? curCount2 = item2.curCount;
							if (curCount2 != null && LocalMng.Instance.getBagItemCountByID(item2.baseID) < (long)((ulong)item2.curCount.Value))
							{
								this.m_stuffItemLack = item2;
							}
						}
					}
				}
				// Centres the shown slots 120 units apart; with num = 3, x = -120, so they sit at
				// -120, 0 and 120.
				float x = (num - 1) * -60;
				for (int i = 0; i < this.m_stuffSlots.Length; i++)
				{
					if (i < num)
					{
						this.m_stuffSlots[i].gameObject.SetActive(true);
						this.m_stuffSlots[i].cacheTrans.localPosition = new Vector3(x + i * 120, this.m_stuffSlots[i].cacheTrans.localPosition.y, 0f);
					}
					else
					{
						this.m_stuffSlots[i].gameObject.SetActive(false);
					}
				}
			}
		}
		private void onSendLocalMsg(CMessage msg)
		{
			// Messages are ignored while the screen is inactive, even though the listener stays
			// registered.
			if (!base.gameObject.activeInHierarchy)
			{
				return;
			}
			switch (msg.m_protoBody.cmd)
			{
			case CmdEnum.StrengthenEquip:
			{
				VocationData vocationData = (VocationData)msg.GetProtoObj(typeof(VocationData));
				List<Item> equips = vocationData.equips;
				// A reply with one equip follows a single strengthen; more than one follows
				// strengthening all items.
				if (equips.Count == 1)
				{
					EffectMng.Instance.playUIEffect("eft_ui_bw_xq", Vector3.zero, this.m_curViewItemSlot.cacheTrans, -1f, -1f);
					EffectMng.Instance.playUIEffect("eft_ui_qingahua", new Vector3(0f, 100f, 0f), null, -1f, -1f);
					AudioMng.Instance.playUISE("se_qianghua_1", -1f);
					this.reset(this.m_curVocDataIndex, this.m_curSelectEp, null);
				}
				if (equips.Count > 1)
				{
					if (this.oldItems != null)
					{
						for (int i = 0; i < this.m_equipSlots.Length; i++)
						{
							// An effect plays only on slots whose current level in CurVocData is
							// above the snapshot level.
							if (this.oldItems[i] != null && this.oldItems[i].baseID != 0 && this.oldItems[i].level < this.CurVocData.equips[i].level)
							{
								EffectMng.Instance.playUIEffect("eft_ui_bw_xq", Vector3.zero, this.m_equipSlots[i].cacheTrans, -1f, -1f);
							}
						}
						// Cleared so that a later reply does not reuse this snapshot.
						this.oldItems = null;
					}
					EffectMng.Instance.playUIEffect("eft_ui_bw_xq", Vector3.zero, this.m_curViewItemSlot.cacheTrans, -1f, -1f);
					EffectMng.Instance.playUIEffect("eft_ui_qingahua", new Vector3(0f, 100f, 0f), null, -1f, -1f);
					AudioMng.Instance.playUISE("se_qianghua_1", -1f);
					// reset hides the summary panel through setData; the coroutine then shows it
					// after its delay.
					this.reset(this.m_curVocDataIndex, this.m_curSelectEp, null);
					base.StartCoroutine(this.showPanelStrFinishLate(equips));
				}
				break;
			}
			case CmdEnum.lBagItemUpdate:
				// Bag changes refresh the cost colours and the lacking material.
				this.reset(this.m_curVocDataIndex, this.m_curSelectEp, null);
				break;
			}
		}
		private IEnumerator showPanelStrFinishLate(List<Item> equips)
		{
			yield return new WaitForSeconds(2f);
			this.m_objPanelStrFinish.gameObject.SetActive(true);
			int power = LocalMng.Instance.m_roleInfo.power;
			// Power gained is current power minus the snapshot taken before sending.
			this.m_psf_txtPowerUp.text = string.Format("战斗力 +{0}", power - this.oldPower);
			int num = (int)LocalMng.Instance.m_roleInfo.money;
			// Money spent is the snapshot minus current money.
			this.m_psf_txtMoney.text = string.Format("{0}", this.oldMoney - num);
			// Sums the levels of non-empty items in the reply and subtracts the old total; a total
			// of 40 before and 46 after shows 6.
			uint num2 = 0u;
			int i = 0;
			int count = equips.Count;
			while (i < count)
			{
				if (equips[i].baseID != 0)
				{
					num2 += equips[i].level;
				}
				i++;
			}
			this.m_psf_strNum.text = string.Format("共强化[00ff00]{0}[-]次", num2 - this.oldTotalLv);
			for (int j = 0; j < this.m_psf_stuffSlots.Length; j++)
			{
				this.m_psf_stuffSlots[j].gameObject.SetActive(false);
			}
			// For each stuff ID, the amount used is the old count minus the bag count, shown only
			// when it fell, and only while summary slots remain.
			int k = 0;
			int count2 = this.stuffIDs.Count;
			int num3 = 0;
			while (k < count2)
			{
				int num4 = this.stuffIDs[k];
				int num5 = 0;
				// An ID missing from the snapshot stays 0, so it never shows.
				this.oldStuffs.TryGetValue(num4, out num5);
				int bagItemCountByID = LocalMng.Instance.getBagItemCountByID(num4);
				if (bagItemCountByID < num5 && num3 < this.m_psf_stuffSlots.Length)
				{
					ItemInfoTab info = ResTableMng.Instance.getInfo<ItemInfoTab>(num4);
					this.m_psf_stuffSlots[num3].setData(null, info, null, null, null);
					this.m_psf_stuffSlots[num3].num.gameObject.SetActive(true);
					this.m_psf_stuffSlots[num3].num.text = (num5 - bagItemCountByID).ToString();
					this.m_psf_stuffSlots[num3].num.fontSize = 26;
					num3++;
				}
				k++;
			}
			yield break;
		}
		public void onChooseJob1()
		{
			// Toggles also fire when unchecked, so only the checked one acts; None makes reset
			// pick the part.
			if (this.m_toggleJobs[0].value)
			{
				this.reset(0, EquipPart.None, null);
			}
		}
		public void onChooseJob2()
		{
			if (this.m_toggleJobs[1].value)
			{
				this.reset(1, EquipPart.None, null);
			}
		}
		public void onChooseJob3()
		{
			if (this.m_toggleJobs[2].value)
			{
				this.reset(2, EquipPart.None, null);
			}
		}
		private void onClickEquip(ItemSlot itemSlot)
		{
			if (itemSlot == null || itemSlot.item == null)
			{
				return;
			}
			EquipPart ep = EquipPart.None;
			// ep stays None if the slot is not an equip slot, and select then just hides the
			// highlight.
			for (int i = 0; i < 8; i++)
			{
				if (this.m_equipSlots[i] == itemSlot)
				{
					ep = (EquipPart)(1 + i);
					break;
				}
			}
			this.select(ep);
		}
		private bool checkEquipUpgrade()
		{
			VocationData vocDataByIndex = LocalMng.Instance.getVocDataByIndex(this.m_curVocDataIndex);
			if (vocDataByIndex == null)
			{
				return false;
			}
			// Returns true if any equip passes isEquipCanUpgrade with a final false argument. If
			// none passes, it calls it again with true on the last item that has a strengthenCost
			// and returns false; with no such item it returns true.
			bool flag = true;
			Item item = null;
			for (int i = 0; i < 8; i++)
			{
				Item item2 = vocDataByIndex.equips[i];
				if (LocalMng.Instance.isEquipCanUpgrade(item2, true, false))
				{
					flag = false;
				}
				else
				{
					if (item2 != null && item2.strengthenCost != null)
					{
						item = item2;
					}
				}
			}
			if (flag && item != null)
			{
				LocalMng.Instance.isEquipCanUpgrade(item, true, true);
				return false;
			}
			return true;
		}
		public void onEquipStrOK()
		{
			Item item = this.m_curViewItemSlot.item;
			if (item == null || item.baseID == 0 || item.isMaxLevel || item.isCurMaxLevel)
			{
				return;
			}
			// A lacking material leads to a buy/get dialog answered in callbackBuyStuff, instead
			// of a request.
			if (this.m_stuffItemLack != null)
			{
				UIMsgbox.option.reset();
				UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
				UIMsgbox.option.strContent = string.Format("{0}不足，是否前往购买？", this.m_stuffItemLack.name);
				UIMsgbox.option.strBtnOK = "购买";
				UIMsgbox.option.strBtnCancel = "去获取";
				UIMsgbox.option.contentLineWidth = 600;
				UIMsgbox.option.callbackObj = base.gameObject;
				UIMsgbox.option.callbackFun = "callbackBuyStuff";
				IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
				return;
			}
			if (!LocalMng.Instance.isEquipCanUpgrade(item, true, true))
			{
				return;
			}
			// The request names the item only by baseID.
			ItemList itemList = new ItemList();
			List<Item> list = new List<Item>();
			Item item2 = new Item();
			item2.baseID = item.baseID;
			list.Add(item2);
			itemList.items = list;
			NetMng.Instance.SendProto(CmdEnum.StrengthenEquip, itemList);
		}
		public void onAllEquipStrOK()
		{
			if (!this.checkEquipUpgrade())
			{
				return;
			}
			bool flag = true;
			foreach (Item current in this.CurVocData.equips)
			{
				if (!current.isMaxLevel)
				{
					flag = false;
				}
			}
			if (flag)
			{
				UIMsgbox.option.reset();
				UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
				UIMsgbox.option.strContent = "所有装备已是最高强化等级";
				UIMsgbox.option.contentLineWidth = 600;
				UIMsgbox.option.delayHide = true;
				IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
				return;
			}
			// The request gets one entry per equip, holding only its baseID, while level, power,
			// money and stuff counts are recorded before SendProto so the reply can be compared.
			ItemList itemList = new ItemList();
			List<Item> list = new List<Item>();
			this.oldItems = new List<Item>();
			this.oldTotalLv = 0u;
			int i = 0;
			int count = this.CurVocData.equips.Count;
			while (i < count)
			{
				Item item = new Item();
				item.baseID = this.CurVocData.equips[i].baseID;
				list.Add(item);
				this.oldTotalLv += this.CurVocData.equips[i].level;
				this.oldItems.Add(this.CurVocData.equips[i].clone());
				i++;
			}
			itemList.items = list;
			this.oldPower = LocalMng.Instance.m_roleInfo.power;
			// Money is nullable, so .Value is read here.
			this.oldMoney = (int)LocalMng.Instance.m_roleInfo.money.Value;
			this.oldStuffs = new Dictionary<int, int>();
			foreach (int current2 in this.stuffIDs)
			{
				this.oldStuffs.Add(current2, LocalMng.Instance.getBagItemCountByID(current2));
			}
			NetMng.Instance.SendProto(CmdEnum.StrengthenEquip, itemList);
		}
		public void hidePSF()
		{
			this.reset(this.m_curVocDataIndex, this.m_curSelectEp, null);
		}
		private void callbackBuyStuff(UIMsgbox.Ret ret)
		{
			// OK opens the purchase window; the other button opens the town map panel, but only if
			// UITownMain is shown.
			if (ret.bOK)
			{
				this.ShowBuyStuffWnd();
				return;
			}
			if (IBaseUI<UITownMain>.isSimpleShow())
			{
				IBaseUI<UITownMain>.Instance.onOpenMapPanel();
			}
		}
		private void ShowBuyStuffWnd()
		{
			StoreInfoTab storeInfoTab = null;
			// Uses the first store row selling the lacking material; with none, nothing opens.
			foreach (KeyValuePair<int, StoreInfoTab> current in ResTableMng.Instance.getTable<StoreInfoTab>())
			{
				if (current.Value.itemID == this.m_stuffItemLack.baseID)
				{
					storeInfoTab = current.Value;
					break;
				}
			}
			if (storeInfoTab == null)
			{
				return;
			}
			int num = storeInfoTab.singlePrice.Count;
			StoreItem storeItem = LocalMng.Instance.getStoreItem(storeInfoTab.id);
			if (storeItem != null && storeItem.rebate > 0u)
			{
				// The rebate counts in tenths: price 15 with rebate 7 gives CeilToInt(105 / 10f) =
				// 11.
				num = Mathf.CeilToInt(storeInfoTab.singlePrice.Count * (long)((ulong)storeItem.rebate) / 10f);
			}
			this.m_stuffItemLackStoreID = storeInfoTab.id;
			UIInputNum.option.reset();
			UIInputNum.option.strTitle = "购买商品";
			UIInputNum.option.callbackObj = base.gameObject;
			UIInputNum.option.callbackFun = "onBuyOK";
			UIInputNum.option.viewItem = this.m_stuffItemLack;
			UIInputNum.option.maxNum = 9999;
			UIInputNum.option.singlePrice = new CommonFlagData(storeInfoTab.singlePrice.Flag, num);
			UIInputNum.option.compareMoney = true;
			IBaseUI<UIInputNum>.simpleShow(0, 0, 0);
		}
		private void onBuyOK(object[] args)
		{
			if (this.m_stuffItemLackStoreID < 0)
			{
				return;
			}
			// args[1] holds the chosen count; the store ID is then reset to -1, so a repeated
			// callback does nothing.
			int num = (int)args[1];
			StoreItem storeItem = new StoreItem();
			storeItem.baseID = this.m_stuffItemLackStoreID;
			storeItem.buyCount = new uint?((uint)num);
			this.m_stuffItemLackStoreID = -1;
			NetMng.Instance.SendProto(CmdEnum.StoreBuy, storeItem);
		}
	}
}
