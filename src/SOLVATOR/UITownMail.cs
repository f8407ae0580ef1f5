/*
 * The mail box screen. reset reads the mail list from LocalMng, clears its new-mail flag and lays
 * out one ItemMail row per mail, reusing rows from earlier opens. An lMailUpdate message re-runs
 * reset while the screen is shown. Clicking a row shows that mail's title, local time and
 * attachment mark beside the list.
 */
using UnityEngine;
using System.Collections.Generic;
using GameNet.Protocol;

namespace SOLVATOR
{
    // the mail box: one row a mail, the chosen mail beside
    [AddComponentMenu("GUISingletons/UITownMail")]
    public class UITownMail : IBaseUI<UITownMail>
    {
        public UISprite m_mailListBg;
        public UIScrollView m_mailScrollView;
        public UILabel m_labelEmpty;
        public GameObject m_groupMailView;
        public UILabel m_labelViewTitle;
        public UILabel m_labelViewTime;
        public UILabel m_labelViewAttachment;

        protected List<ItemMail> m_itemMails = new List<ItemMail>();

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
            MonoSingleton<LocalMng>.Instance.regeditListener(onSendLocalMsg);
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
            MailList mailList = MonoSingleton<LocalMng>.Instance.getMailList();
            // A missing list or missing mails are handled as an empty list.
            List<Mail> mails = (mailList == null || mailList.mails == null) ? new List<Mail>() : mailList.mails;
            if (mailList != null)
            {
                // Opening the box clears the new-mail flag.
                mailList.HasNew = false;
            }
            // The loop runs to the larger of the mail count and the row count, so no rows are
            // destroyed. Extra rows are given null.
            for (int i = 0, imax = Mathf.Max(mails.Count, m_itemMails.Count); i < imax; i++)
            {
                if (i >= m_itemMails.Count)
                {
                    // New rows go on the scroll view's panel and report clicks by the method name
                    // onClickMail on this object.
                    m_itemMails.Add(ItemMail.dynamicCreate(null, m_mailListBg.depth, true, m_mailScrollView.panel.cachedTransform, gameObject, "onClickMail"));
                }
                // Rows are 90 units apart, starting at 160. For example, row 0 sits at 160 and row
                // 3 at -110.
                m_itemMails[i].cacheTrans.localPosition = new Vector3(0f, 160f - 90f * i, 0f);
                m_itemMails[i].setData(i < mails.Count ? mails[i] : null);
            }
            m_labelEmpty.gameObject.SetActive(mails.Count == 0);
            // The detail view is hidden until a mail is clicked.
            m_groupMailView.SetActive(false);
        }

        void onSendLocalMsg(CMessage msg)
        {
            if (isShow() && msg.m_protoBody.cmd == CmdEnum.lMailUpdate)
            {
                reset(0, 0, 0);
            }
        }

        void onClickMail(ItemMail item)
        {
            m_groupMailView.SetActive(true);
            m_labelViewTitle.text = item.mail.title;
            // The mail's UTC time is turned into local time before it is formatted.
            m_labelViewTime.text = MonoSingleton<NetMng>.Instance.secondsToDateSimple(MonoSingleton<NetMng>.Instance.utcToLocalTime(item.mail.time));
            m_labelViewAttachment.text = item.mail.hasAttachment ? "有附件" : string.Empty;
        }
    }
}
