namespace SOLVATOR
{
	// size of the UI space that screen positions are given in (the UI root's, locale scale 1)
	public static class SceneLocale
	{
		public static float DefaultLocaleWidth { get { return ConfigUtility.uiWidth; } }
		public static float DefaultLocaleHeight { get { return ConfigUtility.uiHeight; } }
	}
}
