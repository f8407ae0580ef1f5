using System.Collections.Generic;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR.Scripts
{
	// script of UITownActivity (its m_csLightClass): one ItemActivity for each of the role's gift missions, listed down
	// m_listRoot; the widgets m_listRoot and m_btnClose come from the screen's m_csLightDictWidgets
	public class CSUITownActivity
	{
		public const int ItemDepth = 10;
		public const float ItemHeight = 120f;

		public UITownActivity m_uiAction;
		public UIWidget m_listRoot;
		public UIButton m_btnClose;

		private List<ItemActivity> m_items = new List<ItemActivity>();

		public void reset(object t, object t1, object t2)
		{
			foreach (ItemActivity item in m_items)
				Object.Destroy(item.gameObject);
			m_items.Clear();

			MissionList missionList = MonoSingleton<LocalMng>.Instance.getMissionList(); // asked for when not known yet
			if (missionList == null || missionList.missions == null)
				return;
			foreach (Mission mission in missionList.missions)
			{
				MissionInfoTab missionBase = MonoSingleton<ResTableMng>.Instance.getInfo<MissionInfoTab>(mission.baseID);
				if (missionBase == null || missionBase.type == MissionType.eEveryDay || !missionBase.IsOpenByClient)
					continue;
				ItemActivity item = ItemActivity.dynamicCreate(mission, missionBase, ItemDepth, true, m_listRoot.transform,
					m_uiAction.gameObject, "OnEventToCSLight");
				item.cacheTrans.localPosition = new Vector3(0f, -ItemHeight * m_items.Count, 0f);
				item.gameObject.SetActive(true);
				m_items.Add(item);
			}
		}

		public void onLocalMsg(CMessage msg)
		{
			if (msg.m_protoBody.cmd == CmdEnum.lMissionUpdate)
				reset(null, null, null);
		}

		public void onNguiEvent(MonoBehaviour sender)
		{
			if (sender == m_btnClose)
				m_uiAction.hide();
		}
	}
}
