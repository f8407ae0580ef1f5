/*
 * This part of LocalMng holds the paged guild list and the early guide steps. getGuildInfoPage
 * returns a cached page, or sends GuildListGet and returns an empty placeholder. recvGuildList
 * stores the reply in the cache for the last search and posts lGuildUpdate. The guide methods
 * build on four helpers: guideStory plays a story with voice, guideUnlock shows an unlock
 * animation, guideOpen points at the icon that opens a screen, and guideClick points at a button
 * inside it. Steps finish through setGuideStep, and every method returns true except guideViewRole
 * when the role lacks that vocation.
 */
using GameNet.Protocol;

namespace SOLVATOR
{
	public partial class LocalMng : MonoSingleton<LocalMng>
	{
		// online gift countdown running: activity rows refresh each frame
		public bool m_ifMissionUpdate
		{
			// Index 1 of the returned pair is read on each access, and any value above 0 counts as
			// running.
			get { return getMissionOnlineGiftRemainComplete()[1] > 0; }
		}

		/// <summary>
		/// Search text of the last request sent. recvGuildList uses it to pick which cache gets the
		/// reply.
		/// </summary>
		private string m_guildListSearch = string.Empty;

		public GuildInfoPage getGuildInfoPage(int page, string search)
		{
			PagedList<GuildInfoPage> pages = string.IsNullOrEmpty(search) ? m_guildInfoPages : m_guildInfoPageByStringSearch;
			// A new search text drops the search cache, whose pages belong to the old text. The
			// plain list cache is kept.
			if (!string.IsNullOrEmpty(search) && search != m_guildListSearch)
			{
				m_guildInfoPageByStringSearch.Clear();
			}
			// Pages start at 1, so 0 or less asks for page 1.
			page = System.Math.Max(page, 1);
			GuildInfoPage ret;
			// Cache miss: it sends a request and returns an empty page with that number. The real
			// page arrives later through recvGuildList, and callers can ask again after
			// lGuildUpdate.
			if (!pages.TryGetValue(page, out ret))
			{
				// Set before sending, so the reply lands in the cache for this search.
				m_guildListSearch = search;
				GuildInfoPage request = new GuildInfoPage();
				request.page = page;
				request.guildInfos = new System.Collections.Generic.List<GuildInfo>();
				GuildInfo match = new GuildInfo();
				// The search text travels as the name of the one GuildInfo in the request list.
				match.guildName = search;
				request.guildInfos.Add(match);
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildListGet, request);
				ret = new GuildInfoPage();
				ret.page = page;
			}
			return ret;
		}

		void recvGuildList(CMessage msg)
		{
			// An empty m_guildListSearch puts the reply in the plain cache; otherwise it goes into
			// the search cache.
			GuildInfoPage guildInfoPage = (GuildInfoPage)msg.GetProtoObj(typeof(GuildInfoPage));
			(string.IsNullOrEmpty(m_guildListSearch) ? m_guildInfoPages : m_guildInfoPageByStringSearch)[guildInfoPage.page] = guildInfoPage;
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		private bool guideStory(GuideStep step, int storyID, string voice)
		{
			GuideStep finishStep = step;
			// A full-screen UI is open: the guide points at its close button and the step is not
			// finished here.
			if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
				return true;
			}
			// The step finishes only when UIStory invokes this callback.
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(storyID, callback, 0);
			// The voice plays alongside the story.
			MonoSingleton<LocalMng>.Instance.playGuideVoice(voice, true);
			return true;
		}

