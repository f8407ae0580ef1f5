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
		
		public override void reset (object A, object a, object B)
		{
			base.reset (A, a, B);
			
			m_desc.text = System.Convert.ToString(A);
			m_callbackAction = (System.Action)a;
			m_animator.Play("UIStorySimple");
		}
		
		public void onAniFinish()
		{
			if (m_callbackAction != null) m_callbackAction();
			else hide();
		}
	}
}
