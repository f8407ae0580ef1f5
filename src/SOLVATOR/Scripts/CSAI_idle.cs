using UnityEngine;

namespace SOLVATOR.Scripts
{
	// AI of a unit that only stands about (town players): while idle it now and then plays another idle motion
	public class CSAI_idle
	{
		public const float ChangeChance = 0.05f;

		private static readonly int[] s_idleMotions = { MotionHash.Idle2, MotionHash.Idle3, MotionHash.Idle4, MotionHash.Idle5 };

		private Unit m_unit;

		public CSAI_idle(Unit unit)
		{
			m_unit = unit;
			unit.m_aiInstance = this;
			unit.m_aiUpdate = update;
		}

		public void update()
		{
			if (m_unit.getCurMotionHash() == MotionHash.Idle && Random.value < ChangeChance)
				m_unit.changeMotion(s_idleMotions[Random.Range(0, s_idleMotions.Length)]);
		}
	}
}
