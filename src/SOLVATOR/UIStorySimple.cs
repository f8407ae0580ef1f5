/*
 * Shows one line of text by playing a fixed animator state, then on finish hands control to the
 * caller's callback, or hides itself when none was given.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UIStorySimple")]
	public class UIStorySimple : IBaseUI<UIStorySimple>
	{
		public Animator m_animator;
		public UILabel m_desc;
		
		protected System.Action m_callbackAction;
		
		protected override void Awake()
		{
			base.Awake();
			regeditSceneReleaseUI(this);
		}
		
		public override void reset (object param1, object param2, object param3)
		{
			base.reset (param1, param2, param3);
			
			m_desc.text = System.Convert.ToString(param1);
			m_callbackAction = (System.Action)param2;
			m_animator.Play("UIStorySimple");
		}
		
		public void onAniFinish()
		{
			// With a callback set, hiding is left to that callback.
			if (m_callbackAction != null) m_callbackAction();
			else hide();
		}
	}
}
