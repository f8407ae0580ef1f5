/*
 * Keeps the game's downloaded AssetBundles in three places: a keyed map for named resources, an
 * unkeyed list, and a backstage cache. Awake sets the local streaming-asset path. Start then picks
 * an update host and builds the platform's patch URL. initResLoad loads the shared NGUI bundle and
 * local version numbers from the streaming path, then hands off to checkResUpdate. startWWWMain
 * downloads one URL with retries and a stall timeout, and leaves the last request in m_wwwMain for
 * the caller to inspect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SOLVATOR
{
	public partial class WWWResourceMng : MonoSingleton<WWWResourceMng>
	{		
		///----dict
		private Dictionary<string, d.BundleRes> m_mapRes = new Dictionary<string, d.BundleRes>();
		//List
		private List<d.BundleRes> m_listRes = new List<d.BundleRes>();
		//backstage
		private Queue<d.BundleRes> m_queueResBackstage = new Queue<d.BundleRes>();
		/// <summary>
		/// Entries with no key that are added with bBackstage set end up here through
		/// addCacheBackstageRes.
		/// </summary>
		private LimitedCache<d.BundleRes> m_cacheResBackstage = new LimitedCache<d.BundleRes>();

		//key
		public static string K_TABLE = "TABLE";
		public static string K_ROLE1 = "ROLE1";
		public static string K_ROLE2 = "ROLE2";
		public static string K_ROLE3 = "ROLE3";
		/// <summary>
		/// addRes handles this key differently from all other keys: the bundle goes to EffectMng
		/// instead of being stored in the entry.
		/// </summary>
		public static string K_EFFECT = "EFFECT";
		public static string K_AUDIO = "AUDIO";
		public static string K_SCENE = "SCENE_CFG";
		public static string K_SCRIPT = "SCRIPT";
		public static string K_GUI_NGUI_BASE = "GUI_NGUI_BASE";
		public static string K_GUI_ATLAS_BASE = "GUI_ATLAS_BASE";
		public static string K_GUI_ATLAS_BG = "GUI_ATLAS_BG";
		public static string K_GUI_ATLAS_ICON = "GUI_ATLAS_ICON";
		public static string K_GUI_ATLAS_LOGO = "GUI_ATLAS_LOGO";
		public static string K_GUI_PREFAB = "GUI_PREFAB";
		
		#region Update
		/// <summary>
		/// The local host is used only for the Windows and OSX editor URLs. Every player build uses
		/// m_webUpdateHostBest.
		/// </summary>
		public string m_webUpdateHostLocal = "192.168.0.110";
		public string[] m_webUpdateHostRemotes = new string[]{"192.168.0.110"};
		public string m_webUpdateHostBest = string.Empty;
		//---
		public string m_webUpdateHostUrl = string.Empty;
		// localStreamAssetPath
		public string m_localStreamAssetPath = string.Empty;
		//
		public string m_pathRootFolder = "solvator";
		//
		public string m_baseResCfg = "Data_editor/baseResCfg";
		/// <summary>
		/// These defaults hold only until Start, which replaces each one PlatformMng supplies a
		/// non-empty value for.
		/// </summary>
		public string m_dataRootFolder = "Data_editor";//Data_editor  Data

		//当前Hash code
		private int m_curUpdateHashCode = 0;

		#endregion

		public static int MaxCacheResBackstageCount = 32;
		
		/// <summary>
		/// Filled from localResVersion.txt by initResLoadThread. When a key appears twice, the
		/// first version read is kept.
		/// </summary>
		private Dictionary<string, int> m_mapLocalResVersion = new Dictionary<string, int>();
		
		/// <summary>
		/// Set by startWWWMain and left holding the final attempt, so a caller can check isDone and
		/// error once the coroutine ends.
		/// </summary>
		private WWW m_wwwMain = null;
		private WWW m_wwwBackstage = null;
		
		
		
		protected override void Awake()
		{
			base.Awake();
			
			//
			m_localStreamAssetPath = ConfigUtility.GetLocalAssetivePath(true);
		}
		
		protected override void Start()
		{
			base.Start();

			// The remote host list is replaced only when PlatformMng provides one; the other
			// settings only when non-empty.
			if(PlatformMng.Instance.WebUpdateHostRemotes != null){
				m_webUpdateHostRemotes = PlatformMng.Instance.WebUpdateHostRemotes;
			}
			if(!string.IsNullOrEmpty(PlatformMng.Instance.PathRootFolder)){
				m_pathRootFolder = PlatformMng.Instance.PathRootFolder;
			}
			if(!string.IsNullOrEmpty(PlatformMng.Instance.BaseResCfg)){
				m_baseResCfg = PlatformMng.Instance.BaseResCfg;
			}
			if(!string.IsNullOrEmpty(PlatformMng.Instance.DataRootFolder)){
				m_dataRootFolder = PlatformMng.Instance.DataRootFolder;
			}

			//ping
			m_webUpdateHostBest = m_webUpdateHostRemotes[0];
			// The list needs at least one host, since index 0 is read first. With several hosts,
			// each is pinged with a one-second limit and the fastest reply wins; a -1 result is
			// skipped. For example, pings of -1, 80 and 40 pick the third host. If every ping
			// returns -1, the first host stays.
			int nHostsLen = m_webUpdateHostRemotes.Length;
			if(nHostsLen > 1){
				int best = -1;
				for (int i = 0; i < nHostsLen; i++) {
					//1秒超时时间
					int time = NetMng.Instance.ping(m_webUpdateHostRemotes[i], 1f);
					if(time != -1){
						if(best == -1 || best > time){
							best = time;
							m_webUpdateHostBest = m_webUpdateHostRemotes[i];
						}

					}
				}
			}

			//
			switch (Application.platform) {
			case RuntimePlatform.IPhonePlayer:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/iphone/", m_webUpdateHostBest, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			case RuntimePlatform.Android:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/android/", m_webUpdateHostBest, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			case RuntimePlatform.WindowsPlayer:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/win/", m_webUpdateHostBest, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			case RuntimePlatform.WindowsWebPlayer:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/winWeb/", m_webUpdateHostBest, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;

			// The Windows editor reads the android folder and the OSX editor reads the iphone
			// folder, both from the local host.
			case RuntimePlatform.WindowsEditor:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/android/", m_webUpdateHostLocal, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			case RuntimePlatform.OSXPlayer:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/osx/", m_webUpdateHostBest, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			case RuntimePlatform.OSXWebPlayer:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/osxWeb/", m_webUpdateHostBest, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			case RuntimePlatform.OSXEditor:
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/iphone/", m_webUpdateHostLocal, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			case RuntimePlatform.WP8Player:{
				m_webUpdateHostUrl = string.Format("http://{0}/{1}/{2}/wp8/", m_webUpdateHostBest, m_pathRootFolder, ConfigUtility.ResPatchFolder);
				break;
			}
			// Any other platform leaves m_webUpdateHostUrl as the empty string.
			default:				
				break;
			}
		}

		//***-直接加载资源-***
		//加载ngui资源、加载本地配置文件、检查更新资源配置文件
		public void initResLoad(GameObject callbackObj, string callbackFun, float startProcess, float weightProcess)
		{
			// Runs as a coroutine, so the callback fires later, after the downloads and the update
			// check finish.
			StartCoroutine(initResLoadThread(callbackObj, callbackFun, startProcess, weightProcess));
		}
		//*********
		private IEnumerator initResLoadThread(GameObject callbackObj, string callbackFun, float startProcess, float weightProcess)
		{
			//直接从本地加载ngui共用资源
			string resPath = "Assets/GUI/ngui_base.unity3d";
			string url = m_localStreamAssetPath + resPath;
			var www = new WWW(m_localStreamAssetPath + resPath);
			//
			yield return www;
			// The shared GUI bundle is added only if the load succeeded, with version 0 and all
			// its assets loaded. On failure the thread carries on without it.
			if (string.IsNullOrEmpty(www.error)) {
				addRes(K_GUI_NGUI_BASE, resPath, url, ConfigUtility.CloneBundle(www.assetBundle), 0, true, false);
			}
			
			
			//加载本地资源版本信息
			UILoading.option.reset(true);
			UILoading.option.callbackObj = callbackObj;
			UILoading.option.callbackFun = callbackFun;
			UILoading.simpleShow(0, 0, 0);
			
			//---
			www = new WWW( m_localStreamAssetPath + "localResVersion.txt" );
			//
			yield return www;
			// Each line must hold a key, a comma and an integer version.
			if (string.IsNullOrEmpty(www.error)) {
				StringReader reader = new StringReader( www.text );
				string line = null;
				while ((line = reader.ReadLine()) != null) {
					string[] keyValue = line.Split(',');
					string key = keyValue[0];
					int version = ConfigUtility.ParseInt(keyValue[1]);
					if(!m_mapLocalResVersion.ContainsKey(key)){
						m_mapLocalResVersion.Add(key, version);
					}
				}
				reader.Close();
			}
			
			//---      
			checkResUpdate(m_baseResCfg, string.Empty, callbackObj, callbackFun, startProcess, weightProcess, true, false);
		}
		
		//四种情况
		//1: 例如登录前，只需要load baseCfg
		//2: 例如战斗场景，不仅需要load base, 也需要load各自的资源配置文件
		//3: 战斗细分阶段，例如细分到load界面，并非所有资源都需要load进来。只需要load配置文件。资源（UI或者创建Monster都会Load)
		//4：同3，但是一些资源需要提前预加载，这里就需要synDataFile这个功能了。
		public void addRes(string key, string resPath, string strBundlePath, AssetBundle bundle, int version, bool bAll, bool bBackstage)
		{
			// Chooses one of three homes: the keyed map when a key is given, the backstage cache
			// when there is no key and bBackstage is set, and the list otherwise.
			if(!string.IsNullOrEmpty(key)){
				// A duplicate key is logged and rejected before LoadAll, so bAll has no effect for
				// it.
				if(m_mapRes.ContainsKey(key)){
					d.DebugLog.Error(D.z.Res, string.Format("addRes() repeat! key: {0} path: {1}", key, strBundlePath));
					return ;
				}
				d.BundleRes mold = new d.BundleRes();
				// The effect bundle is passed to EffectMng, and the stored entry gets no bundle of
				// its own.
				if(key == K_EFFECT){
					// 特效的话，需要保留下来并复制一份(bundle调用完UnLoadAssetBundle过后就会destroy)
					EffectMng.Instance.InitializeFromAssetBundle(bundle);
				}else{
					mold.bundle = bundle;
					// The bundle is renamed to its source path, so later logs and lookups can tell
					// bundles apart.
					mold.bundle.name = strBundlePath;
				}
				mold.version = version;
				mold.localPath = resPath;
				m_mapRes.Add(key, mold);
				//
				d.DebugLog.Log(D.z.Res, string.Format("addRes(dict) succ! key: {0} path: {1}", key, strBundlePath));
			}else if(bBackstage){
				//var null
				d.BundleRes mold = new d.BundleRes();
				mold.bundle = bundle;
				mold.bundle.name = strBundlePath;
				mold.version = version;
				mold.localPath = resPath;
				// Only backstage entries record a last-use time.
				mold.lastUseTime = Time.realtimeSinceStartup;
				//
				addCacheBackstageRes(mold);
				//
				d.DebugLog.Log(D.z.Res, string.Format("addRes(backstage) succ! key: {0} path: {1}", key, strBundlePath));
			}else{
				//multi
				d.BundleRes mold = new d.BundleRes();
				mold.bundle = bundle;
				mold.bundle.name = strBundlePath;
				mold.version = version;
				mold.localPath = resPath;
				// List entries have no key and are found later only by their insertion index,
				// through getResFromList.
				m_listRes.Add(mold);
				//
				d.DebugLog.Log(D.z.Res, string.Format("addRes(list) succ! path: {0}", strBundlePath));
			}
			
			//直接加载AssetBundle内部的Asset到内存 中
			//这种加载方式如果使用不当会造成严重的内存开销
			//2016-05-04 统一处理，由调用方组织使用方式
			if(bAll){
				// LoadAll is called on the bundle argument itself, so it also runs on the effect
				// route.
				bundle.LoadAll();
			}
		}
		
		public d.BundleRes getResFromList(int index)
		{
			// An index at or above Count returns null.
			if(index < m_listRes.Count){
				return m_listRes[index];
			}
			return null;
		}
		
		public d.BundleRes getRes(string key)
		{
			d.BundleRes mt = null;
			// A missing key gives null and logs an error.
			m_mapRes.TryGetValue(key, out mt);
			if(mt != null){
				return mt;
			}
			d.DebugLog.Error(D.z.Res, string.Format("getRes() not has key: {0}", key));
			return null;
		}
		
		public d.BundleRes getResByPath(string resPath)
		{
			// Scans only the keyed map, not the list or the backstage cache, and returns the first
			// entry whose localPath matches.
			foreach(KeyValuePair<string, d.BundleRes> kvp in m_mapRes){
				if(kvp.Value.localPath == resPath){
					return kvp.Value;
				}
			}
			d.DebugLog.Error(D.z.Res, string.Format("getResByPath() not has path: {0}", resPath));
			return null;
		}
		
		
		public bool hasResByKey(string key)
		{
			return m_mapRes.ContainsKey(key);
		}
		
		public UnityEngine.Object getObjFromRes(string key, string path)
		{
			d.BundleRes mt = null;
			m_mapRes.TryGetValue(key, out mt);
			if(mt != null){
				//
				UnityEngine.Object obj = mt.bundle.Load(path);
				//
				if(obj != null){
					return obj;
				}
				d.DebugLog.Error(D.z.Res, string.Format("getObjFromRes() key {0} not has obj: {1}", key, path));
			}
			return null;
		}

		//补充obj的类型
		public UnityEngine.Object getObjFromRes(string key, string path, System.Type type)
		{
			d.BundleRes mt = null;
			m_mapRes.TryGetValue(key, out mt);
			if(mt != null){
				//
				UnityEngine.Object obj = mt.bundle.Load(path, type);
				//
				if(obj != null){
					return obj;
				}
				d.DebugLog.Error(D.z.Res, string.Format("getObjFromRes() key {0} not has obj: {1} with type: {2}", key, path, type));
			}
			return null;
		}
		
		//
		public void releaseRes(string key, bool unloadAllLoadedObjects, bool bRemove = true)
		{
			d.BundleRes mt = null;
			m_mapRes.TryGetValue(key, out mt);
			if(mt != null){
				// With bRemove false, the bundle is unloaded but the entry stays in the map, so
				// getRes and hasResByKey still find it.
				mt.unloadBundle(unloadAllLoadedObjects);
				if(bRemove){
					m_mapRes.Remove(key);
				}
			}
		}
		
		
		public void releaseAllMapAssetBundle(bool unloadAllLoadedObjects)
		{
			foreach(KeyValuePair<string, d.BundleRes> kvp in m_mapRes){
				d.BundleRes r = kvp.Value;
				//
				r.unloadBundle(unloadAllLoadedObjects);
			}
			// Every bundle is unloaded before the map is emptied.
			m_mapRes.Clear();
		}
		
		public void releaseAllListAssetBundle(bool unloadAllLoadedObjects)
		{
			foreach(d.BundleRes r in m_listRes){
				r.unloadBundle(unloadAllLoadedObjects);
			}
			// The list is emptied once all its bundles are unloaded, so later indexes start from
			// zero again.
			m_listRes.Clear();
		}
		
		//***************-可修复资源下载、加载业务-**************
		private void showUpdateFailedMsgbox(string msg = "更新资源失败，请检查网络连接是否正常")
		{
			// Shows a one-button box with a 10-second countdown that calls quit on the Main
			// object. The box stays visible even while loading.
			UIMsgbox.option.reset();
			UIMsgbox.option.style = UIMsgbox.Style.ONE_OK_BTN;
			UIMsgbox.option.strContent = msg;
			UIMsgbox.option.fCountdown = 10f;
			UIMsgbox.option.callbackObj = MonoSingleton<Main>.Instance.gameObject;
			UIMsgbox.option.callbackFun = "quit";
			UIMsgbox.option.hideWhenLoading = false;
			UIMsgbox.simpleShow(0, 0, 0);
		}
		
		//对某个要更新的列表进行逐个更新
		//@strCheckIncludeKey 如果key包含了其中的字符那么才进行更新，相当于对于更新列表作了步骤拆分
		public void checkResUpdate(string strResCfg, string strCheckIncludeKey, GameObject callbackObj, string callbackFun, 
		                           float startProcess, float weightProcess, bool resetProcess = true, bool synDataFile = false, Dictionary<string,object>[] backstageResCfgs = null)
		{
			//这里一旦调用必须只执行一次
			StartCoroutine(resUpdateThread(strResCfg, strCheckIncludeKey, callbackObj, callbackFun, ++m_curUpdateHashCode,
			                               startProcess, weightProcess, resetProcess, synDataFile, backstageResCfgs));
			
		}

		//***
		private IEnumerator startWWWMain(string url, int version, int tryLoadCount, float singleTimeOut, float startProcess, float weightProcess)
		{
			// Cleared first, so it stays null if tryLoadCount is zero or less.
			m_wwwMain = null;

			int i = 0;
			while (i < tryLoadCount) {
				// A positive version goes through Unity's cache, keyed by URL and version. Version
				// 0 or less always makes a fresh request.
				if (version > 0) {
					m_wwwMain = WWW.LoadFromCacheOrDownload(url, version);
				} else {
					m_wwwMain = new WWW(url);
				}
				m_wwwMain.threadPriority = ThreadPriority.High;
				// Each attempt drives the loading bar within the range the caller gave.
				UILoading.Instance.setProcesser(m_wwwMain, startProcess, weightProcess);

				//
				bool bTimeOut = false;

				//
				if(singleTimeOut <= 0f){
					yield return m_wwwMain;
				}else{
					float timer = Time.time;
					float barProgress = 0f;
					// The timer restarts whenever progress rises by more than 0.0001, so the
					// timeout measures time without progress, not total time. With a 5-second
					// timeout, a download that advances every 2 seconds never times out, while one
					// stuck for over 5 seconds does.
					while(!m_wwwMain.isDone && string.IsNullOrEmpty(m_wwwMain.error)){
						//超时
						if(Time.time - timer > singleTimeOut){
							bTimeOut = true;
							break;
						}
						if(m_wwwMain.progress - barProgress > 0.0001f){
							barProgress = m_wwwMain.progress;
							timer = Time.time;
						}
						
						// Waits one frame before checking progress again.
						yield return 0;
					}
				}
				//
				if(m_wwwMain.isDone && string.IsNullOrEmpty(m_wwwMain.error)){
					d.DebugLog.Log(D.z.Res, string.Format("load res succ: {0}", url));
					break;
				}
				
				//
				if(bTimeOut){
					d.DebugLog.Error(D.z.Res, string.Format("load res time out({0}): {1}", i + 1, url));
				}else{
					d.DebugLog.Error(D.z.Res, string.Format("load res failed({0}): {1}", m_wwwMain.error, url));
				}
				
				// Counts this failed attempt; the next one replaces m_wwwMain.
				i ++;
			}
			
			// One more frame passes before the coroutine ends, whether or not any attempt
			// succeeded.
			yield return 0;
		}
	}
}
