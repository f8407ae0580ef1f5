/*
 * Provides scene-related services as a singleton: it picks scene IDs, finds and edits scene
 * objects by slash-separated path, and runs scene switching. A switch clears the old scene's
 * managers and loads the "empty" level. It then asks WWWResourceMng to fetch the scene bundle, and
 * when that reports back through callBackLoadResDone, a coroutine loads the level, applies
 * lightmaps and render settings, and runs the scene's script entry. Requests that arrive during a
 * load are held in m_nextLoadingSceneID and started once the current level has finished loading.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using d;

namespace SOLVATOR
{
    public class SceneMng : MonoSingleton<SceneMng>
    {
        public static int LoginSceneID { get { return 1; } }
        /// <summary>
        /// Alternates every 1800 server-day seconds between two IDs, chosen by role level. For
        /// example, 5400 s gives idx 3, which is odd, so a level-15 role gets 102 and a level-25
        /// role gets 112.
        /// </summary>
        public static int TownSceneID
        {
            get
            {
                int minLevel = 20;
                uint nowsec = MonoSingleton<NetMng>.Instance.CurServerDaySeconds;
                uint idx = nowsec / 1800u; // a sceneID(101/102) lasts half an hour
                if (idx % 2 == 0)
                {
                    return (MonoSingleton<LocalMng>.Instance.m_roleInfo.level < minLevel) ? 101 : 111;
                }
                else
                {
                    return (MonoSingleton<LocalMng>.Instance.m_roleInfo.level < minLevel) ? 102 : 112;
                }
            }
        }
        public static int PVPSceneID { get { return 201; } }
        public static int PVPSceneID2 { get { return 202; } }
        public static int SocialSoloSceneID { get { return 211; } }
        public static int StorySceneID { get { return 301; } }
        public static int GuildBossSceneID { get { return 401; } }        


        private const float LoadProcessWeight = 0.8f;
        /// <summary>
        /// The bundle download fills the first 80% of whatever progress range remains and the level
        /// build fills the other 20%.
        /// </summary>
        private const float BuildProcessWeight = 1f - SceneMng.LoadProcessWeight; // CreateScene + LoadScene ==> 20%

        public int m_curSceneID;

        /// <summary>
        /// Non-zero only while a load is running; it blocks re-entry into loadSceneAsync.
        /// </summary>
        private int m_curLoadingSceneID;
        /// <summary>
        /// Holds the latest scene requested while another is loading; a newer request overwrites an
        /// older one.
        /// </summary>
        private int m_nextLoadingSceneID;
        /// <summary>
        /// The progress fraction (0..1) that the current load started from; it is used to scale
        /// both phases.
        /// </summary>
        private float m_curLoadingProcessStart;

        /// <summary>
        /// Set by loadRenderSetting and cleared by releaseOldSceneData, so it must be loaded
        /// between those and applyRenderSetting.
        /// </summary>
        private Dictionary<string, object> m_renderSettingJson;

        /*=============================================================================================
         * 用于在场景中获取资源对象
         *============================================================================================*/
        public static GameObject safeFindGo(string fullPath)
        {
            // Empty segments are skipped, so a leading, trailing or doubled '/' does no harm; an
            // empty path logs a warning and returns null.
            string[] splitedPath = fullPath.Split('/');

            GameObject result = null;
            for (int i = 0, iMax = splitedPath.Length; i < iMax; ++i)
            {
                string curName = splitedPath[i];

                if (string.IsNullOrEmpty(curName))
                    continue;

                if (result == null)
                {
                    // The first segment is looked up by GameObject.Find; every later segment must
                    // be a direct child of the object found before it.
                    result = GameObject.Find(curName);
                }
                else
                {
                    Transform trans = result.transform;
                    result = null;

                    for (int j = 0; j < trans.childCount; ++j)
                    {
                        Transform childTrans = trans.GetChild(j);
                        // Only the first direct child with a matching name is taken; deeper
                        // descendants are never searched.
                        if (childTrans.name == curName)
                        {
                            result = childTrans.gameObject;
                            break;
                        }
                    }
                }

                if (result == null)
                    break;
            }

            if (result != null)
            {
                return result;
            }
            else
            {
                Debug.LogWarning("safeFindGo failed: " + fullPath);
                return null;
            }
        }

        public static bool safeSetActive(string fullPath, bool active)
        {
            GameObject go = safeFindGo(fullPath);
            // Returns true only when the active state actually changed. A missing object and an
            // object already in the requested state both return false.
            if (go != null && go.activeSelf != active)
            {
                go.SetActive(active);
                return true;
            }
            return false;
        }

        public static bool safeGetActive(string fullPath)
        {
            GameObject go = safeFindGo(fullPath);
            return go != null && go.activeSelf;
        }

        public static Vector3 safeGoScreenPos(string fullPath)
        {
            GameObject go = safeFindGo(fullPath);
            if (go != null)
            {
                Vector2 pos = ConfigUtility.GetScreenPosition(go.transform.position, MonoSingleton<SceneCamera>.Instance.ValidCamera, true); // screen position
                // Shifts the origin from the screen corner to the centre of the UI area. On
                // success the z of the result is 0.
                pos.x = pos.x - ConfigUtility.uiWidth * 0.5f;
                pos.y = pos.y - ConfigUtility.uiHeight * 0.5f;
                return pos;
            }

            // A missing object yields the zero vector, which is the same value as an object
            // sitting at the UI centre.
            return new Vector3();
        }

        public static Vector3 safeGetPos(string fullPath, bool local = false)
        {
            GameObject go = safeFindGo(fullPath);
            if (go != null)
            {
                if (local)
                    return go.transform.localPosition;
                else
                    return go.transform.position;
            }

            return new Vector3();
        }

        public static bool safeSetPos(string fullPath, Vector3 pos, bool local)
        {
            GameObject go = safeFindGo(fullPath);
            if (go != null)
            {
                if (local)
                    go.transform.localPosition = pos;
                else
                    go.transform.position = pos;

                return true;
            }
            return false;
        }

        public static Component safeGetComponent(string fullPath, System.Type type)
        {
            GameObject go = safeFindGo(fullPath);
            // A null type returns null without a component warning; only a missing component on a
            // found object is logged.
            if (go != null && type != null)
            {
                Component component = go.GetComponent(type);
                if (component == null)
                    Debug.LogWarning("safeGetComponent failed: " + fullPath +" com: " + type);
                
                return component;
            }
            return null;
        }

        public static Component safeAddComponent(string fullPath, System.Type type)
        {
            GameObject go = safeFindGo(fullPath);
            if (go != null && type != null)
            {
                return go.AddComponent(type);
            }
            return null;
        }

        public string CurSceneScript
        {
            get{                
                // Reads the table row for the scene currently loaded, not the one being loaded.
                SceneInfoTab curInfo = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(m_curSceneID);
                return curInfo.scriptName;
            }
        }
        
        public bool isLoginScene
        {
            get {
                // IDs 1..100 count as login; 0 means no scene has been set yet.
                return m_curSceneID > 0 && m_curSceneID <= 100;
            }
        }

        public bool isTownScene
        {
            get 
            {
                // ID 100 falls in both the login and town ranges, and a town ID counts only while
                // the UITownMain simple view is showing.
                if (m_curSceneID >= 100 && m_curSceneID <= 200)
                {                    
                    if (IBaseUI<UITownMain>.isSimpleShow())
                        return true;
                }
                return false;
            }
        }
            

        public bool isFightScene
        {
            get {
                return m_curSceneID > 200;
            }
        }

        public bool isNight
        {
            get { return SceneMng.safeGetActive("__environment__/__effect_night__"); }
        }

        private void releaseOldSceneData()
        {
            // The managers are cleared before the "empty" level is loaded, and the global pause,
            // time scale and camera flags are then reset for the next scene.
            MonoSingleton<CSLightMng>.Instance.Clear();            
            MonoSingleton<UnitMng>.Instance.Clear();
            MonoSingleton<UnitGenerator>.Instance.Clear();
            MonoSingleton<EffectMng>.Instance.Clear();
            MonoSingleton<AudioMng>.Instance.Clear();
            MonoSingleton<DamageMng>.Instance.Clear();
            IBaseUIShareData.releaseRegeditedGameUI();

            Application.LoadLevel("empty");
            Time.timeScale = 1f;
            Unit.s_aiPauseAllUnits = false;
            DamageMng.IgnoreOtherPlayerDamageShow = false;
            MonoSingleton<SceneCamera>.Instance.CtrlUnitEnable = true;

            // Render settings loaded before this point are dropped, so they must be supplied again
            // during the next load.
            m_renderSettingJson = null;
        }

        // 返回登陆界面
        public void returnLoginScene()
        {
            // Sessions and account-level managers are cleared on every path, whether or not the
            // login scene is reloaded.
            MonoSingleton<NetMng>.Instance.closeAllTcpSession();
            MonoSingleton<LocalMng>.Instance.Clear();
            MonoSingleton<ChatMng>.Instance.Clear();
            MonoSingleton<PlatformMng>.Instance.Clear();
            
            // Already on the login scene: the level is kept and only its script entry is rerun
            // after lights and UI are released.
            if (this.m_curSceneID == SceneMng.LoginSceneID)
            {
                MonoSingleton<CSLightMng>.Instance.Clear();
                IBaseUIShareData.releaseRegeditedGameUI();                
                MonoSingleton<CSLightMng>.Instance.runScriptEntry(MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(SceneMng.LoginSceneID).scriptName);
            }
            else
            {
                this.loadSceneAsync(SceneMng.LoginSceneID, 0f, false);
            }
        }
        
        #region 加载场景调用顺序：loadSceneAsync->check assetbundle update ok->loading ui show-> callBackLoadResDone ->set select scene ->load scene -> load scene ok -> set scene process -> return ok
        // 异步加载场景
        public void loadSceneAsync(int sceneID, float archorProcess = 0f, bool goon = false)
        {          
            SceneInfoTab curInfo = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(sceneID);
            if (curInfo == null)
                return;
            
            // A repeat request for the scene already loading is ignored, while a different scene
            // is queued and started once the level build ends.
            if (m_curLoadingSceneID != 0)
            {
                if (sceneID == m_curLoadingSceneID)
                    return;
            
                m_nextLoadingSceneID = sceneID;
                DebugLog.Warn(D.z.E, "loadSceneAsync() multi called by scene id: " + sceneID);
                return;
            }
                       
            this.releaseOldSceneData();

            m_curLoadingSceneID = sceneID;
            m_nextLoadingSceneID = 0;
            m_curLoadingProcessStart = archorProcess; //percent
            // For example, with archorProcess 0.5 the download phase covers 0.5 * 0.8 = 0.4 of the
            // bar, from 0.5 to 0.9.
            float localProcessWeight = (1f - m_curLoadingProcessStart) * SceneMng.LoadProcessWeight;
            // Old cached data is cleared only when the load starts from zero progress.
            bool clearOldData = m_curLoadingProcessStart <= float.Epsilon;

            // The callback name is passed as a string with this game object, so it must stay in
            // step with the method name.
            MonoSingleton<WWWResourceMng>.Instance.checkResUpdate(curInfo.fileName, WWWResourceMng.K_SCENE, 
                base.gameObject, "callBackLoadResDone", archorProcess, localProcessWeight, clearOldData, goon, null);            
        }
                        
        /// <summary>
        /// Shows the loading UI with a fresh option set and without resetting its progress, so the
        /// bar continues from where the download left it.
        /// </summary>
        private void callBackLoadResDone()
        {
            //show loading
            UILoading.option.reset(false);
            UILoading.option.resetProcess = false;
            IBaseUI<UILoading>.simpleShow(0, 0, 0);
            
            base.StartCoroutine(this.buildSceneThread());
        }

        private IEnumerator buildSceneThread()
        {                        
            // Continues from where the download phase ended. With an anchor of 0.5, the build runs
            // from 0.9 with weight 0.5 * 0.2 = 0.1, reaching 1.0.
            float processStart = m_curLoadingProcessStart + (1f - m_curLoadingProcessStart) * SceneMng.LoadProcessWeight;
            float processWeight = (1f - m_curLoadingProcessStart) * BuildProcessWeight;
            
            SceneInfoTab sceneBase = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(m_curLoadingSceneID);
            // List entry 0 is taken as the scene bundle and entry 1 as the lightmap bundle.
            d.BundleRes sceneRes = MonoSingleton<WWWResourceMng>.Instance.getResFromList(0);
            // Takes the file name after the last '/' and strips ".unity3d", so "a/b/town.unity3d"
            // loads level "town".
            string sceneName = sceneRes.localPath.Substring(sceneRes.localPath.LastIndexOf('/') + 1).Replace(".unity3d", string.Empty);
            AsyncOperation buildSceneAsync = Application.LoadLevelAsync(sceneName);
            IBaseUI<UILoading>.Instance.setProcesser(buildSceneAsync, processStart, processWeight);
            yield return buildSceneAsync; // wait scene 'Awake' is done

            m_curSceneID = m_curLoadingSceneID;
            m_curLoadingSceneID = 0;

            // A queued request wins: this load skips lightmaps, render settings, the script entry
            // and hiding the loader.
            if (m_nextLoadingSceneID != 0)
            {
                loadSceneAsync(m_nextLoadingSceneID, 0f, false);
            }
            else
            {
                BundleRes lightMapRes = MonoSingleton<WWWResourceMng>.Instance.getResFromList(1);
                if (lightMapRes != null)
                {
                    LightMapAsset lightMapAsset = lightMapRes.bundle.mainAsset as LightMapAsset;
                    // The far array sets the count, so lightmapNear must have at least as many
                    // entries.
                    int count = lightMapAsset.lightmapFar.Length;
                    LightmapData[] lightMapDatas = new LightmapData[count];
                    for (int i = 0; i < count; ++i)
                    {
                        LightmapData lightMapData = new LightmapData();
                        lightMapData.lightmapFar = lightMapAsset.lightmapFar[i];
                        lightMapData.lightmapNear = lightMapAsset.lightmapNear[i];
                        lightMapDatas[i] = lightMapData;
                    }

                    LightmapSettings.lightmaps = lightMapDatas;
                }

                applyRenderSetting();

                // Progress is set to 0.9 of the build range before the bundles are released and
                // unused assets are unloaded.
                IBaseUI<UILoading>.Instance.setProcesser(0.9f, processStart, processWeight);
                MonoSingleton<WWWResourceMng>.Instance.releaseAllListAssetBundle(false);                
                MonoSingleton<WWWResourceMng>.Instance.releaseAllQueueAssetBundle(false);
                yield return Resources.UnloadUnusedAssets();

                MonoSingleton<CSLightMng>.Instance.runScriptEntry(sceneBase.scriptName);
                IBaseUI<UILoading>.simpleHide();
            }

            yield break;
        }
        #endregion

        public void loadRenderSetting(Dictionary<string, object> json)
        {
            // A json without a "renderSettings" key clears any settings stored earlier.
            if (json.ContainsKey("renderSettings"))
                m_renderSettingJson = (Dictionary<string, object>)json["renderSettings"];
            else
                m_renderSettingJson = null;
        }

        protected void applyRenderSetting() // Lighting Setting
        {
            if (m_renderSettingJson != null)
            {           
                // Every key read here must be present, because a missing key makes the Dictionary
                // indexer throw.
                RenderSettings.fog = Convert.ToBoolean(m_renderSettingJson["fog"]);
                RenderSettings.fogColor = NGUIText.ParseColor((string)m_renderSettingJson["fogColor"], 0);
                RenderSettings.fogMode = (FogMode)Convert.ToInt32(m_renderSettingJson["fogMode"]);
                RenderSettings.fogDensity = Convert.ToSingle(m_renderSettingJson["fogDensity"]);
                RenderSettings.fogStartDistance = Convert.ToSingle(m_renderSettingJson["fogStartDistance"]);
                RenderSettings.fogEndDistance = Convert.ToSingle(m_renderSettingJson["fogEndDistance"]);

                RenderSettings.ambientLight = NGUIText.ParseColor((string)m_renderSettingJson["ambientLight"], 0);
            }
        }
        
        public Vector3 worldPosToUIPos(int sceneID, Vector3 pos, float width, float height)
        {
            SceneInfoTab curInfo = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(sceneID);
            // Offsets from the scene centre on the ground plane are scaled to the picture size.
            // For example, with centre x 10, pos x 30, sceneHorWidth 100 and width 200, UI x = 20
            // * 2 = 40.
            float percentX = pos.x - curInfo.sceneCenter.x;
            float percentZ = pos.z - curInfo.sceneCenter.z;
            float picRatioX = width / curInfo.sceneHorWidth;
            float picRatioY = height / curInfo.sceneHorHeight;
            return new Vector3(percentX * picRatioX, percentZ * picRatioY, 0f);
        }

        public Quaternion worldDirToUIDir(Quaternion dir)
        {
            // Keeps only the yaw, negated as a roll around z, so a yaw of 90 becomes a z rotation
            // of -90.
            Vector3 oldEuler = dir.eulerAngles;
            return Quaternion.Euler(0f, 0f, -(oldEuler.y) );
        }

        
    }
}
