/*
 * Base behaviour for NGUI panels. Awake caches the transform, the widget and the Panel_base child
 * nodes, and the widget is resized to ConfigUtility's UI size every frame. show and hide share
 * static current-panel slots (s_curLeftUI, s_curRightUI, s_curFullScreenUI) with every panel, so
 * showing one panel hides whatever occupies a conflicting slot. A panel tree built with
 * setParentUI lets hiding a parent hide its children first. Subclasses hook in through reset,
 * which runs on every show, and clear, which runs on every hide.
 */
using System;
using System.Collections.Generic;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR
{
	/// <summary>
	/// UI基础实现
	/// </summary>
	public abstract class IBaseUIAction : SOLVATOR.IBaseUIShareData
	{
		// main man
		public UIScreenShareType m_screenShareType;
		/// <summary>
		/// Picks the entry animation; show plays it only when the panel goes from inactive to
		/// active.
		/// </summary>
		public UIShowAniType m_showAniType;

		private UnityEngine.Transform mTrans;
		protected UIWidget m_uiWidget;
		protected UnityEngine.Transform m_cacheCloseTrans;
		protected UnityEngine.Transform m_cacheBgTrans;
		protected UnityEngine.Transform m_cacheTitleTrans;
		protected IBaseUIAction m_parentUI;
		/// <summary>
		/// These hold the resting position and scale recorded in Awake; every slide or scale
		/// animation tweens back to them.
		/// </summary>
		protected Vector3 m_cacheOffsetOriPos = Vector3.zero;
		protected Vector3 m_cacheOffsetOriScale = Vector3.one;
		/// <summary>
		/// Only a child's setParentUI adds or removes entries here, and hideChildUI empties the
		/// list.
		/// </summary>
		protected List<IBaseUIAction> m_listChildUI = new List<IBaseUIAction>();


		// main logic function
		public UnityEngine.Transform m_cachedTransform
		{
			// The transform is fetched once and then reused.
			get
			{
				if (mTrans == null)
				{
					mTrans = base.transform;
				}
				return mTrans;
			}
		}
		/// <summary>
		/// Returns null when Panel_base/Img_bg was not found; otherwise it calls GetComponent on
		/// each access.
		/// </summary>
		public UISprite BgSprite
		{
			get
			{
				if (this.m_cacheBgTrans != null)
				{
					return m_cacheBgTrans.GetComponent<UISprite>();
				}
				return null;
			}
		}
		public UILabel TitleLable
		{
			get
			{
				if (this.m_cacheTitleTrans != null)
				{
					return m_cacheTitleTrans.GetComponent<UILabel>();
				}
				return null;
			}
		}
		/// <summary>
		/// Position and scale are captured before any show animation moves the panel. A Find path
		/// that does not exist leaves its cache field null.
		/// </summary>
		protected virtual void Awake()
		{
			// 缓存相对位置偏移
			m_cacheOffsetOriPos = m_cachedTransform.localPosition;
			m_cacheOffsetOriScale = m_cachedTransform.localScale;
			m_uiWidget = gameObject.GetComponent<UIWidget>();
			m_cacheCloseTrans = m_cachedTransform.Find("Panel_base/Btn_close");
			m_cacheBgTrans = m_cachedTransform.Find("Panel_base/Img_bg");
			m_cacheTitleTrans = m_cachedTransform.Find("Panel_base/Txt_title");

			internal_reSize();
		}
		protected virtual void Start()
		{
			DontDestroyOnLoad(gameObject);
		}

		protected virtual void Update()
		{
			// Resizing every frame makes the widget follow any later change to
			// ConfigUtility.uiWidth or uiHeight.
			internal_reSize();
		}

		private void internal_reSize()
		{
			if (m_uiWidget != null)
			{
				m_uiWidget.width = Mathf.RoundToInt(ConfigUtility.uiWidth);
				m_uiWidget.height = Mathf.RoundToInt(ConfigUtility.uiHeight);
			}
		}

		public virtual void show(object param1, object param2, object param3)
		{
			// Check ScreenShare Left mode
			switch (m_screenShareType)
			{
				case UIScreenShareType.Left:
					// Re-showing the panel that already holds the slot hides nothing, but
					// activation and reset below still run.
					if (this.Equals(s_curLeftUI))
					{
						// if cur is show; then do nothing;
					}
					else
					{
						// hide last
						if (s_curLeftUI != null && !s_curLeftUI.Equals(null))
						{
							s_curLeftUI.hide();
						}

						// 覆盖全屏界面
						if (s_curFullScreenUI != null && !s_curFullScreenUI.Equals(null))
						{
							// A side panel and a full-screen panel never stay up together, so
							// taking a side slot closes the full-screen one.
							s_curFullScreenUI.hide();
						}

						// set cur show
						s_curLeftUI = this;
					}
					break;
				case UIScreenShareType.Right:
					if (this.Equals(s_curRightUI))
					{
						// if cur is show; then do nothing;
					}
					else
					{
						// hide last
						if (s_curRightUI != null && !s_curRightUI.Equals(null))
						{
							s_curRightUI.hide();
						}

						// 覆盖全屏界面
						if (s_curFullScreenUI != null && !s_curFullScreenUI.Equals(null))
						{
							s_curFullScreenUI.hide();
						}

						// set cur show
						s_curRightUI = this;
					}
					break;
				// A full-screen panel clears both side slots and any earlier full-screen panel.
				// Each hide call nulls its own slot before this panel claims it.
				case UIScreenShareType.FullScreen:
					if (this.Equals(s_curFullScreenUI))
					{
						// if cur is show; then do nothing;
					}
					else
					{
						// 隐藏左边和右边和全屏
						if (s_curLeftUI != null && !s_curLeftUI.Equals(null))
						{
							s_curLeftUI.hide();
						}
						if (s_curRightUI != null && !s_curRightUI.Equals(null))
						{
							s_curRightUI.hide();
						}
						if (s_curFullScreenUI != null && !s_curFullScreenUI.Equals(null))
						{
							s_curFullScreenUI.hide();
						}

						// set cur show
						s_curFullScreenUI = this;
					}
					break;
			}

			// Enable
			bool tmpIsAlreadyShow = gameObject.activeSelf;
			gameObject.SetActive(true);

			// Animation
			if (!tmpIsAlreadyShow)
			{
				switch (m_showAniType)
				{
					case UIShowAniType.Left:
						if (m_cachedTransform != null)
						{
							// The panel starts one UI width to the left and slides home in 0.4 s,
							// e.g. x 0 with uiWidth 1280 starts at -1280.
							m_cachedTransform.localPosition = new Vector3(m_cacheOffsetOriPos.x - ConfigUtility.uiWidth, m_cacheOffsetOriPos.y, m_cacheOffsetOriPos.z);
							iTween.MoveTo(m_cachedTransform.gameObject, iTween.Hash("islocal", true, "position", m_cacheOffsetOriPos, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuint));
						}
						break;
					case UIShowAniType.Right:
						if (m_cachedTransform != null)
						{
							m_cachedTransform.localPosition = new Vector3(m_cacheOffsetOriPos.x + ConfigUtility.uiWidth, m_cacheOffsetOriPos.y, m_cacheOffsetOriPos.z);
							iTween.MoveTo(m_cachedTransform.gameObject, iTween.Hash("islocal", true, "position", m_cacheOffsetOriPos, "time", 0.4f, "easetype", iTween.EaseType.easeInOutQuint));
						}
						break;
					case UIShowAniType.Top:
						if (m_cachedTransform != null)
						{
							m_cachedTransform.localPosition = new Vector3(m_cacheOffsetOriPos.x, m_cacheOffsetOriPos.y + ConfigUtility.uiHeight, m_cacheOffsetOriPos.z);
							iTween.MoveTo(m_cachedTransform.gameObject, iTween.Hash("islocal", true, "position", m_cacheOffsetOriPos, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
						}
						break;
					case UIShowAniType.Bottom:
						if (m_cachedTransform != null)
						{
							m_cachedTransform.localPosition = new Vector3(m_cacheOffsetOriPos.x, m_cacheOffsetOriPos.y - ConfigUtility.uiHeight, m_cacheOffsetOriPos.z);
							iTween.MoveTo(m_cachedTransform.gameObject, iTween.Hash("islocal", true, "position", m_cacheOffsetOriPos, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
						}
						break;
					case UIShowAniType.CenterScale:
						if (m_cachedTransform != null)
						{
							// The panel starts at 20% of its resting scale, e.g. 1 becomes 0.2,
							// and grows back over 0.5 s.
							m_cachedTransform.localScale = new Vector3(m_cacheOffsetOriScale.x * 0.2f, m_cacheOffsetOriScale.y * 0.2f, m_cacheOffsetOriScale.z * 0.2f);
							iTween.ScaleTo(m_cachedTransform.gameObject, iTween.Hash("islocal", true, "scale", m_cacheOffsetOriScale, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine));
						}
						break;
					case UIShowAniType.Alpha:
						if (m_uiWidget != null)
						{
							// Alpha starts at 0 and fades to 1 over 0.5 s.
							m_uiWidget.alpha = 0.0f;
							TweenAlpha.Begin(m_uiWidget.gameObject, 0.5f, 1.0f);
						}
						break;
					default:
						break;
				}
				m_cachedTransform.gameObject.SetActive(true);
			}

			// reset
			reset(param1, param2, param3);
		}
		public virtual void reset(object param1, object param2, object param3)
		{
		}
		/// <summary>
		/// The panel leaves its parent before its children are hidden, clear runs before
		/// deactivation, and the slot is nulled only if this panel still holds it. This keeps a
		/// displaced panel from clearing the slot of the panel that replaced it.
		/// </summary>
		public virtual void hide()
		{
			// hide child ui
			setParentUI(null);
			hideChildUI();

			// clear
			clear();

			// hide
			gameObject.SetActive(false);

			// reset cur
			switch (m_screenShareType)
			{
				case UIScreenShareType.Left:
					if (this.Equals(s_curLeftUI))
					{
						s_curLeftUI = null;
					}
					break;
				case UIScreenShareType.Right:
					if (this.Equals(s_curRightUI))
					{
						s_curRightUI = null;
					}
					break;
				case UIScreenShareType.FullScreen:
					if (this.Equals(s_curFullScreenUI))
					{
						s_curFullScreenUI = null;
					}
					break;
			}
		}

		public virtual void clear()
		{

		}

		public bool isShow()
		{
			// Uses activeSelf, so a panel under an inactive parent still reports itself as shown.
			return gameObject.activeSelf;
		}
		public bool isAnimation()
		{
			// An iTween component or an enabled UITweener on the panel's own transform counts as a
			// running animation.
			if (m_cachedTransform.GetComponent<iTween>() != null)
			{
				return true;
			}
			var dd = m_cachedTransform.GetComponent<UITweener>();
			if (dd != null && dd.enabled)
			{
				return true;
			}
			return false;
		}

		// UI管理
		public void setParentUI(IBaseUIAction ui)
		{
			// Passing the current parent again does nothing. Passing null only detaches the panel.
			// The Contains check keeps a child from being listed twice.
			if (m_parentUI == ui)
			{
				return;
			}

			// delete last reference
			if (m_parentUI != null && !m_parentUI.Equals(null))
			{
				m_parentUI.m_listChildUI.Remove(this);
			}
			m_parentUI = ui;

			// add new reference
			if (m_parentUI != null && !m_parentUI.Equals(null))
			{
				if (!m_parentUI.m_listChildUI.Contains(this))
				{
					m_parentUI.m_listChildUI.Add(this);
				}
			}
		}
		public bool isChildUI(IBaseUIAction ui)
		{
			// Only the direct parent matches. A null argument returns true when the panel has no
			// parent.
			if (m_parentUI == ui)
			{
				return true;
			}
			return false;
		}
		public void hideChildUI()
		{
			int tmpCount = m_listChildUI.Count;
			if (tmpCount > 0)
			{
				// Each child's hide calls setParentUI(null), which removes it from this list.
				// Copying and clearing first keeps the loop off a list that changes under it.
				IBaseUIAction[] tmpChildArray = m_listChildUI.ToArray();
				m_listChildUI.Clear();
				for (int tmpIndex = 0; tmpIndex < tmpCount; tmpIndex++)
				{
					IBaseUIAction tmpUI = tmpChildArray[tmpIndex];
					if (tmpUI != null && !tmpUI.Equals(null))
					{
						tmpUI.hide();
					}
				}
			}
		}


		// Find UI
		public UISprite findCloseBtn(bool containNoneActive = false)
		{
			// Searches the whole subtree, including nested panels, for the Btn_close sprite with
			// the highest depth. The cached m_cacheCloseTrans instead uses only the fixed
			// Panel_base path.
			return findTopWidgetStatic<UISprite>(m_cachedTransform, "Btn_close", 0, containNoneActive);
		}
		/// <summary>
		/// Depth-first search. An inactive node cuts off its whole subtree unless containNoneActive
		/// is true. A match wins only if its depth is strictly greater than the best so far,
		/// starting at curDepth 0, so widgets of depth 0 or less are never returned. For matches of
		/// depth 3 then 5, 5 is returned; on equal depths the first one found is kept.
		/// </summary>
		public static T findTopWidgetStatic<T>(Transform trans, string name, int curDepth = 0, bool containNoneActive = false) where T : UIWidget
		{
			T ret = default(T);
			// leaf
			if (trans != null)
			{
				// active
				if (containNoneActive == false && !trans.gameObject.activeSelf)
				{
					return default(T);
				}

				// compare
				if (trans.gameObject.name.Equals(name))
				{
					T outWidget = trans.GetComponent<T>();
					if (outWidget != null && outWidget.depth > curDepth)
					{
						ret = outWidget;
						curDepth = outWidget.depth;
					}
				}

				// children
				int tmpChildCount = trans.childCount;
				for (int tmpChildIndex = 0; tmpChildIndex < tmpChildCount; tmpChildIndex++)
				{
					// The current best depth is passed down, so a non-null result from a child is
					// always deeper than the current best.
					T tmpFindRet = findTopWidgetStatic<T>(trans.GetChild(tmpChildIndex), name, curDepth, containNoneActive);
					if (tmpFindRet != null)
					{
						ret = tmpFindRet;
						curDepth = tmpFindRet.depth;
					}
				}
			}
			return ret;
		}
	}
}
