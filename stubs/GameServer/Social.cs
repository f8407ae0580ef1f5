// Stand-in for the game's servers: rankings, friends, guilds, chat and the other roles in town
using System;
using System.Collections.Generic;
using GameNet.Protocol;
using SOLVATOR.Scripts;

namespace SOLVATOR.Server
{
	public partial class GameServer
	{
		List<GuildInfo> m_guilds = new List<GuildInfo>();
		Dictionary<uint, TownAoiData> m_aois = new Dictionary<uint, TownAoiData>();
		Dictionary<uint, uint> m_aoiTimes = new Dictionary<uint, uint>();

		List<Player> getPlayers()
		{
			List<Player> players = new List<Player>();
			foreach (Account account in m_accounts.Values)
			{
				if (account.m_player != null)
				{
					players.Add(account.m_player);
				}
			}
			return players;
		}

		// a message for every role in the game
		void broadcast(int ret, string str)
		{
			foreach (Account account in m_accounts.Values)
			{
				if (account.m_gameConn != null)
				{
					account.m_gameConn.tip(ret, str);
				}
			}
		}

		// power: 100 a level and 10 an equipment level; pvp: the arena points; map (Lhmy): the stars of the maps (floors) passed
		uint getScore(RoleInfo r, TopType type)
		{
			switch (type)
			{
			case TopType.ePVP:
			case TopType.ePVP2:
				return r.pvpScore ?? 0;
			case TopType.eMap:
			case TopType.eLhmy:
				int stars = 0;
				foreach (Map map in findPlayer(r.dbid).m_maps.Values)
				{
					stars += type == TopType.eMap || map.baseID / 10000 == (int)MapType.eMapNightmare ? map.starCount : 0;
				}
				return (uint)stars;
			}
			uint power = (uint)(100 * r.level);
			foreach (VocationData voc in r.vocations ?? new List<VocationData>())
			{
				foreach (Item equip in voc.equips ?? new List<Item>())
				{
					power += 10 * equip.level;
				}
			}
			return power;
		}

		// a role's row of a ranking; of an arena ladder (PVP, PVP2) with its rank there
		TopInfo getTopInfo(RoleInfo r, TopType type)
		{
			uint rank = type == TopType.ePVP || type == TopType.ePVP2 ? getPVPRank(r, type) : 0;
			return new TopInfo { dbid = r.dbid, name = r.name, photoID = (uint)r.photoID, vip = r.vip ?? 0, level = (uint)r.level, power = getScore(r, TopType.ePower), score = getScore(r, type), rank = rank };
		}

		// every role ranked by its ladder rank (the arena's), else by the type's score, ranks from 1
		List<TopInfo> getRanking(TopType type)
		{
			List<TopInfo> ranking = type == TopType.eWorldCupGuildReward ? getCupGuildScores() : new List<TopInfo>();
			foreach (Player p in type == TopType.eWorldCupGuildReward ? new List<Player>() : getPlayers())
			{
				ranking.Add(getTopInfo(p.m_role, type));
			}
			ranking.Sort((x, y) => x.rank != y.rank ? x.rank.CompareTo(y.rank) : y.score != x.score ? y.score.CompareTo(x.score) : x.dbid.CompareTo(y.dbid));
			for (int i = 0; i < ranking.Count; i++)
			{
				ranking[i].rank = (uint)(i + 1);
			}
			return ranking;
		}

		// TopPage{topType, startIndex, endIndex}: the ranks from start to end
		TopPage getTopPage(CMessage msg)
		{
			TopPage req = (TopPage)msg.GetProtoObj(typeof(TopPage));
			List<TopInfo> ranking = getRanking(req.topType);
			TopPage page = new TopPage { topType = req.topType, startIndex = Math.Max(1, req.startIndex), endIndex = req.endIndex, topInfos = new List<TopInfo>() };
			for (int i = page.startIndex; i <= Math.Min(page.endIndex, ranking.Count); i++)
			{
				page.topInfos.Add(ranking[i - 1]);
			}
			return page;
		}

