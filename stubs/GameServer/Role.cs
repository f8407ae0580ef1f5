// Stand-in for the game's servers: a role with its heroes and bag, what it gains and pays, and the hero growth requests
using System;
using System.Collections.Generic;
using GameNet.Protocol;
using SOLVATOR.Scripts;

namespace SOLVATOR.Server
{
	public class Player
	{
		public Account m_account;
		public RoleInfo m_role;
		public List<Item> m_bag = new List<Item>();
		public Dictionary<int, uint> m_storeBuys = new Dictionary<int, uint>();
		public List<Mail> m_mails = new List<Mail>();
		public Dictionary<int, Map> m_maps = new Dictionary<int, Map>();
		public Dictionary<int, int> m_lastFinish = new Dictionary<int, int>();
		public List<MapChest> m_chests = new List<MapChest>();
		public HashSet<int> m_missionsDone = new HashSet<int>();
		public List<uint> m_friends = new List<uint>();
		public List<DevilInfo> m_devils = new List<DevilInfo>();
		public List<PVPRecord>[] m_pvpRecords = { new List<PVPRecord>(), new List<PVPRecord>() };
		public int m_day;
		public int m_lastSignInDay;
		public int m_battleWins;
		public MapDoneReward m_lastReward;
		public RoleInfo m_pvpTarget;
		public List<Land> m_lands = new List<Land>();
		public Dictionary<uint, int> m_landBuffs = new Dictionary<uint, int>();
		public List<LandWarRecord> m_landRecords = new List<LandWarRecord>();
		public Land m_landFight;
		public List<StoreChargeInfo> m_orders = new List<StoreChargeInfo>();
	}

	public partial class GameServer
	{
		uint m_nextDbid = 1;

		// dbid as the client's Dbid reads it: serial (high 16 bits), type (4 bits), server id 1 (low 12 bits)
		uint newDbid(DbidType type)
		{
			return ((m_nextDbid++ & 0xffff) << 16) | ((uint)type << 12) | 1u;
		}

		Player findPlayer(string name)
		{
			foreach (Account account in m_accounts.Values)
			{
				if (account.m_player != null && (account.m_player.m_role.name == name))
				{
					return account.m_player;
				}
			}
			return null;
		}

		Player findPlayer(uint dbid)
		{
			foreach (Account account in m_accounts.Values)
			{
				if (account.m_player != null && account.m_player.m_role.dbid == dbid)
				{
					return account.m_player;
				}
			}
			return null;
		}

		Player createPlayer(Account account, string name, uint vocation)
		{
			uint time = now();
			RoleInfo role = new RoleInfo
			{
				account = account.m_name, dbid = newDbid(DbidType.Role), name = name, photoID = (int)vocation, vip = 0, level = 1, exp = 0,
				money = 10000, vipMoney = 100, createTime = time, fatigue = (uint)CSVipCfg.BaseFullFatigue + 1, lastUpdateFatigueTime = time, bagCapacity = 100,
				pvpScore = 0, signInFlag = 0, signInGetFlag = 0, guildMoney = 0, cupRaceMoney = 0, lhmyMoney = 0, devilLotteryTotalCount = 0, mapWholeScores = new int[4],
				vocations = new List<VocationData> { createHero(vocation) },
				eggs = new List<Egg>(), titles = new List<Title>(), spriteInfos = new List<SpriteInfo>()
			};
			foreach (int id in readIds("EggTable"))
			{
				role.eggs.Add(new Egg { baseID = id });
			}
			Player player = new Player { m_account = account, m_role = role };
			newDay(player);
			player.m_mails.Add(new Mail { dbid = newDbid(DbidType.Mail), title = "欢迎来到游戏", time = time });
			return player;
		}

		// a mail to a role, pushed when it plays
		void sendMail(Player p, string title)
		{
			Mail mail = new Mail { dbid = newDbid(DbidType.Mail), title = title, time = now() };
			p.m_mails.Add(mail);
			if (p.m_account.m_gameConn != null)
			{
				p.m_account.m_gameConn.notice(NoticeEnum.MailUpdate, mail);
			}
		}

