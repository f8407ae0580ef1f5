/*
 * Homing projectile locked on m_traceUnit. The constructor swaps in a position hook that steps
 * toward the target's mid-height each frame, optionally along a raised curve. The update damages
 * the target once inside its radius, plus splash when m_maxTargetCountWhenHit exceeds 1. It
 * finishes on hit, when the target is gone, or at m_lifeTime.
 */
namespace SOLVATOR
{
	using UnityEngine;
	using System.Collections.Generic;
	using d;

	public class DamageProjectileTrace : DamageProjectile
	{
		#region members
		public Unit			m_traceUnit			= null;
		public float		m_traceCurveParam	= 1.5f;

		protected Bezier	m_bezier			= new Bezier(Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero);
		#endregion

		#region constructor
		public DamageProjectileTrace()
		{
			// CurPos calls this hook only when m_flySpeed is at most 900000, so the default speed
			// keeps the projectile at m_startPos.
			m_calculatePosFun	= calculateTracePosFun;
		}
		#endregion

		#region function

		Vector3 calculateTracePosFun(IDamage damage, float timeElapse, float timeDelta)
		{
			// Moves incrementally from the last stored position, by m_flySpeed × timeDelta toward
			// an aim point.
			var cur				= m_curPos;
			if (m_traceUnit != null)
			{
				var targetPos	= m_traceUnit.m_cachedTransform.localPosition;
				targetPos.y		+= m_traceUnit.Height * 0.5f;

				var dis			= Vector3.Distance(targetPos, cur);
				if (dis > 0.01f)
				{
					if (m_traceCurveParam > float.Epsilon)
					{
						m_bezier.p0		= cur;
						m_bezier.p3		= targetPos;
						// Lift is the smaller of param and 0.1 × distance × param, and t =
						// 1/distance. Param 1.5 at distance 10 gives lift 1.5 and t 0.1; at
						// distance 4 it gives 0.6 and 0.25. Within 1 unit, t is 1.
						m_bezier.p1		= Vector3.Lerp(cur, targetPos, 0.2f) - cur + new Vector3(0, Mathf.Min(m_traceCurveParam, dis * m_traceCurveParam * 0.1f), 0);
						var pointPos	= m_bezier.GetPointAtTime(Mathf.Clamp01(1.0f / dis));

						if (!pointPos.NearEqual(cur, 0.01f))
						{
							Vector3 speed	= ((pointPos - cur).normalized * m_flySpeed);
							cur				+= speed * timeDelta;
						}
					}
					else
					{
						// Without a curve the aim point lies on the straight path, so the step
						// goes directly at the target.
						var pointPos	= Vector3.Lerp(cur, targetPos, 0.2f);
						if (!pointPos.NearEqual(cur, 0.01f))
						{
							Vector3 speed	= ((pointPos - cur).normalized * m_flySpeed);
							cur				+= speed * timeDelta;
						}
					}
				}

			}

			return cur;
		}

		protected override bool isInDamageRange(Unit unit)
		{
			var pos		= unit.m_cachedTransform.localPosition;
			pos.y		+= unit.Height * 0.5f;
			var radius	= unit.Radius;
			var radAdd	= radius + CurRadius;
			if (pos.SqrDistance(CurPos) > radAdd * radAdd) return false;
			return true;
		}

		protected override void	updateDamageResultSet(DamageResultSet damageResultSet)
		{
			// 目标没了或时间到了
			if (m_traceUnit == null || m_traceUnit.Equals(null) || m_timeElapse >= m_lifeTime - float.Epsilon)
			{
				MonoSingleton<EffectMng>.Instance.poolEffect(m_effectTrans, m_effectDelayDestoryTime);
				m_effectTrans	= null;
				damageResultSet.finish		= true;
				return;
			}

			if (m_effectTrans == null)
			{
				m_effectTrans	= MonoSingleton<EffectMng>.Instance.genEffect(m_effect, Vector3.zero, Quaternion.identity, null, -1);
			}

			if (m_effectTrans != null)
			{
				m_effectTrans.forward	= CurDir;
				m_effectTrans.position	= CurPos;
			}

			var traceUnitPos	= m_traceUnit.m_cachedTransform.localPosition;
			traceUnitPos.y		+= m_traceUnit.Height * 0.5f;

			var radius			= m_traceUnit.Radius;
			var radAdd			= radius;

			// Contact uses only the target's radius, not CurRadius.
			if (traceUnitPos.SqrDistance(CurPos) > radAdd * radAdd)					// m_traceUnit肯定要打到的，sqrtmagnitude想想算了
			{
				return;
			}

			var ret	= calculateDamageResult(m_traceUnit);
			damageResultSet.listDamageResult.Add(ret);

			if (m_maxTargetCountWhenHit > 1)
			{
				// Splash is centred on the target's feet and skips the target. The cap counts the
				// collected list, so at most cap - 1 others are hit when the target is in it.
				List<Unit> units	= MonoSingleton<UnitMng>.Instance.collectAreaUnits(m_traceUnit.m_cachedTransform.localPosition, CurRadius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);
				int i				= Mathf.Min(units.Count, m_maxTargetCountWhenHit);

				for (int j = 0; j < i; j++)
				{
					if (m_traceUnit.Equals(units[j])) continue;
					ret	= calculateDamageResult(units[j]);
					damageResultSet.listDamageResult.Add(ret);
				}
			}

			MonoSingleton<EffectMng>.Instance.poolEffect(m_effectTrans, m_effectDelayDestoryTime);
			m_effectTrans = null;
			damageResultSet.finish = true;
		}
		#endregion
	}
}
