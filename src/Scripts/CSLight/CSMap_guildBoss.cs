using System.Collections;
using UnityEngine;

namespace SOLVATOR.Scripts
{
	// guild boss: the guild's damage ranking is asked for while fighting; the fight ends back in town
	public class CSMap_guildBoss : CSMap_fight
	{
		public const float DamageRequestGap = 5f;

		public override void start()
		{
			base.start();
			MonoSingleton<CSLightMng>.Instance.StartCoroutine(requestDamageThread());
		}

		protected override void showFightUI()
		{
			base.showFightUI();
			IBaseUI<UIGuildBossDamage>.simpleShow(0, 0, 0);
		}

		private IEnumerator requestDamageThread()
		{
			while (!m_finished)
			{
				MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.GuildBossDamageRequest);
				yield return new WaitForSeconds(DamageRequestGap);
			}
		}

		public override string mapQuitTip()
		{
			return "退出后本次伤害仍然计入排名，是否返回主城？";
		}

		protected override void win() { MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID); }

		protected override void lose() { MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.TownSceneID); }
	}
}
