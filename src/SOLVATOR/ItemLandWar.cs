/*
 * A Unity widget that shows one land entry. It starts hidden. setParent places it under a parent,
 * layers its sprite depths and optionally enables drag scrolling. setData fills it from a land
 * record, or from that record's scene table row, or from a photo alone. While a config flag is on
 * and a scene row exists, Update recomputes the accrued money every frame, and a click passes the
 * widget to a configured callback.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemLandWar")]
	public class ItemLandWar : MonoBehaviour
	{
		public Land land;
		public SceneInfoTab mapBase;

		public Transform cacheTrans;
		public UISprite icon;
		public UILabel mapName;
		public UISprite moneyFlag;
		public UILabel money;

		public GameObject callBackObj;
		public string callBackFun;

		void Awake()
		{
			// Stays hidden until setData has something to show.
			gameObject.SetActive(false);
		}

		public void setParent(int baseDepth, bool canDrag, Transform parentTrans, Vector3 localPos, Vector3 localScale)
		{
			icon.depth = baseDepth + 1;
			mapName.depth = baseDepth + 2;
			moneyFlag.depth = baseDepth + 2;
			money.depth = baseDepth + 2;
			UIDragScrollView dragComp = gameObject.GetComponent<UIDragScrollView>();
			if (dragComp != null)
			{
				// Removing any existing drag component first means that canDrag false leaves none
				// and canDrag true leaves exactly one.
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

		public void setData(Land land, SceneInfoTab mapBase, string photo = null)
		{
			this.land = land;
			this.mapBase = mapBase;
			if (this.mapBase == null && this.land != null)
			{
				this.mapBase = ResTableMng.Instance.getInfo<SceneInfoTab>(this.land.baseID);
			}
			// With no scene row, the photo alone decides visibility, and the name and money fields
			// are cleared.
			if (this.mapBase == null)
			{
				if (string.IsNullOrEmpty(photo))
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);
					
					icon.spriteName = photo;
					mapName.text = string.Empty;
					moneyFlag.spriteName = string.Empty;
					money.text = string.Empty;
				}
				return;
			}
			gameObject.SetActive(true);
			
			icon.spriteName = this.mapBase.sectionBg;
			mapName.text = this.mapBase.formatName;
			
			CommonFlagData item = new CommonFlagData(CommonFlag.Money, 0);
			moneyFlag.spriteName = item.BaseIcon;
			
			resetMoney();
		}
		
		void resetMoney()
		{
			// A zero take time shows only the stored base amount.
			if (this.land.lastMoneyTakeTime > 0)
			{
				uint fromTime = NetMng.Instance.utcToLocalTime(this.land.lastMoneyTakeTime);
				int diffSeconds = (int)(NetMng.Instance.CurServerTime32 - fromTime);
				int incomPerHour = (int)CSLightMng.Instance.callScriptStaticFun("CSVipCfg", "getLandProductCoinOneHour", new object[] { mapBase.needLevel, mapBase.quality });
				// For example, base 100 at 360 per hour after 1800 seconds gives 100 +
				// 360*1800/3600 = 280.
				money.text = Mathf.FloorToInt(this.land.baseMoney + incomPerHour * diffSeconds / 3600f).ToString();
			}
			else
			{
				money.text = this.land.baseMoney.ToString();
			}
		}

		void Update()
		{
			if (ConfigUtility.flag010 && this.mapBase != null)
			{
				resetMoney();
			}
		}

		void OnClick()
		{
			if (this.callBackObj != null)
			{
				// Sends this widget as the argument, and a missing receiver is ignored.
				this.callBackObj.SendMessage(this.callBackFun, this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
