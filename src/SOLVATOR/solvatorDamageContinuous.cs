/*
 * Continuous area damage that keeps a visual effect alive and, after a delay, hits nearby units at
 * a fixed interval. Each update sets the finish flag from elapsed time against lifetime and either
 * returns the effect to the pool or creates and positions it. It then adds damage results for at
 * most m_maxTargetCount units in the area.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SOLVATOR;
namespace SOLVATOR
{
	public class DamageContinuous : DamageMultiDelay
	{
		public Transform m_followBoneTrans;
		public string m_followEffectName;
		public float m_perDamNeedTime = 1.0f;
		protected Transform m_effectTrans;
		protected float m_lastDamTime = -999.0f;

		/// <summary>
		/// When a bone is set, the damage area moves with it.
		/// </summary>
		public override Vector3 CurPos {
			get {
				if (null != m_followBoneTrans) {
					return m_followBoneTrans.position;
				}
				return base.CurPos;
			}
		}

		protected override void updateDamageResultSet (DamageResultSet s)
		{
			// The epsilon lets an elapsed time exactly equal to the lifetime count as finished.
			s.finish = (m_timeElapse + float.Epsilon) >= m_lifeTime;
			if (s.finish) {
				MonoSingleton<EffectMng>.Instance.poolEffect (m_effectTrans, -1.0f);
				m_effectTrans = null;
			} else {
				if (null == m_effectTrans) {
					m_effectTrans = MonoSingleton<EffectMng>.Instance.genEffect (m_followEffectName, Vector3.zero, Quaternion.identity);
				}
				if (null != m_effectTrans) {
					if (m_followBoneTrans != null) {
						// Reparents only once, then zeroes the local transform so the effect sits
						// on the bone.
						if (m_effectTrans.parent != m_followBoneTrans) {
							m_effectTrans.parent = m_followBoneTrans;
							m_effectTrans.localPosition = Vector3.zero;
							m_effectTrans.localRotation = Quaternion.identity;
							m_effectTrans.localScale = Vector3.one;
						}
					} else {
						m_effectTrans.forward = CurDir;
						m_effectTrans.position = CurPos;
					}
				}
			}
			// Effect handling comes first, so the effect shows during the delay.
			if (m_timeElapse < m_damDelay) {
				return;
			}
			// Because m_lastDamTime starts at -999, the first tick fires as soon as the delay
			// ends; after that, with m_perDamNeedTime 1, there is one tick per second.
			if ((Time.time - m_lastDamTime) >= m_perDamNeedTime) {
				m_lastDamTime = Time.time;
				List<Unit> list = MonoSingleton<UnitMng>.Instance.collectAreaUnits (CurPos, CurRadius, m_campTypeSet, UnitState.None, UnitState.Dead | UnitState.Recover, false);
				for (int k=0, j=Mathf.Min(list.Count, m_maxTargetCount); k<j; ++k) {
					DamageResult dr = calculateDamageResult (list [k]);
					s.listDamageResult.Add (dr);
				}
			}
		}
	}
}
