/*
 * Loads a resource config from the update host and then each bundle it lists, and runs a queue
 * that loads single bundles in the background. resUpdateThread shows the loading UI, downloads and
 * parses the config JSON, keeps the "res" entries whose key matches, and may add backstage
 * entries; it then downloads the entries one by one and registers each through addRes, giving each
 * an equal share of the progress bar. After every download it compares the given hashCode with
 * m_curUpdateHashCode and quits if they differ. Background loads go through m_queueResBackstage,
 * one at a time in loadBackstageThread, into the bounded cache m_cacheResBackstage. getBundleUrl
 * reads from the local streaming assets when the copy shipped with the app is new enough.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SOLVATOR
{
	// resource config update: baseResCfg / scene configs from the update host, bundles loaded by key, backstage loading
	public partial class WWWResourceMng
	{
		/// <summary>
		/// Passed, together with SingleTimeOut, to every startWWWMain call in this file.
		/// </summary>
		private const int TryLoadCount = 3;
		private const float SingleTimeOut = 10f;

		// config (json): "remoteConfig": {...}, "renderSettings": {...},
		// "res": [{"key", "path", "version", "list", "all"}], "backstage": [{"path", "version"}]
		private IEnumerator resUpdateThread(string strResCfg, string strCheckIncludeKey, GameObject callbackObj, string callbackFun, int hashCode,
		                                    float startProcess, float weightProcess, bool resetProcess, bool synDataFile, Dictionary<string, object>[] backstageResCfgs)
		{
			// a new load (SceneMng's clearOldData) drops the bundles a load given up left in the list
			if (resetProcess)
				releaseAllListAssetBundle(false);
			UILoading.option.reset(resetProcess);
			UILoading.option.resetProcess = resetProcess;
			UILoading.option.callbackObj = callbackObj;
			UILoading.option.callbackFun = callbackFun;
			UILoading.simpleShow(0, 0, 0);

			// A name without a slash is relative to m_dataRootFolder; e.g. "scene.json" becomes
			// m_dataRootFolder + "/scene.json", while "a/b.json" is used as given.
			string cfgPath = strResCfg.Contains("/") ? strResCfg : m_dataRootFolder + "/" + strResCfg;
			yield return StartCoroutine(startWWWMain(m_webUpdateHostUrl + cfgPath, 0, TryLoadCount, SingleTimeOut, startProcess, 0f));
			// If m_curUpdateHashCode changed during the download, this run stops without showing
			// anything or loading more.
			if (hashCode != m_curUpdateHashCode)
				yield break;
			if (m_wwwMain == null || !string.IsNullOrEmpty(m_wwwMain.error) || !m_wwwMain.isDone)
			{
				showUpdateFailedMsgbox();
				yield break;
			}

			Dictionary<string, object> cfg = (Dictionary<string, object>)MiniJSON.Json.Deserialize(m_wwwMain.text);
			// If loadRemoteConfig rejects the remote config, the run stops here and loads no
			// bundle.
			if (cfg.ContainsKey("remoteConfig") && !MonoSingleton<Config>.Instance.loadRemoteConfig((Dictionary<string, object>)cfg["remoteConfig"]))
				yield break;
			if (strCheckIncludeKey == K_SCENE)
				MonoSingleton<SceneMng>.Instance.loadRenderSetting(cfg);

			List<Dictionary<string, object>> todo = new List<Dictionary<string, object>>();
			if (cfg.ContainsKey("res"))
			{
				foreach (object o in (List<object>)cfg["res"])
				{
					Dictionary<string, object> item = (Dictionary<string, object>)o;
					// An empty check key keeps every res entry; otherwise only entries whose key
					// contains it are kept.
					if (string.IsNullOrEmpty(strCheckIncludeKey) || ((string)item["key"]).Contains(strCheckIncludeKey))
						todo.Add(item);
				}
			}
			// Backstage entries, from the config and from the caller, are loaded only when
			// synDataFile is set.
			if (synDataFile)
			{
				if (cfg.ContainsKey("backstage"))
					foreach (object o in (List<object>)cfg["backstage"])
						todo.Add((Dictionary<string, object>)o);
				if (backstageResCfgs != null)
					todo.AddRange(backstageResCfgs);
			}

			// Each entry gets an equal share of weightProcess; e.g. 0.5 over 4 entries gives 0.125
			// each, entry 2 starting at startProcess + 0.25. Max(1, ...) avoids dividing by zero
			// for an empty list.
			float weight = weightProcess / Mathf.Max(1, todo.Count);
			for (int i = 0; i < todo.Count; ++i)
			{
				Dictionary<string, object> item = todo[i];
				string key = item.ContainsKey("key") ? (string)item["key"] : string.Empty;
				string path = (string)item["path"];
				int version = item.ContainsKey("version") ? Convert.ToInt32(item["version"]) : 0;
				bool inList = item.ContainsKey("list") && (bool)item["list"];
				// An entry that is not a list entry is skipped when a resource already exists for
				// its key; an entry without a key is checked under the empty string.
				if (!inList && hasResByKey(key))
					continue;

				// version is passed by ref and becomes 0 when the local copy is used.
				string url = getBundleUrl(path, ref version);
				yield return StartCoroutine(startWWWMain(url, version, TryLoadCount, SingleTimeOut, startProcess + weight * i, weight));
				if (hashCode != m_curUpdateHashCode)
					yield break;
				if (m_wwwMain == null || !string.IsNullOrEmpty(m_wwwMain.error) || !m_wwwMain.isDone)
				{
					showUpdateFailedMsgbox();
					yield break;
				}
				// An entry with no key that is not a list entry is treated as backstage; list and
				// backstage entries are added under an empty key.
				bool backstage = string.IsNullOrEmpty(key) && !inList;
				addRes(inList || backstage ? string.Empty : key, path, url, ConfigUtility.CloneBundle(m_wwwMain.assetBundle), version,
				       item.ContainsKey("all") && (bool)item["all"], backstage);
			}

			// Moves the bar to the end of this run's share even when every entry was skipped.
			UILoading.Instance.setProcesser(true, startProcess + weightProcess, 0f);
		}

		// a bundle the app ships at a version not older than asked is read from the local streaming assets
		private string getBundleUrl(string path, ref int version)
		{
			int localVersion;
			if (m_mapLocalResVersion.TryGetValue(path, out localVersion) && localVersion >= version)
			{
				// In loadBackstageThread, version 0 selects a plain WWW load instead of
				// LoadFromCacheOrDownload.
				version = 0;
				return m_localStreamAssetPath + path;
			}
			return m_webUpdateHostUrl + path;
		}

		public void addCacheBackstageRes(d.BundleRes mold)
		{
			// When push returns an entry, its bundle is unloaded with false, which keeps objects
			// already loaded from it.
			d.BundleRes oldest = m_cacheResBackstage.push(mold, MaxCacheResBackstageCount);
			if (oldest != null)
				oldest.unloadBundle(false);
		}

		// the bundle when it is loaded, else null after queueing its load
		public AssetBundle loadResBackstageAsync(string resPath, int version)
		{
			d.BundleRes mold = m_cacheResBackstage.touch(r => r.localPath == resPath);
			if (mold != null)
			{
				// A cache hit refreshes lastUseTime.
				mold.lastUseTime = Time.realtimeSinceStartup;
				return mold.bundle;
			}
			// A path that is already queued is not queued twice; the caller gets null and must ask
			// again later.
			foreach (d.BundleRes r in m_queueResBackstage)
			{
				if (r.localPath == resPath)
					return null;
			}

			mold = new d.BundleRes();
			mold.localPath = resPath;
			mold.version = version;
			m_queueResBackstage.Enqueue(mold);
			// Only the call that makes the queue non-empty starts the coroutine, which then works
			// through later entries as well.
			if (m_queueResBackstage.Count == 1)
				StartCoroutine(loadBackstageThread());
			return null;
		}

		private IEnumerator loadBackstageThread()
		{
			while (m_queueResBackstage.Count > 0)
			{
				d.BundleRes mold = m_queueResBackstage.Peek();
				int version = mold.version;
				string url = getBundleUrl(mold.localPath, ref version);
				// A positive version goes through Unity's versioned cache; version 0 loads the
				// file directly.
				m_wwwBackstage = version > 0 ? WWW.LoadFromCacheOrDownload(url, version) : new WWW(url);
				yield return m_wwwBackstage;

				// If the queue was cleared during the download, this thread ends and drops its
				// result. A thread started later for a refilled queue also sees a different head
				// here, so only one thread keeps running.
				if (m_queueResBackstage.Count == 0 || m_queueResBackstage.Peek() != mold)
					yield break; // released meanwhile
				m_queueResBackstage.Dequeue();
				// A failed load is logged and dropped, and the next queued path is still tried.
				if (string.IsNullOrEmpty(m_wwwBackstage.error))
					addRes(string.Empty, mold.localPath, url, ConfigUtility.CloneBundle(m_wwwBackstage.assetBundle), mold.version, false, true);
				else
					d.DebugLog.Error(D.z.Res, string.Format("load backstage res failed({0}): {1}", m_wwwBackstage.error, url));
				m_wwwBackstage = null;
			}
		}

		public void releaseAllQueueAssetBundle(bool unloadAllLoadedObjects)
		{
			// Clearing the queue makes a running loadBackstageThread stop after its current
			// download.
			m_queueResBackstage.Clear();
			m_wwwBackstage = null;
			// With true, objects already loaded from the cached bundles are destroyed as well.
			foreach (d.BundleRes r in m_cacheResBackstage)
				r.unloadBundle(unloadAllLoadedObjects);
			m_cacheResBackstage.Clear();
		}
	}
}
