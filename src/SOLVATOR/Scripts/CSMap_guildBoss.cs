using System.Collections;
using UnityEngine;

namespace SOLVATOR.Scripts
{
	// guild boss: the guild's damage ranking is asked for while fighting; all heroes down, they revive for free after a
	// while or at once for diamonds (more each time), or the player gives up; the fight ends back in town
	public class CSMap_guildBoss : CSMap_fight
	{
		public const float DamageRequestGap = 5f;
		public const float RebornFreeSecs = 10f;
		public const int RebornVipMoney = 10;

		protected int m_rebornCount = 0;

		public CSMap_guildBoss()
		{
			m_bossHPTimes = 100;
		}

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
			while (s_me == this)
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

		protected override void lose()
		{
			UIWaitForReborn.freeCountDown = RebornFreeSecs;
			UIWaitForReborn.costRebornCount = m_rebornCount;
			UIWaitForReborn.costVipMoneyCount = RebornVipMoney * (m_rebornCount + 1);
			UIWaitForReborn.callbackRebornFree = reborn;
			UIWaitForReborn.callbackRebornCost = delegate { ++m_rebornCount; reborn(); };
			IBaseUI<UIWaitForReborn>.simpleShow(0, 0, 0);
		}

		// every hero back at full HP, the main one controlled
		private void reborn()
		{
			foreach (Unit unit in m_vocUnits.Values)
			{
				unit.FinalAttrSet.curHP = unit.FinalAttrSet.maxHP;
				unit.changeMotionForce(MotionHash.Idle, -1f, false);
			}
			m_finished = false;
			changeVoc(MonoSingleton<LocalMng>.Instance.m_roleInfo.mainVocation);
		}
	}
}
