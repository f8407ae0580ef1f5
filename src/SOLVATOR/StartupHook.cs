using UnityEngine;

namespace SOLVATOR
{
	// hooks set up once at start: uncaught exceptions go to the exception record
	public static class StartupHook
	{
		private static bool s_inited = false;

		public static void init()
		{
			if (s_inited)
				return;
			s_inited = true;
			d.DebugLog.Initialize();
			Application.RegisterLogCallback(onLog);
		}

		private static void onLog(string condition, string stackTrace, LogType type)
		{
			if (type == LogType.Exception)
				d.SGTDebug.Instance.addExceptionMsg(condition + "\n" + stackTrace);
		}
	}
}
