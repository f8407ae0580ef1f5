/*
 * Shows a popup of actions for another player. A static showMenu_N fills the shared static option
 * with the player's dbid, name and pairs of label and handler name, then opens the menu. reset
 * labels one button per entry. A button click hides the menu and sends the entry's handler name as
 * a Unity message, and each handler builds a request from option.dbid and sends it to the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIPlayerMenu")]
    public class UIPlayerMenu : IBaseUI<UIPlayerMenu>
    {
        /// <summary>
        /// A single menu entry: its label, the object that receives the message, and the handler
        /// method name.
        /// </summary>
        public class PopMenuItem
        {
            public string name;
            public GameObject callbackObj;
            public string callbackFun;
        }

        /// <summary>
        /// Holds the target player and the entries of the menu currently shown.
        /// </summary>
        public class Option
        {
            public List<PopMenuItem> menus = new List<PopMenuItem>();
            public uint dbid;
            public string name;

            public void reset()
            {
                menus.Clear();
                dbid = 0;
                name = string.Empty;
            }

            // callbackObj null: the menu's own handler
            public void addMenu(string name, GameObject callbackObj, string callbackFun)
            {
                PopMenuItem item = new PopMenuItem();
                item.name = name;
                item.callbackObj = callbackObj;
                item.callbackFun = callbackFun;
                menus.Add(item);
            }
        }

        /// <summary>
        /// Static, so showMenu can fill it before the menu instance is shown, and reset and the
        /// handlers read it later.
        /// </summary>
        public static Option option = new Option();
        public UILabel m_labelTitle;
        public UIButton[] m_btnMenus;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            for (int i = 0; i < m_btnMenus.Length; i++)
            {
                UIEventListener.Get(m_btnMenus[i].gameObject).onClick = onClickMenu;
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // param1 is the player name that showMenu passes to simpleShow.
            m_labelTitle.text = (string)param1;
            for (int i = 0; i < m_btnMenus.Length; i++)
            {
                // Buttons beyond the entry count are hidden. For example, 2 entries with 4 buttons
                // show only the first 2.
                m_btnMenus[i].gameObject.SetActive(i < option.menus.Count);
                if (i < option.menus.Count)
                {
                    m_btnMenus[i].GetComponentInChildren<UILabel>().text = option.menus[i].name;
                }
            }
        }

        void onClickMenu(GameObject go)
        {
            // The button's index in m_btnMenus is also the entry's index in option.menus.
            PopMenuItem item = option.menus[System.Array.IndexOf(m_btnMenus, go.GetComponent<UIButton>())];
            // The menu hides before the handler message is sent.
            hide();
            (item.callbackObj == null ? gameObject : item.callbackObj).SendMessage(item.callbackFun, SendMessageOptions.DontRequireReceiver);
        }

        private static void showMenu(uint dbid, string name, params string[] menus)
        {
            option.reset();
            option.dbid = dbid;
            option.name = name;
            // The strings come in pairs, the label first and then the handler name. For example, 4
            // strings give 2 entries.
            for (int i = 0; i < menus.Length; i += 2)
            {
                option.addMenu(menus[i], null, menus[i + 1]);
            }
            // The name is passed as param1 and becomes the title in reset.
            simpleShow(name, 0, 0);
        }

        // any player
        public static void showMenu_1(uint dbid, string name)
        {
            // A friend gets the friend menu instead of the one for any player.
            if (MonoSingleton<LocalMng>.Instance.isFriendByDbid(dbid))
                showMenu_2(dbid, name);
            else
                showMenu(dbid, name, "查看信息", "onMenuInfo", "加为好友", "onMenuAddFriend");
        }

        // a friend
        public static void showMenu_2(uint dbid, string name)
        {
            showMenu(dbid, name, "查看信息", "onMenuInfo", "删除好友", "onMenuDelFriend");
        }

        // guild leader on a member
        public static void showMenu_3(uint dbid, string name)
        {
            showMenu(dbid, name, "查看信息", "onMenuInfo", "任免副会长", "onMenuGuildAssistant", "踢出公会", "onMenuGuildKick");
        }

        // guild assistant on a member
        public static void showMenu_4(uint dbid, string name)
        {
            showMenu(dbid, name, "查看信息", "onMenuInfo", "踢出公会", "onMenuGuildKick");
        }

        // guild assistant on the leader
        public static void showMenu_5(uint dbid, string name)
        {
            showMenu(dbid, name, "查看信息", "onMenuInfo", "弹劾会长", "onMenuGuildAssistant");
        }

        void onMenuInfo()
        {
            // The wait runs on LocalMng instead of this menu, which has already been hidden by the
            // time this handler runs.
            MonoSingleton<LocalMng>.Instance.StartCoroutine(waitRoleInfo(option.dbid, option.name));
        }

        static IEnumerator waitRoleInfo(uint dbid, string name)
        {
            // one's own id: the own role (its reply is merged there, not among the others')
            RoleInfo own = MonoSingleton<LocalMng>.Instance.m_roleInfo;
            // Your own dbid reads m_roleInfo. Any other dbid goes to getOtherRoleInfo, with true
            // on the first call and false while polling.
            RoleInfo role = dbid == own.dbid ? own : MonoSingleton<LocalMng>.Instance.getOtherRoleInfo(dbid, name, true);
            // Polls once per frame and fetches the role again each time, until it reports
            // isComplete.
            while (!role.isComplete)
            {
                yield return 0;
                role = dbid == own.dbid ? MonoSingleton<LocalMng>.Instance.m_roleInfo : MonoSingleton<LocalMng>.Instance.getOtherRoleInfo(dbid, name, false);
            }
            // Opens the player view on the equipment tab with the completed role.
            IBaseUI<UITownPlayer>.simpleShow(role, UITownPlayer.Tab.eEquip, 0);
        }

        void onMenuAddFriend()
        {
            SocialInfo si = new SocialInfo();
            si.dbid = option.dbid;
            MonoSingleton<NetMng>.Instance.waitSendProto(CmdEnum.FriendRequest, si);
        }

        void onMenuDelFriend()
        {
            SocialInfo si = new SocialInfo();
            si.dbid = option.dbid;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.FriendDel, si);
        }

        void onMenuGuildAssistant()
        {
            RoleInfo roleInfo = new RoleInfo();
            roleInfo.dbid = option.dbid;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildAssistantUpdate, roleInfo);
        }

        void onMenuGuildKick()
        {
            RoleInfo roleInfo = new RoleInfo();
            roleInfo.dbid = option.dbid;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildMemberKick, roleInfo);
        }
    }
}
