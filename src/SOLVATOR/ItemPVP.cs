/*
 * Displays one row of a PVP ranking with the rank, photo, level, coloured name and power, and
 * opens the player menu when the photo is clicked. It has no create or layout helpers, so the row
 * is assumed to be placed elsewhere, and setData alone decides whether it is visible.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemPVP")]
	public class ItemPVP : MonoBehaviour
	{
		public TopInfo pvpTopInfo;

		public Transform cacheTrans;
		public UISprite bg;
		public UILabel labelRank;
		public UISprite photoFrame;
		public UISprite photo;
		public UISprite lvFrame;
		public UILabel labelLv;
		public UILabel labelName;
		public UILabel labelPower;
		public UIButton btnOK;

		void Awake()
		{
			gameObject.SetActive(false);
		}

		public void setData(TopInfo pvpTopInfo)
		{
			this.pvpTopInfo = pvpTopInfo;
			if (this.pvpTopInfo == null)
			{
				this.gameObject.SetActive(false);
				return;
			}
			else
			{
				this.gameObject.SetActive(true);
			}

			this.labelRank.text = string.Format("排名: {0}", pvpTopInfo.rank);
			this.photo.spriteName = pvpTopInfo.photo;
			this.labelLv.text = pvpTopInfo.level.ToString();
			this.labelName.text = string.Format("[004488]{0}", pvpTopInfo.formatName);
			this.labelPower.text = string.Format("战斗力: {0}", pvpTopInfo.power);
		}

		/// <summary>
		/// Uses the dbid and name from the entry stored by the last setData.
		/// </summary>
		public void onClickPhoto()
		{
			UIPlayerMenu.showMenu_1(this.pvpTopInfo.dbid, this.pvpTopInfo.name);
		}
	}
}