		// a new day (UTC) gives the day's counts again
		void newDay(Player p)
		{
			int today = (int)(now() / (24 * 3600));
			if (p.m_day == today)
			{
				return;
			}
			RoleInfo r = p.m_role;
			p.m_day = today;
			p.m_storeBuys.Clear();
			r.pvpRemainCount = r.pvpRemainCount2 = 5;
			r.presentFatigueCount = 5;
			r.landRemainAttackCount = 3;
			r.landHasRefreshCount = 0;
			r.lhmyTodayRemainResetCount = getLhmyResets(r);
			r.lotteryRemainCount = 5;
			// the maps' tries (SceneTable enterCount) count the day's passes
			foreach (Map map in p.m_maps.Values)
			{
				map.hadPassCount = 0;
			}
		}

		// a hero: the lowest equipment of each part of its vocation, its skills by SkillIndex 0-4 (the lowest level of ids
		// v*1000+slot*100+level; the normal attack and the first skill learnt), 24 locked gems
		VocationData createHero(uint vocation)
		{
			VocationData voc = new VocationData { vocation = vocation, equips = new List<Item>(), skillIDs = new List<int>(), gems = new List<Gem>() };
			List<int> itemIds = readIds("ItemTable");
			for (int part = 1; part <= 8; part++)
			{
				int baseID = 0;
				foreach (int id in itemIds)
				{
					if (id / 100000 == (int)ItemType.Equip && id / 10000 % 10 == vocation && id / 1000 % 10 == part && (baseID == 0 || id < baseID))
					{
						baseID = id;
					}
				}
				voc.equips.Add(new Item { dbid = baseID == 0 ? 0 : newDbid(DbidType.Item), baseID = baseID, curCount = 1, attrs = attrsOf(baseID) });
			}
			List<int> skillIds = readIds("SkillTable");
			for (int slot = 0; slot <= 4; slot++)
			{
				int group = (int)vocation * 10 + slot;
				int id = 0;
				foreach (int skillID in skillIds)
				{
					id = skillID / 100 == group && (id == 0 || skillID < id) ? skillID : id;
				}
				id = id == 0 ? group * 100 : id;
				voc.skillIDs.Add(slot < 2 && id % 100 == 0 ? id + 1 : id);
			}
			for (int i = 1; i <= 24; i++)
			{
				voc.gems.Add(new Gem { baseID = i, vocation = vocation });
			}
			return voc;
		}

		// the whole role: the client merges it over its own (its lists are overwritten); the guide's steps only where the
		// server set them, as the client's own may be on the way (a guided click that also asks something of the server)
		void pushRole(Conn c, Player p, bool guide = false)
		{
			RoleInfo role = guide ? p.m_role : ProtoBuf.Serializer.DeepClone(p.m_role);
			role.guideStepParam = guide ? role.guideStepParam : 0;
			c.notice(NoticeEnum.RoleInfoUpdate, role);
		}

		VocationData getHero(Player p, uint vocation)
		{
			foreach (VocationData voc in p.m_role.vocations)
			{
				if (voc.vocation == vocation)
				{
					return voc;
				}
			}
			return null;
		}

		int getItemCount(Player p, int baseID)
		{
			int count = 0;
			foreach (Item item in p.m_bag)
			{
				count += item.baseID == baseID ? (int)(item.curCount ?? 1) : 0;
			}
			return count;
		}

