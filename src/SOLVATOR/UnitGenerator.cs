/*
 * Builds Unity GameObjects carrying a Unit component, both for player characters and for
 * table-driven normal units. For players, getEquipModelIDArray picks one model id for each of five
 * part slots: fashions first, then equips, then the per-vocation defaults loaded from text tables.
 * generatePlayerUnit then reuses or replaces the old unit, rebuilds the combined model, reapplies
 * bone and wing effects, and keeps a snapshot of the data for the next comparison. Normal units
 * are polled through generateNormalUnitAsync, which shares a prefab cache and a throttle timestamp
 * that Clear resets. The static genScript helpers ask script classes for a model id and a time
 * gap, then hand a completion delegate to CSLightMng.
 */
using UnityEngine;
using System;
using SOLVATOR;
using System.Collections.Generic;

using System.IO;

namespace SOLVATOR
{
/**
 *@brief c#层unit生成的工厂
 */
public class UnitGenerator : MonoSingleton<UnitGenerator>
{
    //默认模块数据,在XX_model表有数据时用此数据
    public int[] DefaultModelsRole1 = new int[5];
    public int[] DefaultModelsRole2 = new int[5];
    public int[] DefaultModelsRole3 = new int[5];

    //创建角色时的默认模块数据
    public int[] CreateModelsRole1 = new int[5];
    public int[] CreateModelsRole2 = new int[5];
    public int[] CreateModelsRole3 = new int[5];

    /// <summary>
    /// Completion callback used by the genScript helpers: it receives the finished unit after its
    /// script setup is done.
    /// </summary>
    public delegate void unitGeneratorDone(Unit unit);

    //异步加载后执行的回调
    public delegate void modelGeneratorDone(GameObject go);

    /// <summary>
    /// One cache entry per model id for generateNormalUnitAsync: the bundle plus the async requests
    /// for the model and its optional material.
    /// </summary>
    private class CacheUnitPrefab
    {
        public AssetBundle assetBundle = null;
        public AssetBundleRequest modelRequest = null;
        public AssetBundleRequest matRequest = null;

        public CacheUnitPrefab()
        {
        }

        public bool IsValid()
        {
            // UnityEngine.Object overrides Equals, so a bundle that has been destroyed or unloaded
            // compares equal to null even though the reference is set; both checks are needed to
            // catch that case.
            return assetBundle != null && !assetBundle.Equals(null);
        }

