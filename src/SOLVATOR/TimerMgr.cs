using UnityEngine;

namespace SOLVATOR
{
	// tells, for the whole frame, whether the server day has just rolled over
	public class TimerMgr
	{
		public static readonly TimerMgr Instance = new TimerMgr();

		private int m_checkFrame = -1;
		private uint m_lastDaySeconds = 0;
		private bool m_dailyUpdateProcessed = false;

		public bool DailyUpdateProcessed
		{
			get
			{
				if (m_checkFrame != Time.frameCount)
				{
					m_checkFrame = Time.frameCount;
					uint daySeconds = MonoSingleton<NetMng>.Instance.CurServerDaySeconds;
					m_dailyUpdateProcessed = daySeconds < m_lastDaySeconds;
					m_lastDaySeconds = daySeconds;
				}
				return m_dailyUpdateProcessed;
			}
		}
	}
}
