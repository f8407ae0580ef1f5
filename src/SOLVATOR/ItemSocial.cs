/*
 * Row widget for one player in a social list. setParent layers its sprites and labels above a base
 * depth and parents it, and setData fills photo, level, name, online state, VIP and power and
 * decides which buttons show. Button handlers read the stored socialInfo; present and solo run as
 * coroutines started on the LocalMng singleton, so they belong to that object rather than this
 * row, while add-friend sends its request at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemSocial")]
	public class ItemSocial : MonoBehaviour
	{
		public SocialInfo socialInfo;
		public Transform cacheTrans;
		public UISprite bg;
		public UISprite photoFrame;
		public UISprite photo;
		public UISprite lvFrame;
		public UILabel lv;
		public UILabel labelName;
		public UILabel labelOnline;
		public UILabel labelVip;
		public UILabel labelPower;
		public UISprite imgPresentBg;
		public UISprite imgInfoBg;
		public UISprite imgPresent;
		public UISprite imgInfo;
		public UISprite imgAddFriend;
		public UILabel labelAddFriend;
		public UIButton btnPresent;
		public UIButton btnInfo;
		public UIButton btnAddFriend;

		public static ItemSocial dynamicCreate( SocialInfo info, int depth, bool drag, Transform parent )
		{
			ItemSocial social = IBaseUIShareData.cloneUIPrefab("ItemSocial").GetComponent< ItemSocial >();
			social.setParent(depth, drag, parent, Vector3.zero, Vector3.one);
			social.setData(info);
			return social;
		}

		void Awake()
		{
			// Hidden until setData receives a non-null info.
			gameObject.SetActive( false );
		}

		public void setParent( int depth, bool drag, Transform parent, Vector3 position, Vector3 scale )
		{
			// Depths above base, e.g. 10: background 11, photo 12, photo frame 13, level frame 14,
			// level text 15; the text labels sit at 12 and button images at 12 or 13.
			bg.depth = depth + 0x1;
			photo.depth = depth + 0x2;
			photoFrame.depth = depth + 0x3;
			lvFrame.depth = depth + 0x4;
			lv.depth = depth + 0x5;

			labelName.depth = depth + 0x2;
			labelOnline.depth = depth + 0x2;
			labelVip.depth = depth + 0x2;
			labelPower.depth = depth + 0x2;

			imgPresentBg.depth = depth + 0x2;
			imgInfoBg.depth = depth + 0x2;
			imgPresent.depth = depth + 0x3;
			imgInfo.depth = depth + 0x3;
			imgAddFriend.depth = depth + 0x3;
			labelAddFriend.depth = depth + 0x4;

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

		public void setData( SocialInfo info )
		{
			socialInfo = info;
			// A null info hides the row but still clears socialInfo.
			if( info == null )
			{
				gameObject.SetActive( false );
				return;
			}

			gameObject.SetActive( true );

			photo.spriteName = info.photo;
			lv.text = info.level.ToString();
			labelName.text = string.Format( "[004488]{0}", info.formatName );
			// NGUI color tags prefix the name and the online or offline text.
			labelOnline.text = info.online ? "[00aa00]在线" : "[666666]离线";
			labelVip.text = string.Format( "VIP {0}", info.vip );
			labelPower.text = string.Format( "战力: {0}", info.power );
			// Present is enabled only when status bit 2 is clear, this dbid is not yet in the
			// presented set and presentFatigueCount is not 0; e.g. status 3 has bit 2 set and
			// disables it.
			if( !((info.status & 2) == 2 || MonoSingleton< LocalMng >.Instance.m_socialPresentFriends.Contains( info.dbid ) || MonoSingleton< LocalMng >.Instance.m_roleInfo.presentFatigueCount == 0) )
			{
				btnPresent.isEnabled = true;
			}
			else
			{
				btnPresent.isEnabled = false;
			}

			// Friends get present and info buttons; anyone else gets only add-friend.
			if( MonoSingleton< LocalMng >.Instance.isFriendByDbid( info.dbid ) )
			{
				btnPresent.gameObject.SetActive( true );
				btnInfo.gameObject.SetActive( true );
				btnAddFriend.gameObject.SetActive( false );
			}
			else
			{
				btnPresent.gameObject.SetActive( false );
				btnInfo.gameObject.SetActive( false );
				btnAddFriend.gameObject.SetActive( true );
			}
		}

		public void onClickPhoto()
		{
			UIPlayerMenu.showMenu_2( socialInfo.dbid, socialInfo.name );
		}

		public void onClickPresent()
		{
			MonoSingleton< LocalMng >.Instance.StartCoroutine( delayPresent( socialInfo.dbid, socialInfo.name ) );
		}

		IEnumerator delayPresent( uint targetDbid, string targetName )
		{
			// Waits frame by frame for the main TCP session before sending.
			while( !MonoSingleton< NetMng >.Instance.m_mainTcpSession.IsConnected )
				yield return 0;

			RoleInfo role = new RoleInfo();
			role.dbid = targetDbid;
			MonoSingleton< NetMng >.Instance.SendProto( CmdEnum.PresentFatigue, role );
			// The dbid is recorded in the presented set that setData checks, then a local
			// social-update message is sent.
			MonoSingleton< LocalMng >.Instance.m_socialPresentFriends.Add( targetDbid );
			MonoSingleton< LocalMng >.Instance.sendMsg( new GameNet.Protocol.CMessage( CmdEnum.lSocialUpdate ) );
			yield return 0;
		}

		public void onClickSolo()
		{
			MonoSingleton< LocalMng >.Instance.StartCoroutine( delaySolo( socialInfo.dbid, socialInfo.name ) );
		}

		IEnumerator delaySolo( uint targetDbid, string targetName )
		{
			while( true )
			{
				// Polled every frame until the returned role is complete; the solo scene loads
				// only if the town main UI is showing, otherwise the loop just ends.
				RoleInfo role = MonoSingleton< LocalMng >.Instance.getOtherRoleInfo( targetDbid, targetName, true );
				if( role.isComplete )
				{
					if( IBaseUI< UITownMain >.isSimpleShow() )
					{
						MonoSingleton< LocalMng >.Instance.m_socialSoloRoleInfo = role;
						MonoSingleton< SceneMng >.Instance.loadSceneAsync( SceneMng.SocialSoloSceneID, 0, false );
					}
					break;
				}
				yield return 0;
			}
			yield return 0;
		}

		public void onClickInfo()
		{
			UIPlayerMenu.showMenu_2( socialInfo.dbid, socialInfo.name );
		}

		public void onClickAddFriend()
		{
			// Only the dbid is filled in the request payload.
			SocialInfo si = new SocialInfo();
			si.dbid = socialInfo.dbid;
			MonoSingleton< NetMng >.Instance.waitSendProto( CmdEnum.FriendRequest, si );
		}
	}
}
