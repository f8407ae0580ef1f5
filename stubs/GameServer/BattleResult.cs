// Stand-in for the game's servers: what a battle's end offers (flip cards, buffs, goods) and the heroes the fight guide unlocks
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		// a won map's offers: three stars flip three cards of the map's view items (SceneTable col 21, ItemGroupTable);
		// a Lhmy floor three helpful buffs (BuffTable) to choose one of; a Dcmb dungeon two rounds of three goods of the
		// normal store that the role may still buy (a limit not used up: the client's amount box goes up to what is left)
		void addOffers(Player p, Map req, MapDoneReward done)
		{
			string[] map = findRow("SceneTable", req.baseID);
			string[] group = map == null ? null : findRow("ItemGroupTable", int.Parse("0" + map[21].Trim()));
			CommonFlagData[] view = group == null ? null : CommonFlagData.parseItemArray(group[1].Trim());
			if (req.starCount >= 3 && view != null && view.Length > 0)
			{
				done.lotteryViewItems = new List<Item>();
				for (int i = 0; i < 3; i++)
				{
					done.lotteryViewItems.Add(new Item { baseID = view[i % view.Length].ID, curCount = (uint)view[i % view.Length].Count });
				}
			}
			else if (req.baseID / 10000 == (int)MapType.eMapNightmare)
			{
				List<int> buffs = new List<int> { 2, 4, 6, 7 };
				buffs.RemoveAt(s_random.Next(buffs.Count));
				done.chooseBuffSets = buffs;
			}
			else if (req.baseID / 100 == 402)
			{
				Dictionary<int, string[]> rows = getStoreRows();
				List<int> goods = readIds("StoreTable").FindAll(id => rows[id][2].Trim() == ((int)StoreType.eNormal).ToString() && int.Parse(rows[id][3].Trim()) > getStoreItem(p, id).hadBuyCount);
				done.buyStoreItems = new List<StoreItem>();
				for (int i = 0; i < 6 && goods.Count > 0; i++)
				{
					done.buyStoreItems.Add(getStoreItem(p, goods[(i + i / 3) % goods.Count]));
				}
			}
		}

		// the fight guide's unlock steps give the role its second and third heroes
		void unlockHeroes(Conn c, Player p)
		{
			Vocation[] heroes = { p.m_role.secondVocation, p.m_role.thirdVocation };
			GuideStepFight[] steps = { GuideStepFight.eVoc2Unlock, GuideStepFight.eVoc3Unlock };
			for (int i = 0; i < heroes.Length; i++)
			{
				if (p.m_role.guideStepFight >= (int)steps[i] && getHero(p, (uint)heroes[i]) == null)
				{
					p.m_role.vocations.Add(createHero((uint)heroes[i]));
					pushRole(c, p);
				}
			}
		}
	}
}
