/*
 * Builds and refreshes a difficulty-select screen that shows three star levels of one map. The
 * levels are consecutive scene IDs that start from an ID looked up by role level. reset reads the
 * map list from LocalMng to decide which star toggles are enabled. It then fills the map info,
 * reward slots and a sorted list of invitable comrades. Local messages and toggle clicks call
 * reset again. On start, a coroutine waits for the invited comrades' full RoleInfo and then sends
 * BattleStart for the selected star's map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SOLVATOR
{
	/// <summary>
	/// 烦恼之地界面
	/// </summary>
	[AddComponentMenu("GUISingletons/UITownFlzd")]
	public class UITownFlzd : IBaseUI<UITownFlzd>
	{
		/// <summary>
		/// The three toggles map to m_curSelectedStar 0, 1 and 2.
		/// </summary>
		public UIToggle m_toggleStar1;
		public UIToggle m_toggleStar2;
		public UIToggle m_toggleStar3;
		public UILabel m_labelRemainCount;
		public UILabel m_labelMapLevel;
		public UISprite m_imgMapLogo;
		/// <summary>
		/// Slots beyond the reward group's length are cleared rather than hidden.
		/// </summary>
		public ItemSlot[] m_slotRewards;
		public UIScrollView m_flzdListScrollView;
		public UISprite m_flzdListBg;

		/// <summary>
		/// Difficulty index 0..2, added to the start map ID both for the displayed table row and
		/// for the BattleStart map.
		/// </summary>
		protected int m_curSelectedStar;
		/// <summary>
		/// Rows are reused across resets and never removed; surplus rows get setData(null).
		/// </summary>
		protected List<ItemFlzd> m_flzdItems = new List<ItemFlzd>();
		/// <summary>
		/// Set when the last reset found no map list, so the next local update lets reset pick the
		/// default star again.
		/// </summary>
		protected bool m_requestData; // 请求数据

		/// <summary>
		/// On Awake.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			// Registers this UI for release when the scene changes.
			IBaseUIShareData.regeditSceneReleaseUI(this);
			// Must be paired with releaseListener in OnDestroy.
			MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
		}

		/// <summary>
		/// On Destroy.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// HasInstance is checked so teardown does not go through Instance when the manager is
			// already gone.
			if (MonoSingleton<LocalMng>.HasInstance) {
				MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
			}
		}

		/// <summary>
		/// On Show.
		/// </summary>
		public override void show(object param1, object param2, object param3)
		{
			// Clears the previous invite choices before base.show runs.
			MonoSingleton<LocalMng>.Instance.m_curFlzdInviteArms1 = null;
			MonoSingleton<LocalMng>.Instance.m_curFlzdInviteArms2 = null;
			base.show(param1, param2, param3);
		}

		/// <summary>
		/// 重置UI.
		/// </summary>
		/// <param name="A">star.</param>
		/// <param name="a">unused.</param>
		/// <param name="B">bool-是否重置ListView.</param>
		public override void reset(object param1, object param2, object param3)
		{
			base.reset(param1, param2, param3);
			int star = (int)param1; // 难度
			// param2 is ignored; callers pass true to scroll the list back to the top.
			bool reInitScrollView = System.Convert.ToBoolean(param3);

			int flzdStartID = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFlzdStartMapID",
				MonoSingleton<LocalMng>.Instance.m_roleInfo.level);
			// The 2-star and 3-star maps are the next two IDs after the 1-star map.
			int flzdStartID2 = flzdStartID + 1;
			int flzdStartID3 = flzdStartID + 2;
			MapList mapList = MonoSingleton<LocalMng>.Instance.getMapList(4, 5);
			// A null list still renders, with zero entries and every star passed as false.
			m_requestData = (mapList == null) ;
			int mapListCount = (mapList == null || mapList.maps == null ? 0 : mapList.maps.Count);
			bool is1Pass = isMapPass(mapList, flzdStartID);
			bool is2Pass = isMapPass(mapList, flzdStartID2);
			bool is3Pass = isMapPass(mapList, flzdStartID3);
			// 显示可通关的难度, 难度按钮状态
			if (is3Pass || is2Pass) {
				if (star == -1) {
					m_curSelectedStar = 2;
				} else {
					m_curSelectedStar = Mathf.Clamp(star, 0, 2);
				}
				disableToggle(m_toggleStar2, false);
				disableToggle(m_toggleStar3, false);
			} else if (is1Pass) {
				if (star == -1) {
					m_curSelectedStar = 1;
				} else {
					m_curSelectedStar = Mathf.Clamp(star, 0, 1);
				}
				disableToggle(m_toggleStar2, false);
				disableToggle(m_toggleStar3, true);
			} else {
				m_curSelectedStar = 0;
				disableToggle(m_toggleStar2, true);
				disableToggle(m_toggleStar3, true);
			}
			// Toggle values are forced to match the clamped selection, overriding the user's
			// click.
			m_toggleStar1.value = (m_curSelectedStar == 0);
			m_toggleStar2.value = (m_curSelectedStar == 1);
			m_toggleStar3.value = (m_curSelectedStar == 2);
			// 地图信息显示
			SceneInfoTab curStarMapTab = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(flzdStartID + m_curSelectedStar);
			int flzdMapLevel = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFlzdMapShowLevel",
				curStarMapTab.needLevel);
			int flzdMapMaxCount = curStarMapTab.enterCount;
			// Only the first map entry's pass count is used, and a null count is treated as 0.
			int flzdMapCurCount = (int)(mapListCount > 0 && mapList.maps[0].hadPassCount != null
					? mapList.maps[0].hadPassCount
					: 0);
			// Example: enterCount 5 with 7 passes gives Clamp(-2,0,5)=0, which shows red; with 2
			// passes it gives 3, which shows green.
			int flzdMapRemainCount = Mathf.Clamp(flzdMapMaxCount - flzdMapCurCount, 0, flzdMapMaxCount);
			// Argument {1} is the color tag placed before the count {0}.
			m_labelRemainCount.text = string.Format("进入次数: {1}{0}/{2}", flzdMapRemainCount,
				flzdMapRemainCount <= 0 ? "[ff0000]" : "[00ff00]", flzdMapMaxCount);
			m_labelMapLevel.text = string.Format("地图等级: [00ff00]{0}", flzdMapLevel);
			m_imgMapLogo.spriteName = curStarMapTab.sectionBg;
			// 物品奖励显示
			ItemGroupInfoTab viewItemGroupTab = MonoSingleton<ResTableMng>.Instance.getInfo<ItemGroupInfoTab>(curStarMapTab.viewItemGroupID);
			int rewardCount = viewItemGroupTab.flagDatas.Length;
			for (int i = 0, imax = m_slotRewards.Length; i < imax; i++) {
				if (i < rewardCount) {
					m_slotRewards[i].setDataEx(viewItemGroupTab.flagDatas[i], null, null);
				} else {
					m_slotRewards[i].setDataEx(null, null, null);
				}
			}
			// 战友列表
			List<RoleInfo> roles = getSortFlzdArmsInfos();
			int rolesCount = (roles == null ? 0 : roles.Count);
			int itemsCount = m_flzdItems.Count;
			// Iterates to the larger of the two counts so it can both create missing rows and
			// clear unused ones.
			for (int i = 0, imax = Mathf.Max(itemsCount, rolesCount); i < imax; i++) {
				if (i < rolesCount) {
					RoleInfo roleInfo = roles[i];
					ItemFlzd item = null;
					if (i < itemsCount) {
						item = m_flzdItems[i];
						item.setData(roleInfo);
					} else {
						item = ItemFlzd.dynamicCreate(roleInfo, m_flzdListBg.depth, true, m_flzdListScrollView.panel.cachedTransform);
						m_flzdItems.Add(item);
					}
					// Rows stack 105 units apart from y=145: row 0 at 145, row 2 at -65.
					item.cacheTrans.localPosition = new Vector3(0, 145 - 105 * i, 0);
				} else if (i < itemsCount) {
					m_flzdItems[i].setData(null);
				}
			}
			// The bounds are recalculated before the drag reset, so the new row count is used.
			if (reInitScrollView) {
				m_flzdListScrollView.InvalidateBounds();
				m_flzdListScrollView.SetDragAmount(0, 0, false);
			}
		}

		/// <summary>
		/// 关卡是否通过.
		/// </summary>
		/// <param name="list">MapList list.</param>
		/// <param name="mapID">mapID.</param>
		bool isMapPass(MapList list, int mapID)
		{
			// Only the first entry with a matching baseID is checked; the map counts as passed if
			// it has at least one star.
			if (list != null && list.maps != null) {
				foreach (Map map in list.maps) {
					if (map.baseID == mapID) {
						return (map.starCount > 0);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Toggle以灰页显示.
		/// </summary>
		/// <param name="toggle">UIToggle.</param>
		/// <param name="gray">bool-true灰色.</param>
		void disableToggle(UIToggle toggle, bool gray)
		{
			// Recolors children by name: Background/Checkmark and Star sprites switch between a
			// gray and a normal sprite name.
			for (int i = 0, imax = toggle.transform.childCount; i < imax; i++) {
				Transform t = toggle.transform.GetChild(i);
				if (t.name.Contains("Background") || t.name.Contains("Checkmark")) {
					UISprite sprite = t.GetComponent<UISprite>();
					sprite.spriteName = (gray ? "zhangjie_j" : "zhangjie_k");
				} else if (t.name.Contains("Star")) {
					UISprite sprite = t.GetComponent<UISprite>();
					sprite.spriteName = (gray ? "star_n" : "star_h");
				}
			}
		}

		/// <summary>
		/// 获取排列过人员信息.
		/// </summary>
		/// <returns>The sort flzd arms infos.</returns>
		List<RoleInfo> getSortFlzdArmsInfos()
		{
			// The list is sorted in place and that same list object is returned.
			RoleInfoList roleInfoList = MonoSingleton<LocalMng>.Instance.getFlzdArmsInfos();
			if (roleInfoList == null || roleInfoList.roleInfos == null) {
				return null;
			}
			// Order: friends first, then higher power, then higher level.
			roleInfoList.roleInfos.Sort(delegate(RoleInfo left, RoleInfo right) {
				bool leftIsFriend = MonoSingleton<LocalMng>.Instance.isFriendByDbid(left.dbid);
				bool rightIsFriend = MonoSingleton<LocalMng>.Instance.isFriendByDbid(right.dbid);
				if (leftIsFriend && !rightIsFriend) {
					return -1;
				} else if (!leftIsFriend && rightIsFriend) {
					return 1;
				}

				if (left.power > right.power) {
					return -1;
				} else if (left.power < right.power) {
					return 1;
				}

				if (left.level > right.level) {
					return -1;
				} else if (left.level < right.level) {
					return 1;
				}

				// The final tie-break compares names with string.Compare.
				return string.Compare(left.name, right.name);
			});
			return roleInfoList.roleInfos;
		}

		/// <summary>
		/// 本地消息回调.
		/// </summary>
		/// <param name="msg">GameNet.Protocol.CMessage.</param>
		void onSendLocalMsg(GameNet.Protocol.CMessage msg)
		{
			// Updates are ignored while hidden.
			if (!isShow()) {
				return;
			}
			switch (msg.m_protoBody.cmd) {
				case CmdEnum.lRoleInfoUpdate:
				case CmdEnum.lMapUpdate:
				case CmdEnum.lSocialUpdate:
				case CmdEnum.lFlzdUpdate:
					// Keeps the current star unless the previous reset lacked data, and keeps the
					// list scroll position.
					reset(m_requestData ? -1 : m_curSelectedStar, 0, false);
					break;
				case CmdEnum.lGuildUpdate:
					break;
			}
		}

		/// <summary>
		/// 响应点击星级1.
		/// </summary>
		public void onClickStar1()
		{
			// Acts only when the toggle turned on, not on the matching turn-off event.
			if (m_toggleStar1.value) {
				reset(0, 0, true);
			}
		}

		/// <summary>
		/// 响应点击星级2.
		/// </summary>
		public void onClickStar2()
		{
			if (m_toggleStar2.value) {
				// A gray Background marks a locked level; reset still runs and its clamp selects a
				// lower star.
				if (m_toggleStar2.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zhangjie_j") {
					IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]请先通关1星难度", 28);
				}
				reset(1, 0, true);
			}
		}

		/// <summary>
		/// 响应星级3选取.
		/// </summary>
		public void onClickStar3()
		{
			if (m_toggleStar3.value) {
				if (m_toggleStar3.transform.FindChild("Background").GetComponent<UISprite>().spriteName == "zhangjie_j") {
					IBaseUI<UIFloatMng>.Instance.genTopTip("[ff0000]请先通关2星难度", 28);
				}
				reset(2, 0, true);
			}
		}

		/// <summary>
		/// 响应点击开始.
		/// </summary>
		public void onClickStart()
		{
			// A missing second comrade prompts a confirmation; otherwise the same callback runs at
			// once with a synthetic OK.
			if (MonoSingleton<LocalMng>.Instance.m_curFlzdInviteArms2 == null) {
				UIMsgbox.option.reset();
				UIMsgbox.option.style = UIMsgbox.Style.OK_CANCEL_BTN;
				UIMsgbox.option.strContent = "战友不足[ff0000]2[-]人，你确定要进入吗?";
				UIMsgbox.option.callbackObj = this.gameObject;
				// Names callbackStart as the method to be called back on this gameObject.
				UIMsgbox.option.callbackFun = "callbackStart";
				UIMsgbox.option.contentLineWidth = 600;
				IBaseUI<UIMsgbox>.simpleShow(0, 0, 0);
				IBaseUI<UIMsgbox>.Instance.setParentUI(this);
			} else {
				UIMsgbox.Ret ret = new UIMsgbox.Ret();
				ret.bOK = true;
				this.callbackStart(ret);
			}
		}

		/// <summary>
		/// 进图确认弹出回调.
		/// </summary>
		/// <param name="ret">返回-是否确认</param>
		void callbackStart(UIMsgbox.Ret ret)
		{
			if (ret.bOK) {
				// Starting is delayed until the invited comrades' info is loaded.
				StartCoroutine(waitArmsDataForStart());
			}
		}

		/// <summary>
		/// 协程等待数据.
		/// </summary>
		IEnumerator waitArmsDataForStart()
		{
			// Dbids are captured up front, and 0 means no comrade in that slot.
			uint armsDbid1 = (MonoSingleton<LocalMng>.Instance.m_curFlzdInviteArms1 == null ? 0 : MonoSingleton<LocalMng>.Instance.m_curFlzdInviteArms1.dbid);
			uint armsDbid2 = (MonoSingleton<LocalMng>.Instance.m_curFlzdInviteArms2 == null ? 0 : MonoSingleton<LocalMng>.Instance.m_curFlzdInviteArms2.dbid);
			MonoSingleton<LocalMng>.Instance.m_lastFlzdInviteArms1 = null;
			MonoSingleton<LocalMng>.Instance.m_lastFlzdInviteArms2 = null;
			// 获取邀请战友资料
			if (armsDbid1 > 0) {
				// Polls once per frame until the role info is complete and then stores it as the
				// last invite.
				while (true) {
					RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.getOtherRoleInfo(armsDbid1, null, true);
					if (roleInfo.isComplete) {
						MonoSingleton<LocalMng>.Instance.m_lastFlzdInviteArms1 = roleInfo;
						break;
					}
					yield return 0;
				}
			}
			if (armsDbid2 > 0) {
				while (true) {
					RoleInfo roleInfo = MonoSingleton<LocalMng>.Instance.getOtherRoleInfo(armsDbid2, null, true);
					if (roleInfo.isComplete) {
						MonoSingleton<LocalMng>.Instance.m_lastFlzdInviteArms2 = roleInfo;
						break;
					}
					yield return 0;
				}
			}

			// 关卡信息
			Map map = new Map();
			// Recomputes the start ID from the current level and adds the selected star.
			map.baseID = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun("CSVipCfg", "getFlzdStartMapID",
				MonoSingleton<LocalMng>.Instance.m_roleInfo.level) + m_curSelectedStar;
			map.armsDbids = new List<uint>();
			if (armsDbid1 > 0) {
				map.armsDbids.Add(armsDbid1);
			}
			if (armsDbid2 > 0) {
				map.armsDbids.Add(armsDbid2);
			}
			// Only nonzero dbids are sent, so the list holds zero, one or two entries.
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.BattleStart, map);
			yield return 0;
		}
	}
}