		void onGetTopPage(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.GetTopPage, getTopPage(msg));
		}

		void onSelfTopContext(Conn c, Player p, CMessage msg)
		{
			c.send(CmdEnum.SelfTopContext, getTopPage(msg));
		}

		void onSelfTopInfo(Conn c, Player p, CMessage msg)
		{
			TopPage req = (TopPage)msg.GetProtoObj(typeof(TopPage));
			TopInfo self = getRanking(req.topType).Find(t => t.dbid == p.m_role.dbid);
			c.send(CmdEnum.SelfTopInfo, new TopPage { topType = req.topType, startIndex = (int)self.rank, endIndex = (int)self.rank, topInfos = new List<TopInfo> { self } });
		}

		SocialInfo getSocialInfo(RoleInfo r)
		{
			return new SocialInfo { dbid = r.dbid, name = r.name, photoID = (uint)r.photoID, vip = r.vip ?? 0, level = (uint)r.level, power = getScore(r, TopType.ePower), status = findPlayer(r.dbid).m_account.m_gameConn != null ? 1u : 0u };
		}

		void onFriendList(Conn c, Player p, CMessage msg)
		{
			SocialInfoList list = new SocialInfoList { socialInfos = new List<SocialInfo>() };
			foreach (uint dbid in p.m_friends)
			{
				list.socialInfos.Add(getSocialInfo(findPlayer(dbid).m_role));
			}
			c.send(CmdEnum.FriendList, list);
		}

		// the roles that are not friends yet
		void onRecommendFriendList(Conn c, Player p, CMessage msg)
		{
			SocialInfoList list = new SocialInfoList { socialInfos = new List<SocialInfo>() };
			foreach (Player other in getPlayers())
			{
				if (other != p && !p.m_friends.Contains(other.m_role.dbid))
				{
					list.socialInfos.Add(getSocialInfo(other.m_role));
				}
			}
			c.send(CmdEnum.RecommendFriendList, list);
		}

		// SocialInfo{dbid or name}: both become friends at once; each gets FriendAgree with the other
		void onFriendRequest(Conn c, Player p, CMessage msg)
		{
			SocialInfo req = (SocialInfo)msg.GetProtoObj(typeof(SocialInfo));
			Player other = req.dbid != 0 ? findPlayer(req.dbid) : findPlayer(req.name);
			if (other == null || other == p)
			{
				c.tip(0, "玩家不存在");
				return;
			}
			if (p.m_friends.Contains(other.m_role.dbid))
			{
				c.tip(0, "已经是好友了");
				return;
			}
			p.m_friends.Add(other.m_role.dbid);
			other.m_friends.Add(p.m_role.dbid);
			c.send(CmdEnum.FriendAgree, getSocialInfo(other.m_role));
			Conn otherConn = other.m_account.m_gameConn;
			if (otherConn != null)
			{
				otherConn.send(CmdEnum.FriendAgree, getSocialInfo(p.m_role));
				otherConn.tip(2, p.m_role.name + " 与你成为了好友");
			}
		}

		void onFriendDel(Conn c, Player p, CMessage msg)
		{
			SocialInfo req = (SocialInfo)msg.GetProtoObj(typeof(SocialInfo));
			Player other = findPlayer(req.dbid);
			p.m_friends.Remove(req.dbid);
			c.send(CmdEnum.FriendDel, req);
			if (other != null)
			{
				other.m_friends.Remove(p.m_role.dbid);
				Conn otherConn = other.m_account.m_gameConn;
				if (otherConn != null)
				{
					otherConn.send(CmdEnum.FriendDel, new SocialInfo { dbid = p.m_role.dbid });
				}
			}
		}

