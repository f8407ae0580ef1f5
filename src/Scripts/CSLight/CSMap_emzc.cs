namespace SOLVATOR.Scripts
{
	// emzc: the scene's monsters come again wave after wave, each wave a level higher
	public class CSMap_emzc : CSMap_fight
	{
		protected int m_wave = 1;

		public int wholeWave()
		{
			return MonoSingleton<LocalMng>.Instance.getEmzcWavesByMapID(SceneBase.id);
		}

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
			if (remainWave() <= 0)
			{
				base.onEnemiesDead();
				return;
			}
			++m_wave;
			spawnFrom("__monster__", SceneBase.needLevel + m_wave - 1, null);
		}
	}
}