		// what a CommonFlagData names: money of a kind, or count of an item; count < 0 pays, false (and nothing paid) when short.
		// Changed bag items are collected.
		bool gain(Player p, CommonFlagData data, List<Item> changed)
		{
			RoleInfo r = p.m_role;
			int n = data.Count;
			switch (data.Flag)
			{
			case CommonFlag.eItem:
				if (n < 0 && getItemCount(p, data.ID) < -n)
				{
					return false;
				}
				for (int i = 0; i < p.m_bag.Count && n < 0; i++)
				{
					Item item = p.m_bag[i];
					if (item.baseID == data.ID)
					{
						int take = Math.Min(-n, (int)(item.curCount ?? 1));
						item.curCount = (uint)((item.curCount ?? 1) - take);
						n += take;
						changed.Add(item);
					}
				}
				p.m_bag.RemoveAll(item => item.curCount == 0);
				if (n > 0)
				{
					Item item = p.m_bag.Find(it => it.baseID == data.ID && data.ID / 100000 != (int)ItemType.Equip);
					if (item == null)
					{
						item = new Item { dbid = newDbid(DbidType.Item), baseID = data.ID, curCount = 0, resolves = resolvesOf(data.ID), attrs = attrsOf(data.ID) };
						p.m_bag.Add(item);
					}
					item.curCount += (uint)n;
					changed.Add(item);
					// a rare one (ItemTable quality, col 3) goes round the world's marquee
					string[] row = findRow("ItemTable", data.ID);
					if (row != null && int.Parse(row[3].Trim()) >= (int)ItemQuality.Rare)
					{
						broadcast(4, r.name + " 获得了 " + row[1]);
					}
				}
				return true;
			case CommonFlag.eCoin:
				return add(ref n, r.money, v => r.money = v);
			case CommonFlag.eIngot:
				return add(ref n, r.vipMoney, v => r.vipMoney = v);
			case CommonFlag.ePVPScore:
				return add(ref n, r.pvpScore, v => r.pvpScore = v);
			case CommonFlag.eExp:
				if (!add(ref n, r.exp, v => r.exp = v))
				{
					return false;
				}
				// LevelTable: level, exp to the next level
				List<string[]> levels = readTable("LevelTable");
				while (r.level < levels.Count && r.exp >= uint.Parse(levels[r.level - 1][1].Trim()))
				{
					r.exp -= uint.Parse(levels[r.level - 1][1].Trim());
					r.level++;
				}
				return true;
			case CommonFlag.eFatigue:
				updateFatigue(r);
				return add(ref n, r.fatigue, v => r.fatigue = v);
			case CommonFlag.eGuildMoney:
				// guild money earned counts as contribution to the guild
				if (r.guildMemberInfo != null && n > 0)
				{
					r.guildMemberInfo.selfWholePresent += n;
				}
				return add(ref n, r.guildMoney, v => r.guildMoney = v);
			case CommonFlag.eCupRaceMoney:
				return add(ref n, r.cupRaceMoney, v => r.cupRaceMoney = v);
			case CommonFlag.eLhmyMoney:
				return add(ref n, r.lhmyMoney, v => r.lhmyMoney = v);
			}
			return true;
		}

		// fatigue grows by one each update time of the script up to full (as the client counts it from lastUpdateFatigueTime)
		static void updateFatigue(RoleInfo r)
		{
			uint full = (uint)(CSVipCfg.BaseFullFatigue + r.level);
			uint steps = (now() - r.lastUpdateFatigueTime) / CSVipCfg.FatigueUpdateSecs;
			r.fatigue = (r.fatigue ?? 0) >= full ? r.fatigue : Math.Min(full, (r.fatigue ?? 0) + steps);
			r.lastUpdateFatigueTime = (r.fatigue ?? 0) >= full ? now() : r.lastUpdateFatigueTime + steps * CSVipCfg.FatigueUpdateSecs;
		}

		static bool add(ref int n, uint? value, Action<uint> set)
		{
			long v = (long)(value ?? 0) + n;
			if (v < 0)
			{
				return false;
			}
			set((uint)v);
			return true;
		}

		// pays the cost, or tells the player what is short (the client routes "X不足" to where to get it)
		bool pay(Conn c, Player p, CommonFlagData cost, List<Item> changed)
		{
			if (gain(p, new CommonFlagData(cost.ID, -cost.Count), changed))
			{
				return true;
			}
			c.tip(0, cost.Flag == CommonFlag.eCoin ? "金币不足" : cost.Flag == CommonFlag.eIngot ? "钻石不足" : cost.Flag == CommonFlag.eFatigue ? "体力不足" : "物品不足" + cost.ID);
			return false;
		}

