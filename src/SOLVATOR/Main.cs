/*
 * Unity singleton that boots the client and publishes per-frame state. Awake applies app-wide
 * settings, starts the native bridge and startup hook, and builds the device info string. Start
 * reads config, plays the logo movie on handheld platforms, then waits one frame before loading
 * base resources. When that load calls back, tables load and the login scene loads asynchronously.
 * Update then writes screen, time, timer-flag and network values into ConfigUtility for other code
 * to read each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("MonoSingletons/Main")] 
	public class Main : MonoSingleton<Main>
	{
		//加载基础资源进度占比
		const float LoadBaseResProcessWeight = 0.5f;

		/// <summary>
		/// Must be assigned in the scene, because Update reads its pixelSizeAdjustment every frame.
		/// </summary>
		public UIRoot m_uiRoot;
		public UICamera m_uiCamera;

		/// <summary>
		/// Each holds the real time at which its matching flag last fired, starting at zero.
		/// </summary>
		float m_lastTime0005, m_lastTime001, m_lastTime002, m_lastTime005, m_lastTime010, m_lastTime020, m_lastTime050, m_lastTime100, m_lastTime300;

		protected override void Awake()
		{
			base.Awake();

			Application.backgroundLoadingPriority = ThreadPriority.High;
			Application.runInBackground = true;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			Application.targetFrameRate = 30;
			QualitySettings.SetQualityLevel(2);
			
			NativeBridge.init();
			StartupHook.init();

			// Builds "id,os,version" with the dashes removed from the device id.
			ConfigUtility.deviceInfo = SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty);
			ConfigUtility.deviceInfo += ",";
			ConfigUtility.deviceInfo += SystemInfo.operatingSystem;
			ConfigUtility.deviceInfo += ",";
			ConfigUtility.deviceInfo += ConfigUtility.clientVersion;
		}

		protected override void Start()
		{
			base.Start();
			MonoSingleton<Config>.Instance.readConfig();

			if (Application.platform == RuntimePlatform.Android
			    || Application.platform == RuntimePlatform.IPhonePlayer
			    || Application.platform == RuntimePlatform.WP8Player)
				Handheld.PlayFullScreenMovie("Movie/Logo.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
			
			StartCoroutine(delayInitResLoad());
		}

		IEnumerator delayInitResLoad()
		{
            //等一帧是为了MonoSingleton的初始化
			//pixel size is early than mono singleton start, so wait a frame to detect screen size
			yield return new WaitForEndOfFrame();

			// The callback is passed by name as a string, so renaming callBackBaseResUpdateDone
			// breaks the load chain.
			MonoSingleton<WWWResourceMng>.Instance.initResLoad(gameObject, "callBackBaseResUpdateDone", 0f, LoadBaseResProcessWeight);
		}

		void callBackBaseResUpdateDone()
		{
			// Tables are started before the login scene load; the scene gets the same progress
			// weight the base resource load was given.
			MonoSingleton<ResTableMng>.Instance.initLoad();

			MonoSingleton<SceneMng>.Instance.loadSceneAsync(SceneMng.LoginSceneID, LoadBaseResProcessWeight);
		}

		void Update()
		{
			ConfigUtility.fps = 1f / Time.unscaledDeltaTime;
			//ui
			ConfigUtility.screenWidth = Screen.width;
			ConfigUtility.screenHeight = Screen.height;
			ConfigUtility.pixelSizeAdjustment = m_uiRoot.pixelSizeAdjustment;
			// UI size is the screen size scaled by the root's pixel adjustment.
			ConfigUtility.uiWidth = ConfigUtility.screenWidth * ConfigUtility.pixelSizeAdjustment;
			ConfigUtility.uiHeight = ConfigUtility.screenHeight * ConfigUtility.pixelSizeAdjustment;

			ConfigUtility.time = Time.time;
			ConfigUtility.realTime = Time.realtimeSinceStartup;

			//update flag
			if (ConfigUtility.realTime - m_lastTime0005 > 0.05f) { m_lastTime0005 = ConfigUtility.realTime; ConfigUtility.flag0005 = true; }
			else { ConfigUtility.flag0005 = false; }
			
			// Each flag is true only on the frame where its interval is exceeded, and the
			// timestamp resets then. For example, with a last value of 1.0 and real time 1.15, the
			// 0.1 s flag fires and the stored value becomes 1.15.
			if (ConfigUtility.realTime - m_lastTime001 > 0.1f) { m_lastTime001 = ConfigUtility.realTime; ConfigUtility.flag001 = true; }
			else { ConfigUtility.flag001 = false; }

			if (ConfigUtility.realTime - m_lastTime002 > 0.2f) { m_lastTime002 = ConfigUtility.realTime; ConfigUtility.flag002 = true; }
			else { ConfigUtility.flag002 = false; }
			
			if (ConfigUtility.realTime - m_lastTime005 > 0.5f) { m_lastTime005 = ConfigUtility.realTime; ConfigUtility.flag005 = true; }
			else { ConfigUtility.flag005 = false; }

			if (ConfigUtility.realTime - m_lastTime010 > 1f) { m_lastTime010 = ConfigUtility.realTime; ConfigUtility.flag010 = true; }
			else { ConfigUtility.flag010 = false; }

			if (ConfigUtility.realTime - m_lastTime020 > 2f) { m_lastTime020 = ConfigUtility.realTime; ConfigUtility.flag020 = true; }
			else { ConfigUtility.flag020 = false; }
			
			if (ConfigUtility.realTime - m_lastTime050 > 5f) { m_lastTime050 = ConfigUtility.realTime; ConfigUtility.flag050 = true; }
			else { ConfigUtility.flag050 = false; }

			if (ConfigUtility.realTime - m_lastTime100 > 10f) { m_lastTime100 = ConfigUtility.realTime; ConfigUtility.flag100 = true; }
			else { ConfigUtility.flag100 = false; }

			if (ConfigUtility.realTime - m_lastTime300 > 30f) { m_lastTime300 = ConfigUtility.realTime; ConfigUtility.flag300 = true; }
			else { ConfigUtility.flag300 = false; }

			//大厅活动切换
			int seconds = (int)ConfigUtility.time;
			float remin = ConfigUtility.time - seconds;
			ConfigUtility.activitySwitch = 0 == seconds % 2;
			// Alpha rises through even seconds and falls through odd ones. At time 4.25 the switch
			// is true and alpha is 0.25; at 3.4 it is false and alpha is 0.6.
			ConfigUtility.activitySwitchAlpha = ConfigUtility.activitySwitch ? remin : 1f - remin;
			//ios设备需要闲时检查网络
			ConfigUtility.networkAvailable = ConfigUtility.checkNetworkAvailable();
			ConfigUtility.networkIsWifi = ConfigUtility.checkNetworkIsWifi();

			if (Input.GetKeyDown(KeyCode.Escape))
				MonoSingleton<PlatformMng>.Instance.Exit();
		}

		public void quit()
		{
			// Sessions and the bridge are closed before the application exits.
			MonoSingleton<NetMng>.Instance.closeAllTcpSession();
			NativeBridge.close();
			Application.Quit();
		}

		void callbackQuit(UIMsgbox.Ret ret)
		{
			// Quits only when the message box returns OK.
			if (ret.bOK)
			{
				quit();
			}
		}
	}
}
