/*
 * Repeating line damage that fires at most once every m_perDamNeedTime seconds of Time.time.
 * Before each hit it re-reads its start from m_traceTrans and moves its effect, and it finishes
 * only when m_lifeTime is reached.
 */
namespace SOLVATOR
{
	using UnityEngine;

	public class DamageLineContinuous : DamageLine
	{
		#region members
		public Transform		m_traceTrans;
		public string			m_effect;
		protected Transform		m_effectTrans;
		public float			m_perDamNeedTime = 0.5f;
		protected float			m_lastDamTime = -999.0f;
		#endregion

		#region function
		protected override void updateDamageResultSet(DamageResultSet damageResultSet)
		{
			if (Time.time - m_lastDamTime >= m_perDamNeedTime)
			{
				m_lastDamTime = Time.time;

				if (m_traceTrans != null && !m_traceTrans.Equals(null))
				{
					// With the default fly speed, CurPos returns m_startPos, so the line follows
					// the traced transform.
					m_startPos	= m_traceTrans.position;
					m_startDir	= m_traceTrans.forward;
				}

				if (m_effectTrans == null)
				{
					m_effectTrans = MonoSingleton<EffectMng>.Instance.genEffect(m_effect, Vector3.zero, Quaternion.identity, null, -1);
				}

				if (m_effectTrans != null)
				{
					m_effectTrans.forward	= CurDir;
					m_effectTrans.position	= CurPos;
				}

				base.updateDamageResultSet(damageResultSet);
			}

			// Replaces the finish flag the base line always sets, so the default m_lifeTime of -1
			// ends it on the first update.
			damageResultSet.finish = m_timeElapse + float.Epsilon >= m_lifeTime;
			if (damageResultSet.finish)
			{
				MonoSingleton<EffectMng>.Instance.poolEffect(m_effectTrans, -1f);
				m_effectTrans = null;
			}
		}
		#endregion
	}
}
