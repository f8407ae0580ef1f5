/*
 * Queues damage objects, advances a bounded number of them each frame, and passes every result to
 * all subscribed listeners. Awake subscribes the class's own OnUnitDamageResult handler. That
 * handler turns each result into feedback on the units involved: floating text, attacked or die
 * motion, bone effects, sounds and knockback. It then notifies the AI of the source and target
 * units. A damage stays in the list until its updateDamage call reports finish. Clear empties the
 * list and resets the round-robin cursor but keeps the listeners.
 */
namespace SOLVATOR {
	using UnityEngine;

	/// <summary>
	/// Damage manager script.负责处理以IDamage方式创建的特殊攻击(例如：子弹)以及攻击结果的回调
	/// </summary>
	[AddComponentMenu("MonoSingletons/DamageMng")]
	public class DamageMng : MonoSingleton<DamageMng>
	{
		/// <summary>
		/// Called once per DamageResult, so a damage that hits three units in one update triggers
		/// three calls.
		/// </summary>
		public delegate void OnUnitDamageResultFun(IDamage damage, DamageResult result) ;

		/// <summary>
		/// Multicast delegate that is null when nobody is subscribed; Update checks for that before
		/// raising it.
		/// </summary>
		private OnUnitDamageResultFun m_onUnitDamageResultFun = null ;

		/// <summary>
		/// Pending damages, visited in list order by the cursor m_lastFrameUpdateIndex.
		/// </summary>
		private BetterList<IDamage> m_listDamage = new BetterList<IDamage>() ;

		/// <summary>
		/// Compared against elapsed Time.realtimeSinceStartup in seconds, and only between damages,
		/// so one slow updateDamage call can still run past it.
		/// </summary>
		public float MaxUpdateCostPerFrame = 0.03F /*30毫秒*/ ;

		/// <summary>
		/// Static, so the step cap applies to every DamageMng instance even when time budget is
		/// left.
		/// </summary>
		public static int MaxUpdateCountPerFrame = 20 ;

		/// <summary>
		/// When true, hit, kill and miss text is shown only if the source unit is gone, or if the
		/// source or the target is tagged "Player".
		/// </summary>
		public static bool IgnoreOtherPlayerDamageShow = false ;

		/// <summary>
		/// Kept across frames so the next frame resumes where the last one stopped. With 50 damages
		/// and a cap of 20, frames visit indices 0–19, then 20–39, then 40–49 and wrap to 0–9.
		/// </summary>
		private int m_lastFrameUpdateIndex = 0 ;

		public int ListenerCount
		{
			// Each subscription counts separately, so a handler subscribed twice adds 2.
			get { return m_onUnitDamageResultFun != null ? m_onUnitDamageResultFun.GetInvocationList().Length : 0 ; }
		}

		protected override void Awake()
		{
			base.Awake() ;

			regeditDamageResultFun(OnUnitDamageResult) ;
		}

		public void regeditDamageResultFun(OnUnitDamageResultFun fun)
		{
			// No duplicate check; a handler subscribed twice runs twice per result.
			m_onUnitDamageResultFun += fun ;
		}

		public void removeDamageResultFun(OnUnitDamageResultFun fun)
		{
			// Delegate subtraction removes the last matching subscription and does nothing if the
			// handler is absent.
			m_onUnitDamageResultFun -= fun ;
		}

		public void addDamage(IDamage damage)
		{
			// No duplicate check; adding the same damage twice makes it update twice per cycle.
			m_listDamage.Add(damage) ;
		}

		// updates the damages round-robin within the frame's budget, reports their results and drops the finished ones
		private void Update()
		{
			// Real time is used for the budget because it is independent of Time.timeScale.
			float beginTime = Time.realtimeSinceStartup;
			// Game time is read once, so every damage updated in this frame sees the same time.
			float curTime = Utility.curTime;
			// Snapshot of the size, which limits the steps to the number of entries present when
			// the frame starts.
			int count = m_listDamage.size;
			for (int updated = 0; updated < count && updated < MaxUpdateCountPerFrame; ++updated)
			{
				if (Time.realtimeSinceStartup - beginTime > MaxUpdateCostPerFrame)
					break;
				// Wraps the cursor after it passes the end, including when removals have shrunk
				// the list below it.
				if (m_lastFrameUpdateIndex >= m_listDamage.size)
					m_lastFrameUpdateIndex = 0;

				IDamage damage = m_listDamage[m_lastFrameUpdateIndex];
				DamageResultSet resultSet = damage.updateDamage(curTime);
				if (m_onUnitDamageResultFun != null)
				{
					foreach (DamageResult result in resultSet.listDamageResult)
						m_onUnitDamageResultFun(damage, result);
				}

				// Removing shifts later entries down onto the cursor's slot, so the cursor only
				// advances for unfinished damages; this keeps the next damage from being skipped.
				if (resultSet.finish)
					m_listDamage.Remove(damage);
				else
					++m_lastFrameUpdateIndex;
			}
		}

