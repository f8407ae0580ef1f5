// Stand-in for the game's servers: devils (summon, level, stage, star, skills, fight order)
using System.Collections.Generic;
using GameNet.Protocol;
using SOLVATOR.Scripts;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		void onGetDevilInfoList(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.GetDevilInfoList, new DevilInfoList { devils = p.m_devils });
		}

		// DevilTable: id, name, image, modelID, startStar, endStar, skillIDs ("a;b;super"); as the client counts: star stuff
		// item 800000 + id, levels up to stage * 10
		DevilInfo getDevil(Player p, int baseID)
		{
			return p.m_devils.Find(dv => dv.baseID == baseID);
		}

		// SkillTable's row of the skill if the devil meets its learnLevel (star * 100000 + stage * 1000 + level), else null
		string[] learnable(DevilInfo devil, int skillID)
		{
			string[] row = findRow("SkillTable", skillID);
			int need = row == null ? 0 : int.Parse(row[4].Trim());
			return row != null && devil.star >= need / 100000 && devil.stage >= need % 100000 / 1000 && devil.level >= need % 1000 ? row : null;
		}

		// pays the script's cost for the devil's next step, then sends it; a new star or stage unlocks the skills
		// (level 0) whose first level it meets
		void devilUp(Conn c, Player p, DevilInfo devil, CmdEnum cmd, CommonFlagData cost)
		{
			List<Item> changed = new List<Item>();
			if (pay(c, p, cost, changed))
			{
				switch (cmd)
				{
				case CmdEnum.DevilLevelUp: devil.level++; break;
				case CmdEnum.DevilStageUp: devil.stage++; break;
				case CmdEnum.DevilStarUp: devil.star++; break;
				}
				for (int i = 0; i < devil.skillIDs.Count && cmd != CmdEnum.DevilLevelUp; i++)
				{
					if (devil.skillIDs[i] % 100 == 0 && learnable(devil, devil.skillIDs[i] + 1) != null)
					{
						devil.skillIDs[i]++;
					}
				}
				if (!p.m_devils.Contains(devil))
				{
					p.m_devils.Add(devil);
				}
				pushChanges(c, p, changed);
				c.send(cmd, devil);
			}
		}

		// up to the role's level and the stage's last level
		void onDevilLevelUp(Conn c, Player p, CMessage msg)
		{
			DevilInfo devil = getDevil(p, ((DevilInfo)msg.GetProtoObj(typeof(DevilInfo))).baseID);
			if (devil != null && devil.level < p.m_role.level && !devil.isCurLevelLimit)
			{
				devilUp(c, p, devil, CmdEnum.DevilLevelUp, new CommonFlagData(CommonFlag.eCoin, CSVipCfg.getDevilLevelUpCostCount(devil.level + 1)));
			}
		}

		// at the stage's last level; the stuff of the next stage: the item table's stuff (type 2) of that level (col 7)
		void onDevilStageUp(Conn c, Player p, CMessage msg)
		{
			DevilInfo devil = getDevil(p, ((DevilInfo)msg.GetProtoObj(typeof(DevilInfo))).baseID);
			string[] stuff = devil == null ? null : readTable("ItemTable").Find(row => int.Parse(row[0].Trim()) / 100000 == (int)ItemType.Stuff && int.Parse(row[7].Trim()) == devil.stage + 1);
			if (devil != null && devil.isCurLevelLimit)
			{
				devilUp(c, p, devil, CmdEnum.DevilStageUp, new CommonFlagData(stuff == null ? 0 : int.Parse(stuff[0].Trim()), CSVipCfg.getDevilStageUpCostCount(devil.stage + 1)));
			}
		}

		// up to the table's end star; the first one summons the devil at its start star, stage and level 1
		void onDevilStarUp(Conn c, Player p, CMessage msg)
		{
			int baseID = ((DevilInfo)msg.GetProtoObj(typeof(DevilInfo))).baseID;
			string[] row = findRow("DevilTable", baseID);
			DevilInfo devil = getDevil(p, baseID);
			if (row == null || devil != null && devil.star >= int.Parse(row[5].Trim()))
			{
				c.tip(0, row == null ? "魔灵不存在" : "已达最高星级");
				return;
			}
			if (devil == null)
			{
				devil = new DevilInfo { baseID = baseID, star = int.Parse(row[4].Trim()) - 1, stage = 1, level = 1, skillIDs = new List<int>() };
				foreach (string id in row[6].Trim().Split(';'))
				{
					devil.skillIDs.Add(int.Parse(id));
				}
				devil.superSkillID = devil.skillIDs[devil.skillIDs.Count - 1];
			}
			devilUp(c, p, devil, CmdEnum.DevilStarUp, new CommonFlagData(800000 + baseID, CSVipCfg.getDevilStarUpCostCount(devil.star + 1)));
		}

		// DevilInfo{baseID, skillIDs [a skill or the super skill]}: to its next level, if met, for its learnCost
		void onDevilSkillUp(Conn c, Player p, CMessage msg)
		{
			DevilInfo req = (DevilInfo)msg.GetProtoObj(typeof(DevilInfo));
			DevilInfo devil = getDevil(p, req.baseID);
			int skillID = req.skillIDs == null || req.skillIDs.Count == 0 ? 0 : req.skillIDs[0];
			bool super = devil != null && devil.superSkillID == skillID;
			int index = devil == null ? -1 : devil.skillIDs.IndexOf(skillID);
			string[] next = super || index >= 0 ? learnable(devil, skillID + 1) : null;
			List<Item> changed = new List<Item>();
			if (next != null && pay(c, p, CommonFlagData.parseItem(next[5].Trim()), changed))
			{
				if (super)
				{
					devil.superSkillID++;
				}
				else
				{
					devil.skillIDs[index]++;
				}
				pushChanges(c, p, changed);
				c.send(CmdEnum.DevilSkillUp, devil);
			}
		}

		void onDevilChangeFightOrder(Conn c, Player p, CMessage msg)
		{
			DevilInfoList req = (DevilInfoList)msg.GetProtoObj(typeof(DevilInfoList));
			DevilInfoList reply = new DevilInfoList { devils = new List<DevilInfo>() };
			foreach (DevilInfo order in req.devils ?? new List<DevilInfo>())
			{
				DevilInfo devil = getDevil(p, order.baseID);
				if (devil != null)
				{
					devil.fightOrder = order.fightOrder;
					reply.devils.Add(devil);
				}
			}
			p.m_role.serverFightDevils = p.m_devils.FindAll(dv => dv.fightOrder > 0);
			c.send(CmdEnum.DevilChangeFightOrder, reply);
		}
	}
}
