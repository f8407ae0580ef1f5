// Stand-in for NGUI's UICamera: the current touch and the event sending that the host drives.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
    }

    static List<UICamera> s_list = new List<UICamera>();

    public static MouseOrTouch currentTouch;
    public static Camera currentCamera;
    public static Vector3 lastWorldPosition;

    // The first enabled UI camera.
    public static Camera mainCamera { get { return s_list.Count > 0 ? s_list[0].GetComponent<Camera>() : null; } }

    void OnEnable() { s_list.Add(this); }
    void OnDisable() { s_list.Remove(this); }

    // As NGUI's raycast of a touch sets lastWorldPosition: the point under the screen point on the UI root's plane
    // (its view: the screen's centre at the root, one unit a virtual pixel).
    public static void Raycast(Vector3 inPos)
    {
        UIRoot root = s_list.Count > 0 ? s_list[0].GetComponentInParent<UIRoot>() : null;
        if (root != null) lastWorldPosition = root.transform.TransformPoint(new Vector3(inPos.x - Screen.width * 0.5f, inPos.y - Screen.height * 0.5f, 0f) * root.pixelSizeAdjustment);
    }

    // Sends an NGUI event (OnClick, OnPress, OnDrag, OnSubmit...) to an active object.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
