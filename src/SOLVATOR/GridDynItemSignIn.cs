/*
 * Adapts one sign-in calendar cell to the UIGridDyn.IDynItem interface so a dynamic grid can reuse
 * pooled ItemSignIn objects. The constructor captures everything the cell needs, because the grid
 * passes only an id or data string that these methods ignore. OnCreate runs once per pooled object
 * to set depth, drag, parent and the click callback. OnItemShow then pushes the stored sign-in
 * data into the view and reports the item to the show callback. OnItemHide only reports the item
 * to the hide callback.
 */
using UnityEngine;

namespace SOLVATOR
{
	public class GridDynItemSignIn : UIGridDyn.IDynItem
	{
		public CommonFlagData data;
		public int needDayCount;
		public int signFlag;
		public int doubleNeedVIP;
		
		private int depthBase;
		private bool drag;
		private GameObject callBackObj;
		private string callBackClick;
		private string callBackShow;
		private string callBackHide;
		
		/// <summary>
		/// needDayCount is later handed to ItemSignIn.setData as its signDay argument, so it is the
		/// day number printed on the cell.
		/// </summary>
		public GridDynItemSignIn(CommonFlagData data, int needDayCount, int signFlag, int doubleNeedVIP, int depthBase, bool drag, GameObject callBackObj, string callBackClick, string callBackShow, string callBackHide)
		{
			this.data = data;
			this.needDayCount = needDayCount;
			this.signFlag = signFlag;
			this.doubleNeedVIP = doubleNeedVIP;
			this.depthBase = depthBase;
			this.drag = drag;
			this.callBackObj = callBackObj;
			this.callBackClick = callBackClick;
			this.callBackShow = callBackShow;
			this.callBackHide = callBackHide;
		}
		
		public void OnCreate(string itemID, GameObject goDynItem, Transform parent)
		{
			ItemSignIn item = goDynItem.GetComponent<ItemSignIn>();
			// The cell is placed at the parent's origin with unit scale; the grid is left to
			// position it afterwards.
			item.setParent(this.depthBase, this.drag, parent, Vector3.zero, Vector3.one);
			item.callBackObj = this.callBackObj;
			item.callBackFun = this.callBackClick;
		}
		
		public void OnItemShow(string itemData, GameObject goDynItem)
		{
			ItemSignIn item = goDynItem.GetComponent<ItemSignIn>();
			item.setData(this.data, this.needDayCount, this.signFlag, this.doubleNeedVIP);
			// The show callback is skipped when there is no receiver object or the method name is
			// null or empty. DontRequireReceiver keeps Unity from logging an error when no
			// component on callBackObj has that method.
			if (this.callBackObj != null && !string.IsNullOrEmpty(this.callBackShow))
			{
				this.callBackObj.SendMessage(this.callBackShow, item, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		public void OnItemHide(string itemData, GameObject goDynItem)
		{
			ItemSignIn item = goDynItem.GetComponent<ItemSignIn>();
			// The hide callback follows the same rule as the show callback and does not clear the
			// view's data.
			if (this.callBackObj != null && !string.IsNullOrEmpty(this.callBackHide))
			{
				this.callBackObj.SendMessage(this.callBackHide, item, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
