// Stand-in for the game's servers: the World Cup (register, bracket, worship, match records, guild score ranking)
using System;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		List<uint> m_cupJoined = new List<uint>();
		HashSet<uint> m_cupWorshipped = new HashSet<uint>();
		uint m_cupWorshipCount;

		WCVSInfo getCupSide(TopInfo t, uint hp)
		{
			RoleInfo r = findPlayer(t.dbid).m_role;
			return new WCVSInfo { dbid = t.dbid, name = t.name, lv = t.level, power = t.power, mainVoc = (uint)r.mainVocation, hpRemain = hp, hpRemain2 = hp, hpRemain3 = hp };
		}

		// the bracket: the first 16 roles registered in turn; once two are in, its rounds are played at once, the higher power
		// winning (the earlier registered on a tie; the winner keeps the HP the power gap gives) and one without an opponent
		// going through; rank: the round a role reached (16 the first, 1 the champion); the matches go to records
		List<TopInfo> playCup(List<WCRecord> records)
		{
			List<TopInfo> slots = new List<TopInfo>();
			TopInfo[] round = new TopInfo[16];
			for (int i = 0; i < m_cupJoined.Count && i < 16; i++)
			{
				slots.Add(round[i] = getTopInfo(findPlayer(m_cupJoined[i]).m_role, TopType.ePower));
				round[i].rank = 16;
			}
			for (uint size = 16; size > 1 && slots.Count > 1; size /= 2)
			{
				TopInfo[] next = new TopInfo[size / 2];
				for (int i = 0; i < size / 2; i++)
				{
					TopInfo a = round[2 * i], b = round[2 * i + 1];
					TopInfo win = b == null || a != null && a.power >= b.power ? a : b, lose = win == a ? b : a;
					if (win != null)
					{
						next[i] = win;
						win.rank = size / 2;
						records.Add(new WCRecord { round = size, me = getCupSide(win, lose == null ? 100 : Math.Max(1, 100 - 100 * lose.power / Math.Max(1, win.power))), enemy = lose == null ? null : getCupSide(lose, 0) });
					}
				}
				round = next;
			}
			return slots;
		}

		WCInfo getCupInfo(Player p)
		{
			WCInfo info = new WCInfo { worshipCount = m_cupWorshipCount, vsInfos = playCup(new List<WCRecord>()) };
			TopInfo champion = info.vsInfos.Find(t => t.rank == 1);
			info.lastChampion = champion == null ? null : findPlayer(champion.dbid).m_role;
			info.isRegisterd = m_cupJoined.Contains(p.m_role.dbid);
			info.isWorshiped = m_cupWorshipped.Contains(p.m_role.dbid);
			return info;
		}

		void onGetCupInfo(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.GetCupInfo, getCupInfo(p));
		}

		// registered, then the bracket with the role in it
		void onJoinCup(Conn c, Player p, CMessage msg)
		{
			if (m_cupJoined.Contains(p.m_role.dbid) || m_cupJoined.Count >= 16)
			{
				c.tip(0, m_cupJoined.Count >= 16 ? "报名人数已满" : "已经报名");
				return;
			}
			m_cupJoined.Add(p.m_role.dbid);
			c.send(CmdEnum.JoinCup);
			c.send(CmdEnum.GetCupInfo, getCupInfo(p));
		}

		// the champion worshipped once by each other role: 1000 gold for it
		void onWorship(Conn c, Player p, CMessage msg)
		{
			RoleInfo champion = getCupInfo(p).lastChampion;
			if (champion == null || champion.dbid == p.m_role.dbid || !m_cupWorshipped.Add(p.m_role.dbid))
			{
				c.tip(0, champion == null ? "冠军未决出" : champion.dbid == p.m_role.dbid ? "不能膜拜自己" : "已经膜拜过了");
				return;
			}
			m_cupWorshipCount++;
			reward(c, p, new CommonFlagData[] { new CommonFlagData(CommonFlag.eCoin, 1000) });
			c.send(CmdEnum.Worship);
		}

		// ProtoInt{param, param2 two dbids}: their match; none: the role's own matches, the role as "me"
		void onGetCupRecord(Conn c, Player p, CMessage msg)
		{
			ProtoInt req = (ProtoInt)msg.GetProtoObj(typeof(ProtoInt));
			req = req == null || req.param == 0 ? null : req;
			List<WCRecord> records = new List<WCRecord>(), found = new List<WCRecord>();
			playCup(records);
			foreach (WCRecord rec in records)
			{
				uint me = req == null ? p.m_role.dbid : (uint)req.param, other = req == null ? 0 : (uint)req.param2;
				uint enemy = rec.enemy == null ? 0 : rec.enemy.dbid;
				if (rec.me.dbid == me && (req == null || enemy == other) || enemy == me && (req == null || rec.me.dbid == other))
				{
					found.Add(enemy == me ? new WCRecord { round = rec.round, me = rec.enemy, enemy = rec.me } : rec);
				}
			}
			c.send(CmdEnum.GetCupRecord, new WCRecordList { records = found });
		}

		// the guilds ranked by their members' cup points: 16 / the round reached (the champion 16)
		List<TopInfo> getCupGuildScores()
		{
			List<TopInfo> slots = playCup(new List<WCRecord>()), scores = new List<TopInfo>();
			foreach (GuildInfo guild in m_guilds)
			{
				uint score = 0;
				foreach (TopInfo t in slots)
				{
					GuildMemberInfo member = findPlayer(t.dbid).m_role.guildMemberInfo;
					score += member != null && member.guildID == guild.guildID ? 16 / t.rank : 0;
				}
				scores.Add(new TopInfo { dbid = guild.guildID, name = guild.guildName, level = (uint)guild.level, score = score });
			}
			return scores;
		}
	}
}
