/*
 * Drives the five-button skill bar for whichever unit the scene camera currently controls. Each
 * frame it refreshes button icons, cooldown fill and countdown text, the auto-attack toggle and a
 * combo-chain strip. reset chooses how many buttons are visible from param1 and whether the auto
 * toggle shows from param2. It runs again when a local lCtrlUnit message arrives while the panel
 * is shown. Click handlers try to cast a skill on a nearby target; on a failed cast, or when a
 * follow-up combo stage exists while AI is on, they store a pending skill and time that Update
 * retries through updateNextReadySkill until it is cast or expires.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR {
	[AddComponentMenu("GUISingletons/UISkill")]
	public class UISkill : IBaseUI<UISkill>
    {
		public UISprite m_cdSkill1;
		public UISprite m_cdSkill2;
		public UISprite m_cdSkill3;
		public UISprite m_cdSkill4;
		public UISprite m_cdSkill5;

		public UIButton m_btnSkill1;
		public UIButton m_btnSkill2;
		public UIButton m_btnSkill3;
		public UIButton m_btnSkill4;
		public UIButton m_btnSkill5;

		public UILabel m_labelSkill1;
		public UILabel m_labelSkill2;
		public UILabel m_labelSkill3;
		public UILabel m_labelSkill4;
		public UILabel m_labelSkill5;

		public UIToggle m_autoAttack;

		public GameObject m_comboGroup;
		public UISprite m_imgComboIcon1;
		public UISprite m_imgComboIcon2;
		public UISprite m_imgComboIcon3;
		public UISprite m_imgComboArrow1;
		public UISprite m_imgComboArrow2;
		public TweenPosition m_tweenArrow1;
		public TweenPosition m_tweenArrow2;

		/// <summary>
		/// Fire effect parented to the fifth button; Awake creates it hidden.
		/// </summary>
		protected Transform m_btnSP4Eft;
		//外部请求必须使用的技能
		protected SkillIndex m_nextReadySkill = SkillIndex.None;
		/// <summary>
		/// Time.time when m_nextReadySkill was set. updateNextReadySkill drops the pending skill
		/// once 1 second has passed, or Unit.ComboValidGap for the SP1_2, SP1_3 and SP2_2
		/// follow-ups.
		/// </summary>
		protected float m_nextReadySkillTime;

		/// <summary>
		/// Button-count level from reset's param1, kept so onSendLocalMsg can call reset again with
		/// the same value.
		/// </summary>
		protected int m_flag;

		protected override void Awake()
		{
			base.Awake();

			m_btnSP4Eft = MonoSingleton<EffectMng>.Instance.genEffect("eft_ui_fire1", Vector3.zero, Quaternion.identity, m_btnSkill5.transform, -1);
			m_btnSP4Eft.gameObject.SetActive(false);

			m_comboGroup.SetActive(false);

			regeditSceneReleaseUI(this);

			// OnDestroy releases the listener with a delegate built from the same method.
			MonoSingleton<LocalMng>.Instance.regeditListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Only release when a LocalMng instance exists, so teardown does not reach for a
			// missing singleton.
			if (MonoSingleton<LocalMng>.HasInstance)
			{
				MonoSingleton<LocalMng>.Instance.releaseListener(new LocalMng.OnSendLocalMsg(this.onSendLocalMsg));
			}
		}

		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);

			// param1 must be a boxed int, or the cast throws. 0 shows only the first button, 4 or
			// more shows all five, and a negative value hides them all; for example, 2 shows
			// buttons 1 to 3.
			m_flag = (int)param1;
			m_btnSkill1.gameObject.SetActive(m_flag >= 0);
			m_btnSkill2.gameObject.SetActive(m_flag >= 1);
			m_btnSkill3.gameObject.SetActive(m_flag >= 2);
			m_btnSkill4.gameObject.SetActive(m_flag >= 3);
			m_btnSkill5.gameObject.SetActive(m_flag >= 4);

			// param2 equal to 0 shows the auto-attack toggle and any other int hides it.
			// onSendLocalMsg rebuilds this value from the toggle's visibility.
			m_autoAttack.gameObject.SetActive((int)param2 == 0);

			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit != null)
			{
				// All five slot icons are set here, while Update refreshes only slots 2, 3 and 5
				// each frame.
				this.applyUnitSkillIcon(ctrlUnit, m_btnSkill1, SkillIndex.Normal);
				this.applyUnitSkillIcon(ctrlUnit, m_btnSkill2, SkillIndex.SP1);
				this.applyUnitSkillIcon(ctrlUnit, m_btnSkill3, SkillIndex.SP2);
				this.applyUnitSkillIcon(ctrlUnit, m_btnSkill4, SkillIndex.SP3);
				this.applyUnitSkillIcon(ctrlUnit, m_btnSkill5, SkillIndex.SP4);

				m_autoAttack.value = ctrlUnit.AIEnable;

				resetComboGroup(ctrlUnit);
			}

			// Any pending skill request is dropped on every reset, including the one triggered by
			// a control-unit change.
			m_nextReadySkill = SkillIndex.None;
		}

		/// <summary>
		/// The strip stays visible only while the last-used skill is SP1, SP1_2 or SP2, started
		/// less than Unit.ComboValidGap ago, and its next stage exists. After SP1 it shows
		/// SP1→SP1_2(→SP1_3) with arrow 1 active. After SP1_2 it shows all three with arrow 2
		/// active. Any other case, including SP1_3 or SP2_2 as the last skill, hides the strip.
		/// </summary>
		void resetComboGroup(Unit unit)
		{
			SkillIndex lastUseSkill = unit.getLaseUseSkill();

			if (lastUseSkill == SkillIndex.SP1)
			{
				ISkill skill = unit.getSkill(SkillIndex.SP1);
				if (Utility.curTime - skill.m_startTime < Unit.ComboValidGap)
				{
					ISkill skill2 = unit.getSkill(SkillIndex.SP1_2);
					if (skill2 != null)
					{
						ISkill skill3 = unit.getSkill(SkillIndex.SP1_3);
						if (skill3 != null)
						{
							subResetComboGroup(unit, SkillIndex.SP1, SkillIndex.SP1_2, SkillIndex.SP1_3, true, false, false);
						}
						else
						{
							subResetComboGroup(unit, SkillIndex.SP1, SkillIndex.SP1_2, SkillIndex.None, true, false, false);
						}
						return;
					}
				}
			}
			else if (lastUseSkill == SkillIndex.SP1_2)
			{
				ISkill skill = unit.getSkill(SkillIndex.SP1_2);
				if (Utility.curTime - skill.m_startTime < Unit.ComboValidGap)
				{
					ISkill skill2 = unit.getSkill(SkillIndex.SP1_3);
					if (skill2 != null)
					{
						subResetComboGroup(unit, SkillIndex.SP1, SkillIndex.SP1_2, SkillIndex.SP1_3, false, true, true);
						return;
					}
				}
			}
			else if (lastUseSkill == SkillIndex.SP2)
			{
				ISkill skill = unit.getSkill(SkillIndex.SP2);
				if (Utility.curTime - skill.m_startTime < Unit.ComboValidGap)
				{
					ISkill skill2 = unit.getSkill(SkillIndex.SP2_2);
					if (skill2 != null)
					{
						subResetComboGroup(unit, SkillIndex.SP2, SkillIndex.SP2_2, SkillIndex.None, true, false, false);
						return;
					}
				}
			}

			if (m_comboGroup.activeSelf)
			{
				m_comboGroup.SetActive(false);
			}
		}

		/// <summary>
		/// A skill3 of None selects a two-icon layout at x -70/70; otherwise three icons sit at
		/// -140/0/140. Positions move only when icon 3's visibility flips. Arrow tween state and
		/// sprite change together, only when the requested state differs, so tween.enabled also
		/// records the arrow's current look.
		/// </summary>
		void subResetComboGroup(Unit unit, SkillIndex skill1, SkillIndex skill2, SkillIndex skill3, bool enableArrow1, bool enableArrow2, bool skill2Used)
		{
			if (!m_comboGroup.activeSelf)
			{
				m_comboGroup.SetActive(true);
			}

			if (skill3 != SkillIndex.None)
			{
				if (!m_imgComboIcon3.gameObject.activeSelf)
				{
					m_imgComboIcon3.gameObject.SetActive(true);
					m_imgComboIcon1.cachedTransform.localPosition = new Vector3(-140, 190, 0);
					m_imgComboIcon2.cachedTransform.localPosition = new Vector3(0, 190, 0);
					m_imgComboIcon3.cachedTransform.localPosition = new Vector3(140, 190, 0);
				}

				m_imgComboIcon1.spriteName = unit.getSkillIcon(skill1, false);
				// Icon 2 gets true as its second argument until skill2Used is set.
				m_imgComboIcon2.spriteName = unit.getSkillIcon(skill2, !skill2Used);
				m_imgComboIcon3.spriteName = unit.getSkillIcon(skill3, true);

				if (enableArrow1 != m_tweenArrow1.enabled)
				{
					m_tweenArrow1.enabled = enableArrow1;
					m_imgComboArrow1.spriteName = enableArrow1 ? "next_skill" : "next_skill_disable";
				}

				if (enableArrow2 != m_tweenArrow2.enabled)
				{
					m_tweenArrow2.enabled = enableArrow2;
					m_imgComboArrow2.spriteName = enableArrow2 ? "next_skill" : "next_skill_disable";
				}
			}
			else
			{
				if (m_imgComboIcon3.gameObject.activeSelf)
				{
					m_imgComboIcon3.gameObject.SetActive(false);
					m_imgComboIcon1.cachedTransform.localPosition = new Vector3(-70, 190, 0);
					m_imgComboIcon2.cachedTransform.localPosition = new Vector3(70, 190, 0);
				}

				m_imgComboIcon1.spriteName = unit.getSkillIcon(skill1, false);
				m_imgComboIcon2.spriteName = unit.getSkillIcon(skill2, true);
				if (enableArrow1 != m_tweenArrow1.enabled)
				{
					m_tweenArrow1.enabled = enableArrow1;
					m_imgComboArrow1.spriteName = enableArrow1 ? "next_skill" : "next_skill_disable";
				}
			}
		}

		/// <summary>
		/// Ignored while hidden. On lCtrlUnit it reruns reset with the stored m_flag and a param2
		/// rebuilt from the toggle (visible gives 0, hidden gives 1), so the bar rebinds to the
		/// newly controlled unit.
		/// </summary>
		void onSendLocalMsg(CMessage msg)
		{
			if (isShow() == false)
			{
				return;
			}

			if (msg.m_protoBody.cmd == CmdEnum.lCtrlUnit)
			{
				reset(m_flag, m_autoAttack.gameObject.activeSelf ? 0 : 1, 0);
			}
		}

		protected override void Update()
		{
			base.Update();

			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null)
			{
				// With no controlled unit the widget goes transparent rather than inactive, so
				// Update keeps running and restores alpha 1 once a unit appears.
				m_uiWidget.alpha = 0;
				return;
			}

			m_uiWidget.alpha = 1;
			this.applyUnitSkillIcon(ctrlUnit, m_btnSkill2, SkillIndex.SP1);
			this.applyUnitSkillIcon(ctrlUnit, m_btnSkill3, SkillIndex.SP2);
			this.applyUnitSkillIcon(ctrlUnit, m_btnSkill5, SkillIndex.SP4);
			this.applyUnitSkillCD(ctrlUnit, m_cdSkill1, m_labelSkill1, SkillIndex.Normal);
			this.applyUnitSkillCD(ctrlUnit, m_cdSkill2, m_labelSkill2, SkillIndex.SP1);
			this.applyUnitSkillCD(ctrlUnit, m_cdSkill3, m_labelSkill3, SkillIndex.SP2);
			this.applyUnitSkillCD(ctrlUnit, m_cdSkill4, m_labelSkill4, SkillIndex.SP3);
			this.applyUnitSkillCD(ctrlUnit, m_cdSkill5, m_labelSkill5, SkillIndex.SP4);

			updateNextReadySkill(ctrlUnit);

			// The comparison keeps the toggle following AIEnable without writing it every frame.
			if (m_autoAttack.value != ctrlUnit.AIEnable)
			{
				m_autoAttack.value = ctrlUnit.AIEnable;
			}

			resetComboGroup(ctrlUnit);
		}

		/// <summary>
		/// Retries the pending skill once per frame. Example: SP3 requested at Time.time 10.0 is
		/// still retried at 10.9 and dropped at 11.0. When no target is found, or the cast fails,
		/// the request simply stays pending until it expires.
		/// </summary>
		void updateNextReadySkill(Unit unit)
		{
			bool skillV4 = false;
			if (m_nextReadySkill != SkillIndex.None)
			{
				float c = 1.0f;
				if (m_nextReadySkill == SkillIndex.SP1_2 || m_nextReadySkill == SkillIndex.SP1_3 || m_nextReadySkill == SkillIndex.SP2_2)
				{
					c = Unit.ComboValidGap;
				}
				if (Time.time - m_nextReadySkillTime >= c)
				{
					m_nextReadySkill = SkillIndex.None;
					return;
				}

				Unit target;

				// For SP4 the caster becomes the Unit held in m_customData, when there is one, and
				// the camera focuses on it after a successful cast.
				if (m_nextReadySkill == SkillIndex.SP4)
				{
					target = unit.m_customData as Unit;
					if (target != null)
					{
						unit = target;
						skillV4 = true;
					}
				}

				// Search radius is the skill's use distance plus 4; a use distance of 3 searches
				// 7. findNearAttackedUnitWithoutBox is tried before findNearAttackedUnit.
				float length = unit.getSkillUseDis(m_nextReadySkill) + 4;

				target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnitWithoutBox(unit, length);
				if (target == null)
				{
					target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(unit, length);
				}
				if (target != null)
				{
					// The delay is applied before the cast attempt, whether or not the cast then
					// succeeds.
					unit.delayAI(0.5f);
					if (unit.useSkill(m_nextReadySkill, target))
					{
						if (skillV4)
						{
							MonoSingleton<SceneCamera>.Instance.tempViewUnit(unit, 0.8f, 0.8f, 0.2f);
							MonoSingleton<SceneCamera>.Instance.zoomScreen(1, 0.5f, 0.3f, -1f);
						}

						// After a success with AI on, the request advances to the next combo stage
						// (SP1→SP1_2→SP1_3, SP2→SP2_2) with a fresh timestamp. If there is no next
						// stage, or AI is off, it is cleared.
						if (unit.AIEnable)
						{
							if (m_nextReadySkill == SkillIndex.SP1 && unit.getSkill(SkillIndex.SP1_2) != null)
							{
								m_nextReadySkill = SkillIndex.SP1_2;
								m_nextReadySkillTime = Time.time;
							}
							else if (m_nextReadySkill == SkillIndex.SP1_2 && unit.getSkill(SkillIndex.SP1_3) != null)
							{
								m_nextReadySkill = SkillIndex.SP1_3;
								m_nextReadySkillTime = Time.time;
							}
							else if (m_nextReadySkill == SkillIndex.SP2 && unit.getSkill(SkillIndex.SP2_2) != null)
							{
								m_nextReadySkill = SkillIndex.SP2_2;
								m_nextReadySkillTime = Time.time;
							}
							else {
								m_nextReadySkill = SkillIndex.None;
							}
						}
						else
						{
							m_nextReadySkill = SkillIndex.None;
						}
					}
				}
			}
		}

		/// <summary>
		/// An invalid skill disables the button and keeps its old sprite. For the SP1 and SP2 slots
		/// the icon shows the next combo stage while the previous stage was used less than
		/// ComboValidGap ago and the next stage exists. After SP1_3 the slot falls back to the SP1
		/// icon. Sprites are written only when normalSprite differs.
		/// </summary>
		void applyUnitSkillIcon(Unit unit, UIButton button, SkillIndex skillIndex)
		{
			string icon;
			if (unit.isValidSkill(skillIndex))
			{
				button.isEnabled = true;
				icon = unit.getSkillIcon(skillIndex, false);
				if (skillIndex == SkillIndex.SP1)
				{
					SkillIndex lastUseSkill = unit.getLaseUseSkill();
					if (lastUseSkill == SkillIndex.SP1)
					{
						ISkill skill = unit.getSkill(lastUseSkill);

						if (unit.getSkill(SkillIndex.SP1_2) != null && Utility.curTime - skill.m_startTime < Unit.ComboValidGap)
						{
							icon = unit.getSkillIcon(SkillIndex.SP1_2, false);
						}
					}
					else if (lastUseSkill == SkillIndex.SP1_2)
					{
						ISkill skill = unit.getSkill(lastUseSkill);
						if (unit.getSkill(SkillIndex.SP1_3) != null && Utility.curTime - skill.m_startTime < Unit.ComboValidGap)
						{
							icon = unit.getSkillIcon(SkillIndex.SP1_3, false);
						}
					}
				}
				else if (skillIndex == SkillIndex.SP2)
				{
					SkillIndex lastUseSkill = unit.getLaseUseSkill();
					if (lastUseSkill == SkillIndex.SP2)
					{
						ISkill skill = unit.getSkill(lastUseSkill);
						if (unit.getSkill(SkillIndex.SP2_2) != null && Utility.curTime - skill.m_startTime < Unit.ComboValidGap)
						{
							icon = unit.getSkillIcon(SkillIndex.SP2_2, false);
						}
					}
				}

				if (button.normalSprite != icon)
				{
					button.normalSprite = icon;
					button.hoverSprite = icon;
					button.pressedSprite = icon;
				}
			}
			else
			{
				button.isEnabled = false;
			}
		}

		/// <summary>
		/// getSkillCD is read as a fraction where 1 means ready, so the fill is the remaining part.
		/// Seconds left are fill × m_timeCD. Example: getSkillCD 0.25 with m_timeCD 8 gives fill
		/// 0.75 and 6 s, shown as "6". From 1 s up the time rounds up, so 2.1 shows "3". Below 1 s
		/// one decimal is shown, so 0.42 shows "0.4", and zero shows nothing. label may be null.
		/// </summary>
		void applyUnitSkillCD(Unit unit, UISprite sprite, UILabel label, SkillIndex skillIndex)
		{
			if (unit.isValidSkill(skillIndex))
			{
				sprite.fillAmount = 1.0f - unit.getSkillCD(skillIndex);
			}
			else
			{
				sprite.fillAmount = 0.0f;
			}

			if (label != null)
			{
				ISkill skill = unit.getSkill(skillIndex);
				float time = skill == null ? 0 : sprite.fillAmount * skill.m_timeCD;
				if (time >= 1.0f)
				{
					label.text = Mathf.CeilToInt(time).ToString();
				}
				else if (time > float.Epsilon)
				{
					label.text = string.Format("{0:0.0}", time);
				}
				else
				{
					label.text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Target preference is UIAttackTarget's nearest unit, then the nearest attackable unit
		/// within 5. The target may still be null when passed on. The result is ignored, so a
		/// normal attack is never queued.
		/// </summary>
		public void OnClickSkill1()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null)
			{
				return;
			}

			if (ctrlUnit.IsCanAttack == false)
			{
				return;
			}

			Unit target = IBaseUI<UIAttackTarget>.Instance.findNearUnit();
			if (target == null)
			{
				target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(ctrlUnit, 5f);
			}
			ctrlUnit.useComboSkill(SkillIndex.Normal, target, true);
		}

		public void OnClickSkill2()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null)
			{
				return;
			}

			if (ctrlUnit.IsCanAttack == false)
			{
				return;
			}

			// While SP1 is cooling down, the press falls back to a normal attack.
			if (ctrlUnit.getSkillCD(SkillIndex.SP1) < 1.0f)
			{
				OnClickSkill1();
				return;
			}

			Unit target = IBaseUI<UIAttackTarget>.Instance.findNearUnit();
			if (target == null)
			{
				target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(ctrlUnit, 5f);
			}
			// On failure SP1 is queued, unless the last skill already belongs to the SP1 chain. On
			// success with AI on, the next chain stage is queued instead.
			if (!ctrlUnit.useComboSkill(SkillIndex.SP1, target, false))
			{
				SkillIndex lastUseSkill = ctrlUnit.getLaseUseSkill();
				switch (lastUseSkill)
				{
					case SkillIndex.SP1:
					case SkillIndex.SP1_2:
					case SkillIndex.SP1_3:
						break;
					default:
						{
							m_nextReadySkill = SkillIndex.SP1;
							m_nextReadySkillTime = Time.time;
						}
						break;
				}

			}
			else if (ctrlUnit.AIEnable)
			{
				SkillIndex lastUseSkill = ctrlUnit.getLaseUseSkill();
				if (lastUseSkill == SkillIndex.SP1 && ctrlUnit.getSkill(SkillIndex.SP1_2) != null)
				{
					m_nextReadySkill = SkillIndex.SP1_2;
					m_nextReadySkillTime = Time.time;
				}
				else if (lastUseSkill == SkillIndex.SP1_2 && ctrlUnit.getSkill(SkillIndex.SP1_3) != null)
				{
					m_nextReadySkill = SkillIndex.SP1_3;
					m_nextReadySkillTime = Time.time;
				}
			}
		}
		/// <summary>
		/// Same flow as OnClickSkill2, for SP2 and its single follow-up SP2_2.
		/// </summary>
		public void OnClickSkill3()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null)
			{
				return;
			}

			if (ctrlUnit.IsCanAttack == false)
			{
				return;
			}

			if (ctrlUnit.getSkillCD(SkillIndex.SP2) < 1.0f)
			{
				OnClickSkill1();
				return;
			}

			Unit target = IBaseUI<UIAttackTarget>.Instance.findNearUnit();
			if (target == null)
			{
				target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(ctrlUnit, 5f);
			}
			if (!ctrlUnit.useComboSkill(SkillIndex.SP2, target, false))
			{
				SkillIndex lastUseSkill = ctrlUnit.getLaseUseSkill();
				switch (lastUseSkill)
				{
					case SkillIndex.SP2:
					case SkillIndex.SP2_2:
						break;
					default:
						{
							m_nextReadySkill = SkillIndex.SP2;
							m_nextReadySkillTime = Time.time;
						}
						break;
				}
			}
			else if (ctrlUnit.AIEnable)
			{
				SkillIndex lastUseSkill = ctrlUnit.getLaseUseSkill();
				if (lastUseSkill == SkillIndex.SP2 && ctrlUnit.getSkill(SkillIndex.SP2_2) != null)
				{
					m_nextReadySkill = SkillIndex.SP2_2;
					m_nextReadySkillTime = Time.time;
				}
			}
		}
		/// <summary>
		/// SP3 has no combo stage, so it uses useSkill and queues itself on failure.
		/// </summary>
		public void OnClickSkill4()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null)
			{
				return;
			}

			if (ctrlUnit.IsCanAttack == false)
			{
				return;
			}

			if (ctrlUnit.getSkillCD(SkillIndex.SP3) < 1.0f)
			{
				OnClickSkill1();
				return;
			}

			Unit target = IBaseUI<UIAttackTarget>.Instance.findNearUnit();
			if (target == null)
			{
				target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(ctrlUnit, 5f);
			}
			if (!ctrlUnit.useSkill(SkillIndex.SP3, target))
			{
				m_nextReadySkill = SkillIndex.SP3;
				m_nextReadySkillTime = Time.time;
			}
		}
		/// <summary>
		/// Unlike slots 2 to 4, a cooldown here does nothing instead of falling back to a normal
		/// attack. A successful cast moves the camera to the unit in m_customData.
		/// </summary>
		public void OnClickSkill5()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit == null)
			{
				return;
			}

			if (ctrlUnit.IsCanAttack == false)
			{
				return;
			}

			if (ctrlUnit.getSkillCD(SkillIndex.SP4) < 1.0f)
			{
				return;
			}

			Unit target = IBaseUI<UIAttackTarget>.Instance.findNearUnit();
			if (target == null)
			{
				target = MonoSingleton<UnitMng>.Instance.findNearAttackedUnit(ctrlUnit, 5f);
			}
			if (!ctrlUnit.useSkill(SkillIndex.SP4, target))
			{
				m_nextReadySkill = SkillIndex.SP4;
				m_nextReadySkillTime = Time.time;
			}
			else
			{
				MonoSingleton<SceneCamera>.Instance.tempViewUnit(ctrlUnit.m_customData as Unit, 0.8f, 0.8f, 0.2f);
				MonoSingleton<SceneCamera>.Instance.zoomScreen(1, 0.5f, 0.3f, -1f);
			}
		}
		/// <summary>
		/// Pushes the toggle state into the unit; Update mirrors it back the other way.
		/// </summary>
		public void OnClickAuto()
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			if (ctrlUnit != null)
			{
				ctrlUnit.AIEnable = m_autoAttack.value;
			}
		}
	}
}
