/*
 * On-screen joystick that turns touch input into a movement direction for the camera's controlled
 * unit. A press snaps the compass and thumb under the finger. Drags set a target for the thumb and
 * work out a world direction from the drag and the camera's facing. Each frame, Update smooths the
 * thumb toward its target, fades the widget after idle time, can pull the compass after the thumb
 * and rotates the compass with the camera. While a drag is active, the unit is moved along the
 * stored direction.
 */
using System;
using UnityEngine;

namespace SOLVATOR
{
    /// <summary>
    /// 摇杆控件
    /// </summary>
    [AddComponentMenu("GUISingletons/UIJoystick")]
    public class UIJoystick : IBaseUI<UIJoystick>
    {
        /// <summary>
        /// 平滑动画插值时间
        /// </summary>
        public float m_smoothTime = 0.05f;

        /// <summary>
        /// 是否开启罗盘跟随
        /// </summary>
        public bool m_compassFollowEnable = true;

        /// <summary>
        /// 罗盘跟随平滑系数
        /// </summary>
        public float m_compassFollowSmoothTime = 0.3f;

        /// <summary>
        /// 罗盘跟随平滑的缓存速度
        /// </summary>
        private Vector2 m_compassFollowSmoothVelocity = Vector2.zero;

        /// <summary>
        /// 摇杆内部半径
        /// </summary>
        public float m_thumbRadius = 100f;

        /// <summary>
        /// 摇杆区域半径
        /// </summary>
        public float m_wholeRadius = 550f;

        /// <summary>
        /// 摇杆保持显示的剩余时间
        /// </summary>
        public float m_keepShowTime = 2.5f;
        
        /// <summary>
        /// 罗盘图片是否显示
        /// </summary>
        public bool m_compassShow;

        /// <summary>
        /// 摇杆是否处于拖拽状态
        /// </summary>
        public bool IsDraging
        {
            // True from the first drag after a press until release.
            get { return m_isDrag; }
        }

        /// <summary>
        /// 罗盘是否旋转
        /// </summary>
        public bool m_compassEnable;

        /// <summary>
        /// 平滑动画的目标坐标
        /// </summary>
        private Vector2 m_vSmoothDestPos = Vector2.zero;

        /// <summary>
        /// 平滑动画的平滑系数
        /// </summary>
        private Vector2 m_vSmoothVelocity = Vector2.zero;

        /// <summary>
        /// 摇杆控制坐标
        /// </summary>
        private Vector3 m_vCurThumbPos = Vector3.zero;

        /// <summary>
        /// 摇杆当前方向
        /// </summary>
        private Vector3 m_vCurThumbDir = Vector3.one;

        /// <summary>
        /// m_alphaWidget is faded when idle; m_wholeCollide receives drag events, and Awake sets
        /// its radius from m_wholeRadius.
        /// </summary>
        public UIWidget m_alphaWidget;
        public CircleCollider2D m_wholeCollide;
        public UISprite m_compass;
        public UISprite m_thumb;

        /// <summary>
        /// 是否处于按下
        /// </summary>
        private bool m_isPress;

        /// <summary>
        /// 是否处于拖拽状态
        /// </summary>
        private bool m_isDrag;


        /// <summary>
        /// 额外的Press回调接口
        /// </summary>
        public Action m_extraPressEvent;

        /// <summary>
        /// 额外的Release回调接口
        /// </summary>
        public Action m_extraReleaseEvent;

        /// <summary>
        /// 额外的Drag回调接口
        /// </summary>
        public Action m_extraDragEvent;

