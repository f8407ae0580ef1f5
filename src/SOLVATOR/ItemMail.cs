/*
 * Displays one mail row with its title, the local time and an attachment marker, and forwards
 * clicks to a callback object. dynamicCreate clones the prefab, lays it out with setParent, fills
 * it with setData and then stores the callback target and method name. Awake hides each clone
 * until setData receives a non-null mail.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemMail")]
	public class ItemMail : MonoBehaviour
	{
		public Mail mail;

		public Transform cacheTrans;
		public UISprite bg;
		public UISprite frame;
		public UISprite icon;
		public UILabel title;
		public UILabel sender;
		public UILabel attachment;
		public UILabel time;

		public GameObject callBackObj;
		public string callBackFun;
		
		public static ItemMail dynamicCreate(Mail mail, int baseDepth, bool canDrag, Transform parentTrans, GameObject callBackObj, string callBackFun)
		{
			ItemMail item = IBaseUIShareData.cloneUIPrefab("ItemMail").GetComponent<ItemMail>();
			item.setParent(baseDepth, canDrag, parentTrans, Vector3.zero, Vector3.one);
			item.setData(mail);
			item.callBackObj = callBackObj;
			item.callBackFun = callBackFun;
			return item;
		}
		
		void Awake()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Widget depths rise from the background (baseDepth+1) to the time label (baseDepth+7).
		/// The drag component is removed and then added again only when canDrag is true, so calling
		/// this twice leaves at most one.
		/// </summary>
		public void setParent(int baseDepth, bool canDrag, Transform parentTrans, Vector3 localPos, Vector3 localScale)
		{
			bg.depth = baseDepth + 1;
			frame.depth = baseDepth + 2;
			icon.depth = baseDepth + 3;
			title.depth = baseDepth + 4;
			sender.depth = baseDepth + 5;
			attachment.depth = baseDepth + 6;
			time.depth = baseDepth + 7;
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
		
		public void setData(Mail mail)
		{
			this.mail = mail;
			if (this.mail == null)
			{
				gameObject.SetActive(false);
				return;
			}
			else
			{
				gameObject.SetActive(true);
			}
			
			this.title.text = mail.title;
			// mail.time is converted from UTC to local time before it is formatted for display.
			this.time.text = NetMng.Instance.secondsToDateSimple(NetMng.Instance.utcToLocalTime(mail.time));
			// The attachment label is emptied instead of hidden, so the row keeps its layout when
			// a mail has no attachment.
			this.attachment.text = mail.hasAttachment ? "有附件" : string.Empty;
		}

		/// <summary>
		/// Sends this component to the method named callBackFun on callBackObj; nothing happens
		/// when no target is set.
		/// </summary>
		void OnClick()
		{
			if (this.callBackObj != null)
			{
				this.callBackObj.SendMessage(this.callBackFun, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
