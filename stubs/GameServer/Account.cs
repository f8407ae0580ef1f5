// Stand-in for the game's servers: accounts (and their activation codes), the server list, logins, heartbeat, the role list
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using GameNet.Protocol;

namespace SOLVATOR.Server
{
	public class Account
	{
		public string m_name;
		public string m_pwd;
		public string m_email;
		public Player m_player;
		public Conn m_gameConn;
		public string m_activeCode;
		public bool m_active;
	}

	public partial class GameServer
	{
		Dictionary<string, Account> m_accounts = new Dictionary<string, Account>();

		// the account server's web side (an HTTP request on the game port): POST /getcode {account}: "code:message";
		// POST /code {account, code}: "success:message" or "fail:message"
		public string onHttp(string path, string body)
		{
			NameValueCollection form = HttpUtility.ParseQueryString(body);
			lock (m_lock)
			{
				return onActiveCode(path, form["account"] ?? string.Empty, form["code"]);
			}
		}

		string onActiveCode(string path, string name, string code)
		{
			Account account;
			if (!m_accounts.TryGetValue(name, out account))
			{
				return path == "/getcode" ? ":账号不存在" : "fail:账号不存在";
			}
			if (path == "/getcode")
			{
				account.m_activeCode = account.m_activeCode ?? Guid.NewGuid().ToString("N").Substring(0, 8);
				return account.m_activeCode + ":激活码已领取：" + account.m_activeCode;
			}
			if (account.m_active || code == null || code != account.m_activeCode)
			{
				return account.m_active ? "fail:账号已激活" : "fail:激活码错误";
			}
			account.m_active = true;
			return "success:账号激活成功";
		}

		void onKeepLive(Conn c, CMessage msg)
		{
			c.send(CmdEnum.KeepLive, new HeartMsg { serverTime = now() });
			if (c.m_account != null && c.m_account.m_player != null)
			{
				deliverPaid(c, c.m_account.m_player);
			}
		}

		void onRegister(Conn c, CMessage msg)
		{
			LoginInfo info = (LoginInfo)msg.GetProtoObj(typeof(LoginInfo));
			if (string.IsNullOrEmpty(info.account) || m_accounts.ContainsKey(info.account))
			{
				c.send(CmdEnum.Register, new NoticeRet { ret = 1, str = "账号已存在" });
				return;
			}
			m_accounts[info.account] = new Account { m_name = info.account, m_pwd = info.pwd, m_email = info.email };
			c.send(CmdEnum.Register, new NoticeRet { ret = 0, str = "注册成功" });
		}

		// the account whose password matches, or null with the reason sent back under cmd
		Account checkAccount(Conn c, CmdEnum cmd, LoginInfo info)
		{
			Account account;
			if (info.account == null || !m_accounts.TryGetValue(info.account, out account))
			{
				c.send(cmd, new NoticeRet { ret = 1, str = "账号不存在" });
				return null;
			}
			if (account.m_pwd != info.pwd)
			{
				c.send(cmd, new NoticeRet { ret = 1, str = "密码错误" });
				return null;
			}
			return account;
		}

		void onBindMail(Conn c, CMessage msg)
		{
			LoginInfo info = (LoginInfo)msg.GetProtoObj(typeof(LoginInfo));
			Account account = checkAccount(c, CmdEnum.BindMail, info);
			if (account != null)
			{
				account.m_email = info.email;
				c.send(CmdEnum.BindMail, new NoticeRet { ret = 0, str = "邮箱绑定成功" });
			}
		}

		// with the old password: change it; with the bound e-mail instead: recover it
		void onModifyPwd(Conn c, CMessage msg)
		{
			LoginInfo info = (LoginInfo)msg.GetProtoObj(typeof(LoginInfo));
			Account account;
			if (info.pwd == null && info.account != null && m_accounts.TryGetValue(info.account, out account))
			{
				if (string.IsNullOrEmpty(account.m_email) || account.m_email != info.email)
				{
					c.send(CmdEnum.ModifyPwd, new NoticeRet { ret = 1, str = "邮箱与账号绑定的不符" });
					return;
				}
			}
			else
			{
				account = checkAccount(c, CmdEnum.ModifyPwd, info);
				if (account == null)
				{
					return;
				}
			}
			account.m_pwd = info.newPwd;
			c.send(CmdEnum.ModifyPwd, new NoticeRet { ret = 0, str = "密码修改成功" });
		}

		// account server (no server id): the password opens the server list; game and chat server: the session (the password)
		void onLogin(Conn c, CMessage msg)
		{
			LoginInfo info = (LoginInfo)msg.GetProtoObj(typeof(LoginInfo));
			Account account = null;
			if (info.account != null)
			{
				m_accounts.TryGetValue(info.account, out account);
			}
			if (info.serverID == 0)
			{
				if (account == null || account.m_pwd != info.pwd)
				{
					c.tip(1, "账号或密码错误");
					return;
				}
				c.send(CmdEnum.Login, getServerList());
				return;
			}
			if (account == null || account.m_pwd != info.sid)
			{
				c.send(CmdEnum.Login, new NoticeRet { ret = 1, str = "登录验证失败，请重新登录" });
				return;
			}
			// the client's chat session logs in too: the first open connection gets the pushes
			if (account.m_gameConn == null)
			{
				account.m_gameConn = c;
			}
			c.m_account = account;
			c.send(CmdEnum.Login, new NoticeRet { ret = 0 });
		}

		// eight servers on this listener: the first hot, the seventh the newest, the last under maintenance
		ServerList getServerList()
		{
			ServerList list = new ServerList { servers = new List<ServerInfo>() };
			for (int i = 1; i <= 8; i++)
			{
				int status = i == 8 ? 1 : (i == 7 ? 16 : (i == 1 ? 8 : 32));
				list.servers.Add(new ServerInfo { serverID = i, serverName = i + "服 圣光之城", gameServerHost = "127.0.0.1", gameServerport = Port, gameServerStatus = status });
			}
			return list;
		}

		// no body: the account's role (no heroes when it has none); a RoleInfo with a name and a hero: create the role
		void onRoleList(Conn c, CMessage msg)
		{
			Account account = c.m_account;
			if (account == null)
			{
				return;
			}
			RoleInfo req = (RoleInfo)msg.GetProtoObj(typeof(RoleInfo));
			if (account.m_player == null && req.vocations != null && req.vocations.Count > 0)
			{
				if (string.IsNullOrEmpty(req.name) || findPlayer(req.name) != null)
				{
					c.tip(1, string.IsNullOrEmpty(req.name) ? "请输入角色名字" : "角色名已存在");
					return;
				}
				account.m_player = createPlayer(account, req.name, req.vocations[0].vocation);
			}
			// the role taken from another connection: that one is kicked
			if (account.m_gameConn != null && account.m_gameConn != c)
			{
				account.m_gameConn.send(CmdEnum.Notice, new NoticeRet { type = NoticeEnum.Kick, ret = 0, str = "账号在别处登录" });
			}
			account.m_gameConn = c;
			c.send(CmdEnum.RoleList, account.m_player != null ? account.m_player.m_role : new RoleInfo { account = account.m_name });
		}
	}
}
