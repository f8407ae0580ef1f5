/*
 * Holds one asset bundle with its path, version and load data. unloadBundle unloads the bundle
 * only if the Unity object is still alive, and clears the reference in every case.
 */
using UnityEngine;

namespace d
{
    public class BundleRes
    {
        public AssetBundle bundle;
        public int resIndex;
        public string localPath;
        public int version;
        public float lastUseTime;
        public float progress;

        public void unloadBundle(bool unloadAllLoadedObjects)
        {
            if (this.bundle != null && !this.bundle.Equals(null))
            {
                this.bundle.Unload(unloadAllLoadedObjects);
            }
            this.bundle = null;
        }
    }

}
