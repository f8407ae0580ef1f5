/*
 * Adds the tutorial, guild, guild boss, land war, login, level table, mail and map parts of the
 * manager's client state. Most getters return the current cache at once. When the cache is missing
 * or a refresh is forced, they also send a throttled request through NetMng. The reply later
 * reaches the matching recv method through onPostNetMsg, which replaces or patches the cache and
 * broadcasts a local update command with sendMsg so listeners can redraw. The clear methods null
 * the caches and set request timestamps to -999, so the next getter call requests at once.
 */
namespace SOLVATOR
{
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using System;
	using UnityEngine;
	using GameNet.Protocol;
	using D;

	public partial class LocalMng : MonoSingleton<LocalMng>
	{
		/// <summary>
		/// Moves the fight tutorial forward by at most one stage per call. The first enum stage
		/// that curStep has not yet reached is chosen, and it fires only when its scene condition
		/// holds. For example, with curStep below eVoc2Unlock and finishMapID 10105 in the town
		/// scene, the second vocation unlock window opens; with 10101, or outside town, nothing
		/// happens.
		/// </summary>
		void guideInFight(GuideStepFight curStep, int index, int finishMapID)
		{
			Unit ctrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
			// Without a controlled unit on the scene camera, no tutorial stage is checked.
			if (ctrlUnit == null)
			{
				return;
			}
			if (curStep < GuideStepFight.eVoc2Unlock)
			{
				if (finishMapID >= 10102 && MonoSingleton<SceneMng>.Instance.isTownScene)
				{
					guideVoc2Unlock(GuideStepFight.eVoc2Unlock);
				}
			}
			else if (curStep < GuideStepFight.eVoc2Change)
			{
				if (MonoSingleton<SceneMng>.Instance.isFightScene)
				{
					guideVoc2Change(GuideStepFight.eVoc2Change);
				}
			}
			else if (curStep < GuideStepFight.eVoc3Unlock)
			{
				if (finishMapID >= 10107 && MonoSingleton<SceneMng>.Instance.isTownScene)
				{
					guideVoc3Unlock(GuideStepFight.eVoc3Unlock);
				}
			}
			else if (curStep < GuideStepFight.eSP4Unlock)
			{
				// Both SP4 stages are gated on the current scene ID being 10210, not on
				// finishMapID.
				if (MonoSingleton<SceneMng>.Instance.m_curSceneID == 10210)
				{
					guideSP4Unlock(GuideStepFight.eSP4Unlock);
				}
			}
			else if (curStep < GuideStepFight.eSP4)
			{
				if (MonoSingleton<SceneMng>.Instance.m_curSceneID == 10210)
				{
					guideSP4(GuideStepFight.eSP4);
				}
			}
		}

		/// <summary>
		/// The step is recorded only from the window's callback. Until that callback runs,
		/// guideInFight keeps selecting this stage and can show the window again.
		/// </summary>
		bool guideVoc2Unlock(GuideStepFight step)
		{
			GuideStepFight finishStep = step;
			Action callback = delegate
			{
				setGuideStepFight(finishStep);
			};
			// UIUnlockVoc.option is static and shared by every show, so it is reset before the
			// vocation and callback are filled in.
			UIUnlockVoc.option.reset();
			UIUnlockVoc.option.vocation = m_roleInfo.secondVocation;
			UIUnlockVoc.option.callbackFun = callback;
			IBaseUI<UIUnlockVoc>.simpleShow(0, 0, 0);
			return true;
		}

		/// <summary>
		/// Returns false while it waits: the step is stored only once VocDataCDProcess1 is below
		/// 1f. Until then, a tip points at m_icon1. It also returns false if the change-vocation UI
		/// is not shown at all.
		/// </summary>
		bool guideVoc2Change(GuideStepFight step)
		{
			if (!IBaseUI<UIChangeVoc>.isSimpleShow())
			{
				return false;
			}
			if (IBaseUI<UIChangeVoc>.Instance.VocDataCDProcess1 < 1f)
			{
				// The pointer tip is hidden before the step is saved, so it does not stay on
				// screen after completion.
				IBaseUI<UIGuideTip>.simpleHide();
				setGuideStepFight(step);
				return true;
			}
			IBaseUI<UIGuideTip>.simpleShow("点击切换角色", IBaseUI<UIChangeVoc>.Instance.m_icon1, null);
			return false;
		}

		/// <summary>
		/// Same flow as the second vocation unlock, but it offers m_roleInfo.thirdVocation.
		/// </summary>
		bool guideVoc3Unlock(GuideStepFight step)
		{
			GuideStepFight finishStep = step;
			Action callback = delegate
			{
				setGuideStepFight(finishStep);
			};
			UIUnlockVoc.option.reset();
			UIUnlockVoc.option.vocation = m_roleInfo.thirdVocation;
			UIUnlockVoc.option.callbackFun = callback;
			IBaseUI<UIUnlockVoc>.simpleShow(0, 0, 0);
			return true;
		}

		bool guideSP4Unlock(GuideStepFight step)
		{
			return true;
		}

		bool guideSP4(GuideStepFight step)
		{
			return true;
		}

