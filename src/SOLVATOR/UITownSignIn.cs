/*
 * Shows the month's sign-in rewards as a grid, one entry per day, each marked as claimed,
 * claimable or not yet due, and sends the claim for a clicked day. The rewards and VIP levels come
 * from a table read once into static lists by loadRewardViews. reset then builds the grid from
 * those lists and the role's sign-in flags, and it runs again on role-info or sign-in replies.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    // the month's sign-in rewards: signed, to claim today, to come
    [AddComponentMenu("GUISingletons/UITownSignIn")]
    public class UITownSignIn : IBaseUI<UITownSignIn>
    {
        public UIGridDyn m_gridRewards;
        public UILabel m_labelDays;

        /// <summary>
        /// Parallel lists: entry i belongs to day i + 1, so the table rows must be in day order.
        /// </summary>
        private static List<CommonFlagData> s_rewards = new List<CommonFlagData>();
        private static List<int> s_doubleNeedVIPs = new List<int>();

        // SignInTable: a header line, then "day,reward,double need vip" a day
        public static void loadRewardViews(StringReader reader)
        {
            s_rewards.Clear();
            s_doubleNeedVIPs.Clear();
            // A null reader leaves both lists empty, and reset then shows no days.
            if (reader == null) return;

            reader.ReadLine();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] ts = line.Split(',');
                // The day column is not read; lines with fewer than three fields or starting with
                // # are skipped.
                if (ts.Length < 3 || line.StartsWith("#")) continue;
                s_rewards.Add(CommonFlagData.parseItem(ts[1]));
                s_doubleNeedVIPs.Add(ts[2].ParseInt());
            }
            reader.Close();
        }

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
            m_gridRewards.m_itemPrefabName = "ItemSignIn";
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (MonoSingleton<LocalMng>.HasInstance)
            {
                MonoSingleton<LocalMng>.Instance.releaseListener(onSendLocalMsg);
            }
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            LocalMng lm = MonoSingleton<LocalMng>.Instance;
            m_labelDays.text = string.Format("本月已签到 {0} 天", lm.getSignInDays());
            m_gridRewards.Clear();
            for (int i = 0; i < s_rewards.Count; i++)
            {
                int day = i + 1;
                int flag = lm.getSignInGetFlag(day);
                // The grid state is 2 for a claimed day, 1 for an unclaimed one, and 0 otherwise.
                int signFlag = flag == (int)SignInGetFlag.SignInGetFlag_Geted ? 2 : (flag == (int)SignInGetFlag.SignInGetFlag_Unget ? 1 : 0);
                m_gridRewards.AddItem(day.ToString(), new GridDynItemSignIn(s_rewards[i], day, signFlag, s_doubleNeedVIPs[i], 10, true, gameObject, "onClickReward", null, null));
            }
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && (msg.m_protoBody.cmd == CmdEnum.lRoleInfoUpdate || msg.m_protoBody.cmd == CmdEnum.SignInInfo))
            {
                reset(0, 0, 0);
            }
        }

        // claim the reward of a signed day, or of the next day: that signs today (the server signs once a day)
        void onClickReward(ItemSignIn item)
        {
            // The day is found by the item's reward entry in the list, at index + 1.
            int day = s_rewards.IndexOf(item.data) + 1;
            LocalMng lm = MonoSingleton<LocalMng>.Instance;
            // Goes on only for an unclaimed day or the day after the last one signed: with 4 days
            // signed, day 5 may be clicked.
            if (lm.getSignInGetFlag(day) != (int)SignInGetFlag.SignInGetFlag_Unget && day != lm.getSignInDays() + 1)
                return;
            SignIn req = new SignIn();
            // One bit per day: day 5 sends 1 << 5 = 32.
            req.getFlag = 1u << day;
            MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.SignInInfo, req);
        }
    }
}
