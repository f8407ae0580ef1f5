/*
 * Damages m_targetUnit once and finishes; a null or destroyed target yields a Fall result.
 */
using UnityEngine;

namespace SOLVATOR
{
	public class DamageSingle : IDamage
	{
		#region variable
		public Unit m_targetUnit;
		#endregion

		protected override void updateDamageResultSet(DamageResultSet damageResultSet)
		{
			var ret = calculateDamageResult(m_targetUnit);
			damageResultSet.listDamageResult.Add(ret);
			damageResultSet.finish = true;
		}
	}
}