		private bool guideUnlock(GuideStep step, UISprite icon, bool inSecondMenus)
		{
			GuideStep finishStep = step;
			if (inSecondMenus && !IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				// Opens the second menus first when the icon sits in them.
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(icon, callback, 0);
			return true;
		}

		// the screen is open: done; else close the full screen one, open the second menus, point at the icon
		private bool guideOpen(GuideStep step, bool isOpen, UISprite icon, bool inSecondMenus, string tip)
		{
			if (isOpen)
			{
				// The screen is already open: it hides the pointer and finishes the step.
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (inSecondMenus && !IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				// Points at the menu toggle rather than the icon, because the icon sits in the
				// closed second menus.
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow(tip, icon, null);
			}
			return true;
		}

		// inside an open screen: point at a button whose click finishes the step
		private bool guideClick(GuideStep step, bool isOpen, string tip, UISprite target, UISprite icon, bool inSecondMenus, string openTip)
		{
			if (!isOpen)
			{
				// Not open yet: it guides toward opening the screen with eNone, so nothing
				// finishes before the button is clicked.
				return guideOpen(GuideStep.eNone, false, icon, inSecondMenus, openTip);
			}
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			// Clicking target runs callback, which finishes the step.
			IBaseUI<UIGuideTip>.simpleShow(tip, target, callback);
			return true;
		}

		private bool guideEquipStory(GuideStep step)
		{
			return guideStory(step, 1001, "se_guide_1");
		}

		private bool guideEquip(GuideStep step)
		{
			return guideOpen(step, IBaseUI<UITownPlayer>.isSimpleShow(), IBaseUI<UITownMain>.Instance.m_imgEquip, false, "点击装备");
		}

		private bool guideEquipStrStory(GuideStep step)
		{
			return guideStory(step, 1002, "se_guide_2");
		}

		private bool guideEquipStr(GuideStep step)
		{
			return guideOpen(step, IBaseUI<UITownEquipStr>.isSimpleShow(), IBaseUI<UITownMain>.Instance.m_imgEquipStr, false, "点击强化");
		}

		private bool guideEquipStrAll(GuideStep step)
		{
			bool isOpen = IBaseUI<UITownEquipStr>.isSimpleShow();
			// The button is looked up only when the screen is open. Otherwise null is passed, and
			// guideClick takes the not-open path, which doesn't use it.
			return guideClick(step, isOpen, "点击全身强化", isOpen ? IBaseUI<UITownEquipStr>.Instance.m_btnStrAllOK.GetComponent<UISprite>() : null,
				IBaseUI<UITownMain>.Instance.m_imgEquipStr, false, "点击强化");
		}

		private bool guideSkillUnlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgSkill, false);
		}

		private bool guideSkillStory(GuideStep step)
		{
			return guideStory(step, 1003, "se_guide_3");
		}

		private bool guideSkill(GuideStep step)
		{
			return guideOpen(step, IBaseUI<UITownSkill>.isSimpleShow(), IBaseUI<UITownMain>.Instance.m_imgSkill, false, "点击技能");
		}

		private bool guideSkillAll(GuideStep step)
		{
			bool isOpen = IBaseUI<UITownSkill>.isSimpleShow();
			return guideClick(step, isOpen, "点击一键强化", isOpen ? IBaseUI<UITownSkill>.Instance.m_btnUpgradeAll.GetComponent<UISprite>() : null,
				IBaseUI<UITownMain>.Instance.m_imgSkill, false, "点击技能");
		}

		private bool guideViewRole(GuideStep step, int index, string tip)
		{
			// The role has no vocation at index, so the step can't run and returns false.
			if (m_roleInfo.vocations == null || m_roleInfo.vocations.Count <= index)
			{
				return false;
			}
			// The player screen counts only when it shows the local player.
			bool isOpen = IBaseUI<UITownPlayer>.isSimpleShow() && IBaseUI<UITownPlayer>.Instance.IsLocalPlayer;
			// The tab for that role is already chosen, so the step finishes at once.
			if (isOpen && IBaseUI<UITownPlayer>.Instance.m_togJobs[index].value)
			{
				return guideOpen(step, true, null, false, null);
			}
			return guideClick(step, isOpen, tip, isOpen ? IBaseUI<UITownPlayer>.Instance.m_togJobs[index].GetComponentInChildren<UISprite>() : null,
				IBaseUI<UITownMain>.Instance.m_imgEquip, false, "点击装备");
		}

