/*
 * Holds one model table row with asset bundle data, the model part, and scale and height values
 * for the world, the UI and dialogue views.
 */
using UnityEngine;

namespace SOLVATOR
{
    public class ModelInfoTab
    {
        public int id;
        public string icon;
        public string assetBundlePath;
        public int assetBundleVersion;
        public string modelName;
        public string matName;
        public ModelPart modelPart;
        public float scale;
        public float oriFixHeight;   //fHeight
        public float uiViewScale;
        public float uiViewFixHeight;

        public float dialogueScale;
        public float dialogueHeight;

        public float fixHeight
        {
            get
            {
                // The stored height is multiplied by the model's scale. For example, a scale of
                // 1.5 and a height of 2 give 3.
                return scale * oriFixHeight;
            }
        }
    }
}
