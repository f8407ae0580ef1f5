/*
 * Shows the eight equipment parts with three small gem icons each, a flag on parts with an
 * upgradeable gem and a shared selection highlight. Slot index i maps to EquipPart i + 1, and gem
 * icons are laid out in groups of three per part. Slot clicks come back into onClickGem, which
 * moves the highlight and passes the EquipPart on. A StrengthenGem reply that covers several gems
 * plays an effect on each affected part.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/PanelGems")]
	public class PanelGems : MonoBehaviour {
		
		public Transform m_cacheTrans;

		public ItemSlot[] m_gemSlots;
		public UISprite[] m_gemFlags;
		public UISprite[] m_gemIcons;
		public UISprite m_imgSelected;
		
		/// <summary>
		/// One icon name per part, in slot order, used for all three gem icons of that part.
		/// </summary>
		protected readonly string[] EquipPartGemIcons = {"5066", "5070", "5065", "5067", "5064", "5063", "5069", "5068"};
		protected GameObject m_callbackObj;

		void Awake()
		{
			m_imgSelected.gameObject.SetActive(false);
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}

		void OnDestroy()
		{
			if (MonoSingleton<LocalMng>.HasInstance)
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}
		
		public void setData(VocationData vocData, EquipPart curSelectEp, bool showGemCanUpgrade, GameObject callbackObj)
		{
			m_callbackObj = callbackObj;
			
			string[] SELECTIMG_BACKGROUND ={"1003", "1005", "1022", "1000",
				"1021", "1002", "1020", "1001"};
			
			for (int i = 0; i < 8; ++i)
			{	
				m_gemSlots[i].setData(vocData.equips[i], null, null, SELECTIMG_BACKGROUND[i], null);
				m_gemSlots[i].callBackObj = gameObject;
				m_gemSlots[i].callBackFun = "onClickGem";
				bool canUpgrade = false;
				for (int j = 0; j < 3; ++j)
				{
					Gem curGem = vocData.getGem((EquipPart)(byte)(i + 1), j);
					// Gem j of part i uses icon i * 3 + j, so part 2, gem 1 is icon 7 and
					// m_gemIcons needs 24 entries.
					m_gemIcons[i * 3 + j].spriteName = EquipPartGemIcons[i];
					// Icons are hidden for locked gems, where stage is 0.
					m_gemIcons[i * 3 + j].gameObject.SetActive(curGem.stage != 0);
					// Once one gem can upgrade, the check is skipped for the rest of that part.
					if (!canUpgrade)
					{
						canUpgrade = showGemCanUpgrade && MonoSingleton<LocalMng>.Instance.isGemCanUpgrade(curGem, vocData, true);
					}
				}
				m_gemFlags[i].gameObject.SetActive(canUpgrade);
				if (i == (byte)curSelectEp - 1)
				{
					select(curSelectEp);
				}
			}
		}
		
		/// <summary>
		/// Unlike PanelEquips.select, this does not record the chosen part.
		/// </summary>
		public void select(EquipPart ep)
		{
			for (int i = 0; i < 8; ++i)
			{
				if (i == (byte)ep - 1)
				{
					m_imgSelected.gameObject.SetActive(true);
					m_imgSelected.cachedTransform.parent = m_gemSlots[i].cacheTrans;
					m_imgSelected.cachedTransform.localPosition = Vector3.zero;
					m_imgSelected.cachedTransform.localRotation = Quaternion.identity;
					m_imgSelected.cachedTransform.localScale = Vector3.one;
					return;
				}
			}
			
			m_imgSelected.gameObject.SetActive(false);
		}
		
		private void onClickGem(ItemSlot slot)
		{
			EquipPart selectEp = EquipPart.None;
			for (int i = 0; i < 8; ++i)
			{
				if (m_gemSlots[i] == slot)
				{
					selectEp = (EquipPart)(byte)(i + 1);
					break;
				}
			}
			
			select(selectEp);
			
			if (m_callbackObj != null)
			{
				// The EquipPart is forwarded, not the slot; it is None when the slot was not
				// found.
				m_callbackObj.SendMessage("onClickGem", selectEp, SendMessageOptions.DontRequireReceiver);
			}
		}

		private void onSendLocalMsg(CMessage recvMsg)
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			CmdEnum cmd = recvMsg.m_protoBody.cmd;
			if (cmd == CmdEnum.StrengthenGem)
			{
				VocationData vocData = (VocationData)recvMsg.GetProtoObj(typeof(VocationData));
				// Only replies with more than one gem are handled here; single-gem replies are
				// left to PanelGemStr.
				if (vocData.gems.Count > 1)
				{
					// Marking parts first means a part with several upgraded gems gets only one
					// slot effect.
					bool[] upgradeStatus = new bool[8];
					foreach (var g in vocData.gems)
					{
						// Each gem's part value, minus 1, is used as the slot index; gems on parts
						// 1 and 3 light slots 0 and 2.
						upgradeStatus[(byte)g.equipPart - 1] = true;
					}
					for (int i = 0; i < 8; ++i)
					{
						if (upgradeStatus[i])
						{
							MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_xulie_4", Vector3.zero, m_gemSlots[i].cacheTrans, -1.0f, -1.0f);
						}
					}
					// The banner effect and the sound play once, however many parts changed.
					MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_tishen", new Vector3(0, 100, 0), null, -1.0f, -1.0f);
					MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_2", -1.0f);
				}
			}
		}
	}
}
