using System.Collections.Generic;

namespace SOLVATOR.Scripts
{
	// dcmb: the scene also places small boxes ("__box__") and small bosses ("__boss__"); the map is won when all are broken
	public class CSMap_dcmb : CSMap_fight
	{
		protected List<Unit> m_smallBoxes = new List<Unit>();
		protected List<Unit> m_smallBosses = new List<Unit>();
		protected int m_wholeSmallBox = 0;
		protected int m_wholeSmallBoss = 0;

		protected override void spawnEnemies()
		{
			m_wholeSmallBox = spawnFrom("__box__", SceneBase.needLevel, m_smallBoxes);
			m_wholeSmallBoss = spawnFrom("__boss__", SceneBase.needLevel, m_smallBosses);
			spawnFrom("__monster__", SceneBase.needLevel, null);
		}

		protected override void showFightUI()
		{
			base.showFightUI();
			IBaseUI<UIDcmbProcess>.simpleShow(0, 0, 0);
		}

		// the ones not made yet count as alive
		private int remain(int whole, List<Unit> group)
		{
			int dead = 0;
			foreach (Unit unit in group)
				if (unit == null || unit.IsDie)
					++dead;
			return whole - dead;
		}

		public int wholeSmallBox() { return m_wholeSmallBox; }

		public int remainSmallBox() { return remain(m_wholeSmallBox, m_smallBoxes); }

		public int wholeSmallBoss() { return m_wholeSmallBoss; }

		public int remainSmallBoss() { return remain(m_wholeSmallBoss, m_smallBosses); }
	}
}
