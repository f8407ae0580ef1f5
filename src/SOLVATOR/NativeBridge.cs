/*
 * Holds the Android current activity in a static field: init fetches it once through UnityPlayer,
 * and close finishes the activity and releases it.
 */
using UnityEngine;

namespace SOLVATOR
{
	// bridge to the native activity of the device (Android)
	public static class NativeBridge
	{
		private static AndroidJavaObject s_activity;

		public static void init()
		{
			// Other platforms leave the field null, so close does nothing there.
			if (Application.platform == RuntimePlatform.Android && s_activity == null)
			{
				using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					s_activity = player.GetStatic<AndroidJavaObject>("currentActivity");
				}
			}
		}

		public static void close()
		{
			if (s_activity != null)
			{
				s_activity.Call("finish");
				s_activity.Dispose();
				// Clearing the field lets a later init fetch the activity again.
				s_activity = null;
			}
		}
	}
}
