namespace SOLVATOR
{
	// application wide values: client version and the versions the remote config asks for
	public static class AppGlobal
	{
		public static ushort versionNumber { get { return ConfigUtility.bod; } }
		public static ushort versionMin = 0;
		public static ushort versionLatest = 0;
		public static string versionDownloadUrl = string.Empty;
		public static bool highQualityEnabled = false;
	}
}
