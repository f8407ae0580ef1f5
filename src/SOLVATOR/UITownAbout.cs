/*
 * Shows the about text, downloaded once and kept in a static field so later openings reuse it
 * without another request. While nothing is cached, a wait label is shown and a coroutine fetches
 * the text and feeds it back through the same setter.
 */
using UnityEngine;
using System.Collections;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITownAbout")]
	public class UITownAbout : IBaseUI<UITownAbout>
	{
		public UIScrollView m_descScrollView;
		
		public UILabel m_labelDesc;
		public UILabel m_labelWait;
		
		/// <summary>
		/// Static, so shared by every instance and kept after the panel is released.
		/// </summary>
		static string s_descContent;
		
		protected override void Awake()
		{
			base.Awake();
			regeditSceneReleaseUI(this);
		}
		
		public override void reset (object param1, object param2, object param3)
		{
			base.reset (param1, param2, param3);
			setDesc(s_descContent);
		}
		
		private void setDesc(string desc)
		{
			s_descContent = desc;
			if (s_descContent != null)
			{
				m_labelDesc.text = s_descContent;
				m_descScrollView.InvalidateBounds();
				m_descScrollView.SetDragAmount(0,0,false);
				m_labelWait.gameObject.SetActive(false);
			}
			else
			{
				m_labelDesc.text = string.Empty;
				m_labelWait.gameObject.SetActive(true);
				
				StartCoroutine(requestWWWLoad());
			}
		}
		
		private IEnumerator requestWWWLoad()
		{
			// The tick count makes every request URL different.
			string wwwPath = WWWResourceMng.Instance.m_webUpdateHostUrl 
				+ string.Format("{0}/about.txt?dt={1}", 
				                WWWResourceMng.Instance.m_dataRootFolder,
				                System.DateTime.UtcNow.Ticks);
			WWW www = new WWW(wwwPath);
			yield return www;
			
			// On error nothing changes and the wait label stays; the next reset retries because
			// the cache is still null.
			if (string.IsNullOrEmpty(www.error))
			{
				setDesc(www.text);
			}
		}
		
		public void onClickMore()
		{
			PlatformMng.Instance.More();
		}
	}
}
