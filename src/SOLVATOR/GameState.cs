using UnityEngine;

namespace SOLVATOR
{
	// whether the fight is running (not paused)
	public class GameState
	{
		public static readonly GameState Instance = new GameState();

		public bool isRunning
		{
			get { return Time.timeScale > 0f && !Unit.s_aiPauseAllUnits; }
		}
	}
}
