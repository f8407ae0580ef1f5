/*
 * Plays a scripted story as a typewriter effect: each entry of a StoryInfoTab row is revealed one
 * character per tenth of a second and held eight more ticks, then the next entry starts, and after
 * the last one the view hides and runs the caller's callback. All progress comes from one start
 * timestamp: reset sets it, Update rebuilds the visible text from it every frame, and the two
 * click handlers move the story forward only by shifting that timestamp back.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UIStory")]
	public class UIStory : IBaseUI<UIStory>
	{
		const float TextSkipInterval = 0.1f;
		/// <summary>
		/// Upper bound, in seconds, on how far one click may shift the start time back.
		/// </summary>
		const float AccelerateTextRun = 100;
		/// <summary>
		/// Extra ticks each entry stays fully shown before the next entry begins.
		/// </summary>
		const int WaitTextCount = 8;
		
		public UISprite m_logo;
		public UILabel m_title;
		public UILabel m_content;
		public UIButton m_nextBtn;
		
		private float m_curContentStartTime;
		private StoryInfoTab m_curStoryBase;
		private System.Action m_callbackDele;
		
		protected override void Awake()
		{
			base.Awake();
			regeditSceneReleaseUI(this);
		}
		
		/// <summary>
		/// param1 is the story table id and param2 an optional System.Action run after the last
		/// entry; clearing the logo name makes the first entry's logo count as a change, so it
		/// slides in.
		/// </summary>
		public override void reset (object param1, object param2, object param3)
		{
			base.reset (param1, param2, param3);
			
			m_curStoryBase = ResTableMng.Instance.getInfo<StoryInfoTab>((int)param1);
			m_callbackDele = (System.Action)param2;
			m_curContentStartTime = Time.realtimeSinceStartup;
			m_logo.spriteName = string.Empty;
			resetStory();
		}
		
		void resetStory()
		{
			int curCharCount = 0;
			int storyCount = m_curStoryBase.contents.Count;
			for (int i=0;i<storyCount;++i)
			{
				string content = m_curStoryBase.contents[i];
				int contentLength = content.Length;
				curCharCount+=contentLength;
				// Entry i covers the ticks from the previous total up to this total, its
				// characters plus the wait; lengths 5 and 3 give ticks 0-12 and 13-23.
				curCharCount+=WaitTextCount;
				while (true)
				{
					float passTime = Time.realtimeSinceStartup - m_curContentStartTime;
					int curIndex = Mathf.FloorToInt(passTime/TextSkipInterval);
					if (curIndex < curCharCount)
					{
						// Characters of entry i to show are the tick minus the entry's first tick,
						// clamped: with lengths 5 and 3, tick 7 gives 7-13+5+8 = 7, clamped to 5
						// (full text during the wait), and tick 14 gives 14-24+3+8 = 1 character
						// of the second entry.
						int leftLength = Mathf.Clamp(curIndex - curCharCount + contentLength + WaitTextCount, 0, contentLength);
						string desc = content.Substring(0, leftLength);

						int lastStartIndex = desc.LastIndexOf('[');
						int lastEndIndex = desc.LastIndexOf(']');
						// If the prefix would end inside an unclosed [..] tag, right after a
						// closing ] before the end, or be empty (LastIndexOf gives -1, so length 0
						// matches), the start moves back one tick and the loop retries, so tags
						// and the first character never show half-typed.
						if ((lastStartIndex >= 0 && lastEndIndex < lastStartIndex)
							|| (desc.Length == lastEndIndex+1 && leftLength < contentLength))
						{
							m_curContentStartTime -= TextSkipInterval;
							continue;
						}
						
						string title = m_curStoryBase.titles[i];
						string logo = m_curStoryBase.logos[i];
						// Titles 1, 2 and 3 are placeholders for the role's main, second and third
						// vocation, whose name and logo replace the table values.
						if (title == "1")
						{
							title = VocationData.staticName(LocalMng.Instance.m_roleInfo.mainVocation);
							logo = VocationData.staticLogo(LocalMng.Instance.m_roleInfo.mainVocation);
						}
						else if (title == "2")
						{
							title = VocationData.staticName(LocalMng.Instance.m_roleInfo.secondVocation);
							logo = VocationData.staticLogo(LocalMng.Instance.m_roleInfo.secondVocation);
						}
						else if (title == "3")
						{
							title = VocationData.staticName(LocalMng.Instance.m_roleInfo.thirdVocation);
							logo = VocationData.staticLogo(LocalMng.Instance.m_roleInfo.thirdVocation);
						}
						
						m_title.text = "[ffff00]" + title;
						// Only a changed logo replays the slide from x -600 to the origin, so
						// consecutive entries sharing a logo keep it still.
						if (m_logo.spriteName != logo)
						{
							m_logo.spriteName = logo;
							m_logo.cachedTransform.parent.localPosition = new Vector3(-600, 0, 0);
							iTween.MoveTo(m_logo.cachedTransform.parent.gameObject, iTween.Hash("islocal", true, "position", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.spring));
						}
						m_content.text = desc;
						return;
					}
					else
						break;
				}
			}
			// Reached only once the tick is past every entry's range, including for an empty
			// story.
			hide();
			if (m_callbackDele != null) m_callbackDele();
		}

		protected override void Update ()
		{
			base.Update();
			resetStory();
		}
		
		/// <summary>
		/// While entry i is still typing, shifts the start back so the tick lands on its last
		/// character, e.g. tick 2 in a 5-character first entry moves 0.3 s; during a wait it does
		/// nothing.
		/// </summary>
		public void onClickCompleteCurContent()
		{
			float passTime = Time.realtimeSinceStartup - m_curContentStartTime;
			int curIndex = Mathf.FloorToInt(passTime/TextSkipInterval);
			int curCharCount = 0;
			int storyCount = m_curStoryBase.contents.Count;
			for (int i=0;i<storyCount;++i)
			{
				string content = m_curStoryBase.contents[i];
				int contentLength = content.Length;
				curCharCount+=contentLength;
				if (curIndex < curCharCount)
				{
					float timeDiff = (curCharCount-curIndex) * TextSkipInterval;
					m_curContentStartTime -= Mathf.Min(timeDiff, AccelerateTextRun);
					return;
				}
				curCharCount+=WaitTextCount;
				if (curIndex < curCharCount)
					return;
			}
		}
		/// <summary>
		/// Jumps to the first tick of the next entry, but only while the current one is typing;
		/// tick 2 in a 5-character entry shifts (5+8-2)*0.1 = 1.1 s, and a click during the wait
		/// changes nothing.
		/// </summary>
		public void onClickNextContent()
		{
			float passTime = Time.realtimeSinceStartup - m_curContentStartTime;
			int curIndex = Mathf.FloorToInt(passTime/TextSkipInterval);
			
			int curCharCount = 0;
			int storyCount = m_curStoryBase.contents.Count;
			for (int i=0;i<storyCount;++i)
			{
				string content = m_curStoryBase.contents[i];
				int contentLength = content.Length;
				curCharCount+=contentLength;
				if (curIndex < curCharCount)
				{
					float timeDiff = (curCharCount+WaitTextCount-curIndex) * TextSkipInterval;
					m_curContentStartTime -= Mathf.Min(timeDiff, AccelerateTextRun);
					return;
				}
				curCharCount+=WaitTextCount;
				if (curIndex < curCharCount)
					return;
			}
		}
	}
}