		// gives everything, pushes the role and the bag and shows the items got
		void reward(Conn c, Player p, IEnumerable<CommonFlagData> gains)
		{
			List<Item> changed = new List<Item>();
			foreach (CommonFlagData data in gains)
			{
				gain(p, data, changed);
			}
			pushChanges(c, p, changed);
			if (changed.Count > 0)
			{
				c.send(CmdEnum.Notice, new NoticeRet { type = NoticeEnum.Msg, ret = 6, body = ProtoBody.toBytes(new ItemList { items = changed }) });
			}
		}

		void pushChanges(Conn c, Player p, List<Item> changed)
		{
			pushRole(c, p);
			if (changed.Count > 0)
			{
				c.notice(NoticeEnum.BagItemUpdate, new ItemList { items = changed });
			}
		}

		void onOtherRoleInfo(Conn c, CMessage msg)
		{
			RoleInfo req = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			Player other = findPlayer(req.dbid);
			if (other != null)
			{
				c.notice(NoticeEnum.RoleInfoUpdate, other.m_role);
			}
		}

		void onGuideStep(Conn c, Player p, CMessage msg)
		{
			p.m_role.guideStepParam = ((RoleInfo)msg.GetProtoObj(typeof(RoleInfo))).guideStepParam;
			unlockHeroes(c, p);
		}

		void onGetBagInfo(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.GetBagInfo, new ItemList { items = p.m_bag });
		}

		// use one: a gift pack or medicine is used up (its content is the item table's script, not known here)
		void onItemUse(Conn c, Player p, CMessage msg)
		{
			Item req = (Item)msg.GetProtoObj(typeof(Item));
			List<Item> changed = new List<Item>();
			if (req.baseID / 100000 == (int)ItemType.Equip)
			{
				wear(c, p, req);
				return;
			}
			if (!gain(p, new CommonFlagData(req.baseID, -(int)(req.curCount ?? 1)), changed))
			{
				c.tip(0, "物品不足");
				return;
			}
			pushChanges(c, p, changed);
			c.send(CmdEnum.ItemUse, req);
		}

		// what recycling an equipment gives (Item.resolves: gold, then item, count pairs): its sell price, quality + 1 stones and
		// quality strong stones (ItemTable cols 4, 3)
		int[] resolvesOf(int baseID)
		{
			string[] row = baseID / 100000 == (int)ItemType.Equip ? findRow("ItemTable", baseID) : null;
			int quality = row == null ? 0 : int.Parse(row[3].Trim());
			return row == null ? null : new[] { int.Parse(row[4].Trim()), 201001, quality + 1, 201002, quality };
		}

		// sold (or recycled) items: an equipment gives what it resolves into, anything else its sell price a piece
		void onItemSell(Conn c, Player p, CMessage msg)
		{
			ItemList req = (ItemList)msg.GetProtoObj(typeof(ItemList));
			List<Item> changed = new List<Item>();
			foreach (Item sold in req.items ?? new List<Item>())
			{
				Item item = p.m_bag.Find(it => it.dbid == sold.dbid);
				if (item != null)
				{
					int count = (int)Math.Min(item.curCount ?? 1, sold.curCount ?? item.curCount ?? 1);
					item.curCount = (item.curCount ?? 1) - (uint)count;
					changed.Add(item);
					int[] got = item.resolves ?? new[] { int.Parse(findRow("ItemTable", item.baseID)[4].Trim()) };
					gain(p, new CommonFlagData(CommonFlag.eCoin, count * got[0]), changed);
					for (int i = 1; i + 1 < got.Length; i += 2)
					{
						gain(p, new CommonFlagData(got[i], count * got[i + 1]), changed);
					}
				}
			}
			p.m_bag.RemoveAll(it => it.curCount == 0);
			pushChanges(c, p, changed);
			c.send(CmdEnum.ItemSell, req);
		}

