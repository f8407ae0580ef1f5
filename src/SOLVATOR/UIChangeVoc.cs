/*
 * Shows up to two buttons that switch the controlled character to another vocation; each has a
 * cooldown overlay and an HP bar for that vocation's unit. reset picks the candidate vocations
 * from a role info copy taken in Awake and skips the current vocation. Update redraws the
 * cooldowns and HP every frame. Cooldown start times are kept per vocation in
 * m_cacheVocStartTimes, so a vocation the player switched away from begins its cooldown when it
 * reappears in a slot. An lCtrlUnit message re-runs reset with the same filter.
 */
namespace SOLVATOR {
	using UnityEngine;
	
	[AddComponentMenu("GUISingletons/UIChangeVoc")]
	public class UIChangeVoc : IBaseUI<UIChangeVoc>
	{
		public static float ChangeCDTime = 30f;
		public static float ChangeCDTimeMin = 2;
		
		/// <summary>
		/// Fraction of the cooldown that has elapsed; 1 or more means ready. Example: 15 seconds
		/// after the start gives 0.5.
		/// </summary>
		public float VocDataCDProcess1 { get { return (Utility.curTime - m_vocDataStartTime1) / ChangeCDTime; } }
		public float VocDataCDProcess2 { get { return (Utility.curTime - m_vocDataStartTime2) / ChangeCDTime; } }
		
		public UISprite m_cd1;
		public UISprite m_cd2;
		public UILabel m_labelCD1;
		public UILabel m_labelCD2;
		public UIButton m_btn1;
		public UIButton m_btn2;
		public UISprite m_icon1;
		public UISprite m_icon2;
		public UISprite m_hp1;
		public UISprite m_hp2;
		
		protected RoleInfo m_tempRoleInfo;
		protected VocationData m_vocData1;
		protected VocationData m_vocData2;
		protected Unit m_unit1;
		protected Unit m_unit2;
		protected float m_vocDataStartTime1;
		protected float m_vocDataStartTime2;
		protected Vocation m_vocOnly;
		/// <summary>
		/// Start times are indexed by vocation - 1, so vocation values must be 1 to 3.
		/// </summary>
		protected float[] m_cacheVocStartTimes = new float[3];
		
