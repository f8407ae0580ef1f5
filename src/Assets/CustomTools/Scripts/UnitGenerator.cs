using UnityEngine;

namespace d
{
    public class BundleRes
    {
        public AssetBundle assetBundle;
        public int resIndex;
        public string resName;
        public float progress;

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (this.assetBundle != null && !this.assetBundle.Equals(null))
            {
                this.assetBundle.Unload(unloadAllLoadedObjects);
            }
            this.assetBundle = null;
        }
    }

}
