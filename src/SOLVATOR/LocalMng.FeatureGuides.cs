/*
 * Drives the step-by-step feature tutorials on the town screen, one handler per guide step, and
 * each handler returns true. The handlers come in three kinds. Unlock handlers play the unlock
 * animation on a town icon. Story handlers show a story entry and often play a voice clip.
 * Navigation handlers look at which UI is open right now and point a UIGuideTip at the next
 * control the player should press. Every handler ends its step through setGuideStep, either at
 * once or from a callback run by the tip, unlock or story UI, so the guide moves on only when that
 * completion is reached.
 */
namespace SOLVATOR
{
	public partial class LocalMng : MonoSingleton<LocalMng>
	{
		/// <summary>
		/// Guides the player into the PVP screen and on to the mode-3 entry. The step can finish
		/// two ways: at once, when the PVP screen is already in mode 3, or through the callback on
		/// the mode-3 button tip.
		/// </summary>
		private bool guidePVPWorldCup(GuideStep step)
		{
			GuideStep finishStep = step;
			if (IBaseUI<UITownPVP>.isSimpleShow())
			{
				// Only modes 0 and 3 are handled inside the PVP screen. Any other mode (say
				// m_curMode == 1) skips this block and falls to the chain below, where the open
				// full-screen UI gets a close prompt, so the player backs out and re-enters.
				if (IBaseUI<UITownPVP>.Instance.m_curMode == 0 || IBaseUI<UITownPVP>.Instance.m_curMode == 3)
				{
					// Mode 3 is already the target, so the tip is hidden and the step is completed
					// without any click.
					if (IBaseUI<UITownPVP>.Instance.m_curMode == 3)
					{
						IBaseUI<UIGuideTip>.simpleHide();
						setGuideStep(finishStep);
						return true;
					}
					// Any of the four sub-panels being open hides the mode choice, so the player
					// is sent to the current full-screen UI's close button first.
					if (IBaseUI<UITownPVP>.Instance.m_pvpRecordPanel.gameObject.activeSelf || IBaseUI<UITownPVP>.Instance.m_pvpRulePanel.gameObject.activeSelf || IBaseUI<UITownPVP>.Instance.m_pvpTopPanel.gameObject.activeSelf || IBaseUI<UITownPVP>.Instance.m_pvpStorePanel.gameObject.activeSelf)
					{
						IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
					}
					else if (IBaseUI<UITownPVP>.Instance.m_groupModePanel.activeSelf)
					{
						// The step is completed only when the tip on the mode-3 button fires its
						// callback, not when the group panel merely appears.
						System.Action callback = delegate
						{
							setGuideStep(finishStep);
						};
						IBaseUI<UIGuideTip>.simpleShow("点击联赛", IBaseUI<UITownPVP>.Instance.m_btnMode3.GetComponent<UISprite>(), callback);
					}
					// If mode 0 shows neither a sub-panel nor the group panel, no new tip is
					// issued and whatever tip was last shown stays as it is.
					return true;
				}
			}
			// This fallback order is shared by most navigation handlers. First any open
			// full-screen UI must be closed, then the second-level menu must be expanded, and only
			// then is the feature icon pointed at, so each call asks for exactly one click.
			if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("前往战神殿", IBaseUI<UITownMain>.Instance.m_imgPVP, null);
			}
			return true;
		}