		// RoleInfo{dbid}: 2 fatigue to a friend, from the role's daily gifts
		void onPresentFatigue(Conn c, Player p, CMessage msg)
		{
			RoleInfo req = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			Player other = findPlayer(req.dbid);
			if (other == null || !p.m_friends.Contains(req.dbid) || (p.m_role.presentFatigueCount ?? 0) <= 0)
			{
				c.tip(0, other == null || !p.m_friends.Contains(req.dbid) ? "对方不是好友" : "今日赠送次数已用完");
				return;
			}
			p.m_role.presentFatigueCount--;
			other.m_role.fatigue += 2;
			pushRole(c, p);
			Conn otherConn = other.m_account.m_gameConn;
			if (otherConn != null)
			{
				pushRole(otherConn, other);
			}
			c.send(CmdEnum.PresentFatigue, req);
		}

		GuildInfo getGuild(Player p)
		{
			uint guildID = p.m_role.guildMemberInfo == null ? 0 : p.m_role.guildMemberInfo.guildID;
			return m_guilds.Find(g => g.guildID == guildID && guildID != 0);
		}

		// the guild's contribution: its members' own
		int getGuildPresent(GuildInfo guild)
		{
			int present = 0;
			foreach (RoleInfo m in guild.guildMembers)
			{
				present += findPlayer(m.dbid).m_role.guildMemberInfo.selfWholePresent;
			}
			return present;
		}

		// the guild with its members' current roles (the leader first), its contribution and its rank by contribution
		GuildInfo getGuildView(GuildInfo guild)
		{
			guild.memberCount = guild.guildMembers.Count;
			guild.wholePresent = getGuildPresent(guild);
			guild.rank = 1 + m_guilds.FindAll(g => getGuildPresent(g) > guild.wholePresent).Count;
			for (int i = 0; i < guild.guildMembers.Count; i++)
			{
				Player member = findPlayer(guild.guildMembers[i].dbid);
				RoleInfo r = member.m_role;
				guild.guildMembers[i] = new RoleInfo { dbid = r.dbid, name = r.name, level = r.level, photoID = r.photoID, vip = r.vip, guildMemberInfo = r.guildMemberInfo, serverPower = (int)getScore(r, TopType.ePower), status = member.m_account.m_gameConn != null ? 1u : 0u };
			}
			guild.guildMembers.Sort((x, y) => y.guildMemberInfo.job - x.guildMemberInfo.job);
			guild.synTime = now();
			return guild;
		}

		// GuildInfoPage{page, guildInfos [a name to search]}: ten guilds a page
		void onGuildListGet(Conn c, Player p, CMessage msg)
		{
			GuildInfoPage req = (GuildInfoPage)msg.GetProtoObj(typeof(GuildInfoPage));
			string search = req.guildInfos != null && req.guildInfos.Count > 0 ? req.guildInfos[0].guildName : null;
			List<GuildInfo> found = m_guilds.FindAll(g => string.IsNullOrEmpty(search) || g.guildName.Contains(search));
			found.Sort((x, y) => getGuildPresent(y) - getGuildPresent(x));
			GuildInfoPage page = new GuildInfoPage { page = Math.Max(1, req.page), guildInfos = new List<GuildInfo>(), isFull = false };
			for (int i = (page.page - 1) * 10; i < found.Count && page.guildInfos.Count < 10; i++)
			{
				page.guildInfos.Add(getGuildView(found[i]));
			}
			page.isFull = found.Count > page.page * 10;
			c.send(CmdEnum.GuildListGet, page);
		}

		void onGuildInfoGet(Conn c, Player p, CMessage msg)
		{
			GuildInfo guild = getGuild(p);
			if (guild == null)
			{
				c.send(CmdEnum.GuildDelete);
				return;
			}
			c.send(CmdEnum.GuildInfoGet, getGuildView(guild));
		}

