/*
 * Shows a guide label next to a target widget and hooks the target's own input so that using it
 * hides the tip and runs the callback. reset takes the text, the target and a System.Action. A
 * "[right]" prefix shows the rest of the text with right-side placement. An "[effect]" prefix
 * hides the text and attaches a reusable effect to the target. Any other text is shown as is.
 * Placement picks the left or right arrow by available screen space. bindEvent moves a shared set
 * of delegates between button, trigger and toggle components. Update hides the tip once the UI
 * owning the target has been not shown for 10 frames, and hide also unbinds everything.
 */
using UnityEngine;

namespace SOLVATOR
{
	// UIGuideTip
	// 指引提示
	[AddComponentMenu("GUISingletons/UIGuideTip")]
	public class UIGuideTip : IBaseUI<UIGuideTip>
	{
		public UIPanel m_panel;
		public UISprite m_leftArrowBg;
		public UISprite m_rightArrowBg;
		public UILabel m_content;

		// ref
		protected UIWidget m_targetWidget;
		protected Rect m_targetRect;
		protected System.Action m_callbackFun;
		protected string m_text;
		public UIWidget m_tempTargetWidget;
		/// <summary>
		/// Created once by EffectMng and then reused: re-parented to each new target and toggled
		/// active.
		/// </summary>
		protected Transform m_effectTrans;

		// event
		protected UIButton m_eventBtn;
		protected UIEventTrigger m_eventTrigger;
		protected UIToggle m_eventToggle;

		// delegate
		protected EventDelegate m_deleBtn;
		protected EventDelegate m_deleTrigger;
		protected EventDelegate m_deleToggle;
		protected EventDelegate m_deleDrag;

		// ref
		protected IBaseUIAction m_targetParentUI;
		/// <summary>
		/// Counts frames while the target's owner UI is missing or not shown.
		/// </summary>
		protected int m_frameCount = 0;

		protected override void Awake()
		{
			base.Awake();
			// Each delegate is created once, so Remove in bindEvent matches the instance Add
			// registered.
			m_deleBtn = new EventDelegate( onButton );
			m_deleTrigger = new EventDelegate( onTrigger );
			m_deleToggle = new EventDelegate( onToggle );
			m_deleDrag = new EventDelegate( onDrag );
			IBaseUIShareData.regeditSceneReleaseUI( this );
		}

