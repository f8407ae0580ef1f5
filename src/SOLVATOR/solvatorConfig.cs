/*
 * Keeps client settings and login history in memory and saves them as JSON in config.jsoncfg under
 * the persistent data path. readConfig loads the file and rebuilds the account, server and role
 * history. It also pushes audio, graphics, crowd size and bloom settings into their managers
 * through the apply methods without saving again. writeConfig reads those same managers back and
 * rewrites the whole file. The history is a list of accounts, each with servers, each with roles;
 * the add methods move an entry to the front and trim the list, and the get methods search by
 * account name, server name or dbid. loadRemoteConfig separately applies server-supplied version,
 * notice and endpoint settings to global state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using SOLVATOR;

namespace SOLVATOR
{
    /// <summary>
    /// Holds one remembered account: its login info and the servers it has used, kept most recent
    /// first by addHistoryServerCfg.
    /// </summary>
    public class HistoryAccountCfg
    {
        public LoginInfo loginInfo;
        //已登陆的server
        public List<HistoryServerCfg> listServerCfg = new List<HistoryServerCfg>();
    }

    /// <summary>
    /// One remembered server, identified by name, with the roles used there. Only serverName is
    /// saved and restored from its ServerInfo.
    /// </summary>
    public class HistoryServerCfg
    {
        public ServerInfo serverInfo;
        //这个account在这个server中已登陆的role
        public List<RoleInfo> listRoleCfg = new List<RoleInfo>();
    }

    /// <summary>
    /// A single shared instance reached through MonoSingleton. The apply methods change live
    /// settings and, when asked, save the file.
    /// </summary>
    public class Config : MonoSingleton<Config>
    {
        //图形画质 min～mid～max
        public const int MinGraphicQualittyLevel = 1;
        public const int MidGraphicQualittyLevel = 2;
        /// <summary>
        /// applyGraphicQuality clamps to 1 through 3, so Unity quality level 0 is never selected
        /// through it, and only level 3 sets AppGlobal.highQualityEnabled.
        /// </summary>
        public const int MaxGraphicQualittyLevel = 3;

        /// <summary>
        /// Ordered most recent first by addHistoryAccountCfg and capped at five entries. readConfig
        /// appends to it without clearing it first.
        /// </summary>
        public List<HistoryAccountCfg> m_listHistoryAccount = new List<HistoryAccountCfg>();

        /// <summary>
        /// -1 matches no real weekday, so the announcement shows until TodayDontShowAnnouncement is
        /// set true.
        /// </summary>
        private DayOfWeek m_announcementHideDay = (DayOfWeek)(-1);
        public string AccountActiveCodeUrl = string.Empty;

        public bool TodayDontShowAnnouncement
        {
            get
            {
                // Only the weekday is compared, so a day stored on a Monday also reads true on any
                // later Monday until it is reset.
                return m_announcementHideDay == DateTime.Now.DayOfWeek;
            }
            set
            {
                // Setting the property does not save anything by itself; the day is written as
                // "announcement_day" on the next writeConfig.
                m_announcementHideDay = value ? DateTime.Now.DayOfWeek : (DayOfWeek)(-1);
            }
        }

        /// <summary>
        /// The override does nothing, so a Clear call leaves history and settings as they are.
        /// </summary>
        public override void Clear()
        {
        }

        /// <summary>
        /// Acts only on a change, so passing the current value neither touches AudioMng nor writes
        /// the file. With saveToMemory true, a change rewrites config.jsoncfg.
        /// </summary>
        public void applyBG(bool enable, bool saveToMemory)
        {
            if (enable != MonoSingleton<AudioMng>.Instance.EnableBG)
            {
                MonoSingleton<AudioMng>.Instance.EnableBG = enable;
                if (saveToMemory)
                {
                    writeConfig();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as applyBG, for the sound-effect switch.
        /// </summary>
        public void applySE(bool enable, bool saveToMemory)
        {
            if (enable != MonoSingleton<AudioMng>.Instance.EnableSE)
            {
                MonoSingleton<AudioMng>.Instance.EnableSE = enable;
                if (saveToMemory)
                {
                    writeConfig();
                }
            }
        }

        /// <summary>
        /// Out-of-range levels are clamped first, so 5 becomes 3 and 0 becomes 1. If the clamped
        /// level already matches the current level, nothing runs.
        /// </summary>
        public void applyGraphicQuality(int quality, bool saveToMemory)
        {
            quality = Mathf.Clamp(quality, MinGraphicQualittyLevel, MaxGraphicQualittyLevel);
            if (quality != QualitySettings.GetQualityLevel())
            {
                QualitySettings.SetQualityLevel(quality);
                if (saveToMemory)
                {
                    writeConfig();
                }

                // Set only when the level changes, so it keeps its old value when the requested
                // level equals the current one.
                AppGlobal.highQualityEnabled = (quality == MaxGraphicQualittyLevel);
            }
        }

        /// <summary>
        /// Clamps to the range 1 through LocalMng's m_townAoiMaxRoleCountMax, so 0 becomes 1. It
        /// then stores the value, and optionally saves, only on a change.
        /// </summary>
        public void applyShowRoleCount(int count, bool saveToMemory)
        {
            count = Mathf.Clamp(count, 1, MonoSingleton<LocalMng>.Instance.m_townAoiMaxRoleCountMax);
            if (count != MonoSingleton<LocalMng>.Instance.m_townAoiMaxRoleCount)
            {
                MonoSingleton<LocalMng>.Instance.m_townAoiMaxRoleCount = count;
                if (saveToMemory)
                {
                    writeConfig();
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the bloom image effect on SceneCamera.
        /// </summary>
        public void applyImageEffectBloom(bool enable, bool saveToMemory)
        {
            if (enable != MonoSingleton<SceneCamera>.Instance.ImageEffectBloomEnable)
            {
                MonoSingleton<SceneCamera>.Instance.ImageEffectBloomEnable = enable;
                if (saveToMemory)
                {
                    writeConfig();
                }
            }
        }

        /// <summary>
        /// Call once at startup, because parsed history is appended to m_listHistoryAccount.
        /// Settings are applied with saveToMemory false, so loading does not rewrite the file.
        /// </summary>
        public void readConfig()
        {
            FileInfo cfgFile = new FileInfo(Application.persistentDataPath + "/config.jsoncfg");
            // With no file yet, the current manager settings and history are written out as the
            // first config.
            if (!cfgFile.Exists)
            {
                writeConfig();
                return;
            }
            try
            {
                StreamReader f = cfgFile.OpenText();
                string jsonStr = f.ReadToEnd();
                // MiniJSON yields objects as Dictionary<string, object>, arrays as List<object>
                // and integers as Int64. This is why every number below is unboxed as Int64 before
                // narrowing.
                Dictionary<string, object> writtenObj = MiniJSON.Json.Deserialize(jsonStr) as Dictionary<string, object>;
                f.Close();

                if (writtenObj.ContainsKey("history_account"))
                {
                    List<object> accountList = (List<object>)writtenObj["history_account"];
                    foreach (object serverCfgObj in accountList)
                    {
                        Dictionary<string, object> accountCfg = (Dictionary<string, object>)serverCfgObj;
                        HistoryAccountCfg historyAccountCfg = new HistoryAccountCfg();
                        historyAccountCfg.loginInfo = new LoginInfo();
                        // "account" and "password" are required in each account entry; a missing
                        // key throws and lands in the catch.
                        historyAccountCfg.loginInfo.account = (string)accountCfg["account"];
                        historyAccountCfg.loginInfo.pwd = (string)accountCfg["password"];
                        if (accountCfg.ContainsKey("history_server"))
                        {
                            List<object> serverList = (List<object>)accountCfg["history_server"];
                            foreach (object roleCfgObj in serverList)
                            {
                                Dictionary<string, object> serverCfg = (Dictionary<string, object>)roleCfgObj;
                                HistoryServerCfg historyServerCfg = new HistoryServerCfg();
                                historyServerCfg.serverInfo = new ServerInfo();
                                historyServerCfg.serverInfo.serverName = (string)serverCfg["name"];
                                if (serverCfg.ContainsKey("history_role"))
                                {
                                    List<object> roleList = (List<object>)serverCfg["history_role"];
                                    foreach (object roleObjn in roleList)
                                    {
                                        Dictionary<string, object> role = (Dictionary<string, object>)roleObjn;
                                        RoleInfo historyRoleCfg = new RoleInfo();
                                        // Unboxes the Int64, narrows it to uint, and passes it
                                        // through Dbid and back to uint for RoleInfo.dbid.
                                        historyRoleCfg.dbid = (uint)(Dbid)(uint)(Int64)role["dbid"];
                                        historyServerCfg.listRoleCfg.Add(historyRoleCfg);
                                    }
                                }
                                historyAccountCfg.listServerCfg.Add(historyServerCfg);
                            }
                        }
                        // Accounts are appended in file order, which writeConfig keeps, so the
                        // most-recent-first order survives a save and reload.
                        m_listHistoryAccount.Add(historyAccountCfg);
                    }
                }

                if (writtenObj.ContainsKey("sys_BG"))
                {
                    applyBG((bool)writtenObj["sys_BG"], false);
                }

                if (writtenObj.ContainsKey("sys_SE"))
                {
                    applySE((bool)writtenObj["sys_SE"], false);
                }

                if (writtenObj.ContainsKey("sys_quality"))
                {
                    // Goes through applyGraphicQuality, so a stored level outside 1 to 3 is
                    // clamped.
                    applyGraphicQuality((int)(Int64)writtenObj["sys_quality"], false);
                }

                if (writtenObj.ContainsKey("sys_roleCount"))
                {
                    applyShowRoleCount((int)(Int64)writtenObj["sys_roleCount"], false);
                }

                if (writtenObj.ContainsKey("sys_imageEffectBloom"))
                {
                    applyImageEffectBloom((bool)writtenObj["sys_imageEffectBloom"], false);
                }

                if (writtenObj.ContainsKey("announcement_day"))
                {
                    // Restores the raw weekday, including -1 when the announcement is not hidden.
                    m_announcementHideDay = (DayOfWeek)(int)((Int64)writtenObj["announcement_day"]);
                }
            }
            catch (Exception excep)
            {
                // Any failure, such as a missing key or a wrong type, logs a warning and rewrites
                // the file from current state. Accounts parsed before the failure are kept, and
                // the rest are dropped.
                Debug.LogWarning("read config failed: " + excep.Message);
                writeConfig();
            }
        }

        /// <summary>
        /// Rebuilds the full document each time from m_listHistoryAccount and the live manager
        /// values. The file therefore mirrors current state instead of merging with its old
        /// contents.
        /// </summary>
        public void writeConfig()
        {
            Dictionary<string, object> saveObj = new Dictionary<string, object>();

            List<object> historyAccountList = new List<object>();
            // Key names here must match those readConfig looks for. Empty server and role lists
            // are still written as empty arrays.
            saveObj.Add("history_account", historyAccountList);
            foreach (HistoryAccountCfg historyAccountCfg in m_listHistoryAccount)
            {
                Dictionary<string, object> accountCfg = new Dictionary<string, object>();
                accountCfg.Add("account", historyAccountCfg.loginInfo.account);
                accountCfg.Add("password", historyAccountCfg.loginInfo.pwd);
                List<object> serverCfgList = new List<object>();
                accountCfg.Add("history_server", serverCfgList);

                foreach (HistoryServerCfg historyServerCfg in historyAccountCfg.listServerCfg)
                {
                    Dictionary<string, object> serverCfg = new Dictionary<string, object>();
                    serverCfgList.Add(serverCfg);
                    serverCfg.Add("name", historyServerCfg.serverInfo.serverName);
                    List<object> roleCfgList = new List<object>();
                    serverCfg.Add("history_role", roleCfgList);

                    foreach (RoleInfo historyRoleCfg in historyServerCfg.listRoleCfg)
                    {
                        Dictionary<string, object> roleCfg = new Dictionary<string, object>();
                        // dbid is stored as an unsigned number, and MiniJSON reads it back as
                        // Int64, matching the cast in readConfig.
                        roleCfg.Add("dbid", historyRoleCfg.dbid);
                        roleCfgList.Add(roleCfg);
                    }
                }
                historyAccountList.Add(accountCfg);
            }

            saveObj.Add("sys_BG", MonoSingleton<AudioMng>.Instance.EnableBG);
            saveObj.Add("sys_SE", MonoSingleton<AudioMng>.Instance.EnableSE);
            // Saves Unity's current quality level, which may lie outside 1 to 3 if it was set
            // elsewhere; readConfig clamps it on load.
            saveObj.Add("sys_quality", QualitySettings.GetQualityLevel());
            saveObj.Add("sys_roleCount", MonoSingleton<LocalMng>.Instance.m_townAoiMaxRoleCount);
            saveObj.Add("sys_imageEffectBloom", MonoSingleton<SceneCamera>.Instance.ImageEffectBloomEnable);
            saveObj.Add("announcement_day", (int)m_announcementHideDay);

            try
            {
                // CreateText replaces any existing file. Failures are only logged, so callers
                // cannot tell that a save failed.
                StreamWriter f = System.IO.File.CreateText(Application.persistentDataPath + "/config.jsoncfg");
                f.Write(MiniJSON.Json.Serialize(saveObj));
                f.Close();
            }
            catch (System.Exception excep)
            {
                Debug.LogWarning("write config file failed: " + excep.ToString());
            }
        }

        /// <summary>
        /// Applies a server-supplied settings dictionary. It returns false only when this client is
        /// below the required minimum version, after prompting a forced update.
        /// </summary>
        public bool loadRemoteConfig(Dictionary<string, object> obj)
        {
            // The URL is read first so that the update prompts below use the newly supplied link.
            if (obj.ContainsKey("versionUrl"))
            {
                AppGlobal.versionDownloadUrl = (string)obj["versionUrl"];
            }
            if (obj.ContainsKey("versionMin"))
            {
                AppGlobal.versionMin = (ushort)(Int64)obj["versionMin"];
                // For example, versionNumber 10 with versionMin 12 shows a forced prompt and
                // returns at once, leaving later keys such as serverNotice and accountServer
                // unapplied.
                if (AppGlobal.versionNumber < AppGlobal.versionMin)
                {
                    MonoSingleton<PlatformMng>.Instance.ShowUpdateVersionUrl(AppGlobal.versionDownloadUrl, true);
                    return false;
                }
            }
            if (obj.ContainsKey("versionLatest"))
            {
                AppGlobal.versionLatest = (ushort)(Int64)obj["versionLatest"];
                // For example, versionNumber 10 with versionLatest 11 shows an optional prompt,
                // and processing continues.
                if (AppGlobal.versionNumber < AppGlobal.versionLatest)
                {
                    MonoSingleton<PlatformMng>.Instance.ShowUpdateVersionUrl(AppGlobal.versionDownloadUrl, false);
                }
            }

            if (obj.ContainsKey("serverNotice"))
            {
                MonoSingleton<NetMng>.Instance.m_strServerNotice = (string)obj["serverNotice"];
            }

            if (obj.ContainsKey("accountServer"))
            {
                // Both "host" and "port" must be present. This method has no try block, so a
                // missing key or wrong type throws to the caller.
                Dictionary<string, object> accountServerCfg = (Dictionary<string, object>)obj["accountServer"];
                MonoSingleton<NetMng>.Instance.m_strAccountServerHost = (string)accountServerCfg["host"];
                MonoSingleton<NetMng>.Instance.m_nAccountServerPort = (ushort)(Int64)accountServerCfg["port"];
            }

            // The key must match this exact spelling in the remote data.
            if (obj.ContainsKey("accoutActiveUrl"))
            {
                AccountActiveCodeUrl = (string)obj["accoutActiveUrl"];
            }

            return true;
        }

        /// <summary>
        /// Searches linearly for the exact account string. With autoCreateRet, a new entry is
        /// returned but not added to the list, so it is remembered only after addHistoryAccountCfg.
        /// </summary>
        public HistoryAccountCfg getHistoryAccountCfg(string account, bool autoCreateRet)
        {
            for (int i = 0, c = m_listHistoryAccount.Count; i < c; ++i)
            {
                if (m_listHistoryAccount[i].loginInfo.account == account)
                {
                    return m_listHistoryAccount[i];
                }
            }

            if (autoCreateRet)
            {
                HistoryAccountCfg ret = new HistoryAccountCfg();
                ret.loginInfo = new LoginInfo();
                ret.loginInfo.account = account;
                return ret;
            }
            return null;
        }

        public void addHistoryAccountCfg(HistoryAccountCfg accountCfg, bool autoSaveToFile)
        {
            for (int i = 0, c = m_listHistoryAccount.Count; i < c; ++i)
            {
                // Removes an earlier entry for the same account so that each account appears once.
                if (m_listHistoryAccount[i].loginInfo.account == accountCfg.loginInfo.account)
                {
                    m_listHistoryAccount.RemoveAt(i);
                    break;
                }
            }
            // The newest entry goes first, and past five entries the one at index 5, the oldest,
            // is dropped. For example, five stored accounts plus a new one make six, and then the
            // sixth is removed.
            m_listHistoryAccount.Insert(0, accountCfg);
            if (m_listHistoryAccount.Count > 5)
            {
                m_listHistoryAccount.RemoveAt(5);
            }
            if (autoSaveToFile)
            {
                writeConfig();
            }
        }

        /// <summary>
        /// Returns the stored list itself, so edits by the caller change the history. With
        /// autoCreateRet, a missing account gives a fresh list that is not stored.
        /// </summary>
        public List<HistoryServerCfg> getHistoryServerCfgList(string account, bool autoCreateRet)
        {
            for (int i = 0, c = m_listHistoryAccount.Count; i < c; ++i)
            {
                if (m_listHistoryAccount[i].loginInfo.account == account)
                {
                    return m_listHistoryAccount[i].listServerCfg;
                }
            }
            if (autoCreateRet)
            {
                return new List<HistoryServerCfg>();
            }
            return null;
        }

        /// <summary>
        /// Does nothing if the account is not already in history, so addHistoryAccountCfg must come
        /// first.
        /// </summary>
        public void addHistoryServerCfg(string account, ServerInfo serverCfg, bool autoSaveToFile)
        {
            for (int i = 0, c = m_listHistoryAccount.Count; i < c; ++i)
            {
                if (m_listHistoryAccount[i].loginInfo.account == account)
                {
                    List<HistoryServerCfg> listServerCfg = m_listHistoryAccount[i].listServerCfg;
                    for (int s = 0, t = listServerCfg.Count; s < t; ++s)
                    {
                        // Matches by server name only. A new ServerInfo with the same name
                        // replaces the old entry, and that server's remembered roles are dropped
                        // with it.
                        if (listServerCfg[s].serverInfo.serverName == serverCfg.serverName)
                        {
                            listServerCfg.RemoveAt(s);
                            break;
                        }
                    }
                    HistoryServerCfg historyServerCfg = new HistoryServerCfg();
                    historyServerCfg.serverInfo = serverCfg;
                    listServerCfg.Insert(0, historyServerCfg);
                    // Trims to one, so only the most recently used server is kept per account.
                    if (listServerCfg.Count > 1)
                    {
                        listServerCfg.RemoveAt(1);
                    }
                    if (autoSaveToFile)
                    {
                        writeConfig();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Looks up the account, then the server by name. An unknown account or server gives null
        /// or, with autoCreateRet, a fresh list that is not stored.
        /// </summary>
        public List<RoleInfo> getHistoryRoleCfgList(string account, string serverName, bool autoCreateRet)
        {
            List<HistoryServerCfg> listServerCfg = getHistoryServerCfgList(account, false);
            if (listServerCfg != null)
            {
                for (int s = 0, t = listServerCfg.Count; s < t; ++s)
                {
                    if (listServerCfg[s].serverInfo.serverName == serverName)
                    {
                        return listServerCfg[s].listRoleCfg;
                    }
                }
            }
            if (autoCreateRet)
            {
                return new List<RoleInfo>();
            }
            return null;
        }

        /// <summary>
        /// dbid is compared after casting the stored uint to Dbid. With autoCreateRet, a new
        /// RoleInfo carrying only dbid is returned and not added to history.
        /// </summary>
        public RoleInfo getHistoryRoleCfg(string account, string serverName, Dbid dbid, bool autoCreateRet)
        {
            List<RoleInfo> listRoleCfg = getHistoryRoleCfgList(account, serverName, false);
            if (listRoleCfg != null)
            {
                for (int s = 0, t = listRoleCfg.Count; s < t; ++s)
                {
                    if ((Dbid)(listRoleCfg[s].dbid) == dbid)
                    {
                        return listRoleCfg[s];
                    }
                }
            }
            if (autoCreateRet)
            {
                RoleInfo ret = new RoleInfo();
                ret.dbid = (uint)dbid;
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Acts only when the account and server already exist in history; otherwise the role is
        /// not recorded and nothing is saved.
        /// </summary>
        public void addHistoryRoleCfg(string account, string serverName, RoleInfo roleCfg, bool autoSaveToFile)
        {
            List<RoleInfo> listRoleCfg = getHistoryRoleCfgList(account, serverName, false);
            if (listRoleCfg != null)
            {
                for (int s = 0, t = listRoleCfg.Count; s < t; ++s)
                {
                    if (listRoleCfg[s].dbid == roleCfg.dbid)
                    {
                        listRoleCfg.RemoveAt(s);
                        break;
                    }
                }
                listRoleCfg.Insert(0, roleCfg);
                // Trims to one, so each server remembers only its latest role.
                if (listRoleCfg.Count > 1)
                {
                    listRoleCfg.RemoveAt(1);
                }
                if (autoSaveToFile)
                {
                    writeConfig();
                }
            }
        }
    }
}
