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

        public override void reset(object A, object a, object B)
        {
            base.reset(A, a, B);

            if (m_dragIcon.spriteName != (string)A)
            {
                m_dragIcon.spriteName = (string)A;
                m_dragIcon.MakePixelPerfect();

                m_dragIcon.width = Mathf.FloorToInt(m_dragIcon.width * 1.2f);
                m_dragIcon.height = Mathf.FloorToInt(m_dragIcon.height * 1.2f);
            }
            m_dragIcon.cachedTransform.localPosition = (Vector3)a;
        }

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
