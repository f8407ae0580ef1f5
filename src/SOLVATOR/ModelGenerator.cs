/*
 * Builds display objects from AssetBundle assets and looks up per-model display sizes. A single
 * model is instantiated as-is with an optional material on its first renderer, while a composite
 * is built by gathering each part's submeshes, material and bones through collectSkinnedMeshInfo
 * and merging them into one new mesh on a root SkinnedMeshRenderer. The size getters read the
 * model's ModelInfoTab row through ResTableMng and fall back to neutral values when no row exists.
 */
using UnityEngine;
using System.Collections.Generic;
using SOLVATOR;

namespace SOLVATOR
{
/**
 *@brief 生成module的动态对象:用于角色、怪物、装备的动态效果组合
 */
public class ModelGenerator : MonoSingleton<ModelGenerator>
{
    /**
     * @brief  生成独立的game object
     * @param[in] A 文件
     * @return 是否成功
     **/
    public GameObject generateStandaloneFromResMap(string key, string modelName, string matName)
    {
        // Resolves the key to a loaded bundle through WWWResourceMng; an unknown key yields null.
        d.BundleRes info = MonoSingleton<WWWResourceMng>.Instance.getRes(key);
        if (info != null)
        {
            return generateStandalone(info.bundle, modelName, matName);
        }
        return null;
    }

    /**
     * @brief  生成独立的game object
     * @param[in] A 文件
     * @return 是否成功
     **/
    public GameObject generateStandalone(AssetBundle assetBundle, string modelName, string matName)
    {
        // A null or empty model name returns null before the bundle is touched.
        if (string.IsNullOrEmpty(modelName))
        {
            return null;
        }
        UnityEngine.Object obj = assetBundle.Load(modelName, typeof(GameObject));
        if (obj == null)
        {
            Debug.LogWarning(string.Format("generateStandalone() AssetBundle {0} not has model:{1}", assetBundle.name, modelName));
            return null;
        }
        GameObject gameObject = Instantiate(obj) as GameObject;
        // matName must not be null; pass an empty string to keep the model's own material. A
        // missing material or renderer only logs a warning, and the model is still returned.
        if (matName.Length > 0)
        {
            Material material = assetBundle.Load(matName, typeof(Material)) as Material;
            if (material == null)
            {
                Debug.LogWarning(string.Format("AssetBundle {0} not has material {1}", assetBundle.name, matName));
            }
            else
            {
                // Only the first Renderer found on the object or its children receives the
                // material; any others keep theirs.
                Renderer componentInChildren = gameObject.GetComponentInChildren<Renderer>();
                if (componentInChildren != null)
                {
                    componentInChildren.material = material;
                }
                else
                {
                    Debug.LogWarning(string.Format("AssetBundle {0} model {1} not has render componet", assetBundle.name, modelName));
                }
            }
        }
        return gameObject;
    }


    

