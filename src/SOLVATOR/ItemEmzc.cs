/*
 * Shows one challenge entry in a list: its image, its scene's quality icon, its name and the level
 * needed to challenge it, coloured against the local player's level. A flag marks entries whose
 * progress has reached the table's wave count. Like the sibling row widgets, dynamicCreate clones
 * the prefab, then calls setParent and setData, then stores a click callback that OnClick passes
 * the component to.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemEmzc")]
    public class ItemEmzc : MonoBehaviour
    {
        /// <summary>
        /// Per-player progress for this entry; it may be null, which setData treats as not cleared.
        /// </summary>
        public Map emzc;
        public EmzcInfoTab emzcBase;

        public Transform cacheTrans;
        public UISprite bg;
        public UISprite icon;
        public UISprite quality;
        public UILabel title;
        public UILabel needLevel;
        public UISprite flag;

        public GameObject callBackObj;
        public string callBackFun;

        /// <summary>
        /// Progress and table row are passed in separately, so a row can be shown without any
        /// player progress.
        /// </summary>
        public static ItemEmzc dynamicCreate(Map emzc, EmzcInfoTab emzcBase, int depthBase, bool drag, Transform parent, GameObject callbackObj, string callbackFn)
        {
            var obj = IBaseUIShareData.cloneUIPrefab("ItemEmzc").GetComponent<ItemEmzc>();
            obj.setParent(depthBase, drag, parent, Vector3.zero, Vector3.one);
            obj.setData(emzc, emzcBase);
            obj.callBackObj = callbackObj;
            obj.callBackFun = callbackFn;
            return obj;
        }

        void Awake()
        {
            // Rows start hidden until setData receives a table row.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Depths are offsets from depthBase so that the background, icon, labels and flag layer in
        /// that order.
        /// </summary>
        public void setParent(int depthBase, bool drag, Transform parent, Vector3 localPos, Vector3 localScale)
        {
            bg.depth = depthBase + 1;
            icon.depth = depthBase + 2;
            quality.depth = depthBase + 3;
            title.depth = depthBase + 3;
            needLevel.depth = depthBase + 3;
            flag.depth = depthBase + 4;

            {
                UIDragScrollView scroll = gameObject.GetComponent<UIDragScrollView>();
                // The old drag component is removed before an optional new one is added, so
                // repeated calls leave at most one.
                if (scroll != null) GameObject.Destroy(scroll);
            }

            cacheTrans.parent = parent;
            cacheTrans.localPosition = localPos;
            cacheTrans.localScale = localScale;

            if (drag) gameObject.AddComponent<UIDragScrollView>();
        }

        public void setData(Map emzc, EmzcInfoTab emzcBase)
        {
            this.emzc = emzc;
            this.emzcBase = emzcBase;

            // Only the table row decides visibility; a null emzc on its own still shows the row.
            if (emzcBase == null)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // The quality icon and required level come from the scene table row named by the
            // entry's mapID, not from the entry row itself.
            SceneInfoTab tab = ResTableMng.Instance.getInfo<SceneInfoTab>(emzcBase.mapID);
            icon.spriteName = emzcBase.image;
            quality.spriteName = Quality.icon(tab.quality);
            title.text = emzcBase.name;
            // The level number is red while the player's level is below the requirement, and green
            // once it is at or above it.
            needLevel.text = string.Format("[333333]挑战等级: {0}{1}级",
                (LocalMng.Instance.m_roleInfo.level < tab.needLevel ? "[aa0000]" : "[00aa00]"), tab.needLevel);
            // The flag shows only when progress exists and its starCount is at least the entry's
            // waves; for example, 3 stars against 3 waves shows it.
            flag.gameObject.SetActive(!(emzc == null || !(emzc.starCount >= emzcBase.waves)));
        }

        void OnClick()
        {
            if (callBackObj != null)
            {
                callBackObj.SendMessage(callBackFun, this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