		// each listed equipment (by base id; all listed come back) goes up one level for ItemUpTable's costs of that level, if the hero's level
		// allows it (needVocLv) and the costs can be paid
		void onStrengthenEquip(Conn c, Player p, CMessage msg)
		{
			ItemList req = (ItemList)msg.GetProtoObj(typeof(ItemList));
			VocationData reply = new VocationData { equips = new List<Item>() };
			List<Item> changed = new List<Item>();
			foreach (VocationData voc in p.m_role.vocations)
			{
				foreach (Item equip in voc.equips)
				{
					string[] row = findRow("ItemUpTable", (int)equip.level + 1);
					CommonFlagData[] costs = row == null ? null : CommonFlagData.parseItemArray(row[1].Trim());
					if (equip.baseID == 0 || req.items == null || !req.items.Exists(it => it.baseID == equip.baseID))
					{
						continue;
					}
					reply.vocation = voc.vocation;
					reply.equips.Add(equip);
					if (costs != null && int.Parse(row[2].Trim()) <= p.m_role.level && Array.TrueForAll(costs, cost => cost.Flag == CommonFlag.eItem
						? getItemCount(p, cost.ID) >= cost.Count : cost.Flag == CommonFlag.eCoin ? p.m_role.money >= cost.Count : p.m_role.vipMoney >= cost.Count))
					{
						Array.ForEach(costs, cost => gain(p, new CommonFlagData(cost.ID, -cost.Count), changed));
						equip.level++;
					}
				}
			}
			pushChanges(c, p, changed);
			c.send(CmdEnum.StrengthenEquip, reply);
		}

		// one gem (base id 0: all of the hero's) for its cost: locked opens, else a level, at the top level the next stage.
		// The reply carries the gems changed (the client finds them against its own before the role comes)
		void onStrengthenGem(Conn c, Player p, CMessage msg)
		{
			Gem req = (Gem)msg.GetProtoObj(typeof(Gem));
			VocationData voc = getHero(p, req.vocation);
			if (voc == null)
			{
				return;
			}
			List<Item> changed = new List<Item>();
			List<Gem> gems = new List<Gem>();
			foreach (Gem gem in voc.gems)
			{
				// the gem's own cost: the role level that unlocks it, else the gems (item, count) a level takes
				int[] cost = gem.strengthenCost;
				if (req.baseID != 0 && gem.baseID != req.baseID || cost == null || cost[0] > p.m_role.level
					|| cost[1] != 0 && !gain(p, new CommonFlagData(cost[1], -cost[2]), changed))
				{
					continue;
				}
				if (gem.stage == 0 || gem.level >= Gem.MaxLevel)
				{
					gem.stage++;
					gem.level = 0;
				}
				else
				{
					gem.level++;
				}
				gems.Add(gem);
			}
			if (gems.Count == 0)
			{
				c.tip(0, "没有可升级的宝石");
				return;
			}
			c.send(CmdEnum.StrengthenGem, new VocationData { vocation = voc.vocation, gems = gems });
			pushChanges(c, p, changed);
		}

		// ProtoInt: param the vocation, param2 the skill's index: the next level's id, at SkillTable's learnLevel for its learnCost
		// (the reply before the role: the client compares the skills with its own)
		void onUpgradeSkill(Conn c, Player p, CMessage msg)
		{
			ProtoInt req = (ProtoInt)msg.GetProtoObj(typeof(ProtoInt));
			VocationData voc = getHero(p, (uint)req.param);
			string[] row = voc == null || req.param2 < 0 || req.param2 >= voc.skillIDs.Count ? null : findRow("SkillTable", voc.skillIDs[req.param2] + 1);
			List<Item> changed = new List<Item>();
			if (row == null || int.Parse(row[4].Trim()) > p.m_role.level || !pay(c, p, CommonFlagData.parseItem(row[5].Trim()), changed))
			{
				return;
			}
			voc.skillIDs[req.param2]++;
			c.send(CmdEnum.UpgradeSkill, new VocationData { vocation = voc.vocation, skillIDs = voc.skillIDs });
			pushChanges(c, p, changed);
		}

