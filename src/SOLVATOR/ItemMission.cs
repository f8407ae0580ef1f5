/*
 * Displays one mission row by combining the static definition (missionBase) with the player's
 * progress (mission). It shows the name, a coloured progress count, up to two rewards, the days
 * remaining and an action button. The computed properties IsOpen, IsFinish and IsComplete choose
 * the button's text and whether it is enabled. onClickOK either requests the reward from the
 * server or runs the mission's guide script. dynamicCreate clones the prefab, lays it out and
 * fills it, and Awake keeps each clone hidden until setData receives a definition.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemMission")]
	public class ItemMission : MonoBehaviour
	{
		public Mission mission;
		public MissionInfoTab missionBase;

		public Transform cacheTrans;
		public UISprite bg;
		public UISprite frame;
		public UISprite icon;
		public ItemSlot slotView;
		public UILabel labelName;
		public UILabel labelDesc;
		public UILabel reward;
		public UISprite rewardIcon1;
		public UILabel reward1;
		public UISprite rewardIcon2;
		public UILabel reward2;
		public UISprite btnImg;
		public UILabel btnLabel;
		public UIButton btnOK;
		public UILabel labelTime;

		/// <summary>
		/// True only when both records exist, the progress count has reached needComplete and the
		/// definition reports IsOpenByClient.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				if (this.mission == null)
				{
					return false;
				}
				if (this.missionBase == null)
				{
					return false;
				}
				if (this.mission.complete < this.missionBase.needComplete)
				{
					return false;
				}
				if (!this.missionBase.IsOpenByClient)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Passes through the mission's own isFinish flag, and is false whenever either record is
		/// missing.
		/// </summary>
		public bool IsFinish
		{
			get
			{
				if (this.mission == null)
				{
					return false;
				}
				if (this.missionBase == null)
				{
					return false;
				}
				return this.mission.isFinish;
			}
		}
		
		/// <summary>
		/// Depends only on the definition and the current role level; for example, level 15 against
		/// needLevel 20 is false.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				if (this.missionBase == null)
				{
					return false;
				}
				return LocalMng.Instance.m_roleInfo.level >= this.missionBase.needLevel;
			}
		}

		/// <summary>
		/// Returns 0 without a mission, and setData then leaves the time label empty.
		/// </summary>
		public int RemainDays
		{
			get
			{
				if (this.mission == null)
				{
					return 0;
				}
				return this.mission.RemainDays;
			}
		}

		public static ItemMission dynamicCreate(Mission mission, MissionInfoTab missionBase, int baseDepth, bool canDrag, Transform parentTrans)
		{
			ItemMission item = IBaseUIShareData.cloneUIPrefab("ItemMission").GetComponent<ItemMission>();
			item.setParent(baseDepth, canDrag, parentTrans, Vector3.zero, Vector3.one);
			item.setData(mission, missionBase);
			return item;
		}
		
		void Awake()
		{
			gameObject.SetActive(false);
		}

		public void setParent(int baseDepth, bool canDrag, Transform parentTrans, Vector3 localPos, Vector3 localScale)
		{
			bg.depth = baseDepth + 1;
			frame.depth = baseDepth + 2;
			icon.depth = baseDepth + 3;
			// The slot is re-parented to this row's own transform with its current local position
			// and scale kept, so only its depth and drag behaviour change.
			this.slotView.setParent(baseDepth + 3, canDrag, this.cacheTrans, this.slotView.cacheTrans.localPosition, this.slotView.cacheTrans.localScale);
			labelName.depth = baseDepth + 3;
			labelDesc.depth = baseDepth + 3;
			reward.depth = baseDepth + 3;
			rewardIcon1.depth = baseDepth + 4;
			reward1.depth = baseDepth + 4;
			rewardIcon2.depth = baseDepth + 4;
			reward2.depth = baseDepth + 4;
			btnImg.depth = baseDepth + 4;
			btnLabel.depth = baseDepth + 5;
			this.labelTime.depth = baseDepth + 3;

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
		
		public void setData(Mission mission, MissionInfoTab missionBase)
		{
			this.mission = mission;
			this.missionBase = missionBase;
			if (this.missionBase == null)
			{
				gameObject.SetActive(false);
				return;
			}
			else
			{
				gameObject.SetActive(true);
			}

			this.icon.spriteName = missionBase.icon;
			this.labelName.text = missionBase.name;
			// The count is capped at the target and drawn red until IsComplete and green after.
			// For example, complete 7 with needComplete 5 shows "(5/5)", and a null mission shows
			// "(0/5)".
			this.labelDesc.text = string.Format("[333333]{0} {1}({2}/{3})", missionBase.desc, !this.IsComplete ? "[cc0000]" : "[00bb00]", mission == null ? 0 : Mathf.Min(mission.complete, missionBase.needComplete), missionBase.needComplete);

			// The first reward fills both the slot view and rewardIcon1, the second fills only
			// rewardIcon2, and any further rewards are not shown.
			int length = missionBase.rewards == null ? 0 : missionBase.rewards.Length;
			if (length > 0)
			{
				this.setReward(this.rewardIcon1, this.reward1, missionBase.rewards[0]);
				this.slotView.setDataEx(missionBase.rewards[0], null, null);
			}
			else
			{
				this.setReward(this.rewardIcon1, this.reward1, null);
				this.slotView.setDataEx(null, null, null);
			}
			if (length > 1)
			{
				this.setReward(this.rewardIcon2, this.reward2, missionBase.rewards[1]);
			}
			else
			{
				this.setReward(this.rewardIcon2, this.reward2, null);
			}

			// The button states are checked in priority order: level lock, then finished, then
			// completable. In the fallback "go to" state the button is enabled only when a guide
			// script exists.
			if (!this.IsOpen)
			{
				this.btnLabel.text = string.Format("[ff0000]{0}[-][aaaaaa]级开启", missionBase.needLevel);
				this.btnLabel.spacingX = 2;
				this.btnOK.isEnabled = false;
			}
			else if (this.IsFinish)
			{
				this.btnLabel.text = "[aaaaaa]已领取";
				this.btnLabel.spacingX = 10;
				this.btnOK.isEnabled = false;
			}
			else if (this.IsComplete)
			{
				this.btnLabel.text = "[00ff00]领取";
				this.btnLabel.spacingX = 10;
				this.btnOK.isEnabled = true;
			}
			else
			{
				this.btnLabel.text = "前往";
				this.btnLabel.spacingX = 10;
				this.btnOK.isEnabled = !string.IsNullOrEmpty(missionBase.guideScript);
			}

			if (this.RemainDays > 0)
			{
				this.labelTime.text = string.Format("[00aa00]剩余天数: {0}", this.RemainDays);
			}
			else
			{
				this.labelTime.text = string.Empty;
			}
		}

		/// <summary>
		/// A null flag hides only the label; the icon keeps its previous sprite.
		/// </summary>
		public void setReward(UISprite icon, UILabel label, CommonFlagData flag)
		{
			if (flag == null)
			{
				label.gameObject.SetActive(false);
			}
			else
			{
				label.gameObject.SetActive(true);

				label.text = string.Format("x{0}", flag.Count);
				icon.spriteName = flag.Icon;
			}
		}

		/// <summary>
		/// A completable mission sends GetMissionReward with only baseID filled in. Otherwise the
		/// guide script runs through CSLightMng if one exists, and with neither the click does
		/// nothing.
		/// </summary>
		public void onClickOK()
		{
			if (this.IsComplete)
			{
				Mission info = new Mission();
				info.baseID = this.missionBase.id;
				NetMng.Instance.SendProto(CmdEnum.GetMissionReward, info);
			}
			else if (!string.IsNullOrEmpty(this.missionBase.guideScript))
			{
				CSLightMng.Instance.execute(this.missionBase.guideScript);
			}
		}
	}
}
