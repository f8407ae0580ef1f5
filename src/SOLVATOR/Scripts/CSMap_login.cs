using System.Collections.Generic;

namespace SOLVATOR.Scripts
{
	// entry of the login scene: the login screen, filled with the last account, or the platform's own login
	public class CSMap_login
	{
		public void start()
		{
			MonoSingleton<AudioMng>.Instance.playBG("login");
			IBaseUI<UILogin>.simpleShow(false, false);
			List<HistoryAccountCfg> history = MonoSingleton<Config>.Instance.m_listHistoryAccount;
			if (history.Count > 0)
			{
				IBaseUI<UILogin>.Instance.m_inputAccount.value = history[0].loginInfo.account;
				IBaseUI<UILogin>.Instance.m_inputPassword.value = history[0].loginInfo.pwd;
			}
			MonoSingleton<PlatformMng>.Instance.LoginIn();
		}
	}
}