		// the egg at a position, paid with EggTable's gems of its stage, goes a stage up and is embedded
		void onEggEmbed(Conn c, Player p, CMessage msg)
		{
			ExchangeInfo req = (ExchangeInfo)msg.GetProtoObj(typeof(ExchangeInfo));
			Egg egg = p.m_role.eggs.Find(e => e.baseID == req.baseID);
			string[] row = findRow("EggTable", req.baseID);
			CommonFlagData[] costs = row == null ? null : CommonFlagData.parseItemArray(row[1].Trim());
			List<Item> changed = new List<Item>();
			if (egg == null || egg.isEmbeded || costs == null || !pay(c, p, costs[Math.Min(egg.stage, costs.Length - 1)], changed))
			{
				return;
			}
			pushChanges(c, p, changed);
			egg.stage++;
			egg.isEmbeded = true;
			c.send(CmdEnum.EggEmbed, egg);
		}

		// ExchangeInfo{baseID}: ExchangeTable's costs (id, name, costs, sucRate %) paid, the item made at its rate; what is short told
		void onExchange(Conn c, Player p, CMessage msg)
		{
			ExchangeInfo req = (ExchangeInfo)msg.GetProtoObj(typeof(ExchangeInfo));
			string[] row = findRow("ExchangeTable", req.baseID);
			CommonFlagData[] costs = row == null ? null : CommonFlagData.parseItemArray(row[2].Trim());
			List<Item> changed = new List<Item>();
			if (costs == null)
			{
				c.tip(0, "合成不存在");
				return;
			}
			CommonFlagData lack = Array.Find(costs, cost => cost.Flag == CommonFlag.eItem ? getItemCount(p, cost.ID) < cost.Count : p.m_role.money < cost.Count);
			if (lack != null)
			{
				pay(c, p, lack, changed);
				return;
			}
			Array.ForEach(costs, cost => gain(p, new CommonFlagData(cost.ID, -cost.Count), changed));
			pushChanges(c, p, changed);
			if (s_random.Next(100) < int.Parse(row[3].Trim()))
			{
				reward(c, p, new[] { new CommonFlagData(req.baseID, 1) });
			}
			else
			{
				c.tip(0, "合成失败");
			}
			c.send(CmdEnum.Exchange, req);
		}

		// a sprite joins the role at level 1, bought for SpriteStageTable's buyCost; then item 202001 (an exp each) feeds the exp
		// its level needs (SpriteLevelTable), and it goes a level up once fed, below the role's level and up to the table's last
		void onSpriteLevelUp(Conn c, Player p, CMessage msg)
		{
			SpriteInfo req = (SpriteInfo)msg.GetProtoObj(typeof(SpriteInfo));
			SpriteInfo sprite = p.m_role.spriteInfos.Find(s => s.baseID == req.baseID);
			string[] row = sprite == null ? findRow("SpriteStageTable", req.baseID) : findRow("SpriteLevelTable", sprite.level);
			List<Item> changed = new List<Item>();
			if (sprite != null && (sprite.level >= p.m_role.level || findRow("SpriteLevelTable", sprite.level + 1) == null))
			{
				c.tip(0, sprite.level >= p.m_role.level ? "精灵等级不能超过人物等级" : "精灵已满级");
				return;
			}
			int need = sprite == null || row == null ? 0 : int.Parse(row[1].Trim()) - (int)(sprite.exp ?? 0);
			int fed = Math.Max(1, Math.Min(need, getItemCount(p, 202001)));
			if (row == null || !pay(c, p, sprite == null ? CommonFlagData.parseItem(row[4].Trim()) : new CommonFlagData(202001, fed), changed))
			{
				return;
			}
			if (sprite == null)
			{
				sprite = new SpriteInfo { baseID = req.baseID, level = 1, exp = 0, isFight = p.m_role.spriteInfos.Count == 0 };
				p.m_role.spriteInfos.Add(sprite);
			}
			else
			{
				sprite.useStuffCount += fed;
				sprite.exp = fed < need ? sprite.exp + (uint)fed : 0;
				sprite.level += fed < need ? 0 : 1;
			}
			pushChanges(c, p, changed);
			// the client's answer plays the level-up: fed short of it, the role alone tells the exp
			if (fed >= need)
			{
				c.send(CmdEnum.SpriteLevelUp, sprite);
			}
		}