		/// <summary>
		/// Returns the first guide function, in list order, whose unlock level is above level, as
		/// {unlock level text, name}. The unlock level is guideStep divided by 10 with integer
		/// division. For example, guideStep 153 gives 15: at level 14 it returns {"15", name}, and
		/// at level 15 it moves on. The result is the next unlock only if the list is sorted by
		/// guideStep. It returns null when the list is unset or no entry is above level.
		/// </summary>
		public string[] getNextGuildInfo(int level)
		{
			if (m_guideFunList == null)
			{
				return null;
			}
			int i = 0;
			int count = m_guideFunList.Count;
			while (i < count)
			{
				if (level < (int)m_guideFunList[i].guideStep / 10)
				{
					return new string[]
					{
						((int)m_guideFunList[i].guideStep / 10).ToString(),
						m_guideFunList[i].name
					};
				}
				i++;
			}
			return null;
		}

		/// <summary>
		/// Setting the request time to -999 lets the 20-second throttle in getSelfGuildInfo pass on
		/// the very next call.
		/// </summary>
		void clearGuild()
		{
			m_guildInfoPages.Clear();
			m_guildInfoPageByStringSearch.Clear();
			m_selfGuildInfo = null;
			m_guildLastRequestTime = -999f;
		}

		/// <summary>
		/// Never returns null: while nothing is cached, callers get a new empty GuildInfo. A
		/// GuildInfoGet request goes out when forced or uncached, but at most once per 20 seconds
		/// of real time. For example, after a request at t=100, a forced call at t=115 sends
		/// nothing and returns the old cache. The reply is handled by recvGuildInfo.
		/// </summary>
		public GuildInfo getSelfGuildInfo(bool forceRefresh)
		{
			if (forceRefresh || m_selfGuildInfo == null)
			{
				if (Time.realtimeSinceStartup - m_guildLastRequestTime > 20f)
				{
					m_guildLastRequestTime = Time.realtimeSinceStartup;
					GuildInfo guildInfo = new GuildInfo();
					// The cached copy's synTime is sent with the request, or 0 when nothing is
					// cached yet.
					guildInfo.synTime = ((m_selfGuildInfo == null) ? 0U : m_selfGuildInfo.synTime);
					MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildInfoGet, guildInfo);
				}
			}
			if (m_selfGuildInfo == null)
			{
				return new GuildInfo();
			}
			return m_selfGuildInfo;
		}

