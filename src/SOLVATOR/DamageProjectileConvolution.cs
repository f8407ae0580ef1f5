/*
 * Piercing damage that can be anchored to a bone. CurPos follows m_followBoneTrans with its height
 * replaced by m_yAmend, and the effect is parented to the bone. The hit list is cleared every
 * m_resetQueueGap seconds, so units inside keep taking damage at that rate. Without a bone it
 * moves and shows its effect like the base projectile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SOLVATOR
{
	public class DamageProjectileConvolution : DamageProjectileCross
	{
		#region members
		public Transform		m_followBoneTrans	= null;
		public float			m_yAmend			= 0.0f;
		public float			m_resetQueueGap		= 0.3f;

		protected float			m_lastResetQueueTime = -999.0f;
		#endregion


		#region get/set
		public override Vector3 CurPos	
		{ 
			get 
			{
				if (m_followBoneTrans != null)
				{
					var pos = m_followBoneTrans.position;
					// Absolute height, not an offset from the bone.
					pos.y = m_yAmend;
					return pos;
				}
				return base.CurPos; 
			} 
		}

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
					if (m_followBoneTrans != null)
					{
						// Reparenting only when the parent differs keeps the local reset to once
						// per bone.
						if (m_effectTrans.parent != m_followBoneTrans)
						{
							m_effectTrans.parent = m_followBoneTrans;
							m_effectTrans.localPosition = Vector3.zero;
							m_effectTrans.localRotation = Quaternion.identity;
							m_effectTrans.localScale = Vector3.one;
						}
					}
					else
					{
						m_effectTrans.forward = CurDir;
						m_effectTrans.position = CurPos + new Vector3(0, m_effectStartHeight, 0);
					}
				}
			}

			// Example: a gap of 0.3 damages a unit standing inside about three times a second. The
			// -999 start makes the first call clear the list.
			if (Time.time - m_lastResetQueueTime >= m_resetQueueGap)
			{
				m_lastResetQueueTime = Time.time;
				m_damagedUnits.Clear();
			}


			// Hits are still gathered on the finishing update, and there is no target cap.
			List<Unit> units = MonoSingleton<UnitMng>.Instance.collectAreaUnits(CurPos, CurRadius, m_campTypeSet, UnitState.None, UnitState.KillerHide | UnitState.NoBlock);

			for (int i = 0, imax = units.Count; i < imax; ++i)
			{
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
		#endregion
	}
}
