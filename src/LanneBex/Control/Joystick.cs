/*
 * Tracks one finger on an on-screen stick and turns the lever's offset from its rest point into X
 * and Y outputs of about -100 to 100. OnLeverDrag binds a finger and moves the stick base under
 * it. Update then calls ProcLever each frame to follow that finger, keep the lever within a
 * 160-unit circle and compute LeverX and LeverY. Disable, or a lifted finger, returns everything
 * to rest with zero output. In Drive mode, ApplyDriveControlMode pins lever axes according to the
 * drive settings, and the left stick (type 1) has 15-degree snap zones around the four main
 * directions.
 */
using UnityEngine;
using System;

using LanneBex.Manager;
using LanneBex.Global;
using static LanneBex.Etc.NativeMainBridge;

namespace LanneBex.Control
{
    public class Joystick : MonoBehaviour
    {
        public System.Action<int> m_VibrateAlramAction = null;
        public GameObject m_Lever;

        public UISprite leverSprite;
        public string m_Tag;

        Transform m_Transform;
        Transform m_trLever;
        Vector3 m_vDefaultPostion;
        Vector3 m_vLeverPostion;
        Vector3 m_vStartDragPosition;

        float m_fMaxDistance;
        sbyte m_bLeverX;
        sbyte m_bLeverY;
        float m_fDistanceRatio;

        int m_nFingerId;
        int m_nLeverType;

        bool m_isDrag;
        bool m_isFlight;
        bool m_isDisabled;

        bool m_isVibrate;
        bool m_isTutorial;

        Camera m_Camera;

        public sbyte LeverX
        {
            get
            {
                return m_bLeverX;
            }
        }

        public sbyte LeverY
        {
            get
            {
                return m_bLeverY;
            }
        }

        void Start ()
        {
            m_Transform      = transform;
            m_trLever        = m_Lever.transform;

            m_vLeverPostion  = m_trLever.localPosition;
            m_vDefaultPostion = m_Transform.position;

            m_nFingerId      = -1;

            // The maximum throw is in the lever's local units, and ProcLever uses the same 160 as
            // its literal clamp bound.
            m_fMaxDistance   = 160.0f;

            // Maps the 160-unit maximum throw to 100, so an offset of 80 gives 50.
            m_fDistanceRatio = 100 / 160f;

            m_isFlight       = false;
            // The stick starts disabled until OnLeverDrag binds a finger.
            m_isDisabled     = true;

            // Type 1 is the lever tagged LeftLever; every other tag gives type 2.
            m_nLeverType = (m_Tag.Equals("LeftLever")) ? 1 : 2;

            m_Camera = GameObject.Find("Camera").GetComponent<Camera>();

            leverSprite = m_Transform.FindChild("BG").GetComponent<UISprite>();
        }

        void Update()
        {
            // With no touches at all the drag ends. When not dragging, Disable runs once, and
            // m_isDisabled then stops it from repeating.
            if (m_isDrag)
            {
                if (Input.touchCount <= 0)
                {
                    Disable();
                }
                else
                {
                    ProcLever();
                }
            }
            else
            {
                if (!m_isDisabled)
                {
                    Disable();
                }
            }
        }

        /// <summary>
        /// Only in Drive mode outside the tutorial. It pins an axis by copying the lever's current
        /// coordinate on the other axis into the drag start and moving the lever there: copying
        /// only y keeps vertical movement and snaps x back, while copying both leaves the lever
        /// where the finger put it. Type1 drive control allows vertical movement only; Mode1 lets
        /// the left lever move vertically and the right lever horizontally.
        /// </summary>
        void ApplyDriveControlMode()
        {
            if (!m_isTutorial && PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                if (GlobalInstance.Instance.droneSetting.driveControlType == (uint)DriveControlType.Type1)
                {
                    m_vStartDragPosition.y = m_trLever.position.y;
                    m_trLever.position     = m_vStartDragPosition;
                }
                else if (Application.loadedLevel == (int)SceneLevel.UIPairingSuccess)
                {
                    m_vStartDragPosition.x = m_trLever.position.x;
                    m_vStartDragPosition.y = m_trLever.position.y;
                    m_trLever.position     = m_vStartDragPosition;
                }
                else if (GlobalInstance.Instance.droneSetting.driveControlMode == (uint)DriveControlMode.Mode1)
                {
                    if (m_nLeverType == 1)
                    {
                        m_vStartDragPosition.y = m_trLever.position.y;
                    }
                    else if (m_nLeverType == 2)
                    {
                        m_vStartDragPosition.x = m_trLever.position.x;
                    }

                    m_trLever.position = m_vStartDragPosition;
                }
                else if(GlobalInstance.Instance.droneSetting.driveControlMode == (uint)DriveControlMode.Mode2)
                {
                    if (m_nLeverType == 2)
                    {
                        m_vStartDragPosition.x = m_trLever.position.x;
                        m_vStartDragPosition.y = m_trLever.position.y;
                        m_trLever.position     = m_vStartDragPosition;  
                    }
                }
                else
                {
                    if (m_nLeverType == 1)
                    {
                        m_vStartDragPosition.x = m_trLever.position.x;
                        m_vStartDragPosition.y = m_trLever.position.y;
                        m_trLever.position     = m_vStartDragPosition;  
                    }
                }
            }
        }

