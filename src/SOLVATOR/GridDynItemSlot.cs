/*
 * Adapts one inventory Item to a pooled ItemSlot object in a dynamic grid. OnCreate parents the
 * slot and wires its click callback, OnItemShow loads the item into it, and OnItemHide only
 * notifies. Show and hide callbacks reach callBackObj by SendMessage with the ItemSlot as
 * argument.
 */
using UnityEngine;

namespace SOLVATOR
{
	public class GridDynItemSlot : UIGridDyn.IDynItem
	{
		public Item item;
		private int depthBase;
		private bool drag;

		private GameObject callBackObj;
		private string callBackClick;
		private string callBackShow;
		private string callBackHide;

		public GridDynItemSlot( Item item, int depthBase, bool drag, GameObject callBackObj, string callBackClick, string callBackShow, string callBackHide )
		{
			this.item = item;
			this.depthBase = depthBase;
			this.drag = drag;
			this.callBackObj = callBackObj;
			this.callBackClick = callBackClick;
			this.callBackShow = callBackShow;
			this.callBackHide = callBackHide;
		}

		public void OnCreate( string key, GameObject obj, Transform parent )
		{
			ItemSlot slot = obj.GetComponent< ItemSlot >();
			// Depth base and drag flag come from the constructor; the slot lands at the parent's
			// origin with unit scale.
			slot.setParent( depthBase, drag, parent, Vector3.zero, Vector3.one );
			slot.callBackObj = callBackObj;
			slot.callBackFun = callBackClick;
		}

		public void OnItemShow( string key, GameObject obj )
		{
			ItemSlot slot = obj.GetComponent< ItemSlot >();
			slot.setData( item, null );
			// Skipped when either the target or the method name is missing; a target lacking that
			// method is ignored rather than raising an error.
			if( callBackObj != null && !string.IsNullOrEmpty( callBackShow ) )
				callBackObj.SendMessage( callBackShow, slot, SendMessageOptions.DontRequireReceiver );
		}

		public void OnItemHide( string key, GameObject obj )
		{
			ItemSlot slot = obj.GetComponent< ItemSlot >();
			if( callBackObj != null && !string.IsNullOrEmpty( callBackHide ) )
				callBackObj.SendMessage( callBackHide, slot, SendMessageOptions.DontRequireReceiver );
		}
	}
}
