// Stand-in for the game's servers: store and billing, mail, missions, sign-in and lottery
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameNet.Protocol;
using SOLVATOR.Scripts;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		static Random s_random = new Random();
		Dictionary<string, StoreChargeInfo> m_orders = new Dictionary<string, StoreChargeInfo>();
		// the random shop's offer of each role: RandomShopOffer of its goods (storeType 6), drawn anew by a refresh
		const int RandomShopOffer = 4;
		Dictionary<Player, List<int>> m_randomOffers = new Dictionary<Player, List<int>>();

		// StoreTable: id, itemID, storeType, buyCount (0 = no limit), price "id:count", -, needVip
		Dictionary<int, string[]> getStoreRows()
		{
			Dictionary<int, string[]> rows = new Dictionary<int, string[]>();
			foreach (string[] row in readTable("StoreTable"))
			{
				rows[int.Parse(row[0].Trim())] = row;
			}
			return rows;
		}

		StoreItem getStoreItem(Player p, int baseID)
		{
			uint count;
			p.m_storeBuys.TryGetValue(baseID, out count);
			return new StoreItem { baseID = baseID, hadBuyCount = count };
		}

		// a draw that differs from the last one while there are more goods than the offer
		List<int> drawRandomShop(Player p)
		{
			List<int> goods = readIds("StoreTable").FindAll(id => getStoreRows()[id][2].Trim() == ((int)StoreType.eRandomShop).ToString());
			List<int> last, offer;
			m_randomOffers.TryGetValue(p, out last);
			do
			{
				offer = goods.OrderBy(id => s_random.Next()).Take(RandomShopOffer).OrderBy(id => id).ToList();
			}
			while (last != null && goods.Count > RandomShopOffer && offer.SequenceEqual(last));
			return m_randomOffers[p] = offer;
		}

		void onGetStoreItemList(Conn c, Player p, CMessage msg)
		{
			StoreItemList list = new StoreItemList { storeItems = new List<StoreItem>() };
			List<int> offer = m_randomOffers.ContainsKey(p) ? m_randomOffers[p] : drawRandomShop(p);
			foreach (KeyValuePair<int, string[]> row in getStoreRows())
			{
				if (row.Value[2].Trim() != ((int)StoreType.eRandomShop).ToString() || offer.Contains(row.Key))
				{
					list.storeItems.Add(getStoreItem(p, row.Key));
				}
			}
			c.send(CmdEnum.GetStoreItemList, list);
		}

		// StoreItem{baseID, buyCount}: pays the price times the count, within the store's limit and VIP level. Gold and fatigue
		// (items 1 and 6) go by the day's n-th buy: BuyCountCostTable (n, fatigueCost, fatigueGain, coinCost, coinGain,
		// coinCritRate %) within VipTable's buyCoinCount / buyFatigueCount (cols 3, 4); a crit doubles the gold.
		void onStoreBuy(Conn c, Player p, CMessage msg)
		{
			StoreItem req = (StoreItem)msg.GetProtoObj(typeof(StoreItem));
			string[] row;
			if (!getStoreRows().TryGetValue(req.baseID, out row) || int.Parse(row[2].Trim()) == (int)StoreType.eCharge)
			{
				c.tip(0, row == null ? "商品不存在" : "请通过充值购买");
				return;
			}
			StoreItem store = getStoreItem(p, req.baseID);
			int itemID = int.Parse(row[1].Trim());
			int count = (int)Math.Max(1u, req.buyCount ?? 1);
			int limit = int.Parse(row[3].Trim());
			CommonFlagData price = CommonFlagData.parseItem(row[4].Trim());
			CommonFlagData cost = new CommonFlagData(price.ID, price.Count * count);
			CommonFlagData got = new CommonFlagData(itemID, count);
			string[] buyCost = itemID == (int)CommonFlag.eCoin || itemID == (int)CommonFlag.eFatigue ? findRow("BuyCountCostTable", (int)store.hadBuyCount + 1) : null;
			string[] vip = findRow("VipTable", (int)(p.m_role.vip ?? 0));
			bool coin = itemID == (int)CommonFlag.eCoin;
			if (buyCost != null)
			{
				cost = CommonFlagData.parseItem(buyCost[coin ? 3 : 1].Trim());
				got = new CommonFlagData(itemID, int.Parse(buyCost[coin ? 4 : 2].Trim()));
				limit = vip == null ? 0 : int.Parse(vip[coin ? 3 : 4].Trim());
				count = 1;
			}
			if ((limit > 0 || buyCost != null) && store.hadBuyCount + count > limit || (p.m_role.vip ?? 0) < int.Parse(row[6].Trim()))
			{
				c.tip(0, (p.m_role.vip ?? 0) < int.Parse(row[6].Trim()) ? "VIP等级不足" : "今日购买次数已用完");
				return;
			}
			List<Item> changed = new List<Item>();
			if (!pay(c, p, cost, changed))
			{
				return;
			}
			bool crit = buyCost != null && coin && s_random.Next(100) < int.Parse(buyCost[5].Trim());
			gain(p, new CommonFlagData(itemID, crit ? 2 * got.Count : got.Count), changed);
			p.m_storeBuys[req.baseID] = store.hadBuyCount + (uint)count;
			store.hadBuyCount += (uint)count;
			pushChanges(c, p, changed);
			c.notice(NoticeEnum.StoreUpdate, new StoreItemList { storeItems = new List<StoreItem> { store } });
			c.send(CmdEnum.StoreBuy, store);
			if (crit)
			{
				c.send(CmdEnum.BuyCoinCrit);
			}
		}

		// ProtoInt: param 1 by a refresh token (item 205001, as the client asks), 0 by the script's diamonds; param2 the store
		// type: its goods again (the random shop's drawn anew), buy counts reset
		void onStoreRandomRefresh(Conn c, Player p, CMessage msg)
		{
			ProtoInt req = (ProtoInt)msg.GetProtoObj(typeof(ProtoInt));
			List<Item> changed = new List<Item>();
			CommonFlagData cost = req.param == 1 ? new CommonFlagData(205001, 1) : new CommonFlagData(CommonFlag.eIngot, CSVipCfg.getRandomShopRefreshCost((StoreType)req.param2));
			if (!pay(c, p, cost, changed))
			{
				return;
			}
			StoreItemList list = new StoreItemList { storeItems = new List<StoreItem>() };
			List<int> offer = req.param2 == (int)StoreType.eRandomShop ? drawRandomShop(p) : null;
			foreach (KeyValuePair<int, string[]> row in getStoreRows())
			{
				if (int.Parse(row.Value[2].Trim()) == req.param2)
				{
					p.m_storeBuys.Remove(row.Key);
					if (offer == null || offer.Contains(row.Key))
					{
						list.storeItems.Add(getStoreItem(p, row.Key));
					}
				}
			}
			pushChanges(c, p, changed);
			c.send(CmdEnum.StoreRandomRefresh, list);
		}

		// a charge gets an order and stays unpaid: only a test's markPaid pays it
		void onStoreCharge(Conn c, Player p, CMessage msg)
		{
			StoreChargeInfo req = (StoreChargeInfo)msg.GetProtoObj(typeof(StoreChargeInfo));
			string[] row;
			if (!getStoreRows().TryGetValue(req.storeID, out row) || int.Parse(row[2].Trim()) != (int)StoreType.eCharge)
			{
				c.tip(0, "商品不存在");
				return;
			}
			StoreChargeInfo order = new StoreChargeInfo { storeID = req.storeID, cpOrderID = p.m_role.dbid + "-" + (m_orders.Count + 1), payResult = "unpaid" };
			m_orders[order.cpOrderID] = order;
			p.m_orders.Add(order);
			c.send(CmdEnum.StoreCharge, order);
		}

		// the client asks after its order: "unpaid" until it is paid
		void onStoreChargeOK(Conn c, Player p, CMessage msg)
		{
			StoreChargeInfo req = (StoreChargeInfo)msg.GetProtoObj(typeof(StoreChargeInfo));
			deliverPaid(c, p);
			StoreChargeInfo order;
			if (!m_orders.TryGetValue(req.cpOrderID ?? string.Empty, out order) || order.payResult != "paid")
			{
				c.send(CmdEnum.StoreChargeOK, new StoreChargeInfo { storeID = req.storeID, cpOrderID = req.cpOrderID, payResult = "unpaid" });
			}
		}

		// the role's orders paid since (their price in fen): 10 diamonds a yuan (double on the first charge of stores 3-8, flags charge1-6), the VIP level
		void deliverPaid(Conn c, Player p)
		{
			foreach (StoreChargeInfo order in p.m_orders)
			{
				string[] row;
				lock (s_paidOrders)
				{
					if (order.payResult == "paid" || !s_paidOrders.Contains(order.cpOrderID) || !getStoreRows().TryGetValue(order.storeID, out row))
					{
						continue;
					}
				}
				order.payResult = "paid";
				RoleInfo r = p.m_role;
				int rmb = CommonFlagData.parseItem(row[4].Trim()).Count / 100;
				PropertyInfo first = order.storeID >= 3 ? typeof(RoleInfo).GetProperty("charge" + (order.storeID - 2)) : null;
				bool twice = first != null && !(bool)first.GetValue(r);
				if (twice)
				{
					first.SetValue(r, true);
				}
				r.totalChargeRmb += (uint)rmb;
				List<string[]> vips = readTable("VipTable");
				for (int i = 0; i < vips.Count; i++)
				{
					r.vip = int.Parse(vips[i][1].Trim()) <= r.totalChargeRmb ? (uint)i : r.vip;
				}
				p.m_storeBuys[order.storeID] = getStoreItem(p, order.storeID).hadBuyCount + 1;
				reward(c, p, new CommonFlagData[] { new CommonFlagData(CommonFlag.eIngot, rmb * (twice ? 20 : 10)) });
				c.send(CmdEnum.StoreChargeOK, order);
			}
		}

		void onGetMailList(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.GetMailList, new MailList { mails = p.m_mails });
		}

		// MissionTable: id, name, icon, type, needLevel, rewards, needComplete: progress is the level for a level gift, else the battles won
		void onGetMissionList(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.GetMissionList, getMissions(p, 0));
		}

		// a level gift counts the role's level, the others the battles won
		int progress(Player p, string[] row)
		{
			return int.Parse(row[3].Trim()) == (int)MissionType.eLevelGift ? p.m_role.level : p.m_battleWins;
		}

		MissionList getMissions(Player p, int baseID)
		{
			MissionList list = new MissionList { missions = new List<Mission>() };
			foreach (string[] row in readTable("MissionTable"))
			{
				int id = int.Parse(row[0].Trim()), type = int.Parse(row[3].Trim());
				// the month and lifelong card missions (types 12, 13) run once their charge (store 1, 2) is bought
				bool card = type == (int)MissionType.eMonthVIP || type == (int)MissionType.eAllLifeVIP;
				if ((baseID == 0 || id == baseID) && (!card || p.m_storeBuys.ContainsKey(type - 11)))
				{
					int need = row.Length > 6 ? int.Parse(row[6].Trim()) : 0;
					list.missions.Add(new Mission { baseID = id, serverComplete = Math.Min(progress(p, row), need), isFinish = p.m_missionsDone.Contains(id), startTime = p.m_role.createTime, endTime = p.m_role.createTime + 30 * 24 * 3600 });
				}
			}
			return list;
		}

		void onGetMissionReward(Conn c, Player p, CMessage msg)
		{
			Mission req = (Mission)msg.GetProtoObj(typeof(Mission));
			string[] row = findRow("MissionTable", req.baseID);
			if (row == null || p.m_missionsDone.Contains(req.baseID) || progress(p, row) < int.Parse(row[6].Trim()))
			{
				c.tip(0, "任务未完成");
				return;
			}
			p.m_missionsDone.Add(req.baseID);
			reward(c, p, CommonFlagData.parseItemArray(row[5].Trim()) ?? new CommonFlagData[0]);
			c.notice(NoticeEnum.MissionUpdate, getMissions(p, req.baseID));
			c.send(CmdEnum.GetMissionReward, req);
		}

		// SignIn: getFlag 0 asks the days; else claims the days of its bits, the next day's bit signing today first (once a
		// day, the next day bit of signInFlag): SignInTable (day, reward, VIP level that doubles it)
		void onSignInInfo(Conn c, Player p, CMessage msg)
		{
			SignIn req = (SignIn)msg.GetProtoObj(typeof(SignIn));
			RoleInfo r = p.m_role;
			int today = (int)(now() / (24 * 3600));
			int days = 0;
			while (days < 31 && ((r.signInFlag ?? 0) & (1u << (days + 1))) != 0)
			{
				days++;
			}
			if (days < 31 && (req.getFlag & (1u << (days + 1))) != 0)
			{
				if (p.m_lastSignInDay == today)
				{
					c.tip(0, "今日已签到");
					return;
				}
				p.m_lastSignInDay = today;
				r.signInFlag = (r.signInFlag ?? 0) | 1u << (days + 1);
				c.tip(3, "签到成功");
			}
			uint claim = req.getFlag & (r.signInFlag ?? 0) & ~(r.signInGetFlag ?? 0);
			r.signInGetFlag = (r.signInGetFlag ?? 0) | claim;
			List<CommonFlagData> gains = new List<CommonFlagData>();
			foreach (string[] row in readTable("SignInTable"))
			{
				int day = int.Parse(row[0].Trim());
				CommonFlagData got = CommonFlagData.parseItem(row[1].Trim());
				int vip = int.Parse(row[2].Trim());
				if (day >= 1 && day <= 31 && (claim & (1u << day)) != 0)
				{
					gains.Add(new CommonFlagData(got.ID, vip > 0 && (r.vip ?? 0) >= vip ? 2 * got.Count : got.Count));
				}
			}
			reward(c, p, gains);
			c.send(CmdEnum.SignInInfo, req);
		}

		// ProtoInt kind (none: the flip card after a battle): 1 coin (the day's free draws 10 min apart, else 1000 gold), 2 ingot
		// and 3 devil (free daily, else 100 diamonds): one item of the battle's view or of the item table. Of the battle's
		// cards the first pick is free, a second one too where the VIP level flips one more (VipTable col 8), a re-draw costs
		// the script's diamonds; each turns a card not yet turned
		void onMapLottery(Conn c, Player p, CMessage msg)
		{
			ProtoInt req = (ProtoInt)msg.GetProtoObj(typeof(ProtoInt));
			RoleInfo r = p.m_role;
			uint time = now();
			List<Item> changed = new List<Item>();
			Item item;
			if (req.param == 0)
			{
				List<Item> view = p.m_lastReward == null ? null : p.m_lastReward.lotteryViewItems;
				string[] vip = findRow("VipTable", (int)(r.vip ?? 0));
				int picked = 3 - (view == null ? 3 : view.Count);
				bool free = picked == 0 || picked == 1 && vip != null && vip[8].Trim() == "1";
				if (view == null || view.Count == 0 || !free && !pay(c, p, new CommonFlagData(CommonFlag.eIngot, CSVipCfg.getMapLotteryAgainNeed()), changed))
				{
					return;
				}
				item = view[s_random.Next(view.Count)];
				view.Remove(item);
			}
			else
			{
				bool free = req.param == 1 ? (r.lotteryRemainCount ?? 0) > 0 && r.lotteryNextTime <= time : (req.param == 2 ? r.vipLotteryNextTime : r.devilLotteryNextTime) <= time;
				CommonFlagData cost = req.param == 1 ? new CommonFlagData(CommonFlag.eCoin, 1000) : new CommonFlagData(CommonFlag.eIngot, 100);
				if (!free && !pay(c, p, cost, changed))
				{
					return;
				}
				if (free && req.param == 1)
				{
					r.lotteryRemainCount--;
					r.lotteryNextTime = time + 600;
				}
				else if (free)
				{
					r.vipLotteryNextTime = req.param == 2 ? time + 24 * 3600 : r.vipLotteryNextTime;
					r.devilLotteryNextTime = req.param == 3 ? time + 24 * 3600 : r.devilLotteryNextTime;
				}
				r.devilLotteryTotalCount += req.param == 3 ? 1 : 0;
				List<int> ids = readIds("ItemTable").FindAll(id => id / 100000 == (req.param == 3 ? (int)ItemType.Devil : (int)ItemType.Stuff));
				item = new Item { baseID = ids.Count > 0 ? ids[s_random.Next(ids.Count)] : (int)CommonFlag.eCoin, curCount = ids.Count > 0 ? 1u : 1000u };
			}
			gain(p, new CommonFlagData(item.baseID, (int)(item.curCount ?? 1)), changed);
			pushChanges(c, p, changed);
			c.send(CmdEnum.MapLottery, item);
			string[] row = findRow("ItemTable", item.baseID);
			broadcast(5, p.m_role.name + " 抽到了 " + (row != null && row.Length > 1 ? row[1] : item.baseID.ToString()));
		}
	}
}
