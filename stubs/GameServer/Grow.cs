// Stand-in for the game's servers: a test's own calls that grow a role past the start or give it items
using System;
using System.Collections.Generic;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		// the account's role at the level (with the diamonds, if any), every town feature taught (guide step 312, the last)
		// unless not to teach, pushed to it when it plays
		public void grow(string account, int level, uint diamonds = 0, bool teach = true)
		{
			lock (m_lock)
			{
				Player p = m_accounts[account].m_player;
				p.m_role.level = level;
				p.m_role.guideStep = teach ? 312 : p.m_role.guideStep;
				p.m_role.vipMoney = Math.Max(p.m_role.vipMoney ?? 0, diamonds);
				if (p.m_account.m_gameConn != null)
				{
					pushRole(p.m_account.m_gameConn, p, teach);
				}
			}
		}

		// the items given to the account's role (as a drop gives them), pushed to it when it plays
		public void give(string account, int itemID, int count)
		{
			lock (m_lock)
			{
				Player p = m_accounts[account].m_player;
				List<Item> changed = new List<Item>();
				gain(p, new CommonFlagData(itemID, count), changed);
				if (p.m_account.m_gameConn != null)
				{
					pushChanges(p.m_account.m_gameConn, p, changed);
				}
			}
		}
	}
}
