/*
 * One-shot damage in a strip ahead of CurPos. Units are gathered in a circle centred half a length
 * forward, then kept only if their edge lies within half the narrow side of a line on the XZ
 * plane.
 */
namespace SOLVATOR
{
	using UnityEngine;
	using System.Collections.Generic;

	public class DamageLine	: DamageMulti
	{
		#region members
		public float		m_lineLength = 4.0f;
		public float		m_lineWidth = 1.0f;

		protected float		m_A = 0.0f;
		protected float		m_B = 0.0f;
		protected float		m_C = 0.0f;
		protected float		m_reSqrAB = 0.0f;
		protected float		m_maxToLineDis = 0.0f;
		#endregion

		#region function
		protected override bool isInDamageRange(Unit unit)
		{
			var pos		= unit.m_cachedTransform.localPosition;
			var dis		= Mathf.Abs(m_A * pos.x + m_B * pos.z + m_C) * m_reSqrAB - unit.Radius;
			if (dis < m_maxToLineDis) return true;

			return false;
		}

		protected override void updateDamageResultSet(DamageResultSet damageResultSet)
		{
			damageResultSet.finish	= true;

			var center	= CurPos + CurDir * (m_lineLength * 0.5f);
			var pos0	= Vector3.zero;
			float radius = 0.0f;

			// The line runs along the longer side, its distance limit is half the shorter side,
			// and the gathering circle covers the longer side; e.g. length 4, width 1 gives a
			// circle of radius 2 and a strip 0.5 each side.
			if (m_lineLength > m_lineWidth)
			{
				radius			= m_lineLength * 0.5f;
				m_maxToLineDis	= m_lineWidth * 0.5f;
				pos0			= CurPos;
			}
			else				// 横过来的圆形，因为只判断两边距离的话，影响范围是最细的那一条线的。
			{					 
				radius			= m_lineWidth * 0.5f;
				m_maxToLineDis	= m_lineLength * 0.5f;
				pos0			= center + Vector3.Cross(CurDir, Vector3.up).normalized * m_maxToLineDis;
			}

			// Coefficients of A·x + B·z + C = 0 through pos0 and center. isInDamageRange reads
			// them, so they must be set before calculateDamageResult runs.
			m_A			= center.z - pos0.z;
			m_B			= -(center.x - pos0.x);
			m_C			= -pos0.x * m_A - pos0.z * m_B;

			// 起点就是圆心的情况
			if (m_A == 0 && m_B == 0) return;

			m_reSqrAB	= 1.0f / Mathf.Sqrt(m_A * m_A + m_B * m_B);
			
			List<Unit> units = MonoSingleton<UnitMng>.Instance.collectAreaUnits(center, radius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);

			for (int i = 0, imax = Mathf.Min(units.Count, m_maxTargetCount); i < imax; ++i)
			{
				damageResultSet.listDamageResult.Add(calculateDamageResult(units[i]));
			}
		}
		#endregion
	}
}
