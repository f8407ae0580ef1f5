/*
 * Plays one black fade cycle: reset stores two callbacks and a duration, then each Update eases
 * the sprite's alpha from 0 to 1 over the first half and back to 0 over the second. The midpoint
 * and the end trigger the callbacks. Timing uses realtimeSinceStartup, so the fade ignores time
 * scale.
 */
namespace SOLVATOR {
	using System;
	using UnityEngine;

	[AddComponentMenu("GUISingletons/UIBlackFade")]
	public class UIBlackFade : IBaseUI<UIBlackFade>
	{
		public UISprite m_blackImg;
		public iTween.EaseType m_fadeEaseType = iTween.EaseType.spring;
		protected Action m_callbackFadeIn;
		protected Action m_callbackFadeOut;
		protected float m_durationTime;
		protected float m_startTime;
		/// <summary>
		/// Elapsed time seen by the previous Update; comparing it with the current value finds the
		/// one frame that crosses the midpoint.
		/// </summary>
		protected float m_lastTimeElapse;
		
		protected override void Awake()
		{
			base.Awake();
			IBaseUIShareData.regeditSceneReleaseUI(this);
		}
		
		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			
			m_callbackFadeIn = (Action) param1;
			m_callbackFadeOut = (Action) param2;
			m_durationTime = Convert.ToSingle(param3);
			m_startTime = Time.realtimeSinceStartup;
			m_lastTimeElapse = 0.0f;
			
			// Runs one step at once so the first shown frame already has the alpha for zero
			// elapsed time.
			Update();
		}
		
		protected override void Update()
		{
			base.Update();
			
			float curelnaseTime = Time.realtimeSinceStartup - m_startTime;
			if (curelnaseTime < m_durationTime*0.5f)
			{
				float t = curelnaseTime/(m_durationTime*0.5f);
				m_blackImg.alpha = iTween.easeValue(m_fadeEaseType, 0.0f, 1.0f, t);
			}
			else
			{
				// Example: with duration 2 at elapsed 1.5, t = 0.5 into the fade back out.
				float t = (curelnaseTime - m_durationTime*0.5f)/(m_durationTime*0.5f);
				m_blackImg.alpha = iTween.easeValue(m_fadeEaseType, 1.0f, 0.0f, t);
				
				// True only on the frame that crosses the midpoint, so the fade-in callback runs
				// once, while the screen is fully black.
				if (m_lastTimeElapse < m_durationTime*0.5f && m_callbackFadeIn != null)
				{
					m_callbackFadeIn();
				}
				
				if (curelnaseTime >= m_durationTime)
				{
					hide();
					if (m_callbackFadeOut != null)
					{
						m_callbackFadeOut();
					}
				}
			}
			
			m_lastTimeElapse = curelnaseTime;
		}
	}
}
