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
    public GameObject generateStandaloneFromResMap(string A, string a, string B)
    {
        d.BundleRes info = MonoSingleton<WWWResourceMng>.Instance.getRes(A);
        if (info != null)
        {
            return generateStandalone(info.bundle, a, B);
        }
        return null;
    }

    /**
     * @brief  生成独立的game object
     * @param[in] A 文件
     * @return 是否成功
     **/
    public GameObject generateStandalone(AssetBundle assetBundle, string a, string B)
    {
        if (string.IsNullOrEmpty(a))
        {
            return null;
        }
        UnityEngine.Object obj = assetBundle.Load(a, typeof(GameObject));
        if (obj == null)
        {
            Debug.LogWarning(string.Format("generateStandalone() AssetBundle {0} not has model:{1}", assetBundle.name, a));
            return null;
        }
        GameObject gameObject = Instantiate(obj) as GameObject;
        if (B.Length > 0)
        {
            Material material = assetBundle.Load(B, typeof(Material)) as Material;
            if (material == null)
            {
                Debug.LogWarning(string.Format("AssetBundle {0} not has material {1}", assetBundle.name, B));
            }
            else
            {
                Renderer componentInChildren = gameObject.GetComponentInChildren<Renderer>();
                if (componentInChildren != null)
                {
                    componentInChildren.material = material;
                }
                else
                {
                    Debug.LogWarning(string.Format("AssetBundle {0} model {1} not has render componet", assetBundle.name, a));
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
    public GameObject generateCombine(GameObject go, AssetBundle assetBundle, List<string> B, List<string> b)
    {
        List<CombineInstance> list = new List<CombineInstance>();
        List<Material> list2 = new List<Material>();
        List<Transform> list3 = new List<Transform>();
        if (go == null)
        {
            go = Instantiate(assetBundle.Load("#root", typeof(GameObject))) as GameObject;
        }
        Transform[] componentsInChildren = go.GetComponentsInChildren<Transform>();
        int i = 0;
        int count = B.Count;
        while (i < count)
        {
            if (!string.IsNullOrEmpty(B[i]))
            {
                collectSkinnedMeshInfo(assetBundle, "#" + B[i], b[i], componentsInChildren, ref list, ref list2, ref list3);
            }
            i++;
        }
        SkinnedMeshRenderer skinnedMeshRenderer = go.GetComponent<SkinnedMeshRenderer>();
        skinnedMeshRenderer.sharedMesh = new Mesh();
        skinnedMeshRenderer.sharedMesh.name = "dynamic";
        skinnedMeshRenderer.sharedMesh.CombineMeshes(list.ToArray(), false, false);
        skinnedMeshRenderer.materials = list2.ToArray();
        skinnedMeshRenderer.bones = list3.ToArray();
        return go;
    }

   
    private void collectSkinnedMeshInfo(AssetBundle assetBundle, string a, string B, Transform[] b, ref List<CombineInstance> C, ref List<Material> c, ref List<Transform> D)
    {
        UnityEngine.Object obj = assetBundle.Load(a, typeof(GameObject));
        if (obj == null)
        {
            Debug.LogWarning(string.Format("AssetBundle {0} not has partModel {1}", assetBundle.name, a));
            return;
        }
        StringHolder stringHolder = assetBundle.Load(a + "_bonenames", typeof(StringHolder)) as StringHolder;
        if (stringHolder == null)
        {
            Debug.LogWarning(string.Format("AssetBundle {0} not has bonenames {1}", assetBundle.name, a + "_bonenames"));
            return;
        }
        GameObject gameObject = Instantiate(obj) as GameObject;
        SkinnedMeshRenderer skinnedMeshRenderer = (SkinnedMeshRenderer)gameObject.renderer;
        for (int i = 0; i < skinnedMeshRenderer.sharedMesh.subMeshCount; i++)
        {
            CombineInstance combineInstance = default(CombineInstance);
            combineInstance.mesh = skinnedMeshRenderer.sharedMesh;
            combineInstance.subMeshIndex = i;
            C.Add(combineInstance);
        }
        if (!string.IsNullOrEmpty(B))
        {
            Material material = assetBundle.Load(B, typeof(Material)) as Material;
            if (material == null)
            {
                Debug.LogWarning(string.Format("AssetBundle {0} not has material {1}", assetBundle.name, B));
                c.Add(skinnedMeshRenderer.material);
            }
            else
            {
                c.Add(material);
            }
        }
        else
        {
            c.Add(skinnedMeshRenderer.material);
        }
        string[] content = stringHolder.content;
        foreach (var text in content)
        {
            Transform[] array2 = b;
            foreach (Transform transform in array2)
            {
                if (transform.name == text)
                {
                    D.Add(transform);
                    break;
                }
            }
        }
        Destroy(gameObject);
    }

    //模型相关数据
    public Vector3 getModelScale(int A)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(A);
        if (A2 != null)
        {
            return new Vector3(A2.scale, A2.scale, A2.scale);
        }
        return Vector3.one;
    }

    public float getModelFixHeight(int A)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(A);
        if (A2 != null)
        {
            return A2.fixHeight;
        }
        return 0.0f;
    }

    public Vector3 getModelUIViewScale(int A)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(A);
        if (A2 != null)
        {
            return new Vector3(A2.uiViewScale, A2.uiViewScale, A2.uiViewScale);
        }
        return Vector3.one;
    }
    public float getModelUIViewFixHeight(int A)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(A);
        if (A2 != null)
        {
            return A2.uiViewFixHeight;
        }
        return 0.0f;
    }

    public Vector3 getModelDialogueScale(int A)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(A);
        if (A2 != null)
        {
            return new Vector3(A2.dialogueScale, A2.dialogueScale, A2.dialogueScale);
        }
        return Vector3.one;
    }
    public float getModelDialogueFixHeight(int A)
    {
        ModelInfoTab A2 = MonoSingleton<ResTableMng>.Instance.getInfo<ModelInfoTab>(A);
        if (A2 != null)
        {
            return A2.dialogueHeight;
        }
        return 0.0f;
    }
}
}