		/// <summary>
		/// Opens the second-level menu if it is closed, so the icon is on screen for the unlock
		/// animation. The step completes from the animation's callback.
		/// </summary>
		private bool guideTopUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				// This toggles the menu directly instead of asking the player to do it, unlike the
				// navigation handlers.
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			// The icon, the completion callback and a trailing 0 are passed to the unlock UI. The
			// meaning of the 0 is set inside UIUnlockFunction.
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgTop, callback, 0);
			return true;
		}

		/// <summary>
		/// The step completes as soon as the target screen is open. The tip is hidden first so it
		/// does not linger over the new screen.
		/// </summary>
		private bool guideTop(GuideStep step)
		{
			if (IBaseUI<UITownTop>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击排行榜", IBaseUI<UITownMain>.Instance.m_imgTop, null);
			}
			return true;
		}

		/// <summary>
		/// Unlike the top-list unlock, the second-level menu is not opened here, because the gem
		/// icon is used straight from the main town UI.
		/// </summary>
		private bool guideGemUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgGem, callback, 0);
			return true;
		}

		/// <summary>
		/// Shows story entry 1014 and plays its guide voice. setGuideStep runs only when the story
		/// UI calls back, so the step waits until the story ends.
		/// </summary>
		private bool guideGemStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			// The story is shown before the voice starts, so both begin on the same frame.
			IBaseUI<UIStory>.simpleShow(1014, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_15", true);
			return true;
		}

		/// <summary>
		/// Completion is judged from game data, not from UI state: the step ends once the first gem
		/// of the first vocation has a stage above 0, wherever the player is.
		/// </summary>
		private bool guideGem(GuideStep step)
		{
			// Indexes [0] on both vocations and gems are read without a bounds check, so the role
			// data must already hold at least one vocation with one gem.
			Gem gem = m_roleInfo.vocations[0].gems[0];
			if (gem.stage > 0)
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUI<UITownPlayer>.isSimpleShow() && IBaseUI<UITownPlayer>.Instance.IsLocalPlayer && IBaseUI<UITownPlayer>.Instance.IsGemPanel)
			{
				EquipPart curSelectedEquipPart = IBaseUI<UITownPlayer>.Instance.m_gemStrPanel.CurSelectedEquipPart;
				int curSelectedIndex = IBaseUI<UITownPlayer>.Instance.m_gemStrPanel.CurSelectedIndex;
				// Three cases, checked in order. If both part and index match the target gem,
				// point at the confirm button. If the part differs, point at the first gem slot to
				// change part. Otherwise (same part, index 2 while the target is 0) point at the
				// first strengthen slot.
				if (curSelectedEquipPart == gem.equipPart && curSelectedIndex == gem.index)
				{
					IBaseUI<UIGuideTip>.simpleShow("点击解锁", IBaseUI<UITownPlayer>.Instance.m_gemStrPanel.m_gemStrBtnOk.GetComponent<UISprite>(), null);
				}
				else if (curSelectedEquipPart != gem.equipPart)
				{
					IBaseUI<UIGuideTip>.simpleShow("点击武器", IBaseUI<UITownPlayer>.Instance.m_gemsPanel.m_gemSlots[0].icon, null);
				}
				else
				{
					IBaseUI<UIGuideTip>.simpleShow("点击宝石", IBaseUI<UITownPlayer>.Instance.m_gemStrPanel.m_gemStrSlots[0].icon, null);
				}
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击宝石", IBaseUI<UITownMain>.Instance.m_imgGem, null);
			}
			return true;
		}

		/// <summary>
		/// Shows story entry 1005 and finishes the step from its callback. Unlike the other story
		/// handlers, this one plays no guide voice.
		/// </summary>
		private bool guideRecoverStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1005, callback, 0);
			return true;
		}

		/// <summary>
		/// Opening the recover screen alone does not end this step. It ends only through the
		/// callback on the smart-put button tip.
		/// </summary>
		private bool guideRecover(GuideStep step)
		{
			GuideStep finishStep = step;
			if (IBaseUI<UITownRecover>.isSimpleShow())
			{
				System.Action callback = delegate
				{
					setGuideStep(finishStep);
				};
				// The callback is tied to this one tip, so the step cannot complete on any other
				// path.
				IBaseUI<UIGuideTip>.simpleShow("点击智能放入", IBaseUI<UITownRecover>.Instance.m_btnSmartPut.GetComponent<UISprite>(), callback);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击回收", IBaseUI<UITownMain>.Instance.m_imgRecover, null);
			}
			return true;
		}

		/// <summary>
		/// Same unlock flow as the top list: the menu is opened if needed, then the unlock
		/// animation on the icon completes the step.
		/// </summary>
		private bool guideDcmbUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgDcmb, callback, 0);
			return true;
		}

		/// <summary>
		/// Story entry 1013 with its matching voice clip. The step completes from the story
		/// callback.
		/// </summary>
		private bool guideDcmbStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1013, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_14", true);
			return true;
		}

		/// <summary>
		/// Completes once the target screen is open; otherwise the player is walked there through
		/// the shared close, expand and icon order.
		/// </summary>
		private bool guideDcmb(GuideStep step)
		{
			if (IBaseUI<UITownDcmb>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("前往地城秘宝", IBaseUI<UITownMain>.Instance.m_imgDcmb, null);
			}
			return true;
		}

		/// <summary>
		/// No menu toggle here; the devil icon is animated straight from the main UI.
		/// </summary>
		private bool guideDevilUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgDevil, callback, 0);
			return true;
		}

		private bool guideDevilStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1010, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_12", true);
			return true;
		}

		/// <summary>
		/// Completion depends on data: the step ends when getFightDevilInfo(0) returns a non-null
		/// entry, which the player sets up by dragging a devil into the fight list.
		/// </summary>
		private bool guideDevil(GuideStep step)
		{
			if (getFightDevilInfo(0) != null)
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUI<UITownDevil>.isSimpleShow())
			{
				// The tip points only at the first devil item's icon, so at least one item must
				// exist in m_devilItems while this screen is open.
				IBaseUI<UIGuideTip>.simpleShow("[right]拖动图标到左侧出战列表", IBaseUI<UITownDevil>.Instance.m_devilItems[0].icon, null);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击魔灵", IBaseUI<UITownMain>.Instance.m_imgDevil, null);
			}
			return true;
		}

		/// <summary>
		/// The menu is opened if needed before the unlock animation, which completes the step
		/// through its callback.
		/// </summary>
		private bool guideWingUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgWing, callback, 0);
			return true;
		}

		/// <summary>
		/// Completes once the wing screen is open; otherwise the usual close, expand and icon order
		/// is followed.
		/// </summary>
		private bool guideWing(GuideStep step)
		{
			if (IBaseUI<UITownWing>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击神翼", IBaseUI<UITownMain>.Instance.m_imgWing, null);
			}
			return true;
		}

		/// <summary>
		/// The menu is opened if needed, then the unlock animation on the merge icon ends the step
		/// through its callback.
		/// </summary>
		private bool guideMergeUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgMerge, callback, 0);
			return true;
		}

		private bool guideMergeStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1024, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_22", true);
			return true;
		}

		/// <summary>
		/// Completes when the merge screen is open; otherwise it guides the player there one click
		/// at a time.
		/// </summary>
		private bool guideMerge(GuideStep step)
		{
			if (IBaseUI<UITownMerge>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击锻造合成", IBaseUI<UITownMain>.Instance.m_imgMerge, null);
			}
			return true;
		}

		private bool guideEmzcUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgEmzc, callback, 0);
			return true;
		}

		private bool guideEmzcStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1016, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_16", true);
			return true;
		}

		/// <summary>
		/// Inside the target screen the step does not finish by being there. It finishes only from
		/// the start-button tip's callback, after the player has passed the logo choice.
		/// </summary>
		private bool guideEmzc(GuideStep step)
		{
			GuideStep finishStep = step;
			if (IBaseUI<UITownEmzc>.isSimpleShow())
			{
				if (IBaseUI<UITownEmzc>.Instance.m_groupLogoPanel.activeSelf)
				{
					// Whichever logo button is enabled is pointed at: the left one if enabled,
					// otherwise the right one. Both use the same prompt text.
					if (IBaseUI<UITownEmzc>.Instance.m_logoLeftBtn.isEnabled)
					{
						IBaseUI<UIGuideTip>.simpleShow("点击恶魔之巢", IBaseUI<UITownEmzc>.Instance.m_logoLeftBtn.GetComponent<UISprite>(), null);
					}
					else
					{
						IBaseUI<UIGuideTip>.simpleShow("点击恶魔之巢", IBaseUI<UITownEmzc>.Instance.m_logoRightBtn.GetComponent<UISprite>(), null);
					}
				}
				else
				{
					// The callback is attached only to the start-button tip, so clicking a logo
					// button never completes the step.
					System.Action callback = delegate
					{
						setGuideStep(finishStep);
					};
					IBaseUI<UIGuideTip>.simpleShow("点击挑战", IBaseUI<UITownEmzc>.Instance.m_btnStart.GetComponent<UISprite>(), callback);
				}
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("前往恶魔之巢", IBaseUI<UITownMain>.Instance.m_imgEmzc, null);
			}
			return true;
		}

		/// <summary>
		/// Opens the menu if needed, then completes from the unlock animation callback.
		/// </summary>
		private bool guideLandWarUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgLandWar, callback, 0);
			return true;
		}

		private bool guideLandWarStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1017, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_17", true);
			return true;
		}

		/// <summary>
		/// Completes once the land-war screen is open; otherwise it follows the shared navigation
		/// order.
		/// </summary>
		private bool guideLandWar(GuideStep step)
		{
			if (IBaseUI<UITownLandWar>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("前往领地战争", IBaseUI<UITownMain>.Instance.m_imgLandWar, null);
			}
			return true;
		}

		/// <summary>
		/// The guild icon is animated without opening the second-level menu.
		/// </summary>
		private bool guideGuildUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgGuild, callback, 0);
			return true;
		}

		private bool guideGuildStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1023, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_21", true);
			return true;
		}

		/// <summary>
		/// There is no expand-menu branch, since the guild icon is reached straight from the main
		/// UI once no full-screen UI is open.
		/// </summary>
		private bool guideGuild(GuideStep step)
		{
			if (IBaseUI<UITownGuild>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击公会", IBaseUI<UITownMain>.Instance.m_imgGuild, null);
			}
			return true;
		}

		private bool guideFlzdUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgFlzd, callback, 0);
			return true;
		}

		private bool guideFlzdStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1019, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_18", true);
			return true;
		}

		/// <summary>
		/// Completes once the target screen is open; otherwise the player is guided through close,
		/// expand and icon in that order.
		/// </summary>
		private bool guideFlzd(GuideStep step)
		{
			if (IBaseUI<UITownFlzd>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("前往纷乱之地", IBaseUI<UITownMain>.Instance.m_imgFlzd, null);
			}
			return true;
		}

		/// <summary>
		/// The menu is opened if needed, then the unlock animation ends the step through its
		/// callback.
		/// </summary>
		private bool guideSpriteUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgSprite, callback, 0);
			return true;
		}

		private bool guideSpriteStory(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIStory>.simpleShow(1020, callback, 0);
			MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_19", true);
			return true;
		}

		/// <summary>
		/// Completes once the sprite screen is open.
		/// </summary>
		private bool guideSprite(GuideStep step)
		{
			if (IBaseUI<UITownSprite>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击精灵系统", IBaseUI<UITownMain>.Instance.m_imgSprite, null);
				// The voice is played each time this branch runs, so repeated calls while the
				// player has not clicked the icon start it again.
				MonoSingleton<LocalMng>.Instance.playGuideVoice("se_guide_20", true);
			}
			return true;
		}

		/// <summary>
		/// Reports the step as handled without showing a tip or calling setGuideStep, so this step
		/// is not advanced from here.
		/// </summary>
		private bool guideSpriteStage(GuideStep step)
		{
			return true;
		}

		/// <summary>
		/// Completes on data: once getSocialInfoCount() is above 0, meaning at least one social
		/// entry exists, the step ends.
		/// </summary>
		private bool guideSocial(GuideStep step)
		{
			if (getSocialInfoCount() > 0)
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUI<UITownSocial>.isSimpleShow())
			{
				if (IBaseUI<UITownSocial>.Instance.m_groupRecommends.activeSelf)
				{
					ItemSocial itemSocial = IBaseUI<UITownSocial>.Instance.findFirstItemSocial();
					// If no recommended entry can be found, the tip is hidden, since there is
					// nothing to point at.
					if (itemSocial == null)
					{
						IBaseUI<UIGuideTip>.simpleHide();
					}
					else
					{
						IBaseUI<UIGuideTip>.simpleShow("点击加为好友", itemSocial.imgAddFriend, null);
					}
				}
				else
				{
					IBaseUI<UIGuideTip>.simpleShow("点击好友推荐", IBaseUI<UITownSocial>.Instance.m_btnRecommend.GetComponent<UISprite>(), null);
				}
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("隐藏功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击好友系统", IBaseUI<UITownMain>.Instance.m_imgSocial, null);
			}
			return true;
		}

		/// <summary>
		/// Opens the menu if needed, then completes from the unlock animation callback.
		/// </summary>
		private bool guideTitleUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgTitle, callback, 0);
			return true;
		}

		/// <summary>
		/// Completes once the title screen is open; otherwise the usual navigation order applies.
		/// </summary>
		private bool guideTitle(GuideStep step)
		{
			if (IBaseUI<UITownTitle>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击称号系统", IBaseUI<UITownMain>.Instance.m_imgTitle, null);
			}
			return true;
		}

		/// <summary>
		/// The egg icon is animated without opening the second-level menu, and the step completes
		/// from its callback.
		/// </summary>
		private bool guideEggUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgEgg, callback, 0);
			return true;
		}

		/// <summary>
		/// There is no expand-menu branch; only a full-screen UI has to be closed before the icon
		/// is pointed at.
		/// </summary>
		private bool guideEgg(GuideStep step)
		{
			if (IBaseUI<UITownEgg>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击霸王之力系统", IBaseUI<UITownMain>.Instance.m_imgEgg, null);
			}
			return true;
		}

		/// <summary>
		/// Same direct unlock flow with no menu toggle; completion comes from the animation
		/// callback.
		/// </summary>
		private bool guideRandomShopUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgRandomShop, callback, 0);
			return true;
		}

		/// <summary>
		/// Completes once the random shop screen is open; otherwise it asks for closing, then
		/// points at the main-UI icon.
		/// </summary>
		private bool guideRandomShop(GuideStep step)
		{
			if (IBaseUI<UITownRandomShop>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("前往神秘商店", IBaseUI<UITownMain>.Instance.m_imgRandomShop, null);
			}
			return true;
		}

		/// <summary>
		/// Opens the menu if needed, then completes from the unlock animation callback.
		/// </summary>
		private bool guideLhmyUnlock(GuideStep step)
		{
			GuideStep finishStep = step;
			if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UITownMain>.Instance.onClickSecondMenusToggle();
			}
			System.Action callback = delegate
			{
				setGuideStep(finishStep);
			};
			IBaseUI<UIUnlockFunction>.simpleShow(IBaseUI<UITownMain>.Instance.m_imgLhmy, callback, 0);
			return true;
		}

		/// <summary>
		/// Completes once the target screen is open; otherwise it follows the close, expand and
		/// icon order.
		/// </summary>
		private bool guideLhmy(GuideStep step)
		{
			if (IBaseUI<UITownLhmy>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else if (!IBaseUI<UITownMain>.Instance.m_secondMenusOpen)
			{
				IBaseUI<UIGuideTip>.simpleShow("展开功能", IBaseUI<UITownMain>.Instance.m_secondMenusBtn, null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("前往轮回魔狱", IBaseUI<UITownMain>.Instance.m_imgLhmy, null);
			}
			return true;
		}

		/// <summary>
		/// Completes the step at once, with no UI shown.
		/// </summary>
		private bool guideTownToCityStory(GuideStep step)
		{
			setGuideStep(step);
			return true;
		}

		/// <summary>
		/// Completes once the activity screen is open. The activity icon needs no menu expansion.
		/// </summary>
		private bool guideActivity(GuideStep step)
		{
			if (IBaseUI<UITownActivity>.isSimpleShow())
			{
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStep(step);
			}
			else if (IBaseUIShareData.s_curFullScreenUI != null)
			{
				IBaseUI<UIGuideTip>.simpleShow("点击关闭", IBaseUIShareData.s_curFullScreenUI.findCloseBtn(false), null);
			}
			else
			{
				IBaseUI<UIGuideTip>.simpleShow("点击活动系统", IBaseUI<UITownMain>.Instance.m_imgActivity, null);
			}
			return true;
		}
	}
}
