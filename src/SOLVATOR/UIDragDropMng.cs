/*
 * Shows an icon that follows a drag. reset sets the sprite from param1 (a string) and the local
 * position from param2 (a Vector3). LateUpdate hides the icon on the frame the touch is released.
 */
using UnityEngine;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UIDragDropMng")]
    public class UIDragDropMng : IBaseUI<UIDragDropMng>
    {
        public UISprite m_dragIcon;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            // The size is rebuilt only when the sprite changes, so repeated position updates do
            // not grow the icon again. A 50 px sprite becomes 60 px once.
            if (m_dragIcon.spriteName != (string)param1)
            {
                m_dragIcon.spriteName = (string)param1;
                m_dragIcon.MakePixelPerfect();

                m_dragIcon.width = Mathf.FloorToInt(m_dragIcon.width * 1.2f);
                m_dragIcon.height = Mathf.FloorToInt(m_dragIcon.height * 1.2f);
            }
            m_dragIcon.cachedTransform.localPosition = (Vector3)param2;
        }

        /// <summary>
        /// Checks for touch release every frame, so the drag icon cannot outlive the touch.
        /// </summary>
        void LateUpdate()
        {
            Vector2 touchPos;
            bool isTouchUp = ConfigUtility.GetTouchUp(out touchPos);
            if (isTouchUp)
            {
                hide();
            }
        }
    }
}