    /**
    * @brief  生成独立的game object
    * @param[in] A 文件
    * @return 是否成功
    **/
    public GameObject generateCombine(GameObject go, AssetBundle assetBundle, List<string> modelNames, List<string> matNames)
    {
        List<CombineInstance> list = new List<CombineInstance>();
        List<Material> list2 = new List<Material>();
        List<Transform> list3 = new List<Transform>();
        if (go == null)
        {
            // Without a target object, a fresh root is built from the bundle's #root asset, which
            // must carry a SkinnedMeshRenderer on itself, not on a child.
            go = Instantiate(assetBundle.Load("#root", typeof(GameObject))) as GameObject;
        }
        // Bone candidates are every Transform under the root, including the root itself; each
        // part's bones are matched to these by name.
        Transform[] componentsInChildren = go.GetComponentsInChildren<Transform>();
        int i = 0;
        // matNames is indexed in step with modelNames, so it needs at least as many entries; an
        // empty model name skips that slot and its material.
        int count = modelNames.Count;
        while (i < count)
        {
            if (!string.IsNullOrEmpty(modelNames[i]))
            {
                // Part assets are stored under the model name prefixed with #, e.g. "arm" loads
                // "#arm".
                collectSkinnedMeshInfo(assetBundle, "#" + modelNames[i], matNames[i], componentsInChildren, ref list, ref list2, ref list3);
            }
            i++;
        }
        SkinnedMeshRenderer skinnedMeshRenderer = go.GetComponent<SkinnedMeshRenderer>();
        // Each call replaces the renderer's shared mesh with a new one, so repeated combines start
        // from nothing.
        skinnedMeshRenderer.sharedMesh = new Mesh();
        skinnedMeshRenderer.sharedMesh.name = "dynamic";
        // mergeSubMeshes false keeps each combine entry as its own submesh, and useMatrices false
        // leaves vertices in each part's local space; materials are then assigned to those
        // submeshes in list order.
        skinnedMeshRenderer.sharedMesh.CombineMeshes(list.ToArray(), false, false);
        skinnedMeshRenderer.materials = list2.ToArray();
        // The bone array is each part's matched bones concatenated in part order.
        skinnedMeshRenderer.bones = list3.ToArray();
        return go;
    }

   
    private void collectSkinnedMeshInfo(AssetBundle assetBundle, string modelName, string matName, Transform[] allBones, ref List<CombineInstance> combines, ref List<Material> materials, ref List<Transform> bones)
    {
        UnityEngine.Object obj = assetBundle.Load(modelName, typeof(GameObject));
        if (obj == null)
        {
            Debug.LogWarning(string.Format("AssetBundle {0} not has partModel {1}", assetBundle.name, modelName));
            return;
        }
        // Each part needs a companion asset named <part>_bonenames listing its bone names; if it
        // or the part itself is missing, nothing is added and the part is left out of the combine.
        StringHolder stringHolder = assetBundle.Load(modelName + "_bonenames", typeof(StringHolder)) as StringHolder;
        if (stringHolder == null)
        {
            Debug.LogWarning(string.Format("AssetBundle {0} not has bonenames {1}", assetBundle.name, modelName + "_bonenames"));
            return;
        }
        GameObject gameObject = Instantiate(obj) as GameObject;
        // The cast requires the part's root renderer to be a SkinnedMeshRenderer.
        SkinnedMeshRenderer skinnedMeshRenderer = (SkinnedMeshRenderer)gameObject.renderer;
        // Adds one combine entry per submesh of the part's mesh, e.g. a mesh with 2 submeshes adds
        // 2 entries.
        for (int i = 0; i < skinnedMeshRenderer.sharedMesh.subMeshCount; i++)
        {
            CombineInstance combineInstance = default(CombineInstance);
            combineInstance.mesh = skinnedMeshRenderer.sharedMesh;
            combineInstance.subMeshIndex = i;
            combines.Add(combineInstance);
        }
        // An empty name or a missing material falls back to the part's own renderer material, so
        // each part adds exactly one material.
        if (!string.IsNullOrEmpty(matName))
        {
            Material material = assetBundle.Load(matName, typeof(Material)) as Material;
            if (material == null)
            {
                Debug.LogWarning(string.Format("AssetBundle {0} not has material {1}", assetBundle.name, matName));
                materials.Add(skinnedMeshRenderer.material);
            }
            else
            {
                materials.Add(material);
            }
        }
        else
        {
            materials.Add(skinnedMeshRenderer.material);
        }
        string[] content = stringHolder.content;
        // For each name in order, the first transform with that name is taken; names with no match
        // add nothing, so the result can be shorter than the name list.
        foreach (var text in content)
        {
            Transform[] array2 = allBones;
            foreach (Transform transform in array2)
            {
                if (transform.name == text)
                {
                    bones.Add(transform);
                    break;
                }
            }
        }
        // The temporary instance was only needed to read its renderer; Unity defers the
        // destruction to the end of the frame.
        Destroy(gameObject);
    }

    //模型相关数据
    public Vector3 getModelScale(int modelID)
    {
        // The table value is applied uniformly on all three axes; a missing row gives Vector3.one,
        // i.e. no scaling.
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(modelID);
        if (A2 != null)
        {
            return new Vector3(A2.scale, A2.scale, A2.scale);
        }
        return Vector3.one;
    }

    public float getModelFixHeight(int modelID)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(modelID);
        if (A2 != null)
        {
            return A2.fixHeight;
        }
        // Height offsets default to 0 when the model has no row, and the UI-view and dialogue
        // getters below follow the same lookup and defaults.
        return 0.0f;
    }

    public Vector3 getModelUIViewScale(int modelID)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(modelID);
        if (A2 != null)
        {
            return new Vector3(A2.uiViewScale, A2.uiViewScale, A2.uiViewScale);
        }
        return Vector3.one;
    }
    public float getModelUIViewFixHeight(int modelID)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(modelID);
        if (A2 != null)
        {
            return A2.uiViewFixHeight;
        }
        return 0.0f;
    }

    public Vector3 getModelDialogueScale(int modelID)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(modelID);
        if (A2 != null)
        {
            return new Vector3(A2.dialogueScale, A2.dialogueScale, A2.dialogueScale);
        }
        return Vector3.one;
    }
    public float getModelDialogueFixHeight(int modelID)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(modelID);
        if (A2 != null)
        {
            return A2.dialogueHeight;
        }
        return 0.0f;
    }
}
}