        /// <summary>
        /// Releases the finger, restores the base and lever positions and zeroes the output.
        /// </summary>
        public void Disable()
        {
            m_nFingerId      = -1;
            m_isDisabled     = true;
            m_isDrag         = false;

            m_Transform.position = m_vDefaultPostion;
            m_trLever.localPosition    = m_vLeverPostion;

            m_bLeverX = 0;
            m_bLeverY = 0;
        }

        public int GetFingerID()
        {
            return m_nFingerId;
        }

        public int GetLeverType()
        {
            return m_nLeverType;
        }

        public bool IsDrag()
        {
            return m_isDrag;
        }

        void ResetVibrate()
        {
            // Also cancels any pending ResetVibrate invoke.
            this.CancelInvoke("ResetVibrate");

            m_isVibrate = false;
        }

        public void SetFlight(bool isFlight)
        {
            m_isFlight = isFlight;
        }

        public void SetSpriteName(string sName)
        {
            leverSprite.spriteName = sName;
        }

        public void SetTutorial(bool isTutorial)
        {
            m_isTutorial = isTutorial;
        }

        public void SetVibrate(bool isVibrate)
        {
            m_isVibrate = isVibrate;
        }

        /// <summary>
        /// Starting a drag moves the whole stick base to the touch point and sets the lever's rest
        /// position to the base origin. After the first drag, a release returns the lever to local
        /// zero rather than to its starting local position.
        /// </summary>
        public void OnLeverDrag(int fingerId, bool isDrag, Vector3 pos)
        {
            m_nFingerId = fingerId;
            m_isDrag    = isDrag;

            if (isDrag)
            {
                m_isDisabled = false;

                m_Transform.position = pos;
                m_vStartDragPosition = pos;
                m_vLeverPostion      = new Vector3(0.0f, 0.0f, 0.0f);
            }
            else
            {
                m_isDisabled = true;

                m_Transform.position    = m_vDefaultPostion;
                m_trLever.localPosition = m_vLeverPostion;

                m_bLeverX = 0;
                m_bLeverY = 0;
            }
        }

        void ProcLever()
        {
            float fx     = 0.0f;
            float fy     = 0.0f;

            Touch t;
            t = new Touch();
            bool isFound = false;

            // Looks for the bound finger among the current touches. If it is gone, ended or
            // cancelled, the drag ends and the outputs reset.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.fingerId == m_nFingerId)
                {
                    t = touch;
                    isFound = true;
                    break;
                }
            }

            if (!isFound || t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                m_isDrag = false;
                m_nFingerId = -1;

                m_bLeverX = 0;
                m_bLeverY = 0;

                m_trLever.localPosition = m_vLeverPostion;
                m_Transform.position = m_vDefaultPostion;
            }
            else
            {
                // The lever follows the finger in world space. The drive constraint is applied
                // before the offset is read back in local space, so a pinned axis counts as zero.
                m_trLever.position = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(t.position.x, t.position.y, 0));

                ApplyDriveControlMode();

                // 지점과 중점 사이의 거리값.
                fx = (m_trLever.localPosition.x - m_vLeverPostion.x);
                fy = (m_trLever.localPosition.y - m_vLeverPostion.y);

                float dist = Mathf.Sqrt(fx * fx + fy * fy);

                // Beyond 160 units, each component is clamped to ±160 and the lever is drawn on
                // the 160-unit circle at that angle, but the output uses the clamped components.
                // For example, (300, 0) draws the lever at (160, 0) and gives X 100, while (120,
                // 120) is drawn at about (113, 113) yet gives 75 on each axis.
                if (dist > m_fMaxDistance)
                {
                    if (fx > 160)
                    {
                        fx = 160;
                    }
                    else if (fx < -160)
                    {
                        fx = -160;
                    }


                    if (fy > 160)
                    {
                        fy = 160;
                    }
                    else if (fy < -160)
                    {
                        fy = -160;
                    }

                    float atan = Mathf.Atan2(fy, fx);

                    float px = m_vLeverPostion.x + (m_fMaxDistance * Mathf.Cos(atan));
                    float py = m_vLeverPostion.y + (m_fMaxDistance * Mathf.Sin(atan));

                    m_trLever.localPosition = new Vector3(px, py, 0.0f);
                }

                // 스틱 각도
                float angle = this.LeverAngle(this.m_trLever.position);

                // For the left stick, angles within 15 degrees of straight up or down zero X, and
                // angles within 15 degrees of left or right zero Y, so a push near an axis sends
                // that axis only.
                if (m_nLeverType == 1)
                {
                    if (angle < 15 || angle > 345)
                    {
                        fx = 0;
                    }
                    else if (angle > 165 && angle < 195)
                    {
                        fx = 0;
                    }
                    else if (angle > 255 && angle < 285)
                    {
                        fy = 0;
                    }
                    else if (angle > 75 && angle < 105)
                    {
                        fy = 0;
                    }
                }
            }

            // 최종 계산. -100 ~ 100
            m_bLeverX = (sbyte)(fx * m_fDistanceRatio);
            m_bLeverY = (sbyte)(fy * m_fDistanceRatio);
        }

        /// <summary>
        /// Returns the clockwise angle of target from the stick's local up axis, in the range 0 to
        /// 360. Atan2(x, y) makes 0 up and 90 right, 57.29578 converts radians to degrees, and
        /// negative results are wrapped by adding 360.
        /// </summary>
        private float LeverAngle(Vector3 target)
        {
            Vector3 dir = base.transform.InverseTransformPoint(target);
            float angle = Mathf.Atan2(dir.x, dir.y) * 57.29578f;

            if (angle < 0)
            {
                angle = 360 + angle;
            }

            return angle;
        }
    }
}
