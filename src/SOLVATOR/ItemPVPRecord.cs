/*
 * Displays one PVP battle log entry from the local player's point of view. dynamicCreate clones,
 * lays out and fills the row, and Awake hides it until setData receives a record. setData compares
 * the local role's dbid with topInfo1, which the text treats as the challenger. It then writes the
 * sentence, the result banner and the opponent's photo and level. onClickPhoto uses the same
 * comparison, so it always opens the menu for the player shown in the photo.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemPVPRecord")]
	public class ItemPVPRecord : MonoBehaviour
	{
		public PVPRecord record;

		public Transform cacheTrans;
		public UISprite bg;
		public UISprite titleFrame;
		public UILabel title;
		public UISprite photoFrame;
		public UISprite photo;
		public UISprite lvFrame;
		public UILabel lv;
		public UILabel labelRecord;

		public static ItemPVPRecord dynamicCreate(PVPRecord record, int baseDepth, bool canDrag, Transform parentTrans)
		{
			ItemPVPRecord item = IBaseUIShareData.cloneUIPrefab("ItemPVPRecord").GetComponent<ItemPVPRecord>();
			item.setParent(baseDepth, canDrag, parentTrans, Vector3.zero, Vector3.one);
			item.setData(record);
			return item;
		}
		
		void Awake()
		{
			gameObject.SetActive(false);
		}
		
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
		
		public void setData(PVPRecord record)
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
			
			// The timestamp is converted from UTC to local time and coloured with an NGUI hex tag
			// before the result sentence is appended.
			string temp = "[503232]";
			temp += NetMng.Instance.secondsToDateSimple(NetMng.Instance.utcToLocalTime(record.time));
			temp += "，";
			
			// In this branch the local player challenged topInfo2, so isWin is read directly as
			// the local result.
			if (LocalMng.Instance.m_roleInfo.dbid == record.topInfo1.dbid)
			{
				temp += string.Format("你挑战了[00aaaa]{0}[-]\n", record.topInfo2.formatName);
				if (record.isWin)
				{
					titleFrame.spriteName = "zhangjie_k";
					title.text = "[00ff00]胜利";
					// A rank change is reported only when topInfo1.rank is greater than
					// topInfo2.rank, and the reached rank is topInfo2's. For example, 50 against
					// 20 reports 20, while 10 against 20 reports a plain win.
					if (record.topInfo1.rank > record.topInfo2.rank)
					{
						temp += string.Format("你胜利了，排名上升至[008800]{0}", record.topInfo2.rank);
					}
					else
					{
						temp += "你胜利了";
					}
				}
				else
				{
					titleFrame.spriteName = "zhangjie_j";
					title.text = "[ff0000]失败";
					temp += "你失败了";
				}
				photo.spriteName = record.topInfo2.photo;
				lv.text = record.topInfo2.level.ToString();
			}
			else
			{
				temp += string.Format("[00aaaa]{0}[-]挑战了你\n", record.topInfo1.formatName);
				if (!record.isWin)
				{
					titleFrame.spriteName = "zhangjie_k";
					title.text = "[00ff00]胜利";
					temp += "你胜利了";
				}
				else
				{
					titleFrame.spriteName = "zhangjie_j";
					title.text = "[ff0000]失败";
					// On a loss, the dropped-to rank is reported as topInfo1.rank, and only when
					// topInfo1.rank is greater than topInfo2.rank.
					if (record.topInfo1.rank > record.topInfo2.rank)
					{
						temp += string.Format("你失败了，排名下降至[880000]{0}", record.topInfo1.rank);
					}
					else
					{
						temp += "你失败了";
					}
				}
				photo.spriteName = record.topInfo1.photo;
				lv.text = record.topInfo1.level.ToString();
			}
			this.labelRecord.text = temp;
		}

		/// <summary>
		/// Opens the menu for the opponent, not the local player, using the same dbid test as
		/// setData.
		/// </summary>
		public void onClickPhoto()
		{
			if (LocalMng.Instance.m_roleInfo.dbid == this.record.topInfo1.dbid)
			{
				UIPlayerMenu.showMenu_1(this.record.topInfo2.dbid, this.record.topInfo2.name);
			}
			else
			{
				UIPlayerMenu.showMenu_1(this.record.topInfo1.dbid, this.record.topInfo1.name);
			}
		}
	}
}