		// GuildInfo{guildName}: a new guild, for the script's diamonds, led by the role
		void onGuildCreate(Conn c, Player p, CMessage msg)
		{
			GuildInfo req = (GuildInfo)msg.GetProtoObj(typeof(GuildInfo));
			if (getGuild(p) != null || string.IsNullOrEmpty(req.guildName) || m_guilds.Exists(g => g.guildName == req.guildName))
			{
				c.tip(0, getGuild(p) != null ? "已经加入公会" : "公会名称不可用");
				return;
			}
			List<Item> changed = new List<Item>();
			if (!pay(c, p, new CommonFlagData(CommonFlag.eIngot, CSVipCfg.GuildCreateIngot), changed))
			{
				return;
			}
			GuildInfo guild = new GuildInfo { guildID = newDbid(DbidType.Guild), guildName = req.guildName, guildPublic = "欢迎加入", level = 1, needLevel = 1, guildMembers = new List<RoleInfo>(), guildMsgs = new List<string> { p.m_role.name + " 创建了公会" } };
			m_guilds.Add(guild);
			p.m_role.guildMemberInfo = new GuildMemberInfo { guildID = guild.guildID, job = 2 };
			guild.guildMembers.Add(new RoleInfo { dbid = p.m_role.dbid });
			pushChanges(c, p, changed);
			c.send(CmdEnum.GuildCreate, getGuildView(guild));
			broadcast(4, p.m_role.name + " 创建了公会【" + guild.guildName + "】");
		}

		// GuildInfo{guildID}: joins at once when the level is enough
		void onGuildJoin(Conn c, Player p, CMessage msg)
		{
			GuildInfo req = (GuildInfo)msg.GetProtoObj(typeof(GuildInfo));
			GuildInfo guild = m_guilds.Find(g => g.guildID == req.guildID);
			if (guild == null || getGuild(p) != null || p.m_role.level < guild.needLevel)
			{
				c.tip(0, guild == null ? "公会不存在" : getGuild(p) != null ? "已经加入公会" : "等级不足");
				return;
			}
			p.m_role.guildMemberInfo = new GuildMemberInfo { guildID = guild.guildID, job = 0 };
			guild.guildMembers.Add(new RoleInfo { dbid = p.m_role.dbid });
			guild.guildMsgs.Add(p.m_role.name + " 加入了公会");
			// the new member, to the members playing (the leader sees it in the list)
			foreach (RoleInfo m in guild.guildMembers)
			{
				Conn memberConn = findPlayer(m.dbid).m_account.m_gameConn;
				if (memberConn != null)
				{
					memberConn.send(CmdEnum.GuildJoin, new RoleInfo { dbid = p.m_role.dbid, name = p.m_role.name, level = p.m_role.level, guildMemberInfo = p.m_role.guildMemberInfo });
				}
			}
		}

		// GuildInfo{needLevel or guildPublic}: leaders and vice leaders only
		void onGuildInfoUpdate(Conn c, Player p, CMessage msg)
		{
			GuildInfo req = (GuildInfo)msg.GetProtoObj(typeof(GuildInfo));
			GuildInfo guild = getGuild(p);
			if (guild == null || p.m_role.guildMemberInfo.job == 0)
			{
				c.tip(0, "没有权限");
				return;
			}
			// a join level, or else the notice (may be emptied)
			guild.needLevel = req.needLevel != 0 ? req.needLevel : guild.needLevel;
			guild.guildPublic = req.needLevel != 0 ? guild.guildPublic : req.guildPublic ?? "";
			c.send(CmdEnum.GuildInfoUpdate, new GuildInfo { guildID = guild.guildID, needLevel = guild.needLevel, guildPublic = guild.guildPublic });
		}

		// RoleInfo{dbid}: the leader makes a member vice leader, or back
		void onGuildAssistantUpdate(Conn c, Player p, CMessage msg)
		{
			RoleInfo req = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			GuildInfo guild = getGuild(p);
			Player member = findPlayer(req.dbid);
			if (guild == null || p.m_role.guildMemberInfo.job != 2 || member == null || getGuild(member) != guild || member == p)
			{
				c.tip(0, "没有权限");
				return;
			}
			member.m_role.guildMemberInfo.job = member.m_role.guildMemberInfo.job == 1 ? 0 : 1;
			c.send(CmdEnum.GuildAssistantUpdate, new RoleInfo { dbid = req.dbid, guildMemberInfo = member.m_role.guildMemberInfo });
		}

