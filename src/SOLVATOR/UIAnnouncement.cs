/*
 * Shows an announcement panel whose text is cached in static fields per weekday and downloaded
 * when absent. reset takes the hide callback, clears the cache when the stored weekday differs
 * from today, and calls setDesc, which shows cached text or starts requestWWWLoad. A successful
 * download calls setDesc again; hide saves the toggle to Config and runs the callback.
 */
using UnityEngine;
using System.Collections;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UIAnnouncement")]
	public class UIAnnouncement : IBaseUI<UIAnnouncement>
	{
		public UIScrollView m_descScrollView;
		public UILabel m_labelDesc;
		public UILabel m_labelWait;
		public UIToggle m_toggleTip;
		/// <summary>
		/// Starts at -1, which matches no weekday, so the first reset always clears the cache; only
		/// the weekday is compared, so one set seven days earlier also matches.
		/// </summary>
		static System.DayOfWeek s_dayOfWeek = (System.DayOfWeek)(-1);
		public static bool TodayAlreadyShow
		{
			get
			{
				return s_dayOfWeek == System.DateTime.Now.DayOfWeek;
			}
		}
		static string s_descContent;
		System.Action m_hideCallback;

		protected override void Awake()
		{
			base.Awake();
			IBaseUIShareData.regeditSceneReleaseUI(this);
		}

		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			// A non-null param1 that is not a System.Action throws here.
			m_hideCallback = (System.Action)param1;

			if (!TodayAlreadyShow)
			{
				s_dayOfWeek = System.DateTime.Now.DayOfWeek;
				s_descContent = null;
			}

			m_toggleTip.value = MonoSingleton<Config>.Instance.TodayDontShowAnnouncement;
			setDesc(s_descContent);
		}

		public override void hide()
		{
			base.hide();

			MonoSingleton<Config>.Instance.TodayDontShowAnnouncement = m_toggleTip.value;
			MonoSingleton<Config>.Instance.writeConfig();

			if (m_hideCallback != null)
			{
				m_hideCallback();
			}
		}

		void setDesc(string desc)
		{
			s_descContent = desc;
			if (s_descContent != null)
			{
				m_labelDesc.text = s_descContent;
				m_descScrollView.InvalidateBounds();
				m_descScrollView.SetDragAmount(0f, 0f, false);
				m_labelWait.gameObject.SetActive(false);
			}
			else
			{
				m_labelDesc.text = string.Empty;
				m_labelWait.gameObject.SetActive(true);
				// If the download fails, setDesc is not called again, so the wait label stays
				// visible.
				StartCoroutine(requestWWWLoad());
			}
		}

		IEnumerator requestWWWLoad()
		{
			// The tick count makes each URL unique so a cached copy of the file is not returned.
			string wwwPath = MonoSingleton<WWWResourceMng>.Instance.m_webUpdateHostUrl + string.Format("{0}/announcement.txt?dt={1}", MonoSingleton<WWWResourceMng>.Instance.m_dataRootFolder, System.DateTime.UtcNow.Ticks);
			WWW www = new WWW(wwwPath);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				setDesc(www.text);
			}
		}

		public void onToggleTip()
		{
		}
	}
}
