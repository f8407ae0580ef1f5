using UnityEngine;

namespace SOLVATOR
{
	// a state put on a unit for a time (duration < 0: until removed), with its attribute change, its damage each m_damageGap seconds and its end
	public class Buff
	{
		public delegate void AttrAdditionFun(Buff buff, UnitAttrSet attr);
		public delegate int BuffFinishFun(Buff buff, Unit unit);
		public delegate void DamageFun(Buff buff, Unit unit);
		
		public UnitState m_state;
		public int m_value;
		public float m_damageGap;
		public float m_lastDamageTime;
		public AttrAdditionFun m_attrAdditionFun;
		public DamageFun m_damageFun;
		public BuffFinishFun m_finishFun;
		
		protected float m_startTime;
		protected float m_duration;
		
		public Buff(UnitState state, int value, float duration, float damageGap, AttrAdditionFun attrFun, DamageFun damFun, BuffFinishFun finishFun)
		{
			m_state = state;
			m_value = value;
			m_damageGap = damageGap;
			m_attrAdditionFun = attrFun;
			m_damageFun = damFun;
			m_finishFun = finishFun;
			setDuration(duration);
			m_lastDamageTime = m_startTime;
		}
		
		// starts the time again
		public void setDuration(float duration)
		{
			m_startTime = Utility.curTime;
			m_duration = duration;
		}
		
		// seconds left, -1 for ever
		public float RemainTime
		{
			get
			{
				return m_duration < 0 ? -1 : Mathf.Max(0, m_startTime + m_duration - Utility.curTime);
			}
		}
		
		// part of the time gone (0~1), 0 for ever
		public float Process
		{
			get
			{
				return m_duration <= 0 ? 0 : Mathf.Clamp01((Utility.curTime - m_startTime) / m_duration);
			}
		}
		
		public bool IsFinish
		{
			get
			{
				return m_duration >= 0 && Utility.curTime - m_startTime >= m_duration;
			}
		}
	}
}