        public bool EnableCtrlMove
        {
            get { return gameObject.activeSelf; }
            set
            {
                // Turning it off also forces a release and stops the controlled unit, so it does
                // not keep moving with the joystick hidden.
                gameObject.SetActive(value);
                if(!value)
                {
                    // 强制松开
                    onRelease();
                    // 停止当前的移动
                    if (MonoSingleton<SceneCamera>.Instance.CtrlUnit != null)
                    {
                        MonoSingleton<SceneCamera>.Instance.CtrlUnit.stopMove();
                    }
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // The drag area's radius follows m_wholeRadius, and drags on it are routed to onDrag.
            m_wholeCollide.radius = m_wholeRadius;
            m_wholeCollide.GetComponent<UIEventTrigger>().onDrag.Add(new EventDelegate(onDrag));

            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void clear()
        {
            base.clear();
            // Snaps the thumb to the compass centre with no smoothing and clears the press and
            // drag flags; reset below does the same.
            m_vSmoothDestPos = m_compass.cachedTransform.localPosition;
            m_vCurThumbPos = m_vSmoothDestPos;
            m_thumb.cachedTransform.localPosition = m_vCurThumbPos;

            m_isPress = false;
            m_isDrag = false;
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            m_vSmoothDestPos = m_compass.cachedTransform.localPosition;
            m_vCurThumbPos = m_vSmoothDestPos;
            m_thumb.cachedTransform.localPosition = m_vCurThumbPos;

            m_isPress = false;
            m_isDrag = false;
        }

        protected override void Update()
        {
            base.Update();

            Unit pCtrlUnit = MonoSingleton<SceneCamera>.Instance.CtrlUnit;
            if (pCtrlUnit == null)
            {
                // With no controlled unit the whole widget is hidden and nothing updates.
                m_uiWidget.alpha = 0f;
                return;
            }
            m_uiWidget.alpha = 1f;

            updateThumb();
            updateCompass();
            updateAttachUnit();
        }

        private void updateThumb()
        {
            bool bUpdate = false;

            // Each axis is smoothed only while it is more than 0.1 from the target, so it settles
            // instead of creeping forever.
            if (Mathf.Abs(m_vCurThumbPos.x - m_vSmoothDestPos.x) > 0.1f)
            {
                m_vCurThumbPos.x = ConfigUtility.SmoothDamp(m_vCurThumbPos.x, m_vSmoothDestPos.x, ref m_vSmoothVelocity.x, m_smoothTime);
                bUpdate = true;
            }
            if (Mathf.Abs(m_vCurThumbPos.y - m_vSmoothDestPos.y) > 0.1f)
            {
                m_vCurThumbPos.y = ConfigUtility.SmoothDamp(m_vCurThumbPos.y, m_vSmoothDestPos.y, ref m_vSmoothVelocity.y, m_smoothTime);
                bUpdate = true;
            }
            if (bUpdate)
            {
                m_thumb.cachedTransform.localPosition = m_vCurThumbPos;

                // Any thumb movement resets the idle timer to 1.5 seconds and shows the joystick
                // fully.
                m_keepShowTime = 1.5f;
                m_alphaWidget.alpha = 1f;
            }

            // 更新摇杆保持显示剩余时间
            if(m_keepShowTime > 0f && !m_isDrag)
            {
                // The idle countdown only runs when not dragging. In the last half second alpha is
                // twice the time left, e.g. 0.25 seconds left gives 0.5. At zero it stays at 0.01.
                m_keepShowTime -= Time.deltaTime;
                if(m_keepShowTime <= 0f)
                {
                    m_alphaWidget.alpha = 0.01f;
                }
                else if(m_keepShowTime < 0.5f)
                {
                    m_alphaWidget.alpha = Mathf.Max(0.01f, m_keepShowTime * 2);
                }
                // While the timer runs and no drag is active, the thumb target is the compass
                // centre, so the thumb glides back after release.
                m_vSmoothDestPos = (Vector2)m_compass.cachedTransform.localPosition;
            }

            if(m_compassFollowEnable)
            {
                Vector2 vThumb = m_thumb.cachedTransform.localPosition;
                Vector2 vCompass = m_compass.cachedTransform.localPosition;
                Vector2 vOffset = vThumb - vCompass;
                float fMag = vOffset.magnitude;
                // The compass follows only once the thumb is at least 80% of m_thumbRadius away,
                // e.g. 80 when the radius is 100.
                if(fMag >= m_thumbRadius * 0.8f)
                {
                    // vCompass plus vOffset is the thumb position. Each axis is kept at least
                    // m_thumbRadius and the length is capped at m_wholeRadius.
                    Vector2 vDestPos = vCompass + vOffset;
                    vDestPos.x = Math.Max(m_thumbRadius, vDestPos.x);
                    vDestPos.y = Math.Max(m_thumbRadius, vDestPos.y);  // 不能让摇杆移动摇杆去背景外面
                    Vector2 vDir = vDestPos.normalized;
                    float fLen = Mathf.Clamp(vDestPos.magnitude, 0f, m_wholeRadius);
                    vDestPos = vDir * fLen;


                    // The compass moves part of the way toward that point each frame, with its own
                    // smoothing velocity.
                    vDestPos.x = ConfigUtility.SmoothDamp(vCompass.x, vDestPos.x, ref m_compassFollowSmoothVelocity.x, m_compassFollowSmoothTime);
                    vDestPos.y = ConfigUtility.SmoothDamp(vCompass.y, vDestPos.y, ref m_compassFollowSmoothVelocity.y, m_compassFollowSmoothTime);
                    // 移动罗盘跟随摇杆
                    m_compass.cachedTransform.localPosition = vDestPos;
                }
            }            
        }

        private void updateCompass()
        {
            if (m_compassShow)
            {
                if(!m_compass.gameObject.activeSelf)
                {
                    m_compass.gameObject.SetActive(true);
                }
                if (m_compassEnable)
                {
                    Vector3 vSceneCameraDir = MonoSingleton<SceneCamera>.Instance.m_cachedTransform.forward;
                    Vector2 vDir = new Vector2(vSceneCameraDir.x, vSceneCameraDir.z);
                    vDir.Normalize();
                    // Angle of the camera's horizontal forward. acos gives 0 to 180 degrees; it is
                    // mirrored to 360 minus the angle when z is positive, then shifted by -90.
                    // Example: forward (0,0,1) gives 90, then 270, then 180. Forward (1,0,0) gives
                    // -90.
                    float fAngle = Mathf.Acos(vDir.x) * Mathf.Rad2Deg;
                    if (vDir.y > 0)
                    {
                        fAngle = 360 - fAngle;
                    }

                    fAngle = fAngle - 90;

                    m_compass.cachedTransform.localRotation = Quaternion.Euler(0, 0, fAngle);
                }
                else
                {
                    m_compass.cachedTransform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                if(m_compass.gameObject.activeSelf)
                {
                    m_compass.gameObject.SetActive(false);
                }
            }

        }

        private void updateAttachUnit()
        {
            if (m_isDrag)
            {
                // The unit moves along the last direction from onDrag on every frame of a drag,
                // and only while its IsCanAttack is true.
                if (MonoSingleton<SceneCamera>.Instance.CtrlUnit != null && MonoSingleton<SceneCamera>.Instance.CtrlUnit.IsCanAttack)
                {
                    MonoSingleton<SceneCamera>.Instance.CtrlUnit.moveOffset(m_vCurThumbDir);
                }
            }
            
        }

        public void onPress()
        {
            m_isPress = true;

            // The touch position is scaled into UI units. Each axis is kept at least
            // m_thumbRadius, and the length is capped at m_wholeRadius. Example: a touch at (30,
            // 400) with scale 1 becomes (100, 400), length about 412, which is under 550 and kept.
            Vector2 vDir = UICamera.currentTouch.pos * ConfigUtility.pixelSizeAdjustment;
            vDir.x = Math.Max(m_thumbRadius, vDir.x);
            vDir.y = Math.Max(m_thumbRadius, vDir.y);  // 不能让摇杆移动摇杆去背景外面
            Vector2 vTempDir = vDir.normalized;
            float fLen = Mathf.Clamp(vDir.magnitude, 0f, m_wholeRadius);
            vDir = vTempDir * fLen;
            // The target, the current position, the thumb and the compass all take the press
            // point, so no smoothing happens on a press.
            m_vSmoothDestPos = vDir;
            m_vCurThumbPos = vDir;
            m_thumb.cachedTransform.localPosition = vDir;
            m_compass.cachedTransform.localPosition = vDir;



            m_keepShowTime = 1.5f;
            m_alphaWidget.alpha = 1f;

            if(m_extraPressEvent != null)
            {
                m_extraPressEvent();
            }
        }

        public void onRelease()
        {
            // Only the flags are cleared; the thumb goes back through the idle logic in
            // updateThumb.
            m_isPress = false;
            m_isDrag = false;

            if (m_extraReleaseEvent != null)
            {
                m_extraReleaseEvent();
            }
        }

        

        public void onDrag()
        {
            // A drag counts only after a press, so a drag event without a press is ignored.
            if (!m_isPress)
            {
                return;
            }
            m_isDrag = true;

            // Work is done only when the touch is not already on the thumb's screen position, as
            // judged by ConfigUtility.Equal with 0.5.
            Vector2 vTarget = (Vector2)UICamera.mainCamera.WorldToScreenPoint(m_thumb.cachedTransform.position);
            if (!ConfigUtility.Equal(UICamera.currentTouch.pos, vTarget, 0.5f))
            {
                // vMinDir points from the compass to the touch on screen; vMinOffset is the
                // screen-pixel step from the thumb to the touch, added directly to local positions
                // below.
                Vector2 vMinCompass = (Vector2)UICamera.mainCamera.WorldToScreenPoint(m_compass.cachedTransform.position);
                Vector2 vMinDir = (UICamera.currentTouch.pos - vMinCompass).normalized;
                Vector2 vMinOffset = UICamera.currentTouch.pos - vTarget;

                if (m_compassFollowEnable)
                {
                    // With compass follow, the thumb may travel freely. Each axis is at least 0,
                    // and the length is capped at m_wholeRadius plus m_thumbRadius.
                    m_vSmoothDestPos = m_thumb.cachedTransform.localPosition;
                    m_vSmoothDestPos += vMinOffset;
                    m_vSmoothDestPos.x = Math.Max(0f, m_vSmoothDestPos.x);
                    m_vSmoothDestPos.y = Math.Max(0f, m_vSmoothDestPos.y);  // 不能让摇杆移动摇杆去背景外面
                    Vector2 vPosDir = m_vSmoothDestPos.normalized;
                    float fLen = Mathf.Clamp(m_vSmoothDestPos.magnitude, 0f, m_wholeRadius + m_thumbRadius);
                    m_vSmoothDestPos = vPosDir * fLen;
                }
                else
                {
                    // Without follow, the offset is capped to m_thumbRadius along the
                    // compass-to-touch direction, and the target is measured from the compass
                    // centre.
                    if (vMinOffset.magnitude > m_thumbRadius)
                    {
                        vMinOffset = vMinDir * m_thumbRadius;
                    }

                    m_vSmoothDestPos = m_compass.cachedTransform.localPosition;
                    m_vSmoothDestPos += vMinOffset;
                }


                
                // Uses the same angle formula as updateCompass, applied to the screen direction.
                float fAngle = Mathf.Acos(vMinDir.x) * Mathf.Rad2Deg;
                if (vMinDir.y > 0)
                {
                    fAngle = 360 - fAngle;
                }

                fAngle = fAngle - 90;

                Vector3 vSceneCameraDir = MonoSingleton<SceneCamera>.Instance.m_cachedTransform.forward;
                vSceneCameraDir.y = 0f;
                // The flattened, negated camera forward is rotated about the vertical axis.
                // Example: dragging straight up gives vMinDir (0,1), which gives 90, then 270,
                // then 180. Rotating the negated forward by 180 yields the camera forward, so
                // pushing up moves the unit away from the camera.
                m_vCurThumbDir = Quaternion.Euler(0, fAngle, 0) * - vSceneCameraDir;  // 注意这里要加个负号
                m_vCurThumbDir.Normalize();
            }

            if(m_extraDragEvent != null)
            {
                m_extraDragEvent();
            }
        }
    }

}
