/*
 * Displays a simple "more" row made of a background and a text label, which forwards clicks to a
 * callback object. dynamicCreate clones the prefab, lays it out with setParent and stores the
 * callback target and method name, and Awake keeps the clone hidden until other code activates it.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemMore")]
	public class ItemMore : MonoBehaviour
	{
		public Transform cacheTrans;
		public UISprite bg;
		public UILabel text;

		public GameObject callBackObj;
		public string callBackFun;

		public static ItemMore dynamicCreate(int baseDepth, bool canDrag, Transform parentTrans, GameObject callBackObj, string callBackFun)
		{
			ItemMore item = IBaseUIShareData.cloneUIPrefab("ItemMore").GetComponent<ItemMore>();
			item.setParent(baseDepth, canDrag, parentTrans, Vector3.zero, Vector3.one);
			item.callBackObj = callBackObj;
			item.callBackFun = callBackFun;
			return item;
		}
		
		void Awake()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The text is drawn one layer above the background. The drag component is removed and then
		/// added again only when canDrag is true.
		/// </summary>
		public void setParent(int baseDepth, bool canDrag, Transform parentTrans, Vector3 localPos, Vector3 localScale)
		{
			bg.depth = baseDepth + 1;
			text.depth = baseDepth + 2;

			UIDragScrollView dragComp = gameObject.GetComponent<UIDragScrollView>();
			if (dragComp != null)
			{
				DestroyObject(dragComp);
			}

			cacheTrans.parent = parentTrans;
			cacheTrans.localPosition = localPos;
			cacheTrans.localScale = localScale;

			if (canDrag)
			{
				gameObject.AddComponent<UIDragScrollView>();
			}
		}

		/// <summary>
		/// Sends this component to callBackFun on callBackObj whenever a target is set.
		/// </summary>
		public void OnClick()
		{
			if (this.callBackObj != null)
			{
				this.callBackObj.SendMessage(this.callBackFun, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
