using UnityEngine;

namespace SOLVATOR.Scripts
{
	// emzc: the scene's monsters come again wave after wave, each wave a level higher; won or lost, the result is the
	// waves cleared
	public class CSMap_emzc : CSMap_fight
	{
		protected int m_wave = 0;

		public int wholeWave()
		{
			return MonoSingleton<LocalMng>.Instance.getEmzcWavesByMapID(SceneBase.id);
		}

		// the waves not cleared yet (the current one too)
		public int remainWave()
		{
			return wholeWave() - m_wave;
		}

		protected override void showFightUI()
		{
			base.showFightUI();
			IBaseUI<UIEmzcProcess>.simpleShow(0, 0, 0);
		}

		protected override void onEnemiesDead()
		{
			++m_wave;
			if (remainWave() <= 0)
			{
				base.onEnemiesDead();
				return;
			}
			spawnFrom("__monster__", SceneBase.needLevel + m_wave, null);
		}

		protected override void win()
		{
			Map map = MonoSingleton<LocalMng>.Instance.m_lastFightMap;
			MonoSingleton<LocalMng>.Instance.winMap(Mathf.CeilToInt(Time.time - m_startTime), m_wave, 0, 0, killedDrops(), map == null ? new System.Collections.Generic.List<uint>() : map.armsDbids);
		}

		protected override void lose() { win(); }
	}
}