		private bool guideViewSecondRole(GuideStep step)
		{
			return guideViewRole(step, 1, "查看第二角色");
		}

		private bool guideViewThirdRole(GuideStep step)
		{
			return guideViewRole(step, 2, "查看第三角色");
		}

		private bool guideSignInUnlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgSignIn, false);
		}

		private bool guideSignIn(GuideStep step)
		{
			return guideOpen(step, IBaseUI<UITownSignIn>.isSimpleShow(), IBaseUI<UITownMain>.Instance.m_imgSignIn, false, "点击签到");
		}

		private bool guideMissionUnlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgMission, false);
		}

		private bool guideMissionStory(GuideStep step)
		{
			return guideStory(step, 1004, "se_guide_4");
		}

		private bool guideMission(GuideStep step)
		{
			return guideOpen(step, IBaseUI<UITownMission>.isSimpleShow(), IBaseUI<UITownMain>.Instance.m_imgMission, false, "点击任务");
		}

		private bool guideHard2MapUnlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgMap, false);
		}

		private bool guidePVPUnlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgPVP, true);
		}

		private bool guidePVPStory(GuideStep step)
		{
			return guideStory(step, 1007, "se_guide_10");
		}

		private bool guidePVP(GuideStep step)
		{
			return guideOpen(step, IBaseUI<UITownPVP>.isSimpleShow(), IBaseUI<UITownMain>.Instance.m_imgPVP, true, "前往战神殿");
		}

		/// <summary>
		/// Uses the same PVP icon in the second menus as guidePVPUnlock and guidePVP3V3Unlock.
		/// </summary>
		private bool guidePVPWorldCupUnlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgPVP, true);
		}

		private bool guidePVP3V3Unlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgPVP, true);
		}

		private bool guidePVP3V3(GuideStep step)
		{
			bool isOpen = IBaseUI<UITownPVP>.isSimpleShow();
			// Mode 2 is already chosen, so the step finishes.
			if (isOpen && IBaseUI<UITownPVP>.Instance.m_curMode == 2)
			{
				return guideOpen(step, true, null, false, null);
			}
			// The screen is open but its mode panel is hidden, so the guide sends the player out
			// through the close button first.
			if (isOpen && !IBaseUI<UITownPVP>.Instance.m_groupModePanel.activeSelf)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
				return true;
			}
			return guideClick(step, isOpen, "点击大混战", isOpen ? IBaseUI<UITownPVP>.Instance.m_btnMode2.GetComponent<UISprite>() : null,
				IBaseUI<UITownMain>.Instance.m_imgPVP, true, "前往战神殿");
		}

		private bool guideLotteryUnlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgLottery, false);
		}

		private bool guideLottery(GuideStep step)
		{
			bool isOpen = IBaseUI<UITownLottery>.isSimpleShow();
			return guideClick(step, isOpen, "点击抽奖", isOpen ? IBaseUI<UITownLottery>.Instance.m_btnLotteryCoin.GetComponent<UISprite>() : null,
				IBaseUI<UITownMain>.Instance.m_imgLottery, false, "点击幸运抽奖");
		}

		private bool guideLottery2Unlock(GuideStep step)
		{
			return guideUnlock(step, IBaseUI<UITownMain>.Instance.m_imgLottery, false);
		}

		private bool guideLottery2Story(GuideStep step)
		{
			return guideStory(step, 1008, "se_guide_11");
		}

		/// <summary>
		/// Same screen and flow as guideLottery, but it points at the ingot button instead of the
		/// coin one.
		/// </summary>
		private bool guideLottery2(GuideStep step)
		{
			bool isOpen = IBaseUI<UITownLottery>.isSimpleShow();
			return guideClick(step, isOpen, "点击抽奖", isOpen ? IBaseUI<UITownLottery>.Instance.m_btnLotteryIngot.GetComponent<UISprite>() : null,
				IBaseUI<UITownMain>.Instance.m_imgLottery, false, "点击幸运抽奖");
		}
	}
}
