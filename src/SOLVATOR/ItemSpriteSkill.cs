/*
 * Card for a sprite's skill: setData looks up the skill row by the sprite's skillID and shows
 * icon, name and level plus a hint about the next level, and clicks go to a SendMessage callback.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemSpriteSkill")]
	public class ItemSpriteSkill : MonoBehaviour
	{
		public SpriteInfo spriteInfo;

		public Transform cacheTrans;
		public UISprite bg;
		public UISprite icon;
		public UILabel title;
		public UILabel level;
		public UILabel needStar;
		public UILabel needStuff;
		public UIButton btnOK;
		public UISprite btnOKImg;
		public UILabel btnOKLabel;

		public GameObject callBackObj;
		public string callBackFun;

		public static ItemSpriteSkill dynamicCreate( SpriteInfo info, int depth, bool drag, Transform parent, GameObject callBackObj, string callBackFun )
		{
			ItemSpriteSkill skill = IBaseUIShareData.cloneUIPrefab("ItemSpriteSkill").GetComponent< ItemSpriteSkill >();
			skill.setParent(depth, drag, parent, Vector3.zero, Vector3.one);
			skill.setData(info);
			skill.callBackObj = callBackObj;
			skill.callBackFun = callBackFun;
			return skill;
		}

		void Awake()
		{
			gameObject.SetActive( false );
		}

		public void setParent( int depth, bool drag, Transform parent, Vector3 position, Vector3 scale )
		{
			// Depths above base, e.g. 10: background 11, icon 12, all four text labels 13, button
			// image 14, button label 15.
			bg.depth = depth + 1;
			icon.depth = depth + 2;
			title.depth = depth + 3;
			level.depth = depth + 3;
			needStar.depth = depth + 3;
			needStuff.depth = depth + 3;
			btnOKImg.depth = depth + 4;
			btnOKLabel.depth = depth + 5;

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

		public void setData( SpriteInfo info )
		{
			spriteInfo = info;
			SkillInfoTab data;
			data = MonoSingleton<ResTableMng>.Instance.getInfo<SkillInfoTab>( info.skillID );
			// An unknown skillID hides the card.
			if( data == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			icon.spriteName = data.icon;
			title.text = data.name;
			level.text = string.Format( "Lv.{0}", data.level );
			SkillInfoTab next;
			// The next level is the row at skillID + 1, e.g. 1001 looks for 1002; if found, the
			// text names its learnLevel as the sprite level at which the skill rises by itself,
			// otherwise it says the skill is already at its highest level.
			MonoSingleton<ResTableMng>.Instance.tryGetInfo<SkillInfoTab>(info.skillID + 1, out next);
			if( next != null )
				needStar.text = string.Format( "[444444]精灵[ff0000]{0}级[-]后自动提升等级", next.learnLevel );
			else
				needStar.text = "[444444]已经是最高级";
		}

		void OnClick()
		{
			if( callBackObj != null )
			{
				// The card passes itself as the message argument.
				callBackObj.SendMessage( callBackFun, this, SendMessageOptions.DontRequireReceiver );
			}
		}

		public void onClickOK()
		{
		}
	}
}