		// RoleInfo{dbid}: a member out (by a leader, or the role itself leaving)
		void onGuildMemberKick(Conn c, Player p, CMessage msg)
		{
			RoleInfo req = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			GuildInfo guild = getGuild(p);
			Player member = findPlayer(req.dbid);
			if (guild == null || member == null || getGuild(member) != guild || member != p && p.m_role.guildMemberInfo.job <= member.m_role.guildMemberInfo.job)
			{
				c.tip(0, "没有权限");
				return;
			}
			guild.guildMembers.RemoveAll(m => m.dbid == req.dbid);
			guild.guildMsgs.Add(member.m_role.name + (member == p ? " 退出了公会" : " 被移出了公会"));
			member.m_role.guildMemberInfo = null;
			c.send(CmdEnum.GuildMemberKick, new RoleInfo { dbid = req.dbid });
			if (member != p)
			{
				sendMail(member, "你被移出了公会【" + guild.guildName + "】");
			}
		}

		// the leader disbands the guild; another member leaves it
		void onGuildDelete(Conn c, Player p, CMessage msg)
		{
			GuildInfo guild = getGuild(p);
			if (guild == null)
			{
				return;
			}
			List<RoleInfo> leaving = p.m_role.guildMemberInfo.job == 2 ? new List<RoleInfo>(guild.guildMembers) : new List<RoleInfo> { new RoleInfo { dbid = p.m_role.dbid } };
			foreach (RoleInfo m in leaving)
			{
				Player member = findPlayer(m.dbid);
				member.m_role.guildMemberInfo = null;
				guild.guildMembers.RemoveAll(x => x.dbid == m.dbid);
				Conn memberConn = member.m_account.m_gameConn;
				if (memberConn != null)
				{
					memberConn.send(CmdEnum.GuildDelete);
				}
			}
			if (guild.guildMembers.Count == 0)
			{
				m_guilds.Remove(guild);
			}
		}

		// ChatMsg over the chat connection: world to every chat connection, guild to its members, private to the receivers
		void onChat(Conn c, CMessage msg)
		{
			ChatMsg chat = (ChatMsg)msg.GetProtoObj(typeof(ChatMsg));
			if (chat.sender == null)
			{
				return;
			}
			c.m_chatDbid = chat.sender.dbid;
			Player sender = findPlayer(chat.sender.dbid);
			foreach (Conn conn in m_conns.ToArray())
			{
				Player to = conn.m_chatDbid == 0 ? null : findPlayer(conn.m_chatDbid);
				bool send = to != null && (chat.channel == 4 ? conn == c || chat.receivers != null && chat.receivers.Exists(r => r.dbid == to.m_role.dbid || r.name == to.m_role.name)
					: chat.channel != 2 || sender != null && getGuild(sender) != null && getGuild(to) == getGuild(sender));
				if (send)
				{
					conn.send(CmdEnum.Chat, chat);
				}
			}
		}

		// TownAoiData over the chat connection: kept, and the others seen in the last 10 s of the same town are sent back
		void onTownAoi(Conn c, CMessage msg)
		{
			TownAoiData aoi = (TownAoiData)msg.GetProtoObj(typeof(TownAoiData));
			c.m_chatDbid = aoi.dbid;
			m_aois[aoi.dbid] = aoi;
			m_aoiTimes[aoi.dbid] = now();
			foreach (TownAoiData other in m_aois.Values)
			{
				if (other.dbid != aoi.dbid && other.sceneID / 10 == aoi.sceneID / 10 && now() - m_aoiTimes[other.dbid] <= 10)
				{
					c.send(CmdEnum.TownAoi, other);
				}
			}
		}
	}
}