		// a wing bought for the hero of its vocation (base id % 10000 / 1000) for timeout days at WingTable's price for them
		void onWingBuy(Conn c, Player p, CMessage msg)
		{
			Wing req = (Wing)msg.GetProtoObj(typeof(Wing));
			VocationData voc = getHero(p, (uint)(req.baseID % 10000 / 1000)) ?? p.m_role.vocations[0];
			string[] row = findRow("WingTable", req.baseID);
			string cost = row == null ? null : Array.Find(row[5].Split(';'), t => t.Split(':')[0] == req.timeout + "");
			List<Item> changed = new List<Item>();
			if (cost == null || !pay(c, p, new CommonFlagData(int.Parse(cost.Split(':')[1]), int.Parse(cost.Split(':')[2])), changed))
			{
				return;
			}
			pushChanges(c, p, changed);
			Wing wing = voc.wings == null ? null : voc.wings.Find(w => w.baseID == req.baseID);
			if (wing == null)
			{
				wing = new Wing { baseID = req.baseID };
				voc.wings = voc.wings ?? new List<Wing>();
				voc.wings.Add(wing);
			}
			wing.timeout = Math.Max(wing.timeout, now()) + req.timeout * 24 * 3600;
			c.notice(NoticeEnum.VocationDataUpdate, voc);
			c.send(CmdEnum.WingBuy, wing);
		}

		// the titles a won battle gains (TitleTable: id, name, attrUps, -, gainCond): the first battle's, and the one whose
		// condition is the map's target (SceneTable col 24, e.g. the boss beaten); the role is pushed by the caller
		void gainTitles(Player p, int mapID)
		{
			string[] map = findRow("SceneTable", mapID);
			foreach (string[] row in readTable("TitleTable"))
			{
				int id = int.Parse(row[0].Trim());
				if ((row[4].Trim() == "完成第一场战斗" || map != null && map[24].Trim() == row[4].Trim()) && !p.m_role.titles.Exists(t => t.baseID == id))
				{
					p.m_role.titles.Add(new Title { baseID = id });
				}
			}
		}

		// Title{baseID, isDressed}: a gained title worn (the others come off) or taken off
		void onTitleDressed(Conn c, Player p, CMessage msg)
		{
			Title req = (Title)msg.GetProtoObj(typeof(Title));
			Title title = p.m_role.titles.Find(t => t.baseID == req.baseID);
			if (title == null)
			{
				return;
			}
			p.m_role.titles.ForEach(t => t.isDressed = t == title && req.isDressed);
			pushRole(c, p);
			c.send(CmdEnum.TitleDressed, title);
		}

		// flag 1 wears it (the others of the hero come off), 2 hides it, 0 takes it off
		void onWingDress(Conn c, Player p, CMessage msg)
		{
			Wing req = (Wing)msg.GetProtoObj(typeof(Wing));
			foreach (VocationData voc in p.m_role.vocations)
			{
				Wing wing = voc.wings == null ? null : voc.wings.Find(w => w.baseID == req.baseID);
				if (wing != null)
				{
					foreach (Wing other in voc.wings)
					{
						other.flag = other == wing ? req.flag : (req.flag == 1 ? 0 : other.flag);
					}
					c.notice(NoticeEnum.VocationDataUpdate, voc);
					c.send(CmdEnum.WingDress, wing);
				}
			}
		}
	}
}