		public override void reset( object param1 , object param2 , object param3 )
		{
			base.reset( param1 , param2 , param3 );
			m_text = param1 as string;
			m_targetWidget = param2 as UIWidget;
			m_callbackFun = param3 as System.Action;
			m_tempTargetWidget = m_targetWidget;
			// hide also runs bindEvent(null), so a rejected reset leaves no handlers on the
			// previous target.
			if( m_targetWidget == null || string.IsNullOrEmpty( m_text ) )
			{
				hide();
				return;
			}

			bool showArrow = true;
			// "[right]" is 7 characters, so Substring(7) leaves just the message; clearing
			// showArrow switches to the right-preferring rule below.
			if( m_text.StartsWith( "[right]" ) )
			{
				showArrow = false;
				m_content.text = m_text.Substring( 7 );
				if( !m_content.gameObject.activeSelf )
				{
					m_content.gameObject.SetActive( true );
				}
				// Equals(null) also catches a destroyed Unity object whose C# reference is still
				// set.
				if( m_effectTrans != null && !m_effectTrans.Equals( null ) && m_effectTrans.gameObject.activeSelf )
				{
					m_effectTrans.gameObject.SetActive( false );
				}
			}
			else if( m_text.StartsWith( "[effect]" ) )
			{
				showArrow = false;
				if( m_content.gameObject.activeSelf )
				{
					m_content.gameObject.SetActive( false );
				}
				if( m_effectTrans != null && !m_effectTrans.Equals( null ) )
				{
					if( m_effectTrans.parent != m_tempTargetWidget.cachedTransform )
					{
						m_effectTrans.parent = m_tempTargetWidget.cachedTransform;
					}
					if( !m_effectTrans.gameObject.activeSelf )
					{
						m_effectTrans.gameObject.SetActive( true );
					}
				}
				else
				{
					m_effectTrans = MonoSingleton<EffectMng>.Instance.genEffect( 
						"eft_ui_guide_selected" , Vector3.zero , Quaternion.identity , m_tempTargetWidget.cachedTransform , -1.0f );
				}
			}
			else
			{
				m_content.text = m_text;
				if( !m_content.gameObject.activeSelf )
				{
					m_content.gameObject.SetActive( true );
				}
				if( m_effectTrans != null && !m_effectTrans.Equals( null ) && m_effectTrans.gameObject.activeSelf )
				{
					m_effectTrans.gameObject.SetActive( false );
				}
			}

			// 光标宽度设置
			Vector2 wh = m_content.printedSize;
			// Both arrow backgrounds fit the printed text plus 70; 200 wide text gives 270.
			m_leftArrowBg.width = ( int )wh.x + 70;
			m_rightArrowBg.width = ( int )wh.x + 70;

			// 布局
			Vector2 targetWHS = m_targetWidget.localSize;
			// Target size converted into this UI's parent scale, so offsets below are in UI units.
			Vector2 targetScale = ConfigUtility.getScale( m_targetWidget.cachedTransform , m_cachedTransform.parent , true , false );
			targetWHS.Scale( targetScale );
			Vector2 uiPos = ConfigUtility.GetScreenPosition( m_targetWidget.cachedTransform.position , UICamera.mainCamera , true );
			// Shifts uiPos from the target's pivot to its centre; a centred pivot gives zero
			// offset.
			Vector2 offset = Vector2.Scale( targetWHS , m_targetWidget.pivotOffset - new Vector2( 0.5f , 0.5f ) );
			uiPos.x -= offset.x;
			uiPos.y -= offset.y;
			Vector2 screenSize = uiPos;
			// Flips y so it is measured down from the top of the UI.
			screenSize.y = ConfigUtility.uiHeight - uiPos.y;
			Vector3 contentPos = Vector3.zero;
			contentPos.y = screenSize.y;
			if( showArrow )
			{
				// Default rule: the tip goes left of the target, unless less than 50 units would
				// remain; with x 200 and width 270, 200 - 270 = -70 puts it on the right.
				if( screenSize.x - m_leftArrowBg.width < 50.0f )
				{
					m_leftArrowBg.gameObject.SetActive( true );
					m_rightArrowBg.gameObject.SetActive( false );
					contentPos.x = screenSize.x + targetWHS.x * 0.5f + m_leftArrowBg.width * 0.5f;
				}
				else
				{
					m_leftArrowBg.gameObject.SetActive( false );
					m_rightArrowBg.gameObject.SetActive( true );
					contentPos.x = screenSize.x - targetWHS.x * 0.5f - m_leftArrowBg.width * 0.5f;
				}
			}
			else
			{
				// Prefix rule: prefers the right side while its right edge stays 50 units inside
				// the UI width.
				if( ( screenSize.x + m_leftArrowBg.width ) < ConfigUtility.uiWidth - 50.0f )
				{
					m_leftArrowBg.gameObject.SetActive( true );
					m_rightArrowBg.gameObject.SetActive( false );
					contentPos.x = screenSize.x + targetWHS.x * 0.5f + m_leftArrowBg.width * 0.5f;
				}
				else
				{
					m_leftArrowBg.gameObject.SetActive( false );
					m_rightArrowBg.gameObject.SetActive( true );
					contentPos.x = screenSize.x - targetWHS.x * 0.5f - m_leftArrowBg.width * 0.5f;
				}
			}
			// Converts from top-left coordinates to the centred, y-up local space of the content.
			contentPos.x -= ConfigUtility.uiWidth * 0.5f;
			contentPos.y = ConfigUtility.uiHeight * 0.5f - contentPos.y;
			m_content.cachedTransform.localPosition = contentPos;

			// 区域
			m_targetRect.x = uiPos.x - targetWHS.x * 0.5f;
			m_targetRect.y = uiPos.y - targetWHS.y * 0.5f;
			m_targetRect.width = targetWHS.x;
			m_targetRect.height = targetWHS.y;

			// 检测
			m_targetParentUI = NGUITools.FindInParents<IBaseUIAction>( m_targetWidget.gameObject );
			m_frameCount = 0;

			// voice guide
			if( MonoSingleton<LocalMng>.Instance.m_roleInfo.level < MonoSingleton<LocalMng>.Instance.m_voiceGuideMaxLevel )
			{
				if( m_text.Contains( "点击" ) && m_text != "点击关闭" )
				{
					MonoSingleton<LocalMng>.Instance.playGuideVoice( "se_guide_25" , false );
				}
			}

			// Bound last, after m_callbackFun is set, because bindEvent binds nothing when the
			// callback is null.
			bindEvent( m_targetWidget );
		}

		public override void hide()
		{
			base.hide();
			if( m_effectTrans != null && !m_effectTrans.Equals( null ) && m_effectTrans.gameObject.activeSelf )
			{
				m_effectTrans.gameObject.SetActive( false );
			}
			bindEvent( null );
		}

		protected override void Update()
		{
			base.Update();
			// Ten frames of grace let the owner UI finish opening before the tip gives up.
			if( m_targetParentUI == null || m_targetParentUI.Equals( null ) || !m_targetParentUI.isShow() )
			{
				++m_frameCount;
				if( m_frameCount >= 10 )
				{
					hide();
				}
			}
		}

