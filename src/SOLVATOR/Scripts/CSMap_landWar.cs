namespace SOLVATOR.Scripts
{
	// attack on a land: the land map's defenders are its monsters
	public class CSMap_landWar : CSMap_fight
	{
		protected override void win() { MonoSingleton<LocalMng>.Instance.winLandWar(); }

		protected override void lose() { MonoSingleton<LocalMng>.Instance.loseLandWar(); }
	}
}
