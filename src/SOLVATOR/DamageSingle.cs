using UnityEngine;

namespace SOLVATOR
{
	public class DamageSingle : IDamage
	{
		#region variable
		public Unit m_targetUnit;
		#endregion

		protected override void updateDamageResultSet(DamageResultSet A)
		{
			var ret = calculateDamageResult(m_targetUnit);
			A.listDamageResult.Add(ret);
			A.finish = true;
		}
	}
}
