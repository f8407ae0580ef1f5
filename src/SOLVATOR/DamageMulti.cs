/*
 * Single-frame area burst: units within CurRadius of CurPos, minus those in KillerHide or NoBlock
 * state, are damaged up to m_maxTargetCount, and the damage finishes at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVATOR
{
	public class DamageMulti : IDamage
	{
		#region members
		public int	m_maxTargetCount	= 999;
		#endregion

		#region function
		protected override void updateDamageResultSet(DamageResultSet damageResultSet)
		{
			List<Unit> units = MonoSingleton<UnitMng>.Instance.collectAreaUnits(CurPos, CurRadius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);

			for (int i = 0, imax = Mathf.Min(units.Count, m_maxTargetCount); i < imax; ++i)
			{
				var ret = calculateDamageResult(units[i]);
				damageResultSet.listDamageResult.Add(ret);
			}

			damageResultSet.finish	= true;
		}
		#endregion
	}
}
