// Stand-in for the game's servers: the day's Lhmy resets by VIP level, Lhmy money, and a test's own call that sets a role's Lhmy start
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		// VipTable col 9: the Lhmy resets a day at the role's VIP level
		int getLhmyResets(RoleInfo r)
		{
			string[] row = findRow("VipTable", (int)(r.vip ?? 0));
			return row == null ? 0 : int.Parse(row[9].Trim());
		}

		// a Lhmy floor won or swept: 10 Lhmy money (the Lhmy shop's)
		void gainLhmyMoney(Player p, int baseID, List<Item> changed)
		{
			if (baseID / 10000 == (int)MapType.eMapNightmare)
			{
				gain(p, new CommonFlagData(CommonFlag.eLhmyMoney, 10), changed);
			}
		}

		// the account's role at the VIP level (the day's Lhmy resets with it) with the Lhmy floors up to the map won (3 stars),
		// pushed to it when it plays
		public void passLhmy(string account, uint vip, int lastMapID)
		{
			lock (m_lock)
			{
				Player p = m_accounts[account].m_player;
				p.m_role.vip = vip;
				p.m_role.lhmyTodayRemainResetCount = getLhmyResets(p.m_role);
				for (int id = lastMapID / 100 * 100 + 1; id <= lastMapID; id++)
				{
					p.m_maps[id] = new Map { baseID = id, starCount = 3, hadPassCount = 1 };
				}
				p.m_lastFinish[lastMapID / 10000] = lastMapID;
				Conn c = p.m_account.m_gameConn;
				if (c != null)
				{
					pushRole(c, p);
					sendMaps(c, p, lastMapID / 10000, lastMapID / 100 % 100);
				}
			}
		}
	}
}
