/*
 * Widget for one item icon with background, icon, quality frame, two flags, count and level labels
 * and two effect textures. dynamicCreate clones the shared prefab, then setParent sets depths and
 * parent and setData fills the widgets from an Item and its table row; Awake leaves each slot
 * hidden until setData shows it. Clicks go to a SendMessage callback or else open the simple item
 * view, and drags forward their delta to a second callback. ItemSlotRow only groups one row of
 * slots.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemSlot")]
	public class ItemSlot : MonoBehaviour
	{
		public Item item;
		public ItemInfoTab itemBase;

		public Transform cacheTrans;
		public UISprite bg;
		public UISprite icon;
		public UISprite quality;
		public UISprite flag1;
		public UISprite flag2;
		public UILabel num;
		public UILabel lv;
		public UITexture eft1;
		public UITexture eft2;

		public GameObject callBackObj;
		public string callBackFun;
		public GameObject dragCallBackObj;
		public string dragCallBackFun;

		public static ItemSlot dynamicCreate( Item item, ItemInfoTab itemInfo, int depth, bool drag, Transform parent, GameObject callBackObj = null, string callBackFun = null, GameObject dragCallBackObj = null, string dragCallBackFun = null )
		{
			ItemSlot slot = IBaseUIShareData.cloneUIPrefab("ItemSlot").GetComponent< ItemSlot >();
			slot.setParent(depth, drag, parent, Vector3.zero, Vector3.one);
			slot.setData(item, itemInfo);
			slot.callBackObj = callBackObj;
			slot.callBackFun = callBackFun;
			slot.dragCallBackObj = dragCallBackObj;
			slot.dragCallBackFun = dragCallBackFun;
			return slot;
		}

		void Awake()
		{
			// A slot placed without child widgets borrows them: a fresh prefab clone gets this
			// slot's local position, rotation and scale, is layered from this background's depth,
			// has its icon, quality, flags, labels and effects moved under this transform, and is
			// then destroyed.
			if( icon == null )
			{
				ItemSlot clone = ItemSlot.dynamicCreate( item, itemBase, bg.depth - 1, false, cacheTrans.parent, null, null );
				clone.cacheTrans.localPosition = cacheTrans.localPosition;
				clone.cacheTrans.localRotation = cacheTrans.localRotation;
				clone.cacheTrans.localScale = cacheTrans.localScale;
				icon = clone.icon;
				icon.cachedTransform.parent = cacheTrans;
				quality = clone.quality;
				quality.cachedTransform.parent = cacheTrans;
				flag1 = clone.flag1;
				flag1.cachedTransform.parent = cacheTrans;
				flag2 = clone.flag2;
				flag2.cachedTransform.parent = cacheTrans;
				num = clone.num;
				num.cachedTransform.parent = cacheTrans;
				lv = clone.lv;
				lv.cachedTransform.parent = cacheTrans;
				eft1 = clone.eft1;
				eft1.cachedTransform.parent = cacheTrans;
				eft2 = clone.eft2;
				eft2.cachedTransform.parent = cacheTrans;
				Object.Destroy( clone.gameObject );
			}
			gameObject.SetActive( false );

			// The effect textures are shared statically, taken from the first slot to wake, and
			// refilled if missing or destroyed.
			if( _ui_item_rare == null || _ui_item_rare.Equals( null ) )
				_ui_item_rare = eft1.mainTexture;
			if( _ui_item_epic == null || _ui_item_epic.Equals( null ) )
				_ui_item_epic = eft2.mainTexture;
		}

		public void setParent( int depth, bool drag, Transform parent, Vector3 position, Vector3 scale )
		{
			// Layering relative to depth, e.g. depth 10 gives background 11, icon 12, quality 13,
			// both flags 14, count and level 15, effects 16; the child widgets are skipped when
			// icon is absent.
			bg.depth = depth + 1;
			if( icon != null )
			{
				icon.depth = depth + 2;
				quality.depth = depth + 3;
				flag1.depth = depth + 4;
				flag2.depth = depth + 4;
				num.depth = depth + 5;
				lv.depth = depth + 5;
				eft1.depth = depth + 6;
				eft2.depth = depth + 6;
			}

			// Any old drag-scroll component is removed first so repeated calls with drag true do
			// not stack them, and drag false leaves none.
			UIDragScrollView dragView = gameObject.GetComponent< UIDragScrollView >();
			if( dragView != null )
			{
				Object.Destroy( dragView );
			}

			cacheTrans.parent = parent;
			cacheTrans.localPosition = position;
			cacheTrans.localScale = scale;

			if( drag )
			{
				gameObject.AddComponent< UIDragScrollView >();
			}
		}

		public void setData( Item data, ItemInfoTab info = null, string flagSprite1 = null, string emptyIcon = null, string flagSprite2 = null )
		{
			// Without info, the table row is looked up by baseID; a baseID of 0 means no lookup.
			if( info == null && data != null && data.baseID != 0 )
			{
				info = MonoSingleton< ResTableMng >.Instance.getInfo< ItemInfoTab >( data.baseID );
			}

			item = data;
			itemBase = info;

			// Nothing to show when the row is missing or the item's count is zero or less: with no
			// emptyIcon the slot hides, otherwise it shows only that sprite in white.
			if( itemBase == null || item != null && item.tempCount <= 0 )
			{
				if( string.IsNullOrEmpty( emptyIcon ) )
				{
					gameObject.SetActive( false );
				}
				else
				{
					gameObject.SetActive( true );
					icon.spriteName = emptyIcon;
					icon.color = Color.white;
					quality.gameObject.SetActive( false );
					flag1.gameObject.SetActive( false );
					flag2.gameObject.SetActive( false );
					num.gameObject.SetActive( false );
					lv.gameObject.SetActive( false );
					eft1.gameObject.SetActive( false );
					eft2.gameObject.SetActive( false );
				}

				return;
			}


			gameObject.SetActive( true );

			icon.spriteName = itemBase.icon;
			icon.MakePixelPerfect();

			quality.gameObject.SetActive( true );
			// A concrete item's own quality wins over the table's default.
			quality.spriteName = Quality.icon( item == null ? itemBase.quality : item.quality );
			quality.MakePixelPerfect();

			// An explicit flagSprite1 wins; otherwise only EquipChip items get a fixed flag
			// sprite.
			if( string.IsNullOrEmpty( flagSprite1 ) )
			{
				if( itemBase.type == ItemType.EquipChip )
				{
					flag1.gameObject.SetActive( true );
					flag1.spriteName = "sui";
					flag1.MakePixelPerfect();
				}
				else
					flag1.gameObject.SetActive( false );
			}
			else
			{
				flag1.gameObject.SetActive( true );
				flag1.spriteName = flagSprite1;
				flag1.MakePixelPerfect();
			}

			if( string.IsNullOrEmpty( flagSprite2 ) )
			{
				flag2.gameObject.SetActive( false );
			}
			else
			{
				flag2.gameObject.SetActive( true );
				flag2.spriteName = flagSprite2;
				flag2.MakePixelPerfect();
			}

			// Counts show only above 1, e.g. tempCount 5 shows "5" while 1 shows nothing; likewise
			// a level of 3 shows "+3" and 0 shows nothing.
			if( item != null && item.tempCount > 1 )
			{
				num.gameObject.SetActive( true );
				num.text = item.tempCount.ToString();
			}
			else
				num.gameObject.SetActive( false );

			if( item != null && item.level > 0 )
			{
				lv.gameObject.SetActive( true );
				lv.text = string.Format( "+{0}", item.level );
			}
			else
				lv.gameObject.SetActive( false );

			// The icon turns red when the item's required level exceeds the local role's level.
			if( info.needLevel > MonoSingleton< LocalMng >.Instance.m_roleInfo.level )
				icon.color = Color.red;
			else
				icon.color = Color.white;

			// The glow needs level 15 or more and at least Rare quality; setEffectQuality then
			// shows it only for exactly Rare or Epic.
			if( item != null && item.level >= 15 && item.quality >= ItemQuality.Rare )
				setEffectQuality( item.quality );
			else
				setEffectQuality( ItemQuality.Normal );
		}

		public void setDataEx( CommonFlagData flagData = null, string flagSprite1 = null, string emptyIcon = null )
		{
			if( flagData == null )
				setData( null, null, flagSprite1, emptyIcon, null );
			else
				setData( flagData.TempItem, null, flagSprite1, emptyIcon, null );
		}

		private static Texture _ui_item_rare;
		private static Texture _ui_item_epic;

		/// <summary>
		/// Both effect textures get the same shared texture; any quality other than Rare or Epic
		/// hides them.
		/// </summary>
		public void setEffectQuality( ItemQuality effectQuality )
		{
			if( effectQuality == ItemQuality.Rare )
			{
				eft1.gameObject.SetActive( true );
				eft2.gameObject.SetActive( true );
				eft1.mainTexture = _ui_item_rare;
				eft2.mainTexture = _ui_item_rare;
			}
			else if( effectQuality == ItemQuality.Epic )
			{
				eft1.gameObject.SetActive( true );
				eft2.gameObject.SetActive( true );
				eft1.mainTexture = _ui_item_epic;
				eft2.mainTexture = _ui_item_epic;
			}
			else
			{
				eft1.gameObject.SetActive( false );
				eft2.gameObject.SetActive( false );
			}
		}

		void OnClick()
		{
			// A click callback takes precedence; without one, a slot with table info opens the
			// simple item view and ties it to the nearest IBaseUIAction above this slot.
			if( callBackObj != null )
			{
				callBackObj.SendMessage( callBackFun, this, SendMessageOptions.DontRequireReceiver );
			}
			else if( itemBase != null ) // just show
			{
				SOLVATOR.IBaseUI< UIShow >.simpleShow( item, itemBase );
				if( SOLVATOR.IBaseUI< UIShow >.isSimpleShow() )
					SOLVATOR.IBaseUI< UIShow >.Instance.setParentUI( NGUITools.FindInParents< SOLVATOR.IBaseUIAction >( this.gameObject ) );
			}
		}

		void OnDrag( Vector2 delta )
		{
			if( dragCallBackObj != null )
			{
				// SendMessage carries one argument, so the slot and the drag delta travel as a
				// two-element array.
				object[] data = new object[]{ this, delta };
				dragCallBackObj.SendMessage( dragCallBackFun, data, SendMessageOptions.DontRequireReceiver );
			}
		}
	}

	[AddComponentMenu("GUIWidgets/ItemSlotRow")]
	public class ItemSlotRow : MonoBehaviour
	{
		public Transform cacheTrans;
		public ItemSlot[] itemSlots;
	}
}
