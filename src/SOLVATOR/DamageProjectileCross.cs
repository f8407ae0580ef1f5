/*
 * Piercing projectile that damages each unit it passes through at most once over its life, keeping
 * its effect at CurPos until m_lifeTime ends it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SOLVATOR
{
	public class DamageProjectileCross : DamageProjectile
	{
		#region members
		/// <summary>
		/// Holds units that took a hit result; it is never cleared here, while the timed subclasses
		/// clear it.
		/// </summary>
		protected List<Unit>	m_damagedUnits	= new List<Unit>();
		#endregion

		#region function

		protected override void updateDamageResultSet(DamageResultSet damageResultSet)
		{
			damageResultSet.finish = m_timeElapse + float.Epsilon >= m_lifeTime;
			if (damageResultSet.finish)
			{
				MonoSingleton<EffectMng>.Instance.poolEffect(m_effectTrans, m_effectDelayDestoryTime);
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

			// Runs even on the finishing update, so the last position still deals damage; every
			// unit found is processed, with no cap.
			List<Unit> units = MonoSingleton<UnitMng>.Instance.collectAreaUnits(CurPos, CurRadius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);

			for (int i = 0, imax = units.Count; i < imax; ++i)
			{
				if (m_damagedUnits.Contains(units[i])) continue;
				var ret = calculateDamageResult(units[i]);
				damageResultSet.listDamageResult.Add(ret);

				// Miss, Fall and other non-damage results are not recorded, so those units can be
				// hit on a later frame.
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
