/*
 * Expanding ring of damage whose radius grows with elapsed time up to m_maxRadius, damaging each
 * unit at most once. On its first update it wraps the damage hook, so every result is the original
 * damage scaled down by how far the ring has travelled.
 */
namespace SOLVATOR
{
	using UnityEngine;
	using System.Collections.Generic;

	public class DamageDiffuse : DamageMulti
	{
		#region members
		protected IDamage.CalculateDamageFun	m_oriCalculateDamageFun;
		public float							m_diffuseSpeed = 8.0f;
		public float							m_weakenPercent = 10.0f;
		public float							m_maxRadius = 5.0f;

		protected List<Unit>					m_damagedUnits = new List<Unit>();
		#endregion

		#region get/set

		/// <summary>
		/// Example: start 1, speed 8, elapse 0.25 gives 3, and from elapse 0.5 it stays at 5. A
		/// start radius at or above m_maxRadius finishes on the first update.
		/// </summary>
		public override float	CurRadius		{ get { return Mathf.Min(m_maxRadius, m_startRadius + m_diffuseSpeed * m_timeElapse); } }

		#endregion

		#region function

		protected override void	updateDamageResultSet(DamageResultSet damageResultSet)
		{
			if(null == m_oriCalculateDamageFun)
			{
				m_oriCalculateDamageFun	= m_calculateDamageFun;
				m_calculateDamageFun	= calculateDiffuseDamage;
			}

			damageResultSet.finish	= CurRadius + float.Epsilon >= m_maxRadius;

			List<Unit> units = MonoSingleton<UnitMng>.Instance.collectAreaUnits(CurPos, CurRadius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);

			for (int i = 0, imax = Mathf.Min(units.Count, m_maxTargetCount); i < imax; ++i)
			{
				// Units are recorded only on a hit, so a Miss or Fall is retried on later frames.
				// The target cap also counts units skipped here.
				if (m_damagedUnits.Contains(units[i])) continue;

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

		protected int	calculateDiffuseDamage(IDamage damage, UnitAttrSet srcAttr, UnitAttrSet dstAttr)
		{
			// Example: speed 8, weaken 10, elapse 0.5 gives travelled 4, weakness 40 and ratio
			// 0.6, so 100 becomes 60. The result never drops below 1.
			float elapse	= m_diffuseSpeed * m_timeElapse;
			float weakness	= m_weakenPercent * elapse;
			float ratio		= 1.0f - Mathf.Clamp01(weakness * 0.01f);

			int oriDamage	= m_oriCalculateDamageFun(damage, srcAttr, dstAttr);
			return Mathf.Max(1, Mathf.FloorToInt(oriDamage * ratio));
		}
		#endregion
	}
}