		/// <summary>
		/// Mirrors the player's own membership into m_roleInfo.guildMemberInfo. The guild ID comes
		/// from the cached guild, and the job comes from the player's own entry in guildMembers,
		/// matched by dbid. Job stays 0 when the player is not listed or there is no member list.
		/// With no cached guild, the membership is set to null.
		/// </summary>
		void updateSelfGuildInfo()
		{
			if (m_selfGuildInfo != null)
			{
				if (m_roleInfo.guildMemberInfo == null)
				{
					m_roleInfo.guildMemberInfo = new GuildMemberInfo();
				}
				m_roleInfo.guildMemberInfo.guildID = m_selfGuildInfo.guildID;
				m_roleInfo.guildMemberInfo.job = 0;
				if (m_selfGuildInfo.guildMembers != null)
				{
					// Stops at the first member whose dbid matches the player.
					using (List<RoleInfo>.Enumerator enumerator = m_selfGuildInfo.guildMembers.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							RoleInfo member = enumerator.Current;
							if (member.dbid == m_roleInfo.dbid)
							{
								m_roleInfo.guildMemberInfo.job = member.guildMemberInfo.job;
								break;
							}
						}
					}
				}
			}
			else
			{
				m_roleInfo.guildMemberInfo = null;
			}
		}

		/// <summary>
		/// Handles both GuildCreate and GuildInfoGet replies by replacing the cache whole. It then
		/// refreshes the player's membership before listeners are told.
		/// </summary>
		void recvGuildInfo(CMessage msg)
		{
			m_selfGuildInfo = (GuildInfo)msg.GetProtoObj(typeof(GuildInfo));
			updateSelfGuildInfo();
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		/// <summary>
		/// Drops the guild and resets the throttle, so the next getSelfGuildInfo call asks the
		/// server right away.
		/// </summary>
		void recvGuildDelete(CMessage msg)
		{
			m_selfGuildInfo = null;
			m_guildLastRequestTime = -999f;
			updateSelfGuildInfo();
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		void recvGuildInfoUpdate(CMessage msg)
		{
			// A partial update needs a cached guild to merge into. Without one, the message is
			// dropped and no lGuildUpdate is sent.
			if (m_selfGuildInfo == null)
			{
				return;
			}
			GuildInfo guildInfo = (GuildInfo)msg.GetProtoObj(typeof(GuildInfo));
			m_selfGuildInfo.mergeUpdate(guildInfo);
			updateSelfGuildInfo();
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		/// <summary>
		/// Applies one member's new guild role in two places: the player's own role info when the
		/// dbid is the player's, and the matching entry in the cached member list. The member loop
		/// expects guildMembers to be non-null whenever a guild is cached.
		/// </summary>
		void recvGuildAssistantUpdate(CMessage msg)
		{
			RoleInfo roleInfo = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			if (roleInfo.dbid == m_roleInfo.dbid)
			{
				m_roleInfo.guildMemberInfo = roleInfo.guildMemberInfo;
			}
			if (m_selfGuildInfo != null)
			{
				using (List<RoleInfo>.Enumerator enumerator = m_selfGuildInfo.guildMembers.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						RoleInfo roleInfo2 = enumerator.Current;
						if (roleInfo2.dbid == roleInfo.dbid)
						{
							roleInfo2.guildMemberInfo = roleInfo.guildMemberInfo;
							break;
						}
					}
				}
			}
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		/// <summary>
		/// If the kicked member is the player, all guild state is dropped first. That leaves
		/// m_selfGuildInfo null, so the member scan below is skipped. Otherwise the member with
		/// that dbid is removed from the cached list.
		/// </summary>
		void recvGuildMemberKick(CMessage msg)
		{
			RoleInfo roleInfo = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			if (roleInfo.dbid == m_roleInfo.dbid)
			{
				m_selfGuildInfo = null;
				m_guildLastRequestTime = -999f;
				m_roleInfo.guildMemberInfo = null;
			}
			if (m_selfGuildInfo != null)
			{
				for (int i = 0; i < m_selfGuildInfo.guildMembers.Count; i++)
				{
					RoleInfo roleInfo2 = m_selfGuildInfo.guildMembers[i];
					if (roleInfo2.dbid == roleInfo.dbid)
					{
						m_selfGuildInfo.guildMembers.RemoveAt(i);
						break;
					}
				}
			}
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		/// <summary>
		/// Replaces the member with the same dbid, or appends when none matches, so a repeated join
		/// message does not add duplicates. If the player is the one joining, the throttle is reset
		/// so the new guild can be fetched at once.
		/// </summary>
		void recvGuildJoin(CMessage msg)
		{
			RoleInfo roleInfo = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			if (roleInfo.dbid == m_roleInfo.dbid)
			{
				m_guildLastRequestTime = -999f;
				m_roleInfo.guildMemberInfo = roleInfo.guildMemberInfo;
			}
			if (m_selfGuildInfo != null)
			{
				bool flag = false;
				for (int i = 0; i < m_selfGuildInfo.guildMembers.Count; i++)
				{
					RoleInfo roleInfo2 = m_selfGuildInfo.guildMembers[i];
					if (roleInfo2.dbid == roleInfo.dbid)
					{
						m_selfGuildInfo.guildMembers[i] = roleInfo;
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					m_selfGuildInfo.guildMembers.Add(roleInfo);
				}
			}
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		/// <summary>
		/// Stores the boss damage ranking sorted by damage, highest first, and writes 1-based ranks
		/// in that order. For example, damages 300, 500, 100 become 500 rank 1, 300 rank 2, 100
		/// rank 3. A missing or empty reply leaves m_topDamageList null and sends no lGuildUpdate.
		/// </summary>
		void recvGuildBossDamageTop(CMessage msg)
		{
			m_topDamageList = null;
			GuildBossDamageList guildBossDamageList = (GuildBossDamageList)msg.GetProtoObj(typeof(GuildBossDamageList));
			if (guildBossDamageList == null || guildBossDamageList.damages == null || guildBossDamageList.damages.Count == 0)
			{
				return;
			}
			m_topDamageList = guildBossDamageList;
			List<GuildBossDamage> damages = m_topDamageList.damages;
			damages.Sort((GuildBossDamage x, GuildBossDamage y) => y.damage - x.damage);
			int j = 0;
			int count = m_topDamageList.damages.Count;
			while (j < count)
			{
				m_topDamageList.damages[j].rank = j + 1;
				j++;
			}
			sendMsg(new CMessage(CmdEnum.lGuildUpdate));
		}

		/// <summary>
		/// Returns the current ranking, which may be null. A new one is requested once more than 5
		/// seconds of server time have passed since the last request. The stored time starts at 0,
		/// so the first call normally asks.
		/// </summary>
		public GuildBossDamageList getGuildBossTopDamageList()
		{
			if (MonoSingleton<NetMng>.Instance.CurServerTime32 - m_lastRequestBossTopDamageTime > 5U)
			{
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildBossDamageTop);
				m_lastRequestBossTopDamageTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
			}
			return m_topDamageList;
		}

		/// <summary>
		/// Base reward for the rank, from GuildBossTopReward, scaled by a percent that depends on
		/// total attendance. Every GuildBossTotalReward row whose personNum is at or below the
		/// attendance overwrites the percent, so the last such row in enumeration order wins. With
		/// no match, the percent stays 100. For example: base 200, attendance 12, rows 10→120 then
		/// 20→150 gives 200*120/100 = 240. A rank with no row gives 0.
		/// </summary>
		public int getFitTotalReward(int rank)
		{
			int num = 0;
			GuildBossTopReward info = MonoSingleton<ResTableMng>.Instance.getInfo<GuildBossTopReward>(rank);
			if (info != null)
			{
				num = info.baseReward;
			}
			int num2 = 100;
			Dictionary<int, GuildBossTotalReward> table = MonoSingleton<ResTableMng>.Instance.getTable<GuildBossTotalReward>();
			int totalAttendPerson = getTotalAttendPerson();
			using (Dictionary<int, GuildBossTotalReward>.ValueCollection.Enumerator enumerator = table.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GuildBossTotalReward guildBossTotalReward = enumerator.Current;
					if (totalAttendPerson >= guildBossTotalReward.personNum)
					{
						num2 = guildBossTotalReward.rewardPercent;
					}
				}
			}
			return num * num2 / 100;
		}

		/// <summary>
		/// Finds personNum of the first row, in enumeration order, that is above the current
		/// attendance, and returns how many more than personCount are needed. For example,
		/// attendance 12, first row above at 20, personCount 12 gives 8. It returns 999 whenever
		/// the threshold is below personCount. That includes the case where no row is above and the
		/// threshold stays 0 while personCount is positive.
		/// </summary>
		public int getNextStageNeedPerson(int personCount)
		{
			int num = 0;
			Dictionary<int, GuildBossTotalReward> table = MonoSingleton<ResTableMng>.Instance.getTable<GuildBossTotalReward>();
			int totalAttendPerson = getTotalAttendPerson();
			using (Dictionary<int, GuildBossTotalReward>.ValueCollection.Enumerator enumerator = table.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GuildBossTotalReward guildBossTotalReward = enumerator.Current;
					if (totalAttendPerson < guildBossTotalReward.personNum)
					{
						num = guildBossTotalReward.personNum;
						break;
					}
				}
			}
			return (num >= personCount) ? (num - personCount) : 999;
		}

		/// <summary>
		/// Sums damage over the cached ranking. It returns 0 before any ranking has arrived.
		/// </summary>
		public int getTotalDamage()
		{
			int num = 0;
			if (m_topDamageList != null && m_topDamageList.damages != null)
			{
				using (List<GuildBossDamage>.Enumerator enumerator = m_topDamageList.damages.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GuildBossDamage guildBossDamage = enumerator.Current;
						num += guildBossDamage.damage;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Sums joinCount over the ranking entries. Both reward-stage methods above are driven by
		/// this total.
		/// </summary>
		public int getTotalAttendPerson()
		{
			int num = 0;
			if (m_topDamageList != null && m_topDamageList.damages != null)
			{
				using (List<GuildBossDamage>.Enumerator enumerator = m_topDamageList.damages.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GuildBossDamage guildBossDamage = enumerator.Current;
						num += guildBossDamage.joinCount;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// As soon as the server signals the start, the guild boss scene loads.
		/// </summary>
		void recvGuildBossStart(CMessage msg)
		{
			MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.GuildBossSceneID, 0f, false);
		}

		/// <summary>
		/// Clears all three land caches and the fought land. The -999 timestamps let each land
		/// getter request on its next call.
		/// </summary>
		void clearLandWar()
		{
			m_landsSelf = null;
			m_landsOther = null;
			m_landsWarRecords = null;
			m_lastRequestLandsSelfTime = -999f;
			m_lastRequestLandsOtherTime = -999f;
			m_lastRequestLandWarRecordsTime = -999f;
			m_lastFightLand = null;
		}

		/// <summary>
		/// Returns the land at index in the cached own-land list. It returns null when nothing is
		/// cached yet or index is past the end. LandsSelf is requested when forced or uncached, at
		/// most once every 5 seconds of real time. The reply is stored by recvLandsSelfList.
		/// </summary>
		public Land getSelfLand(int index, bool forceRefresh)
		{
			if (forceRefresh || m_landsSelf == null)
			{
				if (Time.realtimeSinceStartup - m_lastRequestLandsSelfTime >= 5f)
				{
					m_lastRequestLandsSelfTime = Time.realtimeSinceStartup;
					MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.LandsSelf);
				}
			}
			if (m_landsSelf != null && m_landsSelf.lands != null && m_landsSelf.lands.Count > index)
			{
				return m_landsSelf.lands[index];
			}
			return null;
		}

		/// <summary>
		/// Same caching and 5-second throttle as getSelfLand, for the LandsOther list.
		/// </summary>
		public Land getOtherLand(int index, bool forceRefresh)
		{
			if (forceRefresh || m_landsOther == null)
			{
				if (Time.realtimeSinceStartup - m_lastRequestLandsOtherTime >= 5f)
				{
					m_lastRequestLandsOtherTime = Time.realtimeSinceStartup;
					MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.LandsOther);
				}
			}
			if (m_landsOther != null && m_landsOther.lands != null && m_landsOther.lands.Count > index)
			{
				return m_landsOther.lands[index];
			}
			return null;
		}

		/// <summary>
		/// Unlike the land getters, this requests every time 5 seconds have passed, even with a
		/// cached list. It returns the current records, possibly null.
		/// </summary>
		public LandWarRecordList getLandWarRecordList()
		{
			if (Time.realtimeSinceStartup - m_lastRequestLandWarRecordsTime >= 5f)
			{
				m_lastRequestLandWarRecordsTime = Time.realtimeSinceStartup;
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.LandRecord);
			}
			return m_landsWarRecords;
		}

		/// <summary>
		/// True when the own land is cached and current server time has reached its nextBoxOpenTime
		/// after conversion by utcToLocalTime.
		/// </summary>
		public bool isSelfLandBoxOpen(int index)
		{
			Land selfLand = getSelfLand(index, false);
			return selfLand != null && MonoSingleton<NetMng>.Instance.CurServerTime32 >= MonoSingleton<NetMng>.Instance.utcToLocalTime(selfLand.nextBoxOpenTime);
		}

		/// <summary>
		/// Checks own-land indices 0 to 2 only and stops at the first open box. Each getSelfLand
		/// call here can also trigger the throttled list request.
		/// </summary>
		public bool hasSelfLandBoxOpen()
		{
			uint now = MonoSingleton<NetMng>.Instance.CurServerTime32;
			for (int i = 0; i < 3; i++)
			{
				Land selfLand = getSelfLand(i, false);
				if (selfLand != null && now >= MonoSingleton<NetMng>.Instance.utcToLocalTime(selfLand.nextBoxOpenTime))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stops the UI timer and shows the win window with m_lastFightLand after a 2-second delay.
		/// This method sends nothing to the server.
		/// </summary>
		public void winLandWar()
		{
			IBaseUI<UITime>.Instance.stop();
			base.StartCoroutine(delayWinLandWar());
		}

		/// <summary>
		/// clearWithoutLogin calls StopAllCoroutines, which cancels this pending window.
		/// </summary>
		IEnumerator delayWinLandWar()
		{
			yield return new WaitForSeconds(2f);
			IBaseUI<UIWinLandWar>.simpleShow(m_lastFightLand, 0, 0);
			yield break;
		}

		/// <summary>
		/// Stops the timer and schedules the lose window in 2 seconds. It reports the defeat with a
		/// LandFinish that carries only baseID, dbid and isWin false. m_lastFightLand must have
		/// been set by recvLandStart; when it is null, this throws.
		/// </summary>
		public void loseLandWar()
		{
			IBaseUI<UITime>.Instance.stop();
			base.StartCoroutine(delayLoseLandWar());
			Land land = new Land();
			land.baseID = m_lastFightLand.baseID;
			land.dbid = m_lastFightLand.dbid;
			land.isWin = false;
			MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.LandFinish, land);
		}

		IEnumerator delayLoseLandWar()
		{
			yield return new WaitForSeconds(2f);
			IBaseUI<UILose>.simpleShow(0, 0, 0);
			yield break;
		}

		/// <summary>
		/// Replaces the own-land list whole and broadcasts lLandUpdate.
		/// </summary>
		void recvLandsSelfList(CMessage msg)
		{
			m_landsSelf = (LandList)msg.GetProtoObj(typeof(LandList));
			sendMsg(new CMessage(CmdEnum.lLandUpdate));
		}

		void recvLandsOtherList(CMessage msg)
		{
			m_landsOther = (LandList)msg.GetProtoObj(typeof(LandList));
			sendMsg(new CMessage(CmdEnum.lLandUpdate));
		}

		/// <summary>
		/// Stores the land being fought and refreshes its owner's vocation data. It then loads the
		/// scene whose ID is the land's baseID. The win and lose flows later read this stored land.
		/// </summary>
		void recvLandStart(CMessage msg)
		{
			m_lastFightLand = (Land)msg.GetProtoObj(typeof(Land));
			m_lastFightLand.ownerInfo.updateVocationData();
			MonoSingleton<SceneMng>.Instance.loadSceneAsync(m_lastFightLand.baseID, 0f, false);
		}

		/// <summary>
		/// Copies only the new buffSet onto the cached land with the same dbid. It returns early
		/// when the other-land list is not cached. lLandBuffUpdate is still sent when no land
		/// matched.
		/// </summary>
		void recvLandRefreshBuff(CMessage msg)
		{
			if (m_landsOther == null || m_landsOther.lands == null)
			{
				return;
			}
			Land land = (Land)msg.GetProtoObj(typeof(Land));
			foreach (Land current in m_landsOther.lands)
			{
				if (current.dbid == land.dbid)
				{
					current.buffSet = land.buffSet;
					break;
				}
			}
			sendMsg(new CMessage(CmdEnum.lLandBuffUpdate));
		}

		void recvLandRecords(CMessage msg)
		{
			m_landsWarRecords = (LandWarRecordList)msg.GetProtoObj(typeof(LandWarRecordList));
			sendMsg(new CMessage(CmdEnum.lLandUpdate));
		}

		/// <summary>
		/// Rebuilds LevelNeedExpList from comma-separated text. Empty lines and lines starting with
		/// '#' are skipped. The second field of every other line is the experience for the next
		/// level, so the Nth parsed line is level N, and MaxLevel equals the number of parsed
		/// lines. A line whose split or parse throws is skipped and reported with its 1-based line
		/// number, which moves later levels down one place. A null reader just leaves the list
		/// empty.
		/// </summary>
		public void loadLevelTable(StringReader reader)
		{
			LevelNeedExpList.Clear();
			if (reader != null)
			{
				int num = 0;
				string text;
				while ((text = reader.ReadLine()) != null)
				{
					num++;
					if (text.Length > 0 && text[0] != '#')
					{
						try
						{
							string[] array = text.Split(new char[]
							{
								','
							});
							// Field index 1 is read, so a line needs at least two fields; a
							// shorter one ends in the catch.
							LevelNeedExpList.Add((uint)ConfigUtility.ParseInt(array[1].Trim()));
						}
						catch (Exception arg)
						{
							d.DebugLog.Log(d.A.b, string.Format("loadTable(UpgradeExpTable) has wrong line({0}):{1}\n whole error info:{2}", num, text, arg));
						}
					}
				}
				// The reader is closed only after all lines are consumed.
				reader.Close();
			}
		}

		/// <summary>
		/// Levels are 1-based: level 1 reads index 0. Any level below 1 or above MaxLevel gives 0.
		/// </summary>
		public uint getLevelExp(int level)
		{
			if (level >= 1 && level <= this.MaxLevel)
			{
				return this.LevelNeedExpList[level - 1];
			}
			return 0U;
		}

		/// <summary>
		/// Only Clear calls this, and clearWithoutLogin does not, so the server list and the
		/// return-to-select flag survive a role-level reset.
		/// </summary>
		void clearLogin()
		{
			m_serverInfoList = null;
			m_isReturnSelectRole = false;
			m_enterGameStartTime = 0U;
		}

		public int MaxLevel
		{
			get
			{
				return LevelNeedExpList.Count;
			}
		}

		/// <summary>
		/// Adds the current account's game server and role to the history config and then writes
		/// the config. It also reports the selected role to PlatformMng. It needs a current login,
		/// a chosen game server and m_roleInfo to be set.
		/// </summary>
		void saveLoginCfg()
		{
			MonoSingleton<Config>.Instance.addHistoryServerCfg(MonoSingleton<NetMng>.Instance.m_curLoginInfo.account, MonoSingleton<NetMng>.Instance.m_curGameServerInfo, false);
			MonoSingleton<Config>.Instance.addHistoryRoleCfg(MonoSingleton<NetMng>.Instance.m_curLoginInfo.account, MonoSingleton<NetMng>.Instance.m_curGameServerInfo.serverName, m_roleInfo, false);
			MonoSingleton<Config>.Instance.writeConfig();
			MonoSingleton<PlatformMng>.Instance.SelectRole(m_roleInfo.dbid, m_roleInfo.name, (uint)m_roleInfo.level);
		}

		/// <summary>
		/// Sets the entry time used by Update's day check, then shows a fixed story text. Config
		/// saving and the story scene load happen only inside the window's callback.
		/// </summary>
		public void startEnterStoryMap()
		{
			m_enterGameStartTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
			string info = "帝国历134年\n在无尽的绝望中，鹰之军团的团长格里菲斯受到神之使徒的诱惑，使用了魔王之魂召唤了血狱降临\n在血狱中格里菲斯将自己一生的心血——鹰之军团当成了祭品进行蚀之刻仪式\n第五魔王——费蒙特诞生了";
			Action callback = delegate
			{
				saveLoginCfg();
				MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.StorySceneID, 0f, true);
			};
			IBaseUI<UIStorySimple>.simpleShow(info, callback, 0);
		}

		/// <summary>
		/// Same entry time and config save as the story path, but it goes straight to the town
		/// scene and requests the store item list.
		/// </summary>
		public void startEnterTown()
		{
			m_enterGameStartTime = MonoSingleton<NetMng>.Instance.CurServerTime32;
			saveLoginCfg();
			MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID, 0f, true);
			MonoSingleton<LocalMng>.Instance.getStoreItemList();
		}

		void clearMail()
		{
			// Nulls the mail list and sets the time to -999, so the next getMailList call requests
			// immediately.
			m_mailList = null;
			m_lastRequestMailTime = -999f;
		}

		/// <summary>
		/// Returns the cached list, or null while waiting. Once a list is cached, it is not
		/// requested again here. While uncached, a request goes out at most every 5 seconds of
		/// Time.time, which is scaled game time rather than real time.
		/// </summary>
		public MailList getMailList()
		{
			if (m_mailList != null)
			{
				return m_mailList;
			}
			if (Time.time - m_lastRequestMailTime > 5f)
			{
				m_lastRequestMailTime = Time.time;
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GetMailList);
			}
			return null;
		}

		void recvMailList(CMessage msg)
		{
			m_mailList = (MailList)msg.GetProtoObj(typeof(MailList));
			sendMsg(new CMessage(CmdEnum.lMailUpdate));
		}

		/// <summary>
		/// Applies one mail notice. A null title means delete the mail with that dbid. Otherwise
		/// the mail replaces the entry with the same dbid, or is appended with HasNew set. While no
		/// list is cached the notice is dropped, and because the cache is read through getMailList,
		/// that case also starts the throttled list request.
		/// </summary>
		void recvMailUpdate(Mail mail)
		{
			MailList mailList = getMailList();
			if (mailList == null)
			{
				return;
			}
			if (mail.title == null)
			{
				if (mailList.mails == null)
				{
					return;
				}
				int i = 0;
				int count = mailList.mails.Count;
				while (i < count)
				{
					if (mailList.mails[i].dbid == mail.dbid)
					{
						mailList.mails.RemoveAt(i);
						break;
					}
					i++;
				}
			}
			else if (mailList.mails == null)
			{
				mailList.mails = new List<Mail>();
				mailList.mails.Add(mail);
			}
			else
			{
				bool flag = false;
				int j = 0;
				int count2 = mailList.mails.Count;
				while (j < count2)
				{
					if (mailList.mails[j].dbid == mail.dbid)
					{
						flag = true;
						mailList.mails[j] = mail;
						break;
					}
					j++;
				}
				if (!flag)
				{
					mailList.mails.Add(mail);
					mailList.HasNew = true;
				}
			}
			sendMsg(new CMessage(CmdEnum.lMailUpdate));
		}

		/// <summary>
		/// Clears map lists and zeroes both progress arrays in place, so they keep their 10 slots.
		/// It resets the chosen difficulty to 1 and the request time to -999.
		/// </summary>
		void clearMap()
		{
			m_mapDatasList.Clear();
			int i = 0;
			int num = m_lastFinishMapBaseIDs.Length;
			while (i < num)
			{
				m_lastFinishMapBaseIDs[i] = 0;
				m_lastHistoryFinishMapBaseIDs[i] = 0;
				i++;
			}
			m_lastWinCostTime = 0;
			m_lastWinStarCount = 0;
			m_lastChooseMapDifficulty = 1;
			m_lastFightMap = null;
			m_lastFightReward = null;
			m_lastRequestMapListTime = -999f;
			m_lastRequestMapDifficulty = 0;
			m_lastRequestMapSection = 0;
			m_openedMapChests = null;
		}

		/// <summary>
		/// Returns the cached MapList for the pair, or null while it is being requested. A GetMaps
		/// request goes out at once when the pair differs from the last requested one. For the same
		/// pair, it waits until 5 seconds have passed on m_lastRequestSignInTime. The chest list is
		/// requested alongside until m_openedMapChests has been received.
		/// </summary>
		public MapList getMapList(int difficulty, int section)
		{
			int i = 0;
			int count = m_mapDatasList.Count;
			while (i < count)
			{
				MapList mapList = m_mapDatasList[i];
				if (mapList.difficulty == difficulty && mapList.section == section)
				{
					return mapList;
				}
				i++;
			}
			if (m_lastRequestMapDifficulty != difficulty || m_lastRequestMapSection != section || Time.realtimeSinceStartup - m_lastRequestSignInTime >= 5f)
			{
				m_lastRequestSignInTime = Time.realtimeSinceStartup;
				m_lastRequestMapDifficulty = difficulty;
				m_lastRequestMapSection = section;
				MapList mapList = new MapList();
				mapList.difficulty = difficulty;
				mapList.section = section;
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GetMaps, mapList);
				if (m_openedMapChests == null)
				{
					MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.MapChestList);
				}
			}
			return null;
		}

		/// <summary>
		/// Linear scan of the scene table for the map at difficulty, section and index. It returns
		/// null when none exists, such as one past a section's last map; the progress methods use
		/// that to detect a section's end.
		/// </summary>
		public SceneInfoTab getMapBase(int difficulty, int section, int index)
		{
			Dictionary<int, SceneInfoTab> table = MonoSingleton<ResTableMng>.Instance.getTable<SceneInfoTab>();
			using (Dictionary<int, SceneInfoTab>.Enumerator enumerator = table.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, SceneInfoTab> current = enumerator.Current;
					if (current.Value.difficulty == difficulty && current.Value.section == section && current.Value.index == index)
					{
						return current.Value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Highest section number used in the difficulty. It is 1 even when the difficulty has no
		/// maps.
		/// </summary>
		public int getMapMaxScetion(int difficulty)
		{
			int result = 1;
			Dictionary<int, SceneInfoTab> table = MonoSingleton<ResTableMng>.Instance.getTable<SceneInfoTab>();
			using (Dictionary<int, SceneInfoTab>.Enumerator enumerator = table.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, SceneInfoTab> current = enumerator.Current;
					if (current.Value.difficulty == difficulty && current.Value.section > result)
					{
						result = current.Value.section;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Number of scene table entries in the difficulty, across all sections.
		/// </summary>
		public int getMapMaxCount(int difficulty)
		{
			int num = 0;
			Dictionary<int, SceneInfoTab> table = MonoSingleton<ResTableMng>.Instance.getTable<SceneInfoTab>();
			using (Dictionary<int, SceneInfoTab>.Enumerator enumerator = table.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, SceneInfoTab> current = enumerator.Current;
					if (current.Value.difficulty == difficulty)
					{
						num++;
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Zero-based position of a map among the existing maps of its difficulty. Earlier sections
		/// are probed for indices 1 to 99, and the map's own section up to its index. For example,
		/// with section 1 holding indices 1 to 5 and the map at section 2 index 3, 5 + 3 = 8 maps
		/// are found, minus one gives 7. A mapID of 0 gives -1.
		/// </summary>
		public int getMapGlobalIndexInDifficulty(int mapID)
		{
			if (mapID == 0)
			{
				return -1;
			}
			SceneInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(mapID);
			int difficulty = info.difficulty;
			int num = info.section;
			int num2 = info.index;
			int num3 = -1;
			Dictionary<int, SceneInfoTab> table = MonoSingleton<ResTableMng>.Instance.getTable<SceneInfoTab>();
			for (int i = 1; i <= num; i++)
			{
				int num4 = (i != num) ? 99 : num2;
				for (int j = 1; j <= num4; j++)
				{
					int curMapID = SceneInfoTab.getMapID(difficulty, i, j);
					if (table.ContainsKey(curMapID))
					{
						num3++;
					}
				}
			}
			return num3;
		}

		/// <summary>
		/// Counts existing maps from fromMapID to toMapID inclusive, in section and index order,
		/// probing up to index 99 in the sections in between. For example, from section 1 index 4
		/// to section 2 index 2, with section 1 ending at 5, it counts 4, 5, then 1, 2: 4. The same
		/// map gives 1. Different difficulties, or from's id above to's, log a warning and return
		/// 0.
		/// </summary>
		public int getMapCountBetweenTwoMap(int fromMapID, int toMapID)
		{
			if (fromMapID == 0 || toMapID == 0)
			{
				return 0;
			}
			SceneInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(fromMapID);
			SceneInfoTab info2 = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(toMapID);
			if (info.difficulty != info2.difficulty)
			{
				Debug.LogWarning("getMapCountBetweenTwoMap error: " + fromMapID + "  " + toMapID);
				return 0;
			}
			if (info.id > info2.id)
			{
				Debug.LogWarning("getMapCountBetweenTwoMap error: " + fromMapID + "  " + toMapID);
				return 0;
			}
			int difficulty = info.difficulty;
			int num = info.section;
			int num2 = info.index;
			int num3 = info2.section;
			int num4 = info2.index;
			int num5 = 0;
			Dictionary<int, SceneInfoTab> table = MonoSingleton<ResTableMng>.Instance.getTable<SceneInfoTab>();
			for (int i = num; i <= num3; i++)
			{
				int num6 = (i != num) ? 1 : num2;
				int num7 = (i != num3) ? 99 : num4;
				for (int j = num6; j <= num7; j++)
				{
					int mapID = SceneInfoTab.getMapID(difficulty, i, j);
					if (table.ContainsKey(mapID))
					{
						num5++;
					}
				}
			}
			return num5;
		}

		/// <summary>
		/// Returns the last finished map of the difficulty, or 0 when none. As a side effect it
		/// calls getMapList for that map's section, or section 1, so its data keeps loading.
		/// difficulty indexes a 10-slot array, so it must be 0 to 9.
		/// </summary>
		public int getLastFinishMapBaseID(int difficulty)
		{
			if (m_lastFinishMapBaseIDs[difficulty] == 0)
			{
				getMapList(difficulty, 1);
				return 0;
			}
			SceneInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(m_lastFinishMapBaseIDs[difficulty]);
			getMapList(difficulty, info.section);
			return m_lastFinishMapBaseIDs[difficulty];
		}

		/// <summary>
		/// Same as getLastFinishMapBaseID, but reads the history array.
		/// </summary>
		public int getLastHistoryFinishMapBaseID(int difficulty)
		{
			if (m_lastHistoryFinishMapBaseIDs[difficulty] == 0)
			{
				getMapList(difficulty, 1);
				return 0;
			}
			SceneInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(m_lastHistoryFinishMapBaseIDs[difficulty]);
			getMapList(difficulty, info.section);
			return m_lastHistoryFinishMapBaseIDs[difficulty];
		}

		/// <summary>
		/// Newest playable map. That is the next index after the last finished map, or else the
		/// first map of the next section. If the last finished map closes the final section, that
		/// map itself is returned. With nothing finished, it returns section 1 index 1. For
		/// example, last finished 2-5, with section 2 ending at 5 and 3 sections, gives 3-1.
		/// </summary>
		public SceneInfoTab getLastUnLockMap(int difficulty)
		{
			if (m_lastFinishMapBaseIDs[difficulty] == 0)
			{
				getMapList(difficulty, 1);
				return getMapBase(difficulty, 1, 1);
			}
			SceneInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(m_lastFinishMapBaseIDs[difficulty]);
			getMapList(difficulty, info.section);
			SceneInfoTab mapBase = getMapBase(info.difficulty, info.section, info.index + 1);
			if (mapBase != null)
			{
				return mapBase;
			}
			if (getMapMaxScetion(difficulty) == info.section)
			{
				return info;
			}
			return getMapBase(info.difficulty, info.section + 1, 1);
		}

		/// <summary>
		/// A map counts as unlocked when its table id is at or below the newest playable map's id.
		/// That holds only if ids rise along section and index order.
		/// </summary>
		public bool isMapUnlock(int mapID)
		{
			SceneInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(mapID);
			getMapList(info.difficulty, info.section);
			return mapID <= getLastUnLockMap(info.difficulty).id;
		}

		/// <summary>
		/// True when the section's map list is cached and non-empty, and no table map follows the
		/// index of its last entry. While the list is still being requested, this returns false.
		/// </summary>
		public bool isFinishSection(int difficulty, int section)
		{
			MapList mapList = getMapList(difficulty, section);
			return mapList != null && mapList.maps != null && mapList.maps.Count > 0 && getMapBase(difficulty, section, mapList.maps[mapList.maps.Count - 1].index + 1) == null;
		}

		/// <summary>
		/// Stops the timer, stores the result figures and resets m_lastSFightScore. It then queues
		/// a BattleFinish with the current scene ID as the map baseID. The reply is routed to
		/// recvMapBattleFinish by onPostNetMsg.
		/// </summary>
		public void winMap(int costTime, int starCount, int score3Need, int score2Need, List<Item> dropItems, List<uint> armsDbids)
		{
			IBaseUI<UITime>.Instance.stop();
			m_lastWinCostTime = costTime;
			m_lastWinStarCount = starCount;
			m_lastScore3Need = score3Need;
			m_lastScore2Need = score2Need;
			m_lastSFightScore = 0;
			Map map = new Map();
			map.baseID = MonoSingleton<SceneMng>.Instance.m_curSceneID;
			map.starCount = starCount;
			map.allowDropItems = dropItems;
			map.armsDbids = armsDbids;
			MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.BattleFinish, map);
		}
	}
}