		private void bindEvent( UIWidget widget )
		{
			UIButton btn = null;
			UIEventTrigger trigger = null;
			UIToggle toggle = null;

			// With no callback or widget, every lookup stays null and the blocks below only remove
			// old handlers.
			if( m_callbackFun != null && widget != null )
			{
				// Search order: the widget, then its children, then its parent's subtree, trying
				// button, trigger and toggle at each level; the first match wins.
				btn = widget.cachedTransform.GetComponent<UIButton>();
				if( btn == null )
				{
					trigger = widget.cachedTransform.GetComponent<UIEventTrigger>();
					if( trigger == null )
					{
						toggle = widget.cachedTransform.GetComponent<UIToggle>();
						if( toggle == null )
						{
							btn = widget.cachedTransform.GetComponentInChildren<UIButton>();
							if( btn == null )
							{
								trigger = widget.cachedTransform.GetComponentInChildren<UIEventTrigger>();
								if( trigger == null )
								{
									toggle = widget.cachedTransform.GetComponentInChildren<UIToggle>();
									if( toggle == null )
									{
										Transform t1 = widget.cachedTransform.parent;
										btn = t1.GetComponentInChildren<UIButton>();
										if( btn == null )
										{
											trigger = t1.GetComponentInChildren<UIEventTrigger>();
											if( trigger == null )
											{
												toggle = t1.GetComponentInChildren<UIToggle>();
												if( toggle == null )
												{
													Debug.LogWarning( "Guide tip bind event failed: " + widget , widget );
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Rebinds only on change, so resetting on the same target never adds a delegate twice.
			if( m_eventBtn != btn )
			{
				if( m_eventBtn != null && !m_eventBtn.Equals( null ) )
				{
					m_eventBtn.onClick.Remove( m_deleBtn );
				}
				m_eventBtn = btn;
				if( m_eventBtn != null )
				{
					m_eventBtn.onClick.Add( m_deleBtn );
				}
			}

			if( m_eventTrigger != trigger )
			{
				if( m_eventTrigger != null && !m_eventTrigger.Equals( null ) )
				{
					m_eventTrigger.onPress.Remove( m_deleTrigger );
					m_eventTrigger.onRelease.Remove( m_deleTrigger );
					m_eventTrigger.onClick.Remove( m_deleTrigger );
					m_eventTrigger.onDrag.Remove( m_deleDrag );
				}
				m_eventTrigger = trigger;
				if( m_eventTrigger != null )
				{
					// Hooks the first event the target already uses (release, then press, else
					// click), so the tip closes on the same action the target responds to.
					if( m_eventTrigger.onRelease.Count > 0 )
					{
						m_eventTrigger.onRelease.Add( m_deleTrigger );
					}
					else if( m_eventTrigger.onPress.Count > 0 )
					{
						m_eventTrigger.onPress.Add( m_deleTrigger );
					}
					else
					{
						m_eventTrigger.onClick.Add( m_deleTrigger );
					}
					// Drag is hooked only when the target handles drag; onDrag re-runs reset to
					// follow the moved widget.
					if( m_eventTrigger.onDrag.Count > 0 )
					{
						m_eventTrigger.onDrag.Add( m_deleDrag );
					}
				}
			}

			if( m_eventToggle != toggle )
			{
				if( m_eventToggle != null && !m_eventToggle.Equals( null ) )
				{
					m_eventToggle.onChange.Remove( m_deleToggle );
				}
				m_eventToggle = toggle;
				if( m_eventToggle != null )
				{
					m_eventToggle.onChange.Add( m_deleToggle );
				}
			}
		}

		private void onButton()
		{
			if( !isSimpleShow() )
			{
				return;
			}
			if( m_eventBtn == null )
			{
				return;
			}
			// Hiding first unbinds everything, so a tip the callback opens is bound on a clean
			// slate.
			hide();
			if( m_callbackFun != null )
			{
				m_callbackFun();
			}
		}

		private void onTrigger()
		{
			if( !isSimpleShow() )
			{
				return;
			}
			if( m_eventTrigger == null )
			{
				return;
			}
			hide();
			if( m_callbackFun != null )
			{
				m_callbackFun();
			}
		}

		private void onToggle()
		{
			if( !isSimpleShow() )
			{
				return;
			}
			if( m_eventToggle == null )
			{
				return;
			}
			// Reacts only when the toggle turns on, not when it turns off.
			if( !m_eventToggle.value )
			{
				return;
			}
			hide();
			if( m_callbackFun != null )
			{
				m_callbackFun();
			}
		}

		private void onDrag()
		{
			if( !isSimpleShow() )
			{
				return;
			}
			if( m_eventTrigger == null )
			{
				return;
			}
			// Rebuilds layout and binding with the same arguments; if unchanged, the bindings stay
			// as they are.
			reset( m_text , m_targetWidget , m_callbackFun );
		}
	}
}
