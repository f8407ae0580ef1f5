/*
 * Shows the battle clock in one of two label groups, counting down from a given number of seconds
 * or counting up when none is given. Time is whole seconds since a start timestamp; pausing
 * records when the pause began and resuming moves the start forward by that span, while stop
 * freezes the display. Labels are rewritten only when the second changes, and tips are raised as a
 * countdown passes 60, 30 and its last ten seconds.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITime")]
	public class UITime : IBaseUI<UITime>
	{
		public GameObject m_groupNormal;
		public UILabel m_normalTime;
		
		public GameObject m_groupVS;
		public UILabel m_vsTime;

		protected float m_startTime;
		protected int m_countDownTime;
		protected int m_timeRemain;
		protected bool m_vsMode;
		protected bool m_stop;
		/// <summary>
		/// -999 marks not paused; the checks rely on it being below zero.
		/// </summary>
		protected float m_pauseStartTime = -999;
		protected int m_tempTimeSeconds = -999;
		
		protected override void Awake()
		{
			base.Awake();
			regeditSceneReleaseUI(this);
		}
		
		/// <summary>
		/// param1 selects the VS group and param2 is the countdown in seconds, 0 or less meaning
		/// count up; resetting the cached second to -999 forces the first redraw.
		/// </summary>
		public override void show (object param1, object param2, object param3)
		{
			base.show (param1, param2, param3);
			m_startTime = Utility.curTime;
			m_vsMode = System.Convert.ToBoolean(param1);
			m_countDownTime = System.Convert.ToInt32(param2);
			m_timeRemain = 0;
			m_pauseStartTime = -999;
			m_tempTimeSeconds = -999;
			if (m_vsMode)
			{
				m_groupVS.SetActive(true);
				m_groupNormal.SetActive(false);
			}
			else
			{
				m_groupVS.SetActive(false);
				m_groupNormal.SetActive(true);
			}
			resetTime();
			m_stop = false;
		}
		
		void resetTime()
		{
			int lastTimeRemain = m_timeRemain;

			// Truncated to whole seconds; frames within the same second return early.
			int deltaSeconds = (int)(Utility.curTime - m_startTime);
			if (deltaSeconds == m_tempTimeSeconds)
				return;
			m_tempTimeSeconds = deltaSeconds;

			if (m_vsMode)
			{
				if (m_countDownTime > 0)
				{
					m_timeRemain = Mathf.Max(0, m_countDownTime - deltaSeconds);
					// Minutes and seconds, so 75 seconds shows 01:15.
					m_vsTime.text = string.Format("{0:00}:{1:00}", m_timeRemain/60, m_timeRemain%60);
					if (m_timeRemain <= 10)
					{
						m_vsTime.color = Color.red;
					}
					else if (m_timeRemain <= 30)
					{
						m_vsTime.color = Color.yellow;
					}
					else
					{
						m_vsTime.color = Color.white;
					}
				}
				else
				{
					m_vsTime.text = string.Format("{0:00}:{1:00}", deltaSeconds/60, deltaSeconds%60);
				}
			}
			else
			{
				if (m_countDownTime > 0)
				{
					m_timeRemain = Mathf.Max(0, m_countDownTime - deltaSeconds);
					string color;
					if (m_timeRemain <= 10)
					{
						color = "[ff0000]";
					}
					else if (m_timeRemain <= 30)
					{
						color = "[ffff00]";
					}
					else
					{
						color = "[ffffff]";
					}
					
					m_normalTime.text = string.Format("[eeff00]剩余时间: {2}{0:00}:{1:00}", m_timeRemain/60, m_timeRemain%60, color);
				}
				else
				{
					m_normalTime.text = string.Format("[eeff00]挑战时间: [-]{0:00}:{1:00}", deltaSeconds/60, deltaSeconds%60);
				}
			}

			// Tips fire only when the remaining value changed, which never happens when counting
			// up since it stays 0; a 120-second countdown warns at 60, 30 and each second from 10
			// to 0, a 45-second one only from 10 down.
			if (lastTimeRemain!=m_timeRemain)
			{
				if (m_countDownTime >= 120 && m_timeRemain == 60)
				{
					UIFloatMng.Instance.genTopTip("剩余[ffff00]60[-]秒");
				}
				else if (m_countDownTime >= 60 && m_timeRemain == 30)
				{
					UIFloatMng.Instance.genTopTip("剩余[ffff00]30[-]秒");
				}
				else if (m_countDownTime >= 30 && m_timeRemain <= 10)
				{
					UIFloatMng.Instance.genTopTip(string.Format("剩余[ff0000]{0}[-]秒", m_timeRemain));
				}
			}
		}
		
		protected override void Update ()
		{
			base.Update();
			if (m_stop)
				return;
			if (m_pauseStartTime > 0)
				return;
			if (GameState.Instance.isRunning)
			{
				resetTime();
			}
		}
		
		public void stop()
		{
			m_stop = true;
			resetTime();
		}
		
		public void pause(bool bPause)
		{
			if (bPause && m_pauseStartTime < 0)
			{
				m_pauseStartTime = Utility.curTime;
			}
			else if (!bPause && m_pauseStartTime > 0)
			{
				// Moves the start by the paused span so those seconds are not counted.
				m_startTime+=Utility.curTime-m_pauseStartTime;
				m_pauseStartTime = -999;
			}
			
			resetTime();
		}
	}
}
