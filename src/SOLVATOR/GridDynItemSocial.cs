/*
 * Adapts one SocialInfo to a pooled ItemSocial row in a dynamic grid, like the item-slot adapter
 * but with no click callback. OnCreate sets depth, drag and parent, OnItemShow fills the row and
 * notifies, and OnItemHide only notifies.
 */
using UnityEngine;

namespace SOLVATOR
{
	public class GridDynItemSocial : UIGridDyn.IDynItem
	{
		public SocialInfo socialInfo;
		private int depthBase;
		private bool drag;
		private GameObject callBackObj;
		private string callBackShow;
		private string callBackHide;

		public GridDynItemSocial( SocialInfo socialInfo, int depthBase, bool drag, GameObject callBackObj, string callBackShow, string callBackHide )
		{
			this.socialInfo = socialInfo;
			this.depthBase = depthBase;
			this.drag = drag;
			this.callBackObj = callBackObj;
			this.callBackShow = callBackShow;
			this.callBackHide = callBackHide;
		}

		public void OnCreate( string key, GameObject obj, Transform parent )
		{
			ItemSocial social = obj.GetComponent< ItemSocial >();
			social.setParent( depthBase, drag, parent, Vector3.zero, Vector3.one );
		}

		public void OnItemShow( string key, GameObject obj )
		{
			ItemSocial social = obj.GetComponent< ItemSocial >();
			// A null socialInfo makes setData hide the row instead of filling it.
			social.setData( socialInfo );
			if( callBackObj != null && !string.IsNullOrEmpty( callBackShow ) )
				callBackObj.SendMessage( callBackShow, social, SendMessageOptions.DontRequireReceiver );
		}

		public void OnItemHide( string key, GameObject obj )
		{
			ItemSocial social = obj.GetComponent< ItemSocial >();
			// The row itself is the message argument, so the receiver can read its socialInfo.
			if( callBackObj != null && !string.IsNullOrEmpty( callBackHide ) )
				callBackObj.SendMessage( callBackHide, social, SendMessageOptions.DontRequireReceiver );
		}
	}
}
