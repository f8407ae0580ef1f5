/*
 * Lists the items passed as a List<Item> in param1, one ItemGotTip row each, 115 units apart.
 * Existing rows are reused and more are created as needed. Rows beyond the list are cleared with
 * setData(null) rather than destroyed. An empty or null list hides the panel. onClickEquip sends
 * ItemUse for one item, removes it from the list and re-runs reset, so the panel hides once the
 * last item is used.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;
using Object = UnityEngine.Object;

namespace SOLVATOR
{
	// UIGotItemTip
	// 获得物品提示
	[AddComponentMenu("GUISingletons/UIGotItemTip")]
	public class UIGotItemTip : IBaseUI<UIGotItemTip>
	{
		public UISprite m_resizeBg;
		public UIScrollView m_itemScrollView;
		public UISprite m_itemPanelBg;

		protected List<ItemGotTip> m_itemGotTips = new List<ItemGotTip>();

		// ref
		protected List<Item> m_listItem;
		/// <summary>
		/// Frames left before the scroll view recalculates its bounds and scrolls back to the top.
		/// </summary>
		protected int m_delayResetView = 0;

		protected override void Awake()
		{
			base.Awake();
			IBaseUIShareData.regeditSceneReleaseUI( this );
		}

		public override void show( object param1 , object param2 , object param3 )
		{
			MonoSingleton<AudioMng>.Instance.playUISE( "se_equip" , -1.0f );
			base.show( param1 , param2 , param3 );
		}

		public override void reset( object param1 , object param2 , object param3 )
		{
			base.reset( param1 , param2 , param3 );
			m_listItem = ( List<Item> )param1;
			int newCount = ( m_listItem == null ) ? 0 : m_listItem.Count;
			int oldCount = m_itemGotTips.Count;
			if( newCount == 0 )
			{
				hide();
				return;
			}
			for( int i = 0 , iMax = Mathf.Max( oldCount , newCount ) ; i < iMax ; ++i )
			{
				if( i < newCount )
				{
					Item item = m_listItem[i];
					ItemGotTip grid = null;
					if( i < oldCount )
					{
						grid = m_itemGotTips[i];
						grid.setData( item );
					}
					else
					{
						grid = ItemGotTip.dynamicCreate( item , m_itemPanelBg.depth , true , m_itemScrollView.panel.cachedTransform , base.gameObject );
						m_itemGotTips.Add( grid );
					}
					// Rows go down from y 115: index 0 at 115, index 1 at 0, index 2 at -115.
					grid.cacheTrans.localPosition = new Vector3( 0.0f , 115.0f - i * 115.0f , 0.0f );
				}
				else if( i < oldCount )
				{
					m_itemGotTips[i].setData( null );
				}
			}
			// Height is 200 plus 115 per item, clamped: 1 item gives 315, and 3 items give 545,
			// capped to 500.
			m_resizeBg.height = ( int )Mathf.Clamp( 200.0f + newCount * 115.0f , 300.0f , 500.0f );
			// Waits two Updates so the bounds are recomputed with the new rows already in place.
			m_delayResetView = 2;
		}

		protected override void Update()
		{
			base.Update();
			if( m_delayResetView > 0 )
			{
				--m_delayResetView;
				if( m_delayResetView == 0 )
				{
					m_itemScrollView.InvalidateBounds();
					m_itemScrollView.SetDragAmount( 0.0f , 0.0f , false );
				}
			}
		}

		public void onClickEquip( ItemGotTip itemGotTip )
		{
			Item item = new Item();
			item.baseID = itemGotTip.item.baseID;
			item.dbid = itemGotTip.item.dbid;
			// Sends a count of 1, whatever the row's stack size.
			item.curCount = 1;
			MonoSingleton<NetMng>.Instance.SendProto( CmdEnum.ItemUse , item );
			MonoSingleton<AudioMng>.Instance.playUISE( "se_equip" , -1.0f );
			// m_listItem is the same list object the caller passed to reset, so this also removes
			// the item from the caller's list.
			m_listItem.Remove( itemGotTip.item );
			reset( m_listItem , 0 , 0 );
		}
	}
}