		public override void Clear()
		{
			base.Clear();

			m_listDamage.Clear();
			// Reset so damages added after Clear start from the front.
			m_lastFrameUpdateIndex = 0;
		}

		/// <summary>
		/// 攻击结果的更高级封装. 对伤害结果(成功，失败，造成伤害，产生致命伤，恢复血量等)的飘字，音效，特效，击退等反馈功能的实现. 并派发伤害结果的事件.
		/// </summary>
		/// <param name="result">Result.</param>
		private void OnUnitDamageResult(IDamage damage, DamageResult result)
		{
			if (result.resultType == DamageResultType.Damage || result.resultType == DamageResultType.CritDamage || result.resultType == DamageResultType.ZeroDamage)
			{
				// The Equals(null) test also catches Unity objects that were destroyed but still
				// hold a reference.
				if (result.damageUnit != null && !result.damageUnit.Equals(null))
				{
					if (IgnoreOtherPlayerDamageShow)
					{
						Unit unit = (damage.m_srcUnit != null && !damage.m_srcUnit.Equals(null)) ? damage.m_srcUnit : null;
						if (unit == null || unit.tag == "Player" || result.damageUnit.tag == "Player")
						{
							if (result.resultType == DamageResultType.CritDamage)
							{
								result.damageUnit.guiCritDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
							}
							else
							{
								result.damageUnit.guiDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
							}
						}
					}
					else
					{
						if (result.resultType == DamageResultType.CritDamage)
						{
							result.damageUnit.guiCritDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
						}
						else
						{
							result.damageUnit.guiDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
						}
					}

					// Units with IsStrong keep their current motion instead of switching to the
					// attacked motion.
					if (!result.damageUnit.IsStrong)
					{
						// Directional damages face the motion against the start direction; others
						// use the vector from the unit to the damage's current position.
						if (damage.m_hasDir)
						{
							result.damageUnit.changeAttackedMotion(damage.m_attackedMotionHash, -damage.m_startDir);
						} 
                        else
                        {
							result.damageUnit.changeAttackedMotion(damage.m_attackedMotionHash, damage.CurPos - result.damageUnit.m_cachedTransform.localPosition);
						}
					}

					result.damageUnit.playAttackedMaterialAni();

					// A unit's own hit effect wins. Otherwise flesh units use the damage's effect
					// and other units use "eft_attacked_machine"; the sound below follows the same
					// rule.
					if (!string.IsNullOrEmpty(result.damageUnit.m_hitEffect))
					{
						result.damageUnit.addBoneEffect(result.damageUnit.m_hitEffect);
					}
					else
					{
						if (result.damageUnit.IsFlesh)
						{
							result.damageUnit.addBoneEffect(damage.m_hitEffect);
						}
						else
						{
							result.damageUnit.addBoneEffect("eft_attacked_machine");
						}
					}

					if (!string.IsNullOrEmpty(result.damageUnit.m_hitSE))
					{
						MonoSingleton<AudioMng>.Instance.playSE(result.damageUnit.m_hitSE, result.damageUnit.m_cachedTransform.position);
					}
					else
					{
						if (result.damageUnit.IsFlesh)
						{
							MonoSingleton<AudioMng>.Instance.playSE(damage.m_hitSE, result.damageUnit.m_cachedTransform.position);
						}
						else
						{
							MonoSingleton<AudioMng>.Instance.playSE("se_attacked_machine", result.damageUnit.m_cachedTransform.position);
						}
					}

					if (damage.m_hitBackDis > 0)
					{
						if (damage.m_hasDir && damage.m_srcUnit != null && !damage.m_srcUnit.Equals(null)) // 因为攻击的有方向性，所以会存在穿过目标的可能.
						{
							float realDis_1 = Vector3.Distance(damage.m_srcUnit.m_cachedTransform.localPosition, result.damageUnit.m_cachedTransform.localPosition) ;
							// Example: hitBackDis 2 with radii 0.5 and 0.5 gives needDis_1 3. At a
							// real distance of 1.8 the target is pushed 1.2 along m_startDir; at 3
							// or more it is not pushed.
							float needDis_1 = damage.m_hitBackDis + damage.m_srcUnit.Radius + result.damageUnit.Radius ;

							if (realDis_1 < needDis_1)
							{
								result.damageUnit.hitBack(damage.m_startDir, needDis_1 - realDis_1) ;
							}
						} else // (位置关系) ---> distance(起始伤害点，目标位置) < 击退的距离 >
						{
							// Without a direction, distance is measured from the damage's current
							// position and only the target's radius is added.
							float realDis_2 = Vector3.Distance(damage.CurPos, result.damageUnit.m_cachedTransform.localPosition) ;
							float needDis_2 = damage.m_hitBackDis + result.damageUnit.Radius ;

							if (realDis_2 < needDis_2)
							{
								result.damageUnit.hitBack(damage.m_startDir, needDis_2 - realDis_2) ;
							}
						}
					}
				}
			}
			else if (result.resultType == DamageResultType.Kill || result.resultType == DamageResultType.CritKill)
			{
				if (result.damageUnit != null && !result.damageUnit.Equals(null))
				{
					if (result.damageUnit.m_dieHide)
					{
						// Renderers are hidden before the death motion and effects are applied.
						result.damageUnit.EnableRenders = false ;
					}

					if (IgnoreOtherPlayerDamageShow)
					{
						Unit unit = (damage.m_srcUnit != null && !damage.m_srcUnit.Equals(null)) ? damage.m_srcUnit : null;
						if (unit == null || unit.tag == "Player" || result.damageUnit.tag == "Player")
						{
							if (result.resultType == DamageResultType.CritKill)
							{
								result.damageUnit.guiCritDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
							}
							else
							{
								result.damageUnit.guiDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
							}
						}
					}
					else
					{
						if (result.resultType == DamageResultType.CritKill)
						{
							result.damageUnit.guiCritDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
						}
						else
						{
							result.damageUnit.guiDamageHPFloatText(result.hpChange, result.hpWeaponExtra);
						}
					}

					result.damageUnit.stopMove();
					result.damageUnit.changeMotion(MotionHash.Die);

					if (!string.IsNullOrEmpty(result.damageUnit.m_dieEffect))
					{
						result.damageUnit.addBoneEffect(result.damageUnit.m_dieEffect);
					}
					else
					{
						if (result.damageUnit.IsFlesh)
						{
							result.damageUnit.addBoneEffect("eft_die_1");
						}
						else
						{
							result.damageUnit.addBoneEffect("eft_attacked_machine");
						}
					}

					if (!string.IsNullOrEmpty(result.damageUnit.m_dieSE))
					{
						MonoSingleton<AudioMng>.Instance.playSE(result.damageUnit.m_dieSE, result.damageUnit.m_cachedTransform.position);
					}
					else
					{
						if (result.damageUnit.IsFlesh)
						{
							MonoSingleton<AudioMng>.Instance.playSE("se_die_1", result.damageUnit.m_cachedTransform.position);
						}
						else
						{
							MonoSingleton<AudioMng>.Instance.playSE("se_attacked_machine", result.damageUnit.m_cachedTransform.position);
						}
					}

					// Non-hero victims are pushed a fixed 3 along m_startDir, whatever the
					// damage's m_hitBackDis is.
					if (!result.damageUnit.IsHero)
					{
						result.damageUnit.hitBack(damage.m_startDir, 3);
					}
				}
			}
			else if (result.resultType == DamageResultType.Miss)
			{
				// Miss text appears over the attacking unit, not the target.
				if (damage.m_srcUnit != null && !damage.m_srcUnit.Equals(null))
				{
					if (IgnoreOtherPlayerDamageShow)
					{
						Unit unit = (damage.m_srcUnit != null && !damage.m_srcUnit.Equals(null)) ? damage.m_srcUnit : null;
						if (unit == null || unit.tag == "Player" || result.damageUnit.tag == "Player")
						{
							damage.m_srcUnit.guiMissFloatText();
						}
					}
					else
					{
						damage.m_srcUnit.guiMissFloatText();
					}
				}
			}
			else if (result.resultType == DamageResultType.Recover)
			{
				if (result.damageUnit != null && !result.damageUnit.Equals(null))
				{
					// Recover text uses hpChangeReal, not hpChange as the damage text does.
					result.damageUnit.guiRecoverHPFloatText(result.hpChangeReal);
					result.damageUnit.addBoneEffect(damage.m_hitEffect);
					MonoSingleton<AudioMng>.Instance.playSE(damage.m_hitSE, result.damageUnit.m_cachedTransform.position);
				}
			}

			// Units with AIListenAllDamage set are skipped here. If source and target are the same
			// unit, it is notified twice.
			if (damage.m_srcUnit != null && !damage.m_srcUnit.Equals(null) && damage.m_srcUnit.AIEnable && !damage.m_srcUnit.AIListenAllDamage)
			{
				damage.m_srcUnit.onUnitDamagedAI(damage, result);
			}

			if (result.damageUnit != null && !result.damageUnit.Equals(null) && result.damageUnit.AIEnable && !result.damageUnit.AIListenAllDamage)
			{
				result.damageUnit.onUnitDamagedAI(damage, result);
			}
		}
	}
}
