/*
 * Holds the area burst until m_timeElapse reaches m_damDelay; the default -1 fires on the first
 * update.
 */
namespace SOLVATOR
{
	using UnityEngine;

	public class DamageMultiDelay : DamageMulti
	{
		public float			m_damDelay = -1;

		#region function
		protected override void updateDamageResultSet(DamageResultSet damageResultSet)
		{
			if (m_timeElapse < m_damDelay)
				return;

			base.updateDamageResultSet(damageResultSet);
		}
		#endregion
	}
}
