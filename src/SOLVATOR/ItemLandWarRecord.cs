/*
 * Displays one entry in a land-war defence log: the challenger's photo and level, a timestamped
 * sentence, the result banner, any lost currency and an optional message. dynamicCreate clones the
 * prefab, then calls setParent for layering and placement, then setData. Awake hides each new
 * clone, so a row becomes visible only after setData receives a non-null record. Clicking the
 * photo opens the player menu for the challenger stored by the last setData.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemLandWarRecord")]
	public class ItemLandWarRecord : MonoBehaviour
	{
		public LandWarRecord record;

		public Transform cacheTrans;
		public UISprite bg;
		public UISprite titleFrame;
		public UILabel title;
		public UISprite photoFrame;
		public UISprite photo;
		public UISprite lvFrame;
		public UILabel lv;
		public UILabel labelRecord;
		public UISprite vipMoneyIcon;
		public UILabel vipMoney;
		public UILabel labelMsgStatic;
		public UILabel labelMsg;
		
		public static ItemLandWarRecord dynamicCreate(LandWarRecord record, int baseDepth, bool canDrag, Transform parentTrans)
		{
			ItemLandWarRecord item = IBaseUIShareData.cloneUIPrefab("ItemLandWarRecord").GetComponent<ItemLandWarRecord>();
			item.setParent(baseDepth, canDrag, parentTrans, Vector3.zero, Vector3.one);
			item.setData(record);
			return item;
		}
		
		void Awake()
		{
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Gives the widgets fixed depth offsets above baseDepth so the background stays beneath
		/// frames and the text stays on top; widgets with the same offset share a layer. Any
		/// existing UIDragScrollView is removed first and added again only when canDrag is true, so
		/// repeated calls never stack drag components.
		/// </summary>
		public void setParent(int baseDepth, bool canDrag, Transform parentTrans, Vector3 localPos, Vector3 localScale)
		{
			bg.depth = baseDepth + 1;
			titleFrame.depth = baseDepth + 2;
			title.depth = baseDepth + 3;
			photo.depth = baseDepth + 4;
			photoFrame.depth = baseDepth + 5;
			lvFrame.depth = baseDepth + 6;
			lv.depth = baseDepth + 7;
			labelRecord.depth = baseDepth + 8;
			vipMoneyIcon.depth = baseDepth + 8;
			vipMoney.depth = baseDepth + 8;
			labelMsgStatic.depth = baseDepth + 9;
			labelMsg.depth = baseDepth + 9;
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
		
		public void setData(LandWarRecord record)
		{
			this.record = record;
			if (record == null)
			{
				this.gameObject.SetActive(false);
				return;
			}
			else
			{
				this.gameObject.SetActive(true);
			}
			
			this.photo.spriteName = record.ownerInfo.photo;
			this.lv.text = record.ownerInfo.level.ToString();
			// NGUI reads the bracketed hex as a colour tag and [-] as the end of the last colour,
			// so the timestamp and the challenger's name get their own colours.
			string temp = "[503232]";
			temp += NetMng.Instance.secondsToDateSimple(NetMng.Instance.utcToLocalTime(record.time));
			temp += "，";
			
			temp += string.Format("[00aaaa]{0}[-]挑战了你\n", record.ownerInfo.formatName);
			// The record is shown from the defender's side: isWin false appears as a successful
			// defence with the currency line hidden, and isWin true appears as a defeat that shows
			// record.vipMoney in red.
			if (!record.isWin)
			{
				titleFrame.spriteName = "zhangjie_k";
				title.text = "[00ff00]胜利";
				temp += "你防守胜利了";
				vipMoney.gameObject.SetActive(false);
			}
			else
			{
				titleFrame.spriteName = "zhangjie_j";
				title.text = "[ff0000]失败";
				temp += "你失去了";
				vipMoney.gameObject.SetActive(true);
				vipMoney.text = string.Format("[aa0000]{0}", record.vipMoney);
				// A CommonFlagData of kind Money with count 0 is built only so its BaseIcon sprite
				// can be read for the currency icon.
				CommonFlagData item = new CommonFlagData(CommonFlag.Money, 0);
				vipMoneyIcon.spriteName = item.BaseIcon;
			}
			this.labelRecord.text = temp;
			this.labelMsg.text = record.msg;
			// The static caption beside the message is shown only when record.msg is non-empty;
			// labelMsg itself is always assigned, even when the message is empty.
			labelMsgStatic.gameObject.SetActive(!string.IsNullOrEmpty(record.msg));
		}
		
		public void onClickPhoto()
		{
			UIPlayerMenu.showMenu_1(this.record.ownerInfo.dbid, this.record.ownerInfo.name);
		}
	}
}
