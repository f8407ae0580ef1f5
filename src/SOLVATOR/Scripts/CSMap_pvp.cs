/*
 * Fights the role chosen by the current scene: its vocations spawn as AI enemies, and the result
 * goes to the LocalMng win or lose call of that same scene. start freezes every unit's AI while
 * the count down shows, and a coroutine on CSLightMng lifts the freeze.
 */
using System.Collections;
using UnityEngine;

namespace SOLVATOR.Scripts
{
	// arena (201, 202) and friend solo (211): the other role's vocations, led by AI, are the enemies
	public class CSMap_pvp : CSMap_fight
	{
		public const int CountDownSecs = 3;

		private int SceneID { get { return MonoSingleton<SceneMng>.Instance.m_curSceneID; } }

		// both sides wait for the count down (3, 2, 1, start)
		public override void start()
		{
			base.start();
			// static, so heroes and enemies alike stand still
			Unit.s_aiPauseAllUnits = true;
			IBaseUI<UICountDown>.simpleShow(CountDownSecs, 0, 0);
			MonoSingleton<CSLightMng>.Instance.StartCoroutine(resumeAfterCountDown());
		}

		private IEnumerator resumeAfterCountDown()
		{
			// 4 s for a 3 s count: the extra second covers the closing step
			yield return new WaitForSeconds(CountDownSecs + 1);
			Unit.s_aiPauseAllUnits = false;
		}

		protected override void spawnEnemies()
		{
			LocalMng localMng = MonoSingleton<LocalMng>.Instance;
			// PVPSceneID the first arena target, PVPSceneID2 the second, any other scene the
			// friend solo role
			RoleInfo target = SceneID == SceneMng.PVPSceneID ? localMng.m_pvpTargetData
				: SceneID == SceneMng.PVPSceneID2 ? localMng.m_pvpTargetData2 : localMng.m_socialSoloRoleInfo;
			Vector3 pos = SceneMng.safeGetPos("__enemy__");
			// set before the units are made, so the count holds every vocation even while
			// generation runs
			m_remainEnemyCount = target.vocations.Count;
			foreach (VocationData voc in target.vocations)
			{
				UnitGenerator.genScriptPlayer(null, voc, delegate(Unit unit) {
					unit.setPosition(pos);
					unit.changeCamp(CampType.People2);
					// green names mark the enemy side
					CSUnit.showOverhead(unit, target, "[00ff00]");
					unit.m_aiUpdate = CSUnit.fightAI(unit);
					unit.AIEnable = true;
					m_enemies.Add(unit);
				});
			}
		}

		protected override void showFightUI()
		{
			base.showFightUI();
			IBaseUI<UITime>.simpleShow(true, 0, 0);
		}

		protected override void win()
		{
			LocalMng localMng = MonoSingleton<LocalMng>.Instance;
			if (SceneID == SceneMng.PVPSceneID) localMng.winPVP();
			else if (SceneID == SceneMng.PVPSceneID2) localMng.winPVP2();
			else localMng.winSocialSolo();
		}

		protected override void lose()
		{
			LocalMng localMng = MonoSingleton<LocalMng>.Instance;
			if (SceneID == SceneMng.PVPSceneID) localMng.losePVP();
			else if (SceneID == SceneMng.PVPSceneID2) localMng.losePVP2();
			else localMng.loseSocialSolo();
		}
	}
}