        /// <summary>
        /// A request that was never created counts as finished. An entry whose model load failed
        /// therefore reports done and produces the placeholder unit.
        /// </summary>
        public bool IsDone()
        {
            if (null != modelRequest && !modelRequest.isDone)
                return false;

            if (null != matRequest && !matRequest.isDone)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Entries stay after a successful instantiation, so later calls for the same id instantiate at
    /// once, subject only to the throttle.
    /// </summary>
    private Dictionary<int/*modelid*/, CacheUnitPrefab> m_cacheNormalUnitPrefabs = new Dictionary<int, CacheUnitPrefab>();
    /// <summary>
    /// Time of the last successful normal-unit creation. The -999 start lets the first call pass
    /// the throttle: at Time.time 0 with timeGap 0.5, 0 - (-999) = 999, which is not below 0.5.
    /// </summary>
    private float m_lastGenNormalUnitTime = -999f;

    /// <summary>
    /// Expects a header line followed by three comma-separated rows, stored in order into Role1,
    /// Role2 and Role3. Only the first five fields of each row are read.
    /// </summary>
    public void loadDefaultModelsTable(StringReader reader)
    {
        if (reader != null)
        {
            // The first line is a header and is discarded.
            reader.ReadLine();
            string[] femaleModels = reader.ReadLine().Split(',');
            string[] maleModels = reader.ReadLine().Split(',');
            string[] foxModels = reader.ReadLine().Split(',');
            // A row with fewer than five fields throws IndexOutOfRangeException, and a non-numeric
            // field throws FormatException. A missing row makes ReadLine return null, so Split
            // throws.
            for (int i = 0; i < 5; ++i)
            {
                DefaultModelsRole1[i] = int.Parse(femaleModels[i]);
                DefaultModelsRole2[i] = int.Parse(maleModels[i]);
                DefaultModelsRole3[i] = int.Parse(foxModels[i]);
            }
            // The reader is closed here, so callers must not reuse it.
            reader.Close();
        }
    }

    /// <summary>
    /// Same format and failure behaviour as loadDefaultModelsTable, but it fills the Create arrays,
    /// which nothing in this class reads.
    /// </summary>
    public void loadCreateModelsTable(StringReader reader)
    {
        if (reader != null)
        {
            reader.ReadLine();
            string[] femaleModels = reader.ReadLine().Split(',');
            string[] maleModels = reader.ReadLine().Split(',');
            string[] foxModels = reader.ReadLine().Split(',');
            for (int i = 0; i < 5; ++i)
            {
                CreateModelsRole1[i] = int.Parse(femaleModels[i]);
                CreateModelsRole2[i] = int.Parse(maleModels[i]);
                CreateModelsRole3[i] = int.Parse(foxModels[i]);
            }
            reader.Close();
        }
    }
    
    /// <summary>
    /// Returns five model ids indexed by modelPart - 1 (parts 1 to 5). Fashions are placed first,
    /// equips fill only the slots that are still empty, and the vocation defaults fill what
    /// remains. Example: a fashion with a part-2 model 3001 sets slot 1; a later equip with a
    /// part-2 model 4001 is skipped; an empty slot 4 for a warrior takes DefaultModelsRole1[4].
    /// </summary>
    public int[] getEquipModelIDArray(VocationData vocData, bool isEquipOnly = true)
    {
        int[] array = new int[5];
        //首先优先收集时分
        if (isEquipOnly && vocData.fashions != null)
        {
            // Assumes at least eight entries in fashions. Zero ids, unknown items and items
            // without models are skipped.
            for (int i = 0; i < 8; ++i)
            {
                int baseID = vocData.fashions[i].baseID;
                if (baseID == 0)
                {
                    continue;
                }
                ItemInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(baseID);
                if (info == null)
                {
                    continue;
                }
                if (info.modelIDs == null)
                {
                    continue;
                }
                for (int j = 0; j < info.modelIDs.Length; ++j)
                {
                    int num3 = info.modelIDs[j];
                    if (num3 == 0)
                    {
                        continue;
                    }
                    ModelInfoTab info2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(num3);
                    if (info2 == null)
                    {
                        continue;
                    }
                    // Fashions overwrite without checking, so among fashions the last one
                    // processed wins for a shared part.
                    array[(int)(info2.modelPart - 1)] = num3;
                }
            }
        }

        if (vocData.equips != null)
        {
            // Walks eight equip slots, like the fashion loop, but does not require isEquipOnly.
            for (int k = 0; k < 8; ++k)
            {
                int baseID2 = vocData.equips[k].baseID;
                if (baseID2 == 0)
                {
                    continue;
                }
                ItemInfoTab info3 = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>(baseID2);
                if (info3 == null)
                {
                    continue;
                }
                if (info3.modelIDs == null)
                {
                    continue;
                }
                for (int l = 0; l < info3.modelIDs.Length; ++l)
                {
                    int num6 = info3.modelIDs[l];
                    if (num6 == 0)
                    {
                        continue;
                    }
                    ModelInfoTab info4 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(num6);
                    if (info4 == null)
                    {
                        continue;
                    }
                    // Equips never replace a model already chosen, which gives fashions priority
                    // over equips.
                    if (array[(int)(info4.modelPart - 1)] > 0)
                    {
                        continue;
                    }
                    array[(int)(info4.modelPart - 1)] = num6;
                }
            }
        }
        // Slots that are still zero take the vocation default. For any other vocation value they
        // stay 0, and generatePlayerModelOnly then skips them.
        for (int m = 0; m < 5; ++m)
        {
            if (array[m] > 0)
            {
                continue;
            }
            switch (vocData.vocation)
            {
                case (uint)SOLVATOR.Vocation.warrior:
                    array[m] = DefaultModelsRole1[m];
                    break;
                case (uint)SOLVATOR.Vocation.assassin:
                    array[m] = DefaultModelsRole2[m];
                    break;
                case (uint)SOLVATOR.Vocation.magician:
                    array[m] = DefaultModelsRole3[m];
                    break;
                default:
                    break;
            }
        }
        return array;
    }

    /**
     * @brief 给定spawnobj创建playerUnit
     */
    public Unit generatePlayerUnit(Unit oldUnit, VocationData vocData)
    {
        // localPosition stays zero unless a vocation change destroys the old unit, in which case
        // its position carries over to the new one.
        Unit unit = null;
        GameObject gameObject = null;
        Vector3 localPosition = Vector3.zero;
        if (oldUnit != null)
        {
            // An old unit without player data is reused as it is; only a vocation change forces a
            // fresh GameObject.
            if(null != oldUnit.m_playerData && oldUnit.m_playerData.vocation != vocData.vocation)
            {
                //如果新旧数据不同职业
                localPosition = oldUnit.m_cachedTransform.localPosition;
                Destroy(oldUnit.gameObject);
            }
            else
            {
                gameObject = oldUnit.gameObject;
                unit = oldUnit;
            }
        }
        // The model is rebuilt when there is no unit, no previous data, or isSameModel reports a
        // difference. The existing GameObject is passed in so the rebuild targets it instead of a
        // new one.
        if (unit == null || unit.m_playerData == null || !unit.m_playerData.isSameModel(vocData))
        {
            gameObject = generatePlayerModelOnly(this.getEquipModelIDArray(vocData, true), gameObject);
            // Layer 8 is the same layer generateNormalUnitAsync assigns.
            gameObject.layer = 8;
            if (unit == null)
            {
                unit = gameObject.AddComponent<Unit>();
                unit.m_cachedTransform.localPosition = localPosition;
                unit.m_cachedTransform.localRotation = Quaternion.identity;
                unit.m_cachedTransform.localScale = Vector3.one;
            }
            else
            {
                // A reused unit has had its model replaced, so its material list is gathered
                // again.
                unit.reCollectMaterials();
            }
        }
        // All equip bone effects are cleared and re-added from scratch, not diffed, whenever
        // isSameEquipEffect fails or no previous data exists.
        if (unit.m_playerData == null || !unit.m_playerData.isSameEquipEffect(vocData))
        {
            unit.clearBoneEffects(false);
            if (vocData.equips != null)
            {
                // Unlike getEquipModelIDArray, this walks the list's actual Count and skips null
                // entries.
                for (int i = 0; i < vocData.equips.Count; ++i)
                {
                    if (vocData.equips[i] == null)
                    {
                        continue;
                    }
                    int[] boneEffectInfos = vocData.equips[i].boneEffects;
                    if (boneEffectInfos != null)
                    {
                        for (int j = 0; j < boneEffectInfos.Length; ++j)
                        {
                            if (boneEffectInfos[j] == 0)
                            {
                                continue;
                            }
                            BoneEffectInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<BoneEffectInfoTab>(boneEffectInfos[j]);
                            if (tab == null)
                            {
                                continue;
                            }
                            unit.addBoneEffect(tab.effectName, tab.boneName, -1f, 0f, 0f, 0f, false);
                        }
                    }
                }
            }
        }

        //翅膀先简略点判断
        if (unit.m_playerData == null || unit.m_playerData.curWing == null || (vocData.curWing != null && unit.m_playerData.curWing.baseID != vocData.curWing.baseID 
            || vocData.curWing != null && unit.m_playerData.curWing.isHided != vocData.curWing.isHided))
        {
            // The previous wing's effect is removed by the effect and bone name taken from the old
            // data's tables, so it must run before m_playerData is replaced below.
            if (unit.m_playerData != null && unit.m_playerData.curWing != null)
            {
                WingInfoTab wingTab = MonoSingleton<ResTableMng>.Instance.getInfo<WingInfoTab>(unit.m_playerData.curWing.baseID);
                if(wingTab != null)
                {
                    BoneEffectInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<BoneEffectInfoTab>(wingTab.boneID);
                    if (tab != null)
                    {
                        unit.removeBoneEffect(tab.effectName, unit.getBoneByName(tab.boneName), -1);
                    }
                }
            }
            // A hidden wing is removed but not re-added. Toggling isHided alone is enough to enter
            // this block.
            if (vocData.curWing != null && !vocData.curWing.isHided)
            {
                WingInfoTab wingTab = MonoSingleton<ResTableMng>.Instance.getInfo<WingInfoTab>(vocData.curWing.baseID);
                if (wingTab != null)
                {
                    BoneEffectInfoTab tab = MonoSingleton<ResTableMng>.Instance.getInfo<BoneEffectInfoTab>(wingTab.boneID);
                    if (tab != null)
                    {
                        unit.addBoneEffect(tab.effectName, tab.boneName, -1f, 0f, 0f, 0f, false);
                    }
                }
            }
        }
        // The clone becomes the baseline that the isSameModel, isSameEquipEffect and wing checks
        // compare against on the next call.
        unit.m_playerData = vocData.clone();
        return unit;
    }

    /**
     * @brief 给定数据生成player
     * @param[in] A 模块id数组
     * @return 
     **/
    public GameObject generatePlayerModelOnly(int[] modelIDs, GameObject go = null)
    {
        AssetBundle data = null;
        int length = modelIDs.Length;
        List<string> list = new List<string>();
        List<string> list2 = new List<string>();
        for (int i = 0; i < length; i++)
        {
            int num2 = modelIDs[i];
            if (num2 == 0)
            {
                continue;
            }
            ModelInfoTab info = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(num2);
            if (info != null)
            {
                list.Add(info.modelName);
                list2.Add(info.matName);
                // Only the bundle of the first resolved model is fetched and passed along with
                // every name. If no id resolves, data stays null and the name lists stay empty.
                if (data == null)
                {
                    data = MonoSingleton<WWWResourceMng>.Instance.getResByPath(info.assetBundlePath).bundle;
                }
            }
        }
        return MonoSingleton<ModelGenerator>.Instance.generateCombine(go, data, list, list2);
    }

    /**
     * @brief 普通unit创建
     * @param[in] modelID 模块id
     * @return 
     **/
    public Unit generateNormalUnitAsync(int modelID, float timeGap)
    {
        /*
         记录本次生成时间。
         本次 - 上次 == (小于0) 生成个（会返回null的）新cache
         */
        if (modelID == 0)
        {
            return null;
        }
        // The throttle counts only from the last successful creation. Example: with timeGap 2 and
        // a success at 10.0, a call at 11.5 gives 1.5 < 2 and returns null, while a call at 12.0
        // proceeds.
        if (Time.time - m_lastGenNormalUnitTime < timeGap)
        {
            return null;
        }

        CacheUnitPrefab info;
        bool hasCache = m_cacheNormalUnitPrefabs.TryGetValue(modelID, out info);
        /*
              先去看是否有cache
            没有正确值就删掉，说明为bad cache
         */
        if (!hasCache)
        {
            ModelInfoTab info2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(modelID);
            if (info2 != null)
            {
                // If the bundle cannot be obtained, nothing is cached, so the next poll tries
                // again.
                AssetBundle data = MonoSingleton<WWWResourceMng>.Instance.loadResBackstageAsync(info2.assetBundlePath, info2.assetBundleVersion);
                if (data != null)
                {
                    info = new CacheUnitPrefab();
                    info.assetBundle = data;
                    info.modelRequest = info.assetBundle.LoadAsync(info2.modelName, typeof(GameObject));
                    // A failed model load is still cached with a null request. IsDone then reports
                    // true, and the next poll builds the Invalid_Model placeholder.
                    if (null == info.modelRequest)
                    {
                        Debug.LogWarning(string.Format("AssetBundle {0} not has model: {1}", info2.assetBundlePath, info2.modelName));
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(info2.matName))
                        {
                            info.matRequest = info.assetBundle.LoadAsync(info2.matName, typeof(UnityEngine.Material));

                            if (null == info.matRequest)
                            {
                                Debug.LogWarning(string.Format("AssetBundle {0} not has material: {1}", info2.assetBundlePath, info2.matName));
                            }
                        }
                    }
                    m_cacheNormalUnitPrefabs.Add(modelID, info);
                }
            }
        }
        else if (!info.IsValid())
        {
            // An entry whose bundle has gone invalid is dropped and null is returned, so the next
            // poll starts a fresh load.
            m_cacheNormalUnitPrefabs.Remove(modelID);
        }
        /*
            没正确值就返回null
         */
        else if (!info.IsDone())
        {

        }
        else
        {
            // Reached only when the cached entry is valid and every request it holds has finished.
            GameObject gameObject = null;
            if (null != info.modelRequest && null != info.modelRequest.asset)
            {
                gameObject = Instantiate(info.modelRequest.asset) as GameObject;
                if (null != info.matRequest && null != info.matRequest.asset)
                {
                    // The material copy goes only onto the first Renderer found under the
                    // instance.
                    Renderer renderer = gameObject.GetComponentInChildren<Renderer>();
                    if (renderer != null)
                    {
                        renderer.material = Instantiate(info.matRequest.asset) as Material;
                    }
                }
            }

            if (gameObject == null)
            {
                // A placeholder with a BoxCollider stands in when the model asset is missing, so
                // callers still receive a Unit.
                gameObject = new GameObject("Invalid_Model");
                gameObject.AddComponent<BoxCollider>();
            }
            gameObject.layer = 8;
            Unit unit = gameObject.AddComponent<Unit>();
            // Scale and fix height come from ModelGenerator by model id, not from the prefab.
            unit.m_cachedTransform.localScale = MonoSingleton<ModelGenerator>.Instance.getModelScale(modelID);
            unit.m_fixHeight = MonoSingleton<ModelGenerator>.Instance.getModelFixHeight(modelID);
            // The timestamp is updated only here, after a unit is actually produced.
            m_lastGenNormalUnitTime = Time.time;
            return unit;
        }
        return null;
    }

