/*
 * Projectile with two modes chosen by m_lifeTime. Below 998 it flies straight from m_startPos out
 * to m_maxFlyDis; otherwise it moves toward m_owner and stops tracking on reaching it. Either way
 * it finishes once the owner is gone. The inherited hit list is cleared every m_resetQueueGap
 * seconds, so units can be hit again at that rate.
 */
using UnityEngine;
using System.Collections.Generic;
using d;

namespace SOLVATOR
{
	public class DamageProjectileTrigger : DamageProjectileCross
	{
		#region member
		public Unit		m_owner;
		public float	m_maxFlyDis = 5.0f;
		/// <summary>
		/// Frame step for return mode. updateDamageResultSet sets it before reading CurPos, and the
		/// first CurPos read spends it, so several reads in one update move the projectile only
		/// once.
		/// </summary>
		protected float	m_tempTimeDelta;
		public	float			m_resetQueueGap = 0.5f;
		protected float			m_lastResetQueueTime = -999.0f;
		protected Vector3		m_tempPos = Vector3.zero;
		#endregion

		#region get/set

		public bool		IsForward	{ get { return m_lifeTime < 998.0f; } }

		public override Vector3		CurPos
		{
			get
			{
				if (IsForward)
				{
					if (m_flySpeed > 900000.0f)
						return m_startPos;

					if (m_curPos.x > 900000.0f)
					{
						m_previousPos = m_curPos;
						m_curPos = m_startPos;
						return m_startPos;
					}

					// Example: speed 10 puts it 3 units out at elapse 0.3, and it stops at 5 from
					// elapse 0.5.
					m_tempPos			= m_startPos + m_startDir * Mathf.Min(m_flySpeed * m_timeElapse, m_maxFlyDis);

					if (!m_curPos.NearEqual(m_tempPos, 0.01f))
					{
						m_previousPos	= m_curPos;
						m_curPos		= m_tempPos;
					}

					return m_tempPos;
				}
				else
				{
					if (m_owner != null)
					{
						// Within 1 unit of the owner it clears m_owner, which makes the next
						// update finish.
						if (!m_owner.m_cachedTransform.localPosition.NearEqual(m_tempPos, 1.0f))
						{
							var newDir	= (m_owner.m_cachedTransform.localPosition - m_tempPos).normalized;
							m_tempPos	+= newDir * m_flySpeed * m_tempTimeDelta;

							m_tempTimeDelta = 0;

							if (!m_curPos.NearEqual(m_tempPos, 0.01f))
							{
								m_previousPos = m_curPos;
								m_curPos = m_tempPos;
							}

						}
						else
						{
							m_owner = null;
						}
					}

					return m_tempPos;

				}
			}
		}


		#endregion

		#region function

		protected override void updateDamageResultSet(DamageResultSet damageResultSet)
		{
			damageResultSet.finish = (m_owner == null || m_owner.Equals(null) || m_timeElapse + float.Epsilon >= m_lifeTime);

			// Forward mode positions from elapsed time, so no step is carried.
			if(IsForward)
			{
				m_tempTimeDelta = 0;
			}
			else
			{
				m_tempTimeDelta = m_timeDelta;
			}

			if (damageResultSet.finish)
			{
				MonoSingleton<EffectMng>.Instance.poolEffect(m_effectTrans, -1f);
				m_effectTrans = null;
			}
			else
			{
				if (m_effectTrans == null)
				{
					m_effectTrans = MonoSingleton<EffectMng>.Instance.genEffect(m_effect, Vector3.zero, Quaternion.identity, null, -1);
				}

				if (m_effectTrans != null)
				{
					m_effectTrans.forward = CurDir;
					m_effectTrans.position = CurPos + new Vector3(0, m_effectStartHeight, 0);
				}
			}

			if (Time.time - m_lastResetQueueTime >= m_resetQueueGap)
			{
				m_lastResetQueueTime = Time.time;
				m_damagedUnits.Clear();
			}

			// Every unit found is processed, with no target cap.
			List<Unit> units = MonoSingleton<UnitMng>.Instance.collectAreaUnits(CurPos, CurRadius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);

			for (int i = 0, imax = units.Count; i < imax; ++i)
			{
				if (m_damagedUnits.Contains(units[i]))
					continue;

				var ret = calculateDamageResult(units[i]);
				damageResultSet.listDamageResult.Add(ret);

				if (ret.resultType == DamageResultType.Normal
					|| ret.resultType == DamageResultType.CritDamage
					|| ret.resultType == DamageResultType.Kill
					|| ret.resultType == DamageResultType.CritKill)
				{
					m_damagedUnits.Add(units[i]);
				}
			}
		}
		#endregion
	}
}
