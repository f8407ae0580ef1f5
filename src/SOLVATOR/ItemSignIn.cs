/*
 * Displays one day cell of a sign-in calendar: the reward icon and quality frame, the count, the
 * day label, a state badge, a glow effect and a VIP double-reward tag. The cell is built either by
 * dynamicCreate or by the pooled grid adapter, which calls setParent and setData separately.
 * Clicks send the cell to the stored callback.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemSignIn")]
	public class ItemSignIn : MonoBehaviour
	{
		public CommonFlagData data;

		public Transform cacheTrans;
		public UISprite bg;
		public UISprite icon;
		public UISprite quality;
		public UISprite flag1;
		public UISprite flag2;
		public UILabel num;
		public UILabel day;
		public UITexture imgEft;
		public UILabel labelFlag2;

		public GameObject callBackObj;
		public string callBackFun;
		
		public static ItemSignIn dynamicCreate(CommonFlagData data, int signDay, int signFlag, int doubleNeedVIP, int baseDepth, bool canDrag, Transform parentTrans, GameObject callBackObj, string callBackFun)
		{
			ItemSignIn item = IBaseUIShareData.cloneUIPrefab("ItemSignIn").GetComponent<ItemSignIn>();
			item.setParent(baseDepth, canDrag, parentTrans, Vector3.zero, Vector3.one);
			item.setData(data, signDay, signFlag, doubleNeedVIP);
			item.callBackObj = callBackObj;
			item.callBackFun = callBackFun;
			return item;
		}
		
		void Awake()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// The glow (+5) sits above the texts (+4), the badges (+6) sit above the glow, and the VIP
		/// label (+7) is on top.
		/// </summary>
		public void setParent(int baseDepth, bool canDrag, Transform parentTrans, Vector3 localPos, Vector3 localScale)
		{
			bg.depth = baseDepth + 1;
			icon.depth = baseDepth + 2;
			quality.depth = baseDepth + 3;
			flag1.depth = baseDepth + 6;
			flag2.depth = baseDepth + 6;
			num.depth = baseDepth + 4;
			day.depth = baseDepth + 4;
			imgEft.depth = baseDepth + 5;
			labelFlag2.depth = baseDepth + 7;
			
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
		/// signFlag 2 shows flag1, signFlag 1 shows the glow effect, and any other value shows
		/// neither. flag2 appears only when doubleNeedVIP is greater than 0, although labelFlag2 is
		/// always written; for example, 3 gives "V3双倍". signDay is printed as "第 N 天".
		/// </summary>
		public void setData(CommonFlagData data, int signDay, int signFlag, int doubleNeedVIP)
		{
			this.data = data;
			if (this.data == null)
			{
				this.gameObject.SetActive(false);
				return;
			}
			else
			{
				this.gameObject.SetActive(true);
			}

			this.icon.spriteName = this.data.Icon;
			this.icon.MakePixelPerfect();
			this.quality.gameObject.SetActive(true);
			this.quality.spriteName = this.data.QualityIcon;
			this.quality.MakePixelPerfect();
			this.flag1.gameObject.SetActive(signFlag == 2);
			this.flag2.gameObject.SetActive(doubleNeedVIP > 0);
			this.labelFlag2.text = string.Format("V{0}双倍", doubleNeedVIP);
			num.text = this.data.Count.ToString();
			day.text = string.Format("第 {0} 天", signDay);
			this.imgEft.gameObject.SetActive(signFlag == 1);
		}

		/// <summary>
		/// Sends this cell to callBackFun on callBackObj whenever a target is set.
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
