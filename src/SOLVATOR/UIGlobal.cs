/*
 * Keeps three widgets updated from Update. A marquee scrolls strings from the static queue
 * s_listWorldMsg one at a time. An item tip shows one entry from s_listItemTip per stay period,
 * using a scale tween. A chat label pops in and out based on the time since the last chat update.
 * Other code only appends to the static lists, and Update consumes them from the front. Awake
 * hides the widgets and registers onSendLocalMsg with LocalMng, and OnDestroy releases it.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

using Object = UnityEngine.Object;

namespace SOLVATOR
{
	// UIGlobal
	// 全局常驻UI
	[AddComponentMenu("GUISingletons/UIGlobal")]
public class UIGlobal : IBaseUI<UIGlobal>
	{
		public UIPanel m_worldMsgPanel;
		public UISprite m_worldMsgBg;
		public UILabel m_worldMsgLabel;
		/// <summary>
		/// True while one message is scrolling; Update only dequeues the next message when this is
		/// false.
		/// </summary>
		private bool m_worldMsgRunning = false;
		/// <summary>
		/// Recomputed every frame while a message runs, so a value assigned elsewhere does not
		/// last.
		/// </summary>
		public static float WorldMsgMoveSpeed = 70.0f;
		public static int MaxWorldMsg = 50;
		public static List<string> s_listWorldMsg = new List<string>();

		public UILabel m_itemTipLabel;
		public static List<string> s_listItemTip = new List<string>();
		/// <summary>
		/// Starting at -999 makes the first stay-time check pass at once.
		/// </summary>
		protected float m_lastItemTipTime = -999.0f;
		protected float ItemTipStayTime = 1.5f;

		public UILabel m_labelSimpleChat;
		/// <summary>
		/// Starting at -999 keeps delta above 6 seconds, so neither scaling branch runs and the
		/// label stays collapsed until the first chat update.
		/// </summary>
		protected float m_lastSimpleChatTime = -999.0f;
		protected float SimpleChatStayTime = 5.0f;

		protected override void Awake()
		{
			base.Awake();
			m_worldMsgBg.gameObject.SetActive( false );
			m_itemTipLabel.gameObject.SetActive( false );
			// A zero Y scale hides the chat label without deactivating it.
			m_labelSimpleChat.cachedTransform.localScale = new Vector3( 1.0f , 0.0f , 1.0f );
			IBaseUIShareData.regeditSceneReleaseUI( this );

			MonoSingleton<LocalMng>.Instance.regeditListener( onSendLocalMsg );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Releases only if an instance exists at teardown.
			if( MonoSingleton<LocalMng>.HasInstance )
			{
				MonoSingleton<LocalMng>.Instance.releaseListener( onSendLocalMsg );
			}
		}

		public override void reset( object param1 , object param2 , object param3 )
		{
			base.reset( param1 , param2 , param3 );
		}

		protected override void Update()
		{
			base.Update();

			// 走马灯
			if( m_worldMsgRunning )
			{
				// Speed grows with the backlog: 0 queued gives 70, 10 gives 120, and 16 or more is
				// capped at 150.
				WorldMsgMoveSpeed = Mathf.Clamp( 70 + s_listWorldMsg.Count * 5 , 70.0f , 150.0f );
				Vector3 pos = m_worldMsgLabel.cachedTransform.localPosition;
				pos.x -= WorldMsgMoveSpeed * Time.deltaTime;
				m_worldMsgLabel.cachedTransform.localPosition = pos;
				// The label starts at half the panel width and ends after travelling panel width
				// plus label width; with a panel of 800 and a label of 400 it goes from 400 to
				// -800.
				float xx = m_worldMsgPanel.width * 0.5f - ( m_worldMsgPanel.width + m_worldMsgLabel.width );
				if( pos.x < xx )
				{
					m_worldMsgRunning = false;
					// The background stays on while more messages are queued, so the next one
					// starts the following frame without the bar blinking.
					if( s_listWorldMsg.Count == 0 )
					{
						m_worldMsgBg.gameObject.SetActive( false );
					}
				}
			}
			else
			{
				if( s_listWorldMsg.Count > 0 )
				{
					m_worldMsgRunning = true;
					m_worldMsgBg.gameObject.SetActive( true );
					m_worldMsgLabel.text = s_listWorldMsg[0];
					s_listWorldMsg.RemoveAt( 0 );
					Vector3 pos = m_worldMsgLabel.cachedTransform.localPosition;
					pos.x = m_worldMsgPanel.width * 0.5f;
					m_worldMsgLabel.cachedTransform.localPosition = pos;
				}
			}

			// 物品提示
			if( Time.time - m_lastItemTipTime > ItemTipStayTime )
			{
				if( s_listItemTip.Count == 0 )
				{
					Vector3 scale = m_itemTipLabel.cachedTransform.localScale;
					// Starts the shrink only when no iTween is already on the label, so it isn't
					// restarted every frame.
					if( scale.y > float.Epsilon )
					{
						iTween ani = m_itemTipLabel.GetComponent<iTween>();
						if( ani == null )
						{
							iTween.ScaleTo( m_itemTipLabel.gameObject , iTween.Hash( "islocal" , true ,
							"scale" , new Vector3( 1.0f , 0.0f , 1.0f ) , "time" , 0.3f ) );
						}
					}
					else
					{
						Vector3 scale2 = m_itemTipLabel.cachedTransform.localScale;
						if( scale2.y < float.Epsilon )
						{
							iTween ani = m_itemTipLabel.GetComponent<iTween>();
							// Deactivates only after the shrink tween has finished and removed
							// itself.
							if( ani == null && m_itemTipLabel.gameObject.activeSelf )
							{
								m_itemTipLabel.gameObject.SetActive( false );
							}
						}
					}
				}
				else
				{
					m_itemTipLabel.gameObject.SetActive( true );
					m_lastItemTipTime = Time.time;
					// Resets the Y scale to zero so every tip grows from flat, even if the
					// previous one was still visible.
					m_itemTipLabel.cachedTransform.localScale = new Vector3( 1.0f , 0.0f , 1.0f );
					iTween.ScaleTo( m_itemTipLabel.gameObject , iTween.Hash( "islocal" , true ,
						"scale" , new Vector3( 1.0f , 1.0f , 1.0f ) , "time" , 0.3f ) );
					m_itemTipLabel.text = s_listItemTip[0];
					s_listItemTip.RemoveAt( 0 );
					MonoSingleton<AudioMng>.Instance.playUISE( "se_gotItem" , -1.0f );
				}
			}

			// 简易消息提示
			float delta = Time.time - m_lastSimpleChatTime;
			if( delta > SimpleChatStayTime )
			{
				// After the stay time the label shrinks over 0.3 s, and writes stop after one more
				// second; at delta 5.15 the scale is 1 - 0.15/0.3 = 0.5.
				if( delta < SimpleChatStayTime + 1 )
				{
					float scl = 1.0f - Mathf.Min( 1.0f , ( delta - SimpleChatStayTime ) / 0.3f );
					m_labelSimpleChat.cachedTransform.localScale = new Vector3( 1.0f , scl , 1.0f );
				}
			}
			else
			{
				if( delta < 1.0f )
				{
					// Grows over 0.3 s; Max keeps a label that is already open from shrinking back
					// when a new chat arrives.
					float scl = Mathf.Max( Mathf.Min( 1.0f , delta / 0.3f ) , m_labelSimpleChat.cachedTransform.localScale.y );
					m_labelSimpleChat.cachedTransform.localScale = new Vector3( 1.0f , scl , 1.0f );
				}
			}
		}

		private void onSendLocalMsg( CMessage msg )
		{
			if( !isShow() )
			{
				return;
			}

			CmdEnum cmd = msg.m_protoBody.cmd;
			if( cmd == CmdEnum.lChatUpdate )
			{
				m_lastSimpleChatTime = Time.time;
				// Shows the newest chat record and restarts the stay timer.
				m_labelSimpleChat.text = 
					MonoSingleton<ChatMng>.Instance.parseChatRecord( MonoSingleton<ChatMng>.Instance.m_listChatRecord[
								MonoSingleton<ChatMng>.Instance.m_listChatRecord.Count - 1] );
			}
		}

		public void onOpenChatPanel()
		{
			IBaseUI<UIChat>.simpleToggleShowHide( ChatMng.FProto.eGeneral , null , 0 );
		}
	}
}
