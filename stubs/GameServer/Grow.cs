// Stand-in for the game's servers: a test's own call that grows a role past the start
using System;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		// the account's role at the level (with the diamonds, if any), every town feature taught (guide step 312, the last),
		// pushed to it when it plays
		public void grow(string account, int level, uint diamonds = 0)
		{
			lock (m_lock)
			{
				Player p = m_accounts[account].m_player;
				p.m_role.level = level;
				p.m_role.guideStep = 312;
				p.m_role.vipMoney = Math.Max(p.m_role.vipMoney ?? 0, diamonds);
				if (p.m_account.m_gameConn != null)
				{
					pushRole(p.m_account.m_gameConn, p);
				}
			}
		}
	}
}
