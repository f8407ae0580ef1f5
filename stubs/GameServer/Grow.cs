// Stand-in for the game's servers: a test's own call that grows a role past the start
namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		// the account's role at the level, every town feature taught (guide step 312, the last), pushed to it when it plays
		public void grow(string account, int level)
		{
			lock (m_lock)
			{
				Player p = m_accounts[account].m_player;
				p.m_role.level = level;
				p.m_role.guideStep = 312;
				if (p.m_account.m_gameConn != null)
				{
					pushRole(p.m_account.m_gameConn, p);
				}
			}
		}
	}
}
