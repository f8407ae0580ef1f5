/*
 * Holds static state that UI screens share: the UI in the left, right and full-screen slots, a
 * prefab cache, and a list of UIs to destroy when the scene changes. Setting a slot to a different
 * value broadcasts lUIShowChange through LocalMng. getUIPrefab fills the cache from the GUI bundle
 * or from Resources, and cloneUIPrefab instantiates from it. releaseRegeditedGameUI destroys the
 * registered UIs and empties the cache, so prefabs load again afterwards.
 */
using System;
using System.Collections.Generic;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR
{
	/// <summary>
	/// UI界面的共享数据
	/// </summary>
	public abstract class IBaseUIShareData : MonoBehaviour
	{
		// 当前屏的主UI(左右全)
		private static IBaseUIAction s_curLeftUI_ = null;
		private static IBaseUIAction s_curRightUI_ = null;
		private static IBaseUIAction s_curFullScreenUI_ = null;
		public static IBaseUIAction s_curLeftUI
		{
			get
			{
				return s_curLeftUI_;
			}
			set
			{
				// Reassigning the same UI sends no message. No message is sent while LocalMng has
				// no instance.
				if (value != s_curLeftUI_)
				{
					s_curLeftUI_ = value;
					if (MonoSingleton<LocalMng>.HasInstance)
					{
						MonoSingleton<LocalMng>.Instance.sendMsg(new CMessage(CmdEnum.lUIShowChange));
					}
				}
			}
		}
		public static IBaseUIAction s_curRightUI
		{
			get
			{
				return s_curRightUI_;
			}
			set
			{
				if (value != s_curRightUI_)
				{
					s_curRightUI_ = value;
					if (MonoSingleton<LocalMng>.HasInstance)
					{
						MonoSingleton<LocalMng>.Instance.sendMsg(new CMessage(CmdEnum.lUIShowChange));
					}
				}
			}
		}
		public static IBaseUIAction s_curFullScreenUI
		{
			get
			{
				return s_curFullScreenUI_;
			}
			set
			{
				if (value != s_curFullScreenUI_)
				{
					s_curFullScreenUI_ = value;
					if (MonoSingleton<LocalMng>.HasInstance)
					{
						MonoSingleton<LocalMng>.Instance.sendMsg(new CMessage(CmdEnum.lUIShowChange));
					}
				}
			}
		}
		



		// UI管理数据
		protected static List<IBaseUIAction> s_listSceneReleaseUI = new List<IBaseUIAction>();
		protected static Dictionary<string, GameObject> s_dictUIPrefab = new Dictionary<string, GameObject>();
		public static GameObject getUIPrefab(string key)
		{
			// Get cached
			GameObject tmpPrefab = null;
			if (s_dictUIPrefab.TryGetValue(key, out tmpPrefab))
			{
				return tmpPrefab;
			}

			// From manager
			if (MonoSingleton<WWWResourceMng>.Instance.hasResByKey(WWWResourceMng.K_GUI_PREFAB))
			{
				d.BundleRes tmpRes = MonoSingleton<WWWResourceMng>.Instance.getRes(WWWResourceMng.K_GUI_PREFAB);
				tmpPrefab = tmpRes.bundle.Load(key, typeof(GameObject)) as GameObject;
			}

			// From local resource
			if (tmpPrefab == null)
			{
				tmpPrefab = Resources.Load(key) as GameObject;
			}

			// log and cache
			if (tmpPrefab == null)
			{
				// Misses are not cached, so each later call for a missing key searches and warns
				// again.
				d.DebugLog.Warn(D.z.a, "getUIPrefab() not exist " + key);
				return null;
			}
			else
			{
				s_dictUIPrefab.Add(key, tmpPrefab);
				return tmpPrefab;
			}
		}
		public static GameObject cloneUIPrefab(string key)
		{
			GameObject tmpPrefab = getUIPrefab(key);
			return GameObject.Instantiate(tmpPrefab) as GameObject;
		}



		public static void regeditSceneReleaseUI(IBaseUIAction ui)
		{
			// Duplicates are skipped so that each UI is torn down once.
			if (!s_listSceneReleaseUI.Contains(ui))
			{
				s_listSceneReleaseUI.Add(ui);
			}
		}
		public static void releaseRegeditedGameUI()
		{
			foreach (var item in s_listSceneReleaseUI)
			{
				if (item != null && !item.Equals(null))
				{
					// The object is activated first because Unity does not deliver SendMessage to
					// inactive objects, so a releaseInstance receiver can clean up before Destroy.
					item.gameObject.SetActive(true);
					item.gameObject.SendMessage("releaseInstance", SendMessageOptions.DontRequireReceiver);
					item.gameObject.SetActive(false);
					GameObject.Destroy(item.gameObject); // 每一场景的UI跟随场景
				}
			}
			s_listSceneReleaseUI.Clear();
			s_dictUIPrefab.Clear();
		}



		// MARK: Debug
		public static string CurScreenShareUI()
		{
			// Builds a debug summary such as "Screen share ui: left(X); right(null); full(null);".
			string ret = "Screen share ui: ";
			ret += string.Format("left({0}); ", s_curLeftUI == null ? "null" : s_curLeftUI.name);
			ret += string.Format("right({0}); ", s_curRightUI == null ? "null" : s_curRightUI.name);
			ret += string.Format("full({0});", s_curFullScreenUI == null ? "null" : s_curFullScreenUI.name);
			return ret;
		}
	}
}
