/*
 * Handles gem inlay for one equipment part: three gem sockets, star and dot progress for the
 * selected gem, and a single action button that unlocks, upgrades or advances it. setData keeps
 * vocation, part, index and owner flag, so a socket click simply calls setData again with a new
 * index. The button sends a StrengthenGem request, and the single-gem reply picks effects from the
 * stored gem's stage and level.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/PanelGemStr")]
	public class PanelGemStr : MonoBehaviour {
		
		public Transform m_cacheTrans;
		public UISprite m_bg;
		public UILabel m_labelGemStrTitle;
		public ItemSlot[] m_gemStrSlots;
		public UILabel[] m_gemStrLocks;
		public UISprite[] m_gemStrFlags;
		public UISprite m_gemStrSelected;
		public UISprite[] m_gemStrStars;
		public UILabel m_gemStrDesc;
		public UISprite[] m_gemStrDots;
		public UILabel m_gemStrStuff;
		public UIButton m_gemStrBtnOk;
		public UILabel m_labelGemStrBtnOk;
		public ItemSlot m_gemStrStuffSlot;

		/// <summary>
		/// These are stored so onClickGem and onGemStrOK can act again without new input.
		/// </summary>
		protected VocationData m_vocData;
		protected EquipPart m_gemEquipPart;
		protected int m_curSelectedGemIndex;
		protected Transform m_eftBtnOK;
		/// <summary>
		/// When false, the panel is read-only: no upgrade flags and no action button.
		/// </summary>
		protected bool m_isLocalPlayer = true;

		public EquipPart CurSelectedEquipPart
		{
			get
			{
				return m_gemEquipPart;
			}
		}

		public int CurSelectedIndex
		{
			get
			{
				return m_curSelectedGemIndex;
			}
		}
		
		public float Alpha
		{
			get
			{
				return m_bg.alpha;
			}
			set
			{
				m_bg.alpha = value;
			}
		}

		void Awake()
		{
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}

		void OnDestroy()
		{
			if (MonoSingleton<LocalMng>.HasInstance)
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}
		
		/// <summary>
		/// index must be 0 to 2; any other value leaves curGem null, and the star loop then reads
		/// from it.
		/// </summary>
		public void setData(VocationData vocData, EquipPart ep, int index, bool isLocalPlayer)
		{
			m_vocData = vocData;
			m_gemEquipPart = ep;
			m_curSelectedGemIndex = index;
			m_isLocalPlayer = isLocalPlayer;
			
			m_labelGemStrTitle.text = string.Format("{0}宝石镶嵌", LocalMng.getEquipPartName(ep));
			
			Gem curGem = null;
			int[] curGemStrengthenCost = null;
			for (int i = 0; i < 3; ++i)
			{
				Gem currGem = vocData.getGem(ep, i);
				// strengthenCost holds the required role level at [0], the material item ID at [1]
				// and the material count at [2]; it is null once the gem is at its maximum.
				int[] currGemStrengthenCost = currGem.strengthenCost;
				if (i == index)
				{
					curGem = currGem;
					curGemStrengthenCost = currGemStrengthenCost;
				}
				m_gemStrFlags[i].gameObject.SetActive(isLocalPlayer && MonoSingleton<LocalMng>.Instance.isGemCanUpgrade(currGem, vocData, true));
				// Stage 0 means the socket is still locked, so it shows a lock icon and the unlock
				// level.
				if (currGem.stage == 0)
				{
					m_gemStrSlots[i].setData(null, null, null, "5056", null);
					m_gemStrLocks[i].gameObject.SetActive(true);
					m_gemStrLocks[i].text = currGemStrengthenCost[0]+ "级\n解锁";
				}
				else
				{
					m_gemStrSlots[i].setData(null, null, null, LocalMng.getGemIcon(ep, (int)currGem.stage), null);
					m_gemStrLocks[i].gameObject.SetActive(false);
					m_gemStrSlots[i].quality.gameObject.SetActive(true);
					// Quality.Icons is indexed by stage, so it needs an entry for every stage a
					// gem can reach.
					m_gemStrSlots[i].quality.spriteName = Quality.Icons[currGem.stage];
					m_gemStrSlots[i].quality.MakePixelPerfect();
				}
			}
			// change star
			for (int i = 0, length = m_gemStrStars.Length; i < length; ++i)
			{
				TweenAlpha ta = m_gemStrStars[i].GetComponent<TweenAlpha>();
				if ( ta != null )
                {
					ta.enabled = false;
				}
				
				// Stars below the stage are full. The star at the stage index is full and pulsing
				// once level reaches 10; the rest are empty. Stage 2, level 10 with five stars
				// gives full, full, full and pulsing, empty, empty.
				if (i < curGem.stage)
				{
					m_gemStrStars[i].spriteName = "star_b_2";   
				}
				else if (i < curGem.stage + 1)
				{
					if (curGem.level >= 10)
					{ 
						m_gemStrStars[i].spriteName = "star_b_2";
						if ( ta != null )
	                    {
							ta.enabled = true;
						}
					}
					else 
					{
						m_gemStrStars[i].spriteName = "star_b_1";
					}
				}
				else
				{
					m_gemStrStars[i].spriteName = "star_b_1";
				}
				// Alpha is reset because a stopped TweenAlpha can leave a star partly faded.
				m_gemStrStars[i].alpha = 1.0f;
			}
			m_gemStrDesc.text = curGem.attrDescWithNext;
			m_gemStrBtnOk.gameObject.SetActive(isLocalPlayer);
			// The button starts disabled, and only the unlock branch with enough level or the
			// upgrade branch for the local player turn it on.
			m_gemStrBtnOk.isEnabled = false;
			if (curGem.stage == 0)
			{
				// Hides the whole dot row through its grandparent object, because a locked gem has
				// no level progress.
				m_gemStrDots[0].cachedTransform.parent.parent.gameObject.SetActive(false);
				if (isLocalPlayer)
				{
					// Unlocking only needs the role level to be at least cost[0]; for example,
					// cost 30 with role level 30 enables the button.
					if(curGemStrengthenCost[0] <= MonoSingleton<LocalMng>.Instance.m_roleInfo.level)
					{
						m_gemStrStuff.text = "[00ff00]该宝石可解锁";
						m_gemStrBtnOk.isEnabled = true;
					}
					else
					{
						m_gemStrStuff.text = string.Format("需要人物等级: [ff0000]{0}", curGemStrengthenCost[0]);
					}
				}
				else
				{
					m_gemStrStuff.text = "[ff0000]该宝石未解锁";
				}
				
				m_gemStrStuff.gameObject.SetActive(true);
				m_gemStrStuffSlot.gameObject.SetActive(false);
				m_labelGemStrBtnOk.text = "解锁";
			}
			else if (curGemStrengthenCost == null)
			{
				m_gemStrDots[0].cachedTransform.parent.parent.gameObject.SetActive(false);
				m_gemStrStuff.text = "[00ff00]已升级到最高级";
				m_gemStrStuff.gameObject.SetActive(true);
				m_gemStrStuffSlot.gameObject.SetActive(false);
				m_labelGemStrBtnOk.text = "升级";
			}
			else
			{
				m_gemStrDots[0].cachedTransform.parent.parent.gameObject.SetActive(true);
				for (int i = 0, length = m_gemStrDots.Length; i < length; ++i)
				{
					// Dots up to the gem level are lit; level 4 lights dots 0 to 3.
					if (i < curGem.level)
					{
						m_gemStrDots[i].spriteName = "button_15_n";
					}
					else
					{
						m_gemStrDots[i].spriteName = "button_15_d";
					}
				}
				if (isLocalPlayer)
				{
					int stuffID = curGemStrengthenCost[1];
					int stuffRequire = curGemStrengthenCost[2];
					int stuffState = MonoSingleton<LocalMng>.Instance.getBagItemCountByID(stuffID); 
					ItemInfoTab baseStuff = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(stuffID);
					m_gemStrStuffSlot.setData(null, baseStuff, null, null, null);
					m_gemStrStuffSlot.num.gameObject.SetActive(true);
					m_gemStrStuffSlot.num.text = stuffRequire.ToString();
					// The required count is red when the bag holds fewer, but the button is still
					// enabled; the glow below is the part that checks the count.
					m_gemStrStuffSlot.num.color = stuffState < stuffRequire ? Color.red : Color.green;
					m_gemStrStuffSlot.num.fontSize = 26;
					// Level 10 or more turns the action into advancing to the next stage instead
					// of another level.
					if(curGem.level >= 10)
					{
						m_labelGemStrBtnOk.text = "进阶";
					}
					else
					{
						m_labelGemStrBtnOk.text = "升级";
					}
					m_gemStrStuff.gameObject.SetActive(false);
					m_gemStrStuffSlot.gameObject.SetActive(true);

					m_gemStrBtnOk.isEnabled = true;
				}
				else
				{
					m_gemStrStuff.gameObject.SetActive(false);
					m_gemStrStuffSlot.gameObject.SetActive(false);
					m_labelGemStrBtnOk.text = "升级";
				}
			}

			ItemSlot Gemslot = m_gemStrSlots[m_curSelectedGemIndex];
			m_gemStrSelected.gameObject.SetActive(true);
			m_gemStrSelected.cachedTransform.parent = Gemslot.cacheTrans;
			m_gemStrSelected.cachedTransform.localPosition = Vector3.zero;
			m_gemStrSelected.cachedTransform.localRotation = Quaternion.identity;
			m_gemStrSelected.cachedTransform.localScale = Vector3.one;
			// The glow shows only when the button is visible and enabled and the bag holds enough
			// material. The order of the && tests keeps the cost array from being read when the
			// button is disabled, as in the maximum-level case where it is null.
			if (m_gemStrBtnOk.gameObject.activeSelf && m_gemStrBtnOk.isEnabled && MonoSingleton<LocalMng>.Instance.getBagItemCountByID(curGemStrengthenCost[1]) >= curGemStrengthenCost[2])
			{
				// The glow effect is created once and then only shown or hidden on later calls.
				if (m_eftBtnOK == null)
				{
					m_eftBtnOK = MonoSingleton<EffectMng>.Instance.genEffect("eft_ui_button_1", Vector3.zero, Quaternion.identity, m_gemStrBtnOk.transform, -1.0f);
				}
				if (m_eftBtnOK != null)
				{
					m_eftBtnOK.gameObject.SetActive(true);
				}
			} 
			else
			{
				if (m_eftBtnOK != null)
				{
					m_eftBtnOK.gameObject.SetActive(false);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the whole panel with the clicked socket as the selection; clicks on unknown
		/// slots do nothing.
		/// </summary>
		private void onClickGem(ItemSlot slot)
		{
			for (int i = 0; i < 3; ++i)
			{
				if (m_gemStrSlots[i] == slot)
				{
					setData(m_vocData, m_gemEquipPart, i, m_isLocalPlayer);
					break;
				}
			}
		}
		
		public void onGemStrOK()
		{
			Gem curGem = m_vocData.getGem(m_gemEquipPart, m_curSelectedGemIndex);
			// The request carries only the gem base ID and the vocation; everything else is left
			// at its default.
			Gem gemClone = new Gem();
			gemClone.baseID = curGem.baseID;
			gemClone.vocation = m_vocData.vocation;
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.StrengthenGem, gemClone);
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
				// Only a reply with exactly one gem is handled here; replies with several gems are
				// left to PanelGems.
				if (vocData.gems.Count == 1)
				{
					Gem gem = m_vocData.getGem(m_gemEquipPart, m_curSelectedGemIndex);
					// The effect is chosen from the gem in the panel's stored data: stage 1 with
					// level 0 counts as a fresh unlock, a higher stage with level 0 as an advance,
					// and anything else as a level-up.
					if (gem.stage == 1 && gem.level == 0)
					{
						MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_xulie_4", Vector3.zero, m_gemStrSlots[m_curSelectedGemIndex].cacheTrans, -1.0f, -1.0f);
						MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_jiesuo", new Vector3(0, 100, 0), null, -1.0f, -1.0f);
						MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_2", -1.0f);
					}
					else if (gem.stage > 1 && gem.level == 0)
					{
						MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_xulie_4", Vector3.zero, m_gemStrSlots[m_curSelectedGemIndex].cacheTrans, -1.0f, -1.0f);
						MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_jinjcg", new Vector3(0, 100, 0), null, -1.0f, -1.0f);
						MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_2", -1.0f);
					}
					else
					{
						MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_xulie_5", Vector3.zero, m_gemStrSlots[m_curSelectedGemIndex].cacheTrans, -1.0f, -1.0f);
						MonoSingleton<EffectMng>.Instance.playUIEffect("eft_ui_tishen", new Vector3(0, 100, 0), null, -1.0f, -1.0f);
						MonoSingleton<AudioMng>.Instance.playUISE("se_qianghua_2", -1.0f);
					}
				}
			}
		}
	}
}