    /// <summary>
    /// Drops every cached prefab entry and restores the -999 timestamp, so the next poll reloads
    /// and skips the throttle.
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        m_cacheNormalUnitPrefabs.Clear();
        m_lastGenNormalUnitTime = -999f;
    }

    public static void genScriptUnit(int index, int level, Vector3 pos, float angle, bool startActive, List<Unit> container, unitGeneratorDone doneFun)
    {
        // The index is zero-padded to three digits, for example 7 gives "CSUnit_007".
        string unitClass = string.Format("CSUnit_{0:000}", index);
        // These are unboxing casts, so the script must return exactly an int and a float, or an
        // InvalidCastException is thrown.
        int i=(int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getModelID");
        float timeGap=(float)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getTimeGap");
        // Name, icon and init are read only when the delegate runs, after runGenUnitDele supplies
        // the unit. Position, facing and motion are set before the script's init, and the
        // container and doneFun come last so they see a fully set-up unit.
        unitGeneratorDone unitgendone = delegate(Unit unit) {
            unit.name =(string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getName");
            unit.m_guiPhoto = (string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getIcon");
            unit.setPosition(pos, false);
            unit.setFaceAngle(angle);
            unit.m_scriptIndex = index;
            unit.changeMotionForce(MotionHash.DengChang, -1f, false);
            MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "init", unit, level);
            // The active state is changed only when it differs from startActive.
            if (unit.gameObject.activeSelf != startActive)
            {
                unit.gameObject.SetActive(startActive);
            }
            if (container != null)
            {
                container.Add(unit);
            }
            if (doneFun != null)
            {
                doneFun(unit);
            }
        };
        MonoSingleton<CSLightMng>.Instance.runGenUnitDele(unitgendone, i,timeGap);
    }

    /// <summary>
    /// Builds the unit synchronously and passes it with done to the script's init instead of
    /// calling done here. The class name uses the vocation enum's name, for example
    /// Vocation.warrior gives "CSUnit_warrior".
    /// </summary>
    public static void genScriptPlayer(Unit oldUnit, VocationData vocData, unitGeneratorDone done)//c#层生成playerUnit不用时间
    {
        string arg = string.Format("CSUnit_{0}", (Vocation)vocData.vocation);
        Unit unit = MonoSingleton<UnitGenerator>.Instance.generatePlayerUnit(oldUnit, vocData);
        MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(arg, "init", unit, done);
    }

    /// <summary>
    /// Same flow as genScriptUnit, except that init receives the SpriteInfo instead of a level, and
    /// there is no activation step or container.
    /// </summary>
    public static void genScriptSprite(SpriteInfo spriteInfo, Vector3 pos, float angle, unitGeneratorDone doneFun)
    {
        int num = spriteInfo.scriptUnitIndex;
        string unitClass =string.Format("CSUnit_{0:000}", num);
        int i = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getModelID");
        float timeGap = (float)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getTimeGap");
        unitGeneratorDone gendane = delegate(Unit unit) {
            unit.name =(string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getName");
            unit.m_guiPhoto =(string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getIcon");
            unit.setPosition(pos, false);
            unit.setFaceAngle(angle);
            unit.m_scriptIndex = num;
            unit.changeMotionForce(MotionHash.DengChang, -1f, false);
            MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "init", unit, spriteInfo);
            if (doneFun != null)
            {
                doneFun(unit);
            }
        };
        MonoSingleton<CSLightMng>.Instance.runGenUnitDele(gendane,i, timeGap);
    }

    /// <summary>
    /// Same flow as genScriptSprite, with the DevilInfo passed to the script's init.
    /// </summary>
    public static void genScriptDevil(DevilInfo devilInfo, Vector3 pos, float angle, unitGeneratorDone doneFun)
    {
        int IndexNum = devilInfo.scriptUnitIndex;
        string unitClass=string.Format("CSUnit_{0:000}", IndexNum);
        int modelid = (int)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getModelID");
        float timeGap = (float)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getTimeGap");
        unitGeneratorDone gendane = delegate(Unit unit) {
            unit.name = (string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getName");
            unit.m_guiPhoto = (string)MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "getIcon");
            unit.setPosition(pos, false);
            unit.setFaceAngle(angle);
            unit.m_scriptIndex = IndexNum;
            unit.changeMotionForce(MotionHash.DengChang, -1f, false);
            MonoSingleton<CSLightMng>.Instance.callScriptStaticFun(unitClass, "init", unit, devilInfo);
            if (doneFun != null)
            {
                doneFun(unit);
            }
        };
        MonoSingleton<CSLightMng>.Instance.runGenUnitDele(gendane, modelid, timeGap);
    }
}
}