		protected override void Awake()
		{
			base.Awake();
			for (int i = 0; i < 3; i++)
			{
				// -999 lies far more than ChangeCDTime in the past, so every vocation starts
				// ready.
				m_cacheVocStartTimes[i] = -999;
			}
			// Taken once in Awake; reset reads this copy, not the live role info.
			m_tempRoleInfo = MonoSingleton<LocalMng>.Instance.m_roleInfo.clone();
			IBaseUIShareData.regeditSceneReleaseUI(this);
			
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if( MonoSingleton<LocalMng>.HasInstance )
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}
		
		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			// eNone lists every other vocation; any other value limits the slots to that one
			// vocation.
			m_vocOnly = (Vocation) param1;
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit != null && ctrlUnit.m_playerData != null)
			{
				int i = 0;
				for (int index = 0, len = m_tempRoleInfo.vocations.Count; index < len; index++)
				{
					VocationData vData = m_tempRoleInfo.vocations[index];
					if (vData.vocation == ctrlUnit.m_playerData.vocation)
					{
						continue;
					}
					if (m_vocOnly != Vocation.eNone  &&  vData.vocation != (uint) m_vocOnly)
					{
						continue;
					}
					// The first two matches fill the slots in list order; later matches are
					// counted but not used.
					if (i == 0)
					{
						m_vocData1 = vData;
						m_vocDataStartTime1 = m_cacheVocStartTimes[vData.vocation - 1];
						m_unit1 = (Unit)MonoSingleton<CSLightMng>.Instance.eval(string.Format("return CSMap_fight.s_me.getVocUnit(Vocation.{0});", (Vocation) vData.vocation));					
					}
					else if (i == 1)
					{
						m_vocData2 = vData;					
						m_vocDataStartTime2 = m_cacheVocStartTimes[vData.vocation - 1];
						m_unit2 = (Unit)MonoSingleton<CSLightMng>.Instance.eval(string.Format("return CSMap_fight.s_me.getVocUnit(Vocation.{0});", (Vocation) vData.vocation));
					}
					i++;
				}
				// Clears any slot left unfilled, so data from a previous reset is not shown.
				if (i < 1)
				{
					m_vocData1 = null;
					m_unit1 = null;
				}
				if (i < 2)
				{
					m_vocData2 = null;
					m_unit2 = null;
				}
				
				applyVocData(m_vocData1, m_btn1);
				applyVocData(m_vocData2, m_btn2);
			}
		}
		void applyVocData(VocationData vData, UIButton btn)
		{
			if (vData != null)
			{
				btn.gameObject.SetActive(true);
				btn.normalSprite = vData.photo;
				btn.hoverSprite = vData.photo;
				btn.pressedSprite = vData.photo;
				btn.disabledSprite = vData.photo;
			}
			else
			{
				btn.gameObject.SetActive(false);
			}
		}
		void applyCD(float t, UISprite spr, UILabel lDesc)
		{
			spr.fillAmount = 1f - Mathf.Clamp01(t);
			// Example: t = 0.9 leaves fill 0.1, which is 3 seconds and shown as 3; t = 0.99 leaves
			// 0.3 seconds, shown as 0.3; a finished cooldown shows nothing.
			float remCd = spr.fillAmount * ChangeCDTime;
			if (remCd >= 1f)
			{
				lDesc.text = Mathf.CeilToInt(remCd).ToString();
			}
			else if (remCd > float.Epsilon)
			{
				lDesc.text = string.Format("{0:0.0}", remCd);
			}
			else
			{
				lDesc.text = string.Empty;
			}
		}
		void applyHP(Unit unit, UISprite spr, UISprite sprV, UIButton btn)
		{
			if (unit != null)
			{
				int curHP = unit.FinalAttrSet.curHP;
				int maxHP = unit.FinalAttrSet.maxHP;
				spr.fillAmount = ConfigUtility.safeDivide(curHP, maxHP);
				// The icon turns red once the unit has no HP left.
				sprV.color = curHP <= 0 ? Color.red : Color.white;
			}
		}
		void onSendLocalMsg(GameNet.Protocol.CMessage m)
		{
			if (!isShow())
			{
				return;
			}
			switch (m.m_protoBody.cmd)
			{
				case CmdEnum.lCtrlUnit:
					{
						reset(m_vocOnly, 0, 0);
					}
					break;
			}
		}
		
		protected override void Update()
		{
			base.Update();
			
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null  ||  ctrlUnit.m_playerData == null)
			{
				// Without a controlled player the widget goes transparent rather than hidden, and
				// nothing is redrawn.
				m_uiWidget.alpha = 0.0f;
				return;
			}
			else
			{
				m_uiWidget.alpha = 1.0f;
			}
			
			applyCD(VocDataCDProcess1, m_cd1, m_labelCD1);
			applyCD(VocDataCDProcess2, m_cd2, m_labelCD2);
			
			applyHP(m_unit1, m_hp1, m_icon1, m_btn1);
			applyHP(m_unit2, m_hp2, m_icon2, m_btn2);
		}
		
	
		
		/// <summary>
		/// Returns the cooldown sprite of whichever slot holds vID, or null when neither slot does.
		/// </summary>
		public UISprite getVocCD(Vocation vID)
		{
			if (m_vocData1 != null  &&  vID == (Vocation) m_vocData1.vocation)
			{
				return m_cd1;
			}
			else if (m_vocData2 != null  &&  vID == (Vocation) m_vocData2.vocation)
			{
				return m_cd2;
			}
			return null;
		}
		
		public void OnClickBtn1()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null  ||   ctrlUnit.m_playerData == null)
			{
				return;
			}
			if (VocDataCDProcess1 < 1.0f)
			{
				return;
			}
			// Stamps the vocation being left, so it shows a full cooldown once the switch makes it
			// a slot candidate.
			m_cacheVocStartTimes[ctrlUnit.m_playerData.vocation - 1] = Utility.curTime;
			MonoSingleton<CSLightMng>.Instance.eval(string.Format("CSMap_fight.s_me.changeVoc(Vocation.{0});", (Vocation) m_vocData1.vocation));			
			// After the guard above, the elapsed time is at least ChangeCDTime, so this sets the
			// button's remaining cooldown to ChangeCDTimeMin (2 seconds with the defaults) until a
			// reset reloads start times from the cache.
			if (Utility.curTime - m_vocDataStartTime1 > ChangeCDTime - ChangeCDTimeMin)
			{
				m_vocDataStartTime1 = Utility.curTime - (ChangeCDTime - ChangeCDTimeMin);
			}
		}
		
		public void OnClickBtn2()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null  ||   ctrlUnit.m_playerData == null)
			{
				return;
			}
			if (VocDataCDProcess2 < 1.0f)
			{
				return;
			}
			m_cacheVocStartTimes[ctrlUnit.m_playerData.vocation - 1] = Utility.curTime;
			MonoSingleton<CSLightMng>.Instance.eval(string.Format("CSMap_fight.s_me.changeVoc(Vocation.{0});", (Vocation) m_vocData2.vocation));
			if (Utility.curTime - m_vocDataStartTime2 > ChangeCDTime - ChangeCDTimeMin)
			{
				m_vocDataStartTime2 = Utility.curTime - (ChangeCDTime - ChangeCDTimeMin);
			}
		}
	}
}
