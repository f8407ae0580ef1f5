/*
 * Shows a health bar for a boss within reach and holds the player's current attack target. Boss
 * units are collected through the UnitMng spawn callback. Each Update asks CurBossUnit for a boss
 * and hides the widget by setting alpha to 0 when there is none. Otherwise it draws the boss name
 * and a stacked bar in which each layer holds s_hpOneBar HP. TargetUnit returns the stored target
 * only while it is alive, attackable by the controlled unit's camps and within the ConfigUtility.A
 * limit of 25. findNearUnit replaces the target from UnitMng when that filter gives null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UIAttackTarget")]
	public class UIAttackTarget : IBaseUI<UIAttackTarget>
	{
		/// <summary>
		/// HP held by one bar layer; a boss whose max HP is below this gets a single bar equal to
		/// its max HP.
		/// </summary>
		public static int s_hpOneBar = 20000;

		private Unit m_targetUnit;
		public Unit TargetUnit
		{
			get
			{
				if (m_targetUnit == null|| m_targetUnit.Equals(null))
				{
					return null;
				}

				if (m_targetUnit.IsDie)
				{
					return null;
				}

				Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
				if (ctrlUnit == null)
				{
					return null;
				}

				// All of the target's camp bits must be in the controlled unit's attackable set:
				// target 0b0100 against set 0b0110 passes, while against 0b0010 the AND gives 0
				// and the getter returns null.
				if ((ctrlUnit.m_canAttackCampTypeSet & m_targetUnit.m_campType) != m_targetUnit.m_campType)
				{
					return null;
				}

				if (ConfigUtility.A(ctrlUnit.m_cachedTransform.localPosition, m_targetUnit.m_cachedTransform.localPosition) > 25f)
				{
					return null;
				}
				return m_targetUnit;
			}
		}

		public UILabel m_targetName;
		public UISlider m_targetBarHP;
		public UISprite m_targetBarHPImg;
		public UISprite m_targetBarHPImg2;
		public UISprite m_targetBarHPImg3;
		public UILabel m_targetBarHPCountLabel;
		protected List<Unit> m_bossUnits = new List<Unit>();
		protected Unit m_tempUnit;
		public Unit CurBossUnit
		{
			get
			{
				Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
				if (ctrlUnit == null)
				{
					return null;
				}

				for (int i = 0, imax = m_bossUnits.Count; i < imax; ++i)
				{
					Unit unit = m_bossUnits[i];
					// Null entries are always removed, but dead ones only while more than one
					// entry remains, so the last boss stays listed after death. Decrementing i and
					// imax keeps the loop on the element that slid into slot i.
					if (unit == null || unit.Equals(null) || (unit.IsDie && imax > 1))
					{
						m_bossUnits.RemoveAt(i);
						--imax;
						--i;
					}
					else
					{
						// Only the first surviving entry is considered. If it can't be locked or
						// lies beyond AIRadius, the getter returns null without trying later
						// bosses.
						if (!unit.IsCanAttackLock)
						{
							return null;
						}

						if (Vector3.Distance(ctrlUnit.m_cachedTransform.localPosition, unit.m_cachedTransform.localPosition) > ctrlUnit.AIRadius)
						{
							return null;
						}
						return unit;
					}
				}
				return null;
			}
		}
		protected override void Awake()
		{
			base.Awake();
			m_uiWidget.alpha = 0f;

			IBaseUIShareData.regeditSceneReleaseUI(this);
			MonoSingleton<UnitMng>.Instance.regeditUnitSpawnFun(onUnitSpawn);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (MonoSingleton<UnitMng>.HasInstance)
			{
				MonoSingleton<UnitMng>.Instance.removeUnitSpawnFun(onUnitSpawn);
			}
		}

		protected override void Update()
		{
			base.Update();
			Unit targetUnit = CurBossUnit;
			if (targetUnit == null)
			{
				m_uiWidget.alpha = 0f;
				return;
			}
			m_uiWidget.alpha = 1f;

			if (targetUnit != m_tempUnit)
			{
				m_tempUnit = targetUnit;
				m_targetName.text = string.Format("[{0}]{1}", NGUIText.EncodeColor(targetUnit.TypeColor), targetUnit.name);
				m_targetBarHPImg2.cachedTransform.localScale = Vector3.one;
			}

			int nMaxHp = targetUnit.FinalAttrSet.maxHP;
			int nCurHp = targetUnit.FinalAttrSet.curHP;
			// Example with s_hpOneBar 20000, max 50000 and cur 45000: two full bars plus a
			// remainder of 5000 give "x3" and a slider of 0.25. At cur 40000 the remainder is 0,
			// giving "x2" with a full slider; at cur 0 it gives "x0" and an empty slider.
			int nOneBarHp = (s_hpOneBar <= nMaxHp ? s_hpOneBar : nMaxHp);
			int nBarCount = nCurHp / nOneBarHp;
			int nRemainBarCount = (nCurHp % nOneBarHp == 0 ? 0 : 1);
			int barCount = nBarCount + nRemainBarCount;
			int barCurCount = 0;
			if (barCount > 0)
			{
				barCurCount = nCurHp % nOneBarHp;
				if (barCurCount == 0)
				{
					barCurCount = nOneBarHp;
				}
			}
			m_targetBarHPCountLabel.text = string.Format("x{0}", barCount);

			m_targetBarHP.value = ConfigUtility.safeDivide(barCurCount, nOneBarHp);
			Color curColor = getBarColor(barCount);
			m_targetBarHPImg.color = curColor;
			m_targetBarHPImg2.color = new Color(curColor.r, curColor.g, curColor.b, 0.5f);
			// The third image takes the color of the bar underneath; at barCount 1 that is the
			// transparent color.
			m_targetBarHPImg3.color = getBarColor(barCount - 1);

			// The translucent second image trails the slider, easing down toward a lowered value
			// by 5 × deltaTime per frame. It snaps back to full when the value rises, as when one
			// bar empties and the next full one appears.
			float nSaveValue = m_targetBarHPImg2.cachedTransform.localScale.x;
			float nDeltaValue = nSaveValue - m_targetBarHP.value;
			if (nDeltaValue >= 0f)
			{
				m_targetBarHPImg2.cachedTransform.localScale = new Vector3(Mathf.Lerp(nSaveValue, m_targetBarHP.value, 5 * Time.deltaTime), 1, 1);
			}
			else if (nDeltaValue < -float.Epsilon)
			{
				m_targetBarHPImg2.cachedTransform.localScale = Vector3.one;
			}
		}

		Color getBarColor(int barType)
		{
			// Zero or fewer bars give transparent red and one bar gives plain red. From two bars
			// up, the color cycles every five bars by barType % 5, so 2 is green and 5 is yellow.
			if (barType <= 0)
			{
				return new Color(1f, 0f, 0f, 0f);
			}
			else if (barType == 1)
			{
				return Color.red;
			}

			int color = barType % 5;
			if (color == 0)
			{
				return new Color(1f, 1f, 0f);
			}
			else if (color == 1)
			{
				return new Color(0f, 1f, 1f);
			}
			else if (color == 2)
			{
				return new Color(0f, 1f, 0f);
			}
			else if (color == 3)
			{
				return new Color(0.9f, 0f, 1f);
			}
			else if (color == 4)
			{
				return new Color(1f, 0.6f, 0f);
			}
			return Color.white;
		}

		public Unit findNearUnit()
		{
			if (TargetUnit == null)
			{
				Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
				if (ctrlUnit == null)
				{
					return null;
				}
				setTargetUnit(MonoSingleton<UnitMng>.Instance.findNearAttackedUnitWithoutBox(ctrlUnit, ctrlUnit.AIRadius));
			}
			// Returns the stored field rather than the filtered TargetUnit, so the search result
			// comes back as it is, including null.
			return m_targetUnit;
		}

		public void setTargetUnit(Unit unit)
		{
			m_targetUnit = unit;
		}

		public void onUnitSpawn(Unit unit)
		{
			if (unit.IsBoss)
			{
				// Each spawned boss is appended with no duplicate check; entries are removed only
				// inside CurBossUnit.
				m_bossUnits.Add(unit);
			}
		}
	}
}
