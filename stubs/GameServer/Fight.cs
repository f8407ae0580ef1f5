// Stand-in for the game's servers: campaign maps and battles, arena, territories, guild boss and comrades
using System;
using System.Collections.Generic;
using System.Linq;
using GameNet.Protocol;
using SOLVATOR.Scripts;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		Dictionary<uint, GuildBossDamage> m_bossDamages = new Dictionary<uint, GuildBossDamage>();

		// map id = difficulty * 10000 + section * 100 + index: the last map ever passed of a difficulty
		int getLastHistoryFinish(Player p, int difficulty)
		{
			int last = 0;
			foreach (int id in p.m_maps.Keys)
			{
				last = id / 10000 == difficulty ? Math.Max(last, id) : last;
			}
			return last;
		}

		// MapList{difficulty, section}: the maps passed in it
		void onGetMaps(Conn c, Player p, CMessage msg)
		{
			MapList req = (MapList)msg.GetProtoObj(typeof(MapList));
			MapList list = new MapList { difficulty = req.difficulty, section = req.section, maps = new List<Map>() };
			foreach (Map map in p.m_maps.Values)
			{
				if (map.baseID / 100 == req.difficulty * 100 + req.section)
				{
					list.maps.Add(map);
				}
			}
			list.maps.Sort((x, y) => x.baseID - y.baseID);
			int last;
			p.m_lastFinish.TryGetValue(req.difficulty, out last);
			list.lastFinishMapBaseID = last;
			list.lastHistoryFinishMapBaseID = getLastHistoryFinish(p, req.difficulty);
			c.send(CmdEnum.GetMaps, list);
		}

		void sendMaps(Conn c, Player p, int difficulty, int section)
		{
			CMessage msg = new CMessage();
			msg.SetProtoObj(CmdEnum.GetMaps, new MapList { difficulty = difficulty, section = section });
			onGetMaps(c, p, msg);
		}

		// SceneTable col 14: the fatigue a map costs
		CommonFlagData getMapCost(int baseID)
		{
			string[] row = findRow("SceneTable", baseID);
			return new CommonFlagData(CommonFlag.eFatigue, row != null && row.Length > 14 ? int.Parse("0" + row[14].Trim()) : 0);
		}

		// Map{baseID} (also Dcmb, Emzc, Flzd, Lhmy and guild mission maps): refused above the role's level (SceneTable col 15)
		// or with the day's tries of its group used (col 11 "group:count": the passes of the group's maps, as the town screens
		// count them; Lhmy floors go by its resets); else its fatigue, then the client loads the map
		void onBattleStart(Conn c, Player p, CMessage msg)
		{
			Map req = (Map)msg.GetProtoObj(typeof(Map));
			List<string[]> scenes = readTable("SceneTable");
			string[] row = scenes.Find(s => int.Parse(s[0].Trim()) == req.baseID);
			string tries = row == null || req.baseID / 10000 == (int)MapType.eMapNightmare ? "" : row[11].Trim();
			Map passed;
			if (row != null && p.m_role.level < int.Parse("0" + row[15].Trim()))
			{
				c.tip(0, "等级不足" + row[15].Trim() + "级");
				return;
			}
			if (tries != "" && scenes.Where(s => s[11].Trim() == tries).Sum(s => p.m_maps.TryGetValue(int.Parse(s[0].Trim()), out passed) ? (int)(passed.hadPassCount ?? 0) : 0) >= int.Parse(tries.Split(':')[1]))
			{
				c.tip(0, "今日进入次数已用完");
				return;
			}
			List<Item> changed = new List<Item>();
			if (!pay(c, p, getMapCost(req.baseID), changed))
			{
				return;
			}
			pushChanges(c, p, changed);
			c.send(CmdEnum.BattleStart, new Map { baseID = req.baseID, armsDbids = req.armsDbids });
		}

		// a won battle's exp: half of what the role's level needs (LevelTable col 1), two wins a level
		uint getBattleExp(Player p)
		{
			string[] row = findRow("LevelTable", p.m_role.level);
			return row == null ? 50u : Math.Max(50u, uint.Parse(row[1].Trim()) / 2);
		}

		// Map{baseID, starCount, allowDropItems}: a campaign map (id >= 10000) recorded, its exp, 500 gold and the drops;
		// and what it offers (addOffers)
		void onBattleFinish(Conn c, Player p, CMessage msg)
		{
			Map req = (Map)msg.GetProtoObj(typeof(Map));
			Map map;
			if (!p.m_maps.TryGetValue(req.baseID, out map))
			{
				map = new Map { baseID = req.baseID, hadPassCount = 0 };
				if (req.baseID >= 10000)
				{
					p.m_maps[req.baseID] = map;
				}
			}
			if (req.baseID >= 10000)
			{
				p.m_lastFinish[req.baseID / 10000] = Math.Max(req.baseID, getLastFinish(p, req.baseID / 10000));
			}
			map.starCount = Math.Max(map.starCount, req.starCount);
			map.hadPassCount++;
			p.m_battleWins++;
			gainTitles(p, req.baseID);
			MapDoneReward done = new MapDoneReward { exp = getBattleExp(p), money = 500, rewardItems = req.allowDropItems };
			addOffers(p, req, done);
			// an elite campaign map won without the flip card offers StoreTable's draws of type 8
			if (done.lotteryViewItems == null && req.baseID / 10000 == 2)
			{
				done.buyLotteryItems = getStoreRows().Values.Where(row => row[2].Trim() == "8").Select(row => getStoreItem(p, int.Parse(row[0]))).ToList();
			}
			p.m_lastReward = done;
			List<Item> changed = new List<Item>();
			gain(p, new CommonFlagData(CommonFlag.eExp, (int)done.exp), changed);
			gain(p, new CommonFlagData(CommonFlag.eCoin, 500), changed);
			gainLhmyMoney(p, req.baseID, changed);
			foreach (Item item in req.allowDropItems ?? new List<Item>())
			{
				gain(p, new CommonFlagData(item.baseID, (int)(item.curCount ?? 1)), changed);
			}
			pushChanges(c, p, changed);
			// the win and the level it may bring count in the missions
			c.notice(NoticeEnum.MissionUpdate, getMissions(p, 0));
			if (req.baseID >= 10000)
			{
				c.notice(NoticeEnum.MapUpdate, map);
			}
			c.send(CmdEnum.BattleFinish, done);
		}

		void onMapChestList(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.MapChestList, new MapChestList { chests = p.m_chests });
		}

		// MapChest{baseID}: opened once, the items of its group (MapChestTable col 3, ItemGroupTable col 1)
		void onMapChest(Conn c, Player p, CMessage msg)
		{
			MapChest req = (MapChest)msg.GetProtoObj(typeof(MapChest));
			string[] row = findRow("MapChestTable", req.baseID);
			string[] group = row == null ? null : findRow("ItemGroupTable", int.Parse(row[3].Trim()));
			if (group == null || p.m_chests.Exists(ch => ch.baseID == req.baseID))
			{
				c.tip(0, group == null ? "宝箱不存在" : "宝箱已领取");
				return;
			}
			MapChest chest = new MapChest { baseID = req.baseID, isOpen = true };
			p.m_chests.Add(chest);
			reward(c, p, CommonFlagData.parseItemArray(group[1].Trim()) ?? new CommonFlagData[0]);
			c.send(CmdEnum.MapChest, chest);
		}

		// a passed map swept for its cost: its reward without the fight
		MapDoneReward sweep(Conn c, Player p, int baseID, CommonFlagData cost)
		{
			Map map;
			List<Item> changed = new List<Item>();
			if (!p.m_maps.TryGetValue(baseID, out map))
			{
				c.tip(0, "关卡未通关");
				return null;
			}
			if (!pay(c, p, cost, changed))
			{
				return null;
			}
			map.hadPassCount++;
			MapDoneReward done = new MapDoneReward { exp = getBattleExp(p), money = 500 };
			gain(p, new CommonFlagData(CommonFlag.eExp, (int)done.exp), changed);
			gain(p, new CommonFlagData(CommonFlag.eCoin, 500), changed);
			gainLhmyMoney(p, baseID, changed);
			pushChanges(c, p, changed);
			c.notice(NoticeEnum.MapUpdate, map);
			return done;
		}

		// Map{baseID}: for the map's fatigue
		void onSweepMap(Conn c, Player p, CMessage msg)
		{
			int baseID = ((Map)msg.GetProtoObj(typeof(Map))).baseID;
			MapDoneReward done = sweep(c, p, baseID, getMapCost(baseID));
			if (done != null)
			{
				c.send(CmdEnum.SweepMap, new SweepMapRewardList { rewards = new List<MapDoneReward> { done } });
			}
		}

		int getLastFinish(Player p, int difficulty)
		{
			int last;
			p.m_lastFinish.TryGetValue(difficulty, out last);
			return last;
		}

		// Lhmy, Map{baseID the section's first floor}: the floors from the current one to the best ever, the script's diamonds each
		void onLhmySweep(Conn c, Player p, CMessage msg)
		{
			int first = ((Map)msg.GetProtoObj(typeof(Map))).baseID;
			int difficulty = first / 10000;
			SweepMapRewardList list = new SweepMapRewardList { rewards = new List<MapDoneReward>() };
			for (int id = Math.Max(first, getLastFinish(p, difficulty) + 1); id <= getLastHistoryFinish(p, difficulty) && id / 100 == first / 100; id++)
			{
				MapDoneReward done = sweep(c, p, id, new CommonFlagData(CommonFlag.eIngot, CSVipCfg.SweepLhmyIngot));
				if (done == null)
				{
					break;
				}
				p.m_lastFinish[difficulty] = id;
				list.rewards.Add(done);
			}
			sendMaps(c, p, difficulty, first / 100 % 100);
			c.send(CmdEnum.LhmySweep, list);
		}

		// Lhmy reset: the day's resets start the floors again (the best ever stays)
		void onLhmyReset(Conn c, Player p, CMessage msg)
		{
			if ((p.m_role.lhmyTodayRemainResetCount ?? 0) <= 0)
			{
				c.tip(0, "今日重置次数已用完");
				return;
			}
			p.m_role.lhmyTodayRemainResetCount--;
			p.m_lastFinish[(int)MapType.eMapNightmare] = 0;
			pushRole(c, p);
			sendMaps(c, p, (int)MapType.eMapNightmare, 1);
			c.send(CmdEnum.LhmyReset);
		}

		// Map{buffSet}: the buff chosen after a battle goes with the next one
		void onChooseBuff(Conn c, Player p, CMessage msg)
		{
			Map req = (Map)msg.GetProtoObj(typeof(Map));
			c.send(CmdEnum.ChooseBuff, new Map { baseID = req.baseID, buffSet = req.buffSet });
		}

		// ProtoInt{param the n-th revive}: 10 diamonds each
		void onMapReborn(Conn c, Player p, CMessage msg)
		{
			ProtoInt req = (ProtoInt)msg.GetProtoObj(typeof(ProtoInt));
			List<Item> changed = new List<Item>();
			if (pay(c, p, new CommonFlagData(CommonFlag.eIngot, 10 * Math.Max(1, req.param)), changed))
			{
				pushChanges(c, p, changed);
				c.send(CmdEnum.MapReborn, req);
			}
		}

		// comrades for a Flzd battle: the other roles, as many as one reply holds
		void onFlzdArmsListGet(Conn c, Player p, CMessage msg)
		{
			List<RoleInfo> roles = new List<RoleInfo>();
			foreach (Player other in getPlayers())
			{
				if (other != p)
				{
					roles.Add(other.m_role);
				}
			}
			c.send(CmdEnum.FlzdArmsListGet, new RoleInfoList { roleInfos = fit(roles) });
		}

		// the leading items that one reply holds (its body at most RecvBufferSize bytes)
		static List<T> fit<T>(List<T> items)
		{
			int n = 0;
			for (int size = 16; n < items.Count && (size += ProtoBody.toBytes(items[n]).Length + 4) < d.TcpSocket.RecvBufferSize; n++) { }
			return items.GetRange(0, n);
		}

		// the arena: the other roles and, while they are fewer than three, copies of the role itself as opponents
		List<RoleInfo> getPVPTargets(Player p)
		{
			List<RoleInfo> targets = new List<RoleInfo>();
			foreach (Player other in getPlayers())
			{
				if (other != p)
				{
					targets.Add(other.m_role);
				}
			}
			for (int i = 1; targets.Count < 3; i++)
			{
				targets.Add(copyRole(p, i, "挑战者"));
			}
			return targets;
		}

		// a stand-in opponent: the role's own heroes under another name and dbid
		RoleInfo copyRole(Player p, int i, string name)
		{
			RoleInfo copy = ProtoBuf.Serializer.DeepClone(p.m_role);
			copy.dbid = 0xff00u + (uint)i;
			copy.name = name + i;
			return copy;
		}

		// the arena ladders, the roles' dbids from the first rank: a role not on one yet comes in last
		List<uint>[] m_pvpLadders = { new List<uint>(), new List<uint>() };

		List<uint> getLadder(TopType type)
		{
			List<uint> ladder = m_pvpLadders[type == TopType.ePVP ? 0 : 1];
			foreach (Player other in getPlayers())
			{
				if (!ladder.Contains(other.m_role.dbid))
				{
					ladder.Add(other.m_role.dbid);
				}
			}
			return ladder;
		}

		// a role's rank on the ladder, its best kept (pvpMaxRank, pvpMaxRank2); a stand-in opponent's below the roles
		uint getPVPRank(RoleInfo r, TopType type)
		{
			List<uint> ladder = getLadder(type);
			int at = ladder.IndexOf(r.dbid);
			uint rank = at >= 0 ? (uint)at + 1 : (uint)ladder.Count + r.dbid - 0xff00u;
			if (at >= 0 && type == TopType.ePVP && (r.pvpMaxRank == 0 || rank < r.pvpMaxRank))
			{
				r.pvpMaxRank = rank;
			}
			if (at >= 0 && type == TopType.ePVP2 && (r.pvpMaxRank2 == 0 || rank < r.pvpMaxRank2))
			{
				r.pvpMaxRank2 = rank;
			}
			return rank;
		}

		// the opponents' cards; the role (its best rank) pushed along
		void refreshTargets(Conn c, Player p, CmdEnum cmd, TopType type)
		{
			TopPage page = new TopPage { topType = type, topInfos = new List<TopInfo>() };
			foreach (RoleInfo target in getPVPTargets(p))
			{
				page.topInfos.Add(getTopInfo(target, type));
			}
			getPVPRank(p.m_role, type);
			pushRole(c, p);
			c.send(cmd, page);
		}

		void onPVPRefreshTargets(Conn c, Player p, CMessage msg)
		{
			refreshTargets(c, p, CmdEnum.PVPRefreshTargets, TopType.ePVP);
		}

		void onPVPRefreshTargets2(Conn c, Player p, CMessage msg)
		{
			refreshTargets(c, p, CmdEnum.PVPRefreshTargets2, TopType.ePVP2);
		}

		// TopInfo{dbid}: the opponent's role, one of the day's fights
		void startPVP(Conn c, Player p, CMessage msg, CmdEnum cmd)
		{
			TopInfo req = (TopInfo)msg.GetProtoObj(typeof(TopInfo));
			RoleInfo target = getPVPTargets(p).Find(t => t.dbid == req.dbid);
			RoleInfo r = p.m_role;
			uint? remain = cmd == CmdEnum.PVPStart ? r.pvpRemainCount : r.pvpRemainCount2;
			if (target == null || (remain ?? 0) == 0)
			{
				c.tip(0, target == null ? "对手不存在" : "今日挑战次数已用完");
				return;
			}
			if (cmd == CmdEnum.PVPStart)
			{
				r.pvpRemainCount--;
			}
			else
			{
				r.pvpRemainCount2--;
			}
			p.m_pvpTarget = target;
			pushRole(c, p);
			c.send(cmd, target);
		}

		void onPVPStart(Conn c, Player p, CMessage msg)
		{
			startPVP(c, p, msg, CmdEnum.PVPStart);
		}

		void onPVPStart2(Conn c, Player p, CMessage msg)
		{
			startPVP(c, p, msg, CmdEnum.PVPStart2);
		}

		// PVPRecord{isWin}: recorded (for both sides, with the ranks before), a win over a higher rank takes it (the two change
		// places), a win 10 arena points, a loss 2
		void finishPVP(Conn c, Player p, CMessage msg, int ladder, CmdEnum cmd)
		{
			PVPRecord req = (PVPRecord)msg.GetProtoObj(typeof(PVPRecord));
			TopType type = ladder == 0 ? TopType.ePVP : TopType.ePVP2;
			RoleInfo target = p.m_pvpTarget ?? p.m_role;
			PVPRecord record = new PVPRecord { topInfo1 = getTopInfo(p.m_role, type), topInfo2 = getTopInfo(target, type), isWin = req.isWin, time = now() };
			if (req.isWin && record.topInfo2.rank < record.topInfo1.rank)
			{
				getLadder(type)[(int)record.topInfo2.rank - 1] = p.m_role.dbid;
				getLadder(type)[(int)record.topInfo1.rank - 1] = target.dbid;
				getPVPRank(p.m_role, type);
			}
			p.m_pvpRecords[ladder].Insert(0, record);
			// a real opponent keeps the record too
			Player defender = findPlayer(target.dbid);
			if (defender != null && defender != p)
			{
				defender.m_pvpRecords[ladder].Insert(0, record);
			}
			MapDoneReward done = new MapDoneReward { pvpScore = req.isWin ? 10u : 2u };
			reward(c, p, new CommonFlagData[] { new CommonFlagData(CommonFlag.ePVPScore, (int)done.pvpScore) });
			// the reply opens the win screen: a loss has the client's own (UILose)
			if (req.isWin)
			{
				c.send(cmd, done);
			}
		}

		void onPVPFinish(Conn c, Player p, CMessage msg)
		{
			finishPVP(c, p, msg, 0, CmdEnum.PVPFinish);
		}

		void onPVPFinish2(Conn c, Player p, CMessage msg)
		{
			finishPVP(c, p, msg, 1, CmdEnum.PVPFinish2);
		}

		void onPVPGetRecords(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.PVPGetRecords, new PVPRecordList { pvpRecords = p.m_pvpRecords[0] });
		}

		void onPVPGetRecords2(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.PVPGetRecords2, new PVPRecordList { pvpRecords = p.m_pvpRecords[1] });
		}

		// territories: the scene table's land maps (ids 5xxxx) in turn: the first from the start, the second at the script's
		// level, the third at its VIP level; a new one's box is ready at once
		List<Land> getLands(Player p)
		{
			List<int> ids = readIds("SceneTable").FindAll(id => id / 10000 == 5);
			bool[] open = { true, p.m_role.level >= CSVipCfg.Land2NeedLevel, (p.m_role.vip ?? 0) >= CSVipCfg.Land3NeedVip };
			for (int i = p.m_lands.Count; i < ids.Count && i < open.Length && open[i]; i++)
			{
				p.m_lands.Add(new Land { baseID = ids[i], dbid = newDbid(DbidType.Land), ownerInfo = p.m_role, baseMoney = 100, lastMoneyTakeTime = now(), nextBoxOpenTime = now() });
			}
			return p.m_lands;
		}

		// the others' lands, or while there are none, lands of guards (copies of the role itself)
		List<Land> getOtherLands(Player p)
		{
			List<Land> lands = new List<Land>();
			foreach (Player other in getPlayers())
			{
				if (other != p)
				{
					lands.AddRange(getLands(other));
				}
			}
			foreach (Land land in lands.Count > 0 ? new List<Land>() : getLands(p))
			{
				RoleInfo guard = copyRole(p, lands.Count + 1, "守卫者");
				lands.Add(new Land { baseID = land.baseID, dbid = guard.dbid, ownerInfo = guard, baseMoney = land.baseMoney });
			}
			// the owners nearest the role's level first
			return lands.OrderBy(l => Math.Abs(l.ownerInfo.level - p.m_role.level)).ToList();
		}

		void onLandsSelf(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.LandsSelf, new LandList { lands = getLands(p) });
		}

		void onLandsOther(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.LandsOther, new LandList { lands = fit(getOtherLands(p)) });
		}

		// the script's price for the n-th refresh
		void onLandRefreshOther(Conn c, Player p, CMessage msg)
		{
			List<Item> changed = new List<Item>();
			if (!pay(c, p, CSVipCfg.getLandRefreshCost((int)(p.m_role.landHasRefreshCount ?? 0) + 1), changed))
			{
				return;
			}
			p.m_role.landHasRefreshCount++;
			pushChanges(c, p, changed);
			onLandsOther(c, p, msg);
		}

		// Land{baseID, dbid}: a blessing for the attack, one of BuffTable's helpful states (invincible, strong, rage, recover)
		void onLandRefreshBuff(Conn c, Player p, CMessage msg)
		{
			Land req = (Land)msg.GetProtoObj(typeof(Land));
			p.m_landBuffs[req.dbid] = new int[] { 2, 4, 6, 7 }[s_random.Next(4)];
			c.send(CmdEnum.LandRefreshBuff, new Land { baseID = req.baseID, dbid = req.dbid, buffSet = p.m_landBuffs[req.dbid] });
		}

		// Land{baseID, dbid}: the land with its owner's heroes to fight and the blessing got for it
		void onLandStart(Conn c, Player p, CMessage msg)
		{
			Land req = (Land)msg.GetProtoObj(typeof(Land));
			Land land = getOtherLands(p).Find(l => l.dbid == req.dbid);
			if (land == null || (p.m_role.landRemainAttackCount ?? 0) == 0)
			{
				c.tip(0, land == null ? "领地不存在" : "今日攻打次数已用完");
				return;
			}
			p.m_role.landRemainAttackCount--;
			pushRole(c, p);
			int buffSet;
			p.m_landBuffs.TryGetValue(land.dbid, out buffSet);
			land.buffSet = buffSet;
			// its gold on offer as the target panel counts it (UIWinLandWar shows it)
			p.m_landFight = ProtoBuf.Serializer.DeepClone(land);
			p.m_landFight.baseMoney = getLandGold(land);
			c.send(CmdEnum.LandStart, p.m_landFight);
		}

		// Land{isWin, msg}: a won attack takes the gold and diamonds its start offered (as UIWinLandWar shows them) from the
		// territory's owner; both are recorded for the owner (isWin: the attacker's; vipMoney: the gold lost, as its row shows it)
		void onLandFinish(Conn c, Player p, CMessage msg)
		{
			Land req = (Land)msg.GetProtoObj(typeof(Land));
			Land land = req.isWin && p.m_landFight != null && p.m_landFight.dbid == req.dbid ? p.m_landFight : new Land();
			foreach (Player other in getPlayers())
			{
				if (other != p && other.m_lands.Exists(l => l.dbid == req.dbid))
				{
					RoleInfo r = other.m_role;
					List<Item> changed = new List<Item>();
					gain(other, new CommonFlagData(CommonFlag.eCoin, -Math.Min(land.baseMoney, (int)(r.money ?? 0))), changed);
					gain(other, new CommonFlagData(CommonFlag.eIngot, -Math.Min(land.vipMoney, (int)(r.vipMoney ?? 0))), changed);
					if (other.m_account.m_gameConn != null)
					{
						pushRole(other.m_account.m_gameConn, other);
					}
					other.m_landRecords.Insert(0, new LandWarRecord { ownerInfo = p.m_role, time = now(), isWin = req.isWin, vipMoney = land.baseMoney, msg = req.msg });
					sendMail(other, p.m_role.name + (req.isWin ? " 攻下了你的领地" : " 攻打你的领地失败"));
				}
			}
			if (req.isWin)
			{
				reward(c, p, new CommonFlagData[] { new CommonFlagData(CommonFlag.eCoin, land.baseMoney), new CommonFlagData(CommonFlag.eIngot, land.vipMoney) });
			}
			c.send(CmdEnum.LandFinish, req);
		}

		// a land's gold: its base and what it made since the last take at the script's rate (SceneTable needLevel col 15,
		// quality col 8), as the land panels count it (a guard's land makes none)
		int getLandGold(Land land)
		{
			string[] map = findRow("SceneTable", land.baseID);
			int speed = CSVipCfg.getLandProductCoinOneHour(int.Parse(map[15]), (ItemQuality)int.Parse(map[8]));
			return land.lastMoneyTakeTime == 0 ? land.baseMoney : (int)(land.baseMoney + speed * (long)(now() - land.lastMoneyTakeTime) / 3600);
		}

		// the box of an own territory: its gold once its time has come
		void onLandBox(Conn c, Player p, CMessage msg)
		{
			Land req = (Land)msg.GetProtoObj(typeof(Land));
			Land land = getLands(p).Find(l => l.dbid == req.dbid);
			if (land == null || land.nextBoxOpenTime > now())
			{
				c.tip(0, "宝箱未开启");
				return;
			}
			int gold = getLandGold(land);
			land.nextBoxOpenTime = now() + 3600;
			land.lastMoneyTakeTime = now();
			reward(c, p, new CommonFlagData[] { new CommonFlagData(CommonFlag.eCoin, gold) });
			c.send(CmdEnum.LandsSelf, new LandList { lands = p.m_lands });
		}

		void onLandRecord(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.LandRecord, new LandWarRecordList { landWarRecords = p.m_landRecords });
		}

		void onGuildBossStart(Conn c, Player p, CMessage msg)
		{
			if (p.m_role.guildMemberInfo == null || p.m_role.guildMemberInfo.guildID == 0)
			{
				c.tip(0, "请先加入公会");
				return;
			}
			// open at the times the guild screen shows (CSVipCfg, "HH:mm-HH:mm" local time)
			string time = localNow().ToString("HH:mm");
			if (!Array.Exists(CSVipCfg.getGuildBossWarOpenTime(), t => string.CompareOrdinal(time, t.Substring(0, 5)) >= 0 && string.CompareOrdinal(time, t.Substring(6)) < 0))
			{
				c.tip(0, "公会BOSS战未到开启时间");
				return;
			}
			// each start counts once in the role's attendance (参战人次)
			GuildBossDamage joined;
			if (!m_bossDamages.TryGetValue(p.m_role.dbid, out joined))
			{
				joined = m_bossDamages[p.m_role.dbid] = new GuildBossDamage { aoiData = new TownAoiData { dbid = p.m_role.dbid, name = p.m_role.name }, lastSyncTime = now() };
			}
			joined.joinCount++;
			c.send(CmdEnum.GuildBossStart);
		}

		// GuildBossDamage (none: only asks): the role's damage so far; the answer is every damage of its guild
		void onGuildBossDamageRequest(Conn c, Player p, CMessage msg)
		{
			GuildBossDamage req = (GuildBossDamage)msg.GetProtoObj(typeof(GuildBossDamage));
			if (req.aoiData != null)
			{
				req.lastSyncTime = now();
				req.joinCount = m_bossDamages.ContainsKey(p.m_role.dbid) ? m_bossDamages[p.m_role.dbid].joinCount : req.joinCount;
				m_bossDamages[p.m_role.dbid] = req;
			}
			c.send(CmdEnum.GuildBossDamageRequest, getBossDamages(p));
		}

		void onGuildBossDamageTop(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.GuildBossDamageTop, getBossDamages(p));
		}

		GuildBossDamageList getBossDamages(Player p)
		{
			GuildBossDamageList list = new GuildBossDamageList { damages = new List<GuildBossDamage>() };
			uint guildID = p.m_role.guildMemberInfo == null ? 0 : p.m_role.guildMemberInfo.guildID;
			foreach (KeyValuePair<uint, GuildBossDamage> damage in m_bossDamages)
			{
				Player other = findPlayer(damage.Key);
				if (other != null && other.m_role.guildMemberInfo != null && other.m_role.guildMemberInfo.guildID == guildID)
				{
					list.damages.Add(damage.Value);
				}
			}
			return list;
		}
	}
}
