/*
 * Card for one sprite stage. setParent handles only parent and drag, setData shows the stage name,
 * its image through an embedded ItemSlot, a bought flag and the attribute text, and clicks go to a
 * SendMessage callback.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemSprite")]
	public class ItemSprite : MonoBehaviour
	{
		public SpriteStageInfoTab spriteBase;
		public SpriteInfo spriteInfo;

		public Transform cacheTrans;
		public UISprite bg;
		public ItemSlot slotIcon;
		public UILabel title;
		public UILabel attrDesc;
		public UISprite imgFlag;

		public GameObject callBackObj;
		public string callBackFun;

		public static ItemSprite dynamicCreate( SpriteStageInfoTab stage, SpriteInfo info, int depth, bool drag, Transform parent, GameObject callBackObj, string callBackFun )
		{
			ItemSprite sprite = IBaseUIShareData.cloneUIPrefab("ItemSprite").GetComponent< ItemSprite >();
			sprite.setParent(depth, drag, parent, Vector3.zero, Vector3.one);
			sprite.setData(stage, info);
			sprite.callBackObj = callBackObj;
			sprite.callBackFun = callBackFun;
			return sprite;
		}

		void Awake()
		{
			// Hidden until setData receives a stage.
			gameObject.SetActive( false );
		}

		public void setParent( int depth, bool drag, Transform parent, Vector3 position, Vector3 scale )
		{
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

		public void setData( SpriteStageInfoTab stage, SpriteInfo info )
		{
			spriteBase = stage;
			spriteInfo = info;
			if( stage == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			title.text = stage.name;
			// With no item and no table info the slot takes its empty branch, showing stage.image
			// alone in white with quality and the other widgets hidden; an empty image hides the
			// slot instead.
			slotIcon.setData( null, null, null, stage.image );
			// The quality frame is turned back on afterwards to show the stage's own quality.
			slotIcon.quality.gameObject.SetActive( true );
			slotIcon.quality.spriteName = Quality.icon( stage.quality );
			imgFlag.gameObject.SetActive( info.isBuyed );
			attrDesc.text = info.attrDesc;
		}

		void OnClick()
		{
			if( callBackObj != null )
			{
				callBackObj.SendMessage( callBackFun, this, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
}
