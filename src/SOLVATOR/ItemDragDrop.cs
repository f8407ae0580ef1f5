/*
 * Lets UI sprites be dragged and dropped onto one another between groups. While an item is
 * dragged, its sprite name is passed, together with the cursor converted to screen-centred UI
 * coordinates, to the shared drag-drop view. When NGUI delivers a drop, the item checks the other
 * object's group against its own acceptGroups. If the group is accepted, it notifies the other
 * object's callback with both items. A static list keeps every enabled instance, and the static
 * current holds the last drop candidate.
 */
using UnityEngine;
using SOLVATOR;
using System.Collections.Generic;

namespace SOLVATOR
{
    [AddComponentMenu("GUIWidgets/ItemDragDrop")]
    public class ItemDragDrop : MonoBehaviour
    {
        // ================= static member ====================
        public static ItemDragDrop current;
        /// <summary>
        /// Instances add themselves in OnEnable and remove themselves in OnDisable, so the list
        /// holds only active items.
        /// </summary>
        public static BetterList<ItemDragDrop> list = new BetterList<ItemDragDrop>();

        // ================= base member ====================
        public int group;
        public int[] acceptGroups;
        public GameObject callbackObj;
        public string callbackFun;
        public object userData;
        public object userData2;
        public bool enableByUserData;

        protected UISprite imgIcon;
        protected bool dragEnable
        {
            // When enableByUserData is false, dragging is always allowed; otherwise it is allowed
            // only while userData is non-null.
            get { return (enableByUserData == false || userData != null); }
        }

        void Awake()
        {
            imgIcon = GetComponent<UISprite>();
        }

        void OnEnable()
        {
            list.Add(this);
        }

        void OnDisable()
        {
            list.Remove(this);
        }

        void OnDrag(Vector2 delta)
        {
            if (dragEnable == false) return;

            Vector3 cursor = UICamera.currentTouch.pos;
            // The touch position is scaled to UI units and then shifted by half the UI size, so
            // the origin moves to the screen centre. For example, with uiWidth 960 a scaled x of
            // 480 becomes 0.
            cursor.x = cursor.x * ConfigUtility.pixelSizeAdjustment;
            cursor.y = cursor.y * ConfigUtility.pixelSizeAdjustment;
            cursor.x = cursor.x - ConfigUtility.uiWidth * 0.5f;
            cursor.y = cursor.y - ConfigUtility.uiHeight * 0.5f;

            IBaseUI<UIDragDropMng>.simpleShow(imgIcon.spriteName, cursor, 0);
        }

        void OnDrop(GameObject go)
        {
            current = go.GetComponent<ItemDragDrop>();
            // current is assigned before the checks, so it keeps the other object's component even
            // when the drop is rejected.
            if (current == null || current == this || System.Array.IndexOf(acceptGroups, current.group) < 0) return;
            // The callback of the other object receives an array of two items: that object first,
            // then this one.
            current.callbackObj.SendMessage(current.callbackFun, new ItemDragDrop[] { current, this }, SendMessageOptions.DontRequireReceiver);
        }
    }
}
