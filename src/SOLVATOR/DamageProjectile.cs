/*
 * Flying effect that damages on first contact. Each update moves the effect to CurPos and probes
 * for a unit at that point. On contact it damages one unit, or up to m_maxTargetCountWhenHit
 * around it when that exceeds 1, then pools the effect and finishes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
	public class DamageProjectile : IDamage
	{
		#region members
		public string			m_effect;
		public float			m_effectDelayDestoryTime = 0.0f;
		protected Transform		m_effectTrans = null;
		public int				m_maxTargetCountWhenHit	= 1;
		public float			m_effectStartHeight = 0.5f;
		#endregion

		#region function

		protected override void	updateDamageResultSet(DamageResultSet damageResultSet)
		{
			// Reaching m_lifeTime also ends it, so the default -1 finishes on the first update
			// without hitting.
			if (m_timeElapse >= m_lifeTime - float.Epsilon)
			{
				MonoSingleton<EffectMng>.Instance.poolEffect(m_effectTrans, m_effectDelayDestoryTime);
				m_effectTrans = null;
				damageResultSet.finish = true;
				return;
			}

			if (m_effectTrans == null)
			{
				m_effectTrans = MonoSingleton<EffectMng>.Instance.genEffect(m_effect, Vector3.zero, Quaternion.identity, null, -1);
			}

			if (m_effectTrans != null)
			{
				m_effectTrans.forward	= CurDir;
				m_effectTrans.position	= CurPos + new Vector3(0, m_effectStartHeight, 0);
			}

			// A zero-radius probe with no excluded states decides whether contact happened. The
			// wider search below applies the usual exclusions and may not include the probed unit.
			List<Unit> units	= MonoSingleton<UnitMng>.Instance.collectAreaUnits(CurPos, 0.0f, m_campTypeSet, UnitState.None, UnitState.None, false, false);
			int i				= units.Count;
			if (i > 0)
			{
				if (m_maxTargetCountWhenHit > 1)
				{
					units			= MonoSingleton<UnitMng>.Instance.collectAreaUnits(CurPos, CurRadius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);
					i				= Mathf.Min(units.Count, m_maxTargetCountWhenHit);

					for (int j = 0; j < i; j++)
					{
						var ret		= calculateDamageResult(units[j]);
						damageResultSet.listDamageResult.Add(ret);
					}
				}
				else
				{
					var ret		= calculateDamageResult(units[0]);
					damageResultSet.listDamageResult.Add(ret);
				}

				MonoSingleton<EffectMng>.Instance.poolEffect(m_effectTrans, m_effectDelayDestoryTime);
				m_effectTrans = null;
				damageResultSet.finish = true;
				return;
			}

		}
		#endregion
	}
}
