/*
 * Drives the on-screen drone controls: two virtual levers, takeoff and stop drag buttons, lever
 * gauges and a gyro tilt indicator. A Press method marks a drag button as held, the matching
 * DragOut records that the finger left it, and the Release method acts only if that happened, so
 * takeoff and landing need press, drag out and release in that order. Takeoff moves the levers
 * onto the Flight layer and narrows the UI camera's event mask to Flight; stopping returns both to
 * Default. Lever drags are refused while a drag button is held and, under tutorial control,
 * outside the steps that allow each lever.
 */
using UnityEngine;

namespace LanneBex.Control
{
    public class SimulatorController : MonoBehaviour
    {
        /// <summary>
        /// Selects the clip PlayLeverAction plays; LeverAction_None and LeverAction_Max play
        /// nothing.
        /// </summary>
        public enum LeverAction
        {
            LeverAction_None = 0,
            Lever_Up,
            Lever_Down,
            Lever_Forward,
            Lever_Backward,
            Lever_Left,
            Lever_Right,
            Lever_Yaw,
            LeverAction_Max,
        }


        /// <summary>
        /// Optional callbacks, each checked for null before it is invoked. The lever ones fire as
        /// soon as a drag is accepted, before the touch is matched to the lever area.
        /// </summary>
        public System.Action dragLeftLeverAction;
        public System.Action dragRightLeverAction;
        public System.Action pressTakeoffAction;
        public System.Action releaseTakeoffAction;
        public System.Action pressStopAction;

        public GameObject leftLeverArea;
        public GameObject rightLeverArea;
        public GameObject m_ButtonStart;
        public GameObject m_ButtonStop;
        public GameObject buttonStartOn;
        public GameObject buttonStopOn;

        public GameObject m_DragStart;
        public GameObject m_DragStop;

        public GameObject leftLeverLed;
        public GameObject rightLeverLed;

        /// <summary>
        /// Gauge segments lit by ProcLeverGauge. Each array needs at least nGaugeMax + 1 entries,
        /// because index nGaugeMax is read.
        /// </summary>
        public GameObject[] m_LeftLeverGauge;
        public GameObject[] m_RightLeverGauge;
        public Transform m_trIndicatorRoll;
        public Transform m_trIndicatorPitchUp;
        public Transform m_trIndicatorPitchDown;
        public Joystick leftLever;
        public Joystick rightLever;

        /// <summary>
        /// Limits, in local units, for the roll indicator's x offset and the pitch indicators' y
        /// offset.
        /// </summary>
        private const float indicatorRollX = 530f;
        private const float indicatorPitchY = 237f;

        private UICamera m_Camera;

        /// <summary>
        /// Copies of the indicators' starting local positions. ProcGyroIndicator rewrites only the
        /// roll x and the pitch y, so the other axes keep their starting values.
        /// </summary>
        Vector3 vIndicatorRoll;
        Vector3 vIndicatorPitchUp;
        Vector3 vIndicatorPitchDown;
        /// <summary>
        /// Yaw captured by SetYaw and added to the gyro yaw in ProcGyroIndicator; it stays 0 until
        /// SetYaw runs.
        /// </summary>
        private float defaultYaw;

        /// <summary>
        /// Each counter holds the index of the next segment to change, and each ProcLeverGauge call
        /// moves it by at most one.
        /// </summary>
        const int nGaugeMax = 24;
        int nCurrentLeftGauge;
        int nCurrentRightGauge;
        
        private bool m_isEnabled;       // 비행드론 조종이 가능한지 여부 체크.
        /// <summary>
        /// The gauges follow the levers only while this is true. Takeoff sets it; DisableControl
        /// clears it, so the gauges drain.
        /// </summary>
        private bool isActivedGauge;
        /// <summary>
        /// Drag-out flags are set only while a drag button is held. isDragTakeoff stays true after
        /// takeoff until DisableControl, so PressTakeoff ignores presses during flight.
        /// </summary>
        private bool isDragTakeoff;
        private bool isDragStop;
        private bool isDragLanding;
        /// <summary>
        /// True between a Press call and its Release; lever drags are refused meanwhile.
        /// </summary>
        private bool isPressDragButton;
        /// <summary>
        /// True only for the 0.5 seconds after a takeoff, until EndTakeoff runs.
        /// </summary>
        private bool isTakeoff;
         
        void Start()
        {
            // Needs a UI Root object with a child named Camera carrying a UICamera. m_Camera is
            // used later for touch conversion and event masks.
            m_Camera = GameObject.Find("UI Root").transform.FindChild("Camera").GetComponent<UICamera>();
            vIndicatorRoll = m_trIndicatorRoll.localPosition;
            vIndicatorPitchUp = m_trIndicatorPitchUp.localPosition;
            vIndicatorPitchDown = m_trIndicatorPitchDown.localPosition;

            leftLever.SetTutorial(true);
            rightLever.SetTutorial(true);
        }

        /// <summary>
        /// Sets the layer on the object and its whole child tree, so every collider under a lever
        /// moves with it.
        /// </summary>
        private void ChangeLayersRecursively(Transform trans, string name)
        {
            trans.gameObject.layer = LayerMask.NameToLayer(name);
            foreach (Transform child in trans)
            {
                this.ChangeLayersRecursively(child, name);
            }
        }

        /// <summary>
        /// Negates z and w of the gyro attitude. Combined with GetRotFix, this gives the rotation
        /// whose Euler angles ProcGyroIndicator and SetYaw read.
        /// </summary>
        Quaternion ConvertRotation(Quaternion q)
        {
            return new Quaternion(q.x, q.y, -q.z, -q.w);
        }

        #region Control method
        public void DisableControl()
        {
            Debug.Log("1.DisableControl");
            leftLever.Disable();
            rightLever.Disable();
            m_ButtonStart.SetActive(true);
            m_ButtonStop.SetActive(false);
            m_isEnabled = false;
            isDragTakeoff = false;
            isActivedGauge = false;
            // With this mask, only Default-layer objects receive UI events, so levers still on
            // Flight stop responding until they are moved back.
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }

        public void DisablePressStopButton()
        {
            buttonStopOn.SetActive(false);
            m_DragStop.SetActive(false);
        }

        public void DisablePressTakeoffButton()
        {
            buttonStartOn.SetActive(false);
            m_DragStart.SetActive(false);
        }

        private void EnabledControl()
        {
            m_ButtonStart.SetActive(false);
            m_ButtonStop.SetActive(true);
            m_isEnabled = true;
            isDragStop = false;
            isDragLanding = false;
            isActivedGauge = true;
            // The gauges restart from empty, and ProcLeverGauge refills them one segment per call.
            nCurrentLeftGauge = 0;
            nCurrentRightGauge = 0;
            this.ChangeLayersRecursively(leftLever.transform, "Flight");
            this.ChangeLayersRecursively(rightLever.transform, "Flight");
            // With this mask, the camera delivers events only to Flight-layer objects, such as the
            // lever trees just moved there.
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Flight");
        }

        public void EnablePressStopButton()
        {
            buttonStopOn.SetActive(true);
            m_DragStop.SetActive(true);
        }

        public void EnablePressTakeoffButton()
        {
            buttonStartOn.SetActive(true);
            m_DragStart.SetActive(true);
        }

        public void EnableTutorialRotateLever()
        {
            m_ButtonStart.SetActive(false);
            // Puts the left lever area on Default, the layer the camera listens to after
            // DisableControl, so the area can be touched before takeoff.
            leftLeverArea.layer = LayerMask.NameToLayer("Default");
        }

        /// <summary>
        /// Called by name through Invoke in ReleaseTakeoff, so renaming it breaks the delayed
        /// reset.
        /// </summary>
        private void EndTakeoff()
        {
            isTakeoff = false;
        }

        /// <summary>
        /// Returns a counter-rotation about z for the current screen orientation; any orientation
        /// not listed gets identity.
        /// </summary>
        Quaternion GetRotFix()
        {
            if (Screen.orientation == ScreenOrientation.Portrait)
            {
                return Quaternion.identity;
            }
                
            if (Screen.orientation == ScreenOrientation.LandscapeLeft ||  
            Screen.orientation == ScreenOrientation.LandscapeLeft)         
                                                                      
                return Quaternion.Euler (0, 0, -90);                      
                                                                      
            if (Screen.orientation == ScreenOrientation.LandscapeRight)    
                return Quaternion.Euler (0, 0, 90);                       
                           
            if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                return Quaternion.Euler (0, 0, 180);                      
                                                                      
           
            return Quaternion.identity;                                   
        } 

        public bool IsTakeOff()
        {
            return isTakeoff;
        }

        /// <summary>
        /// Outside tutorial control the left lever is always usable. During it, only steps 1, 4, 7,
        /// 10, 13, 15 and 17 allow it.
        /// </summary>
        bool IsUseLeftLever()
        {
            if( LanneBex.Tutorial.GlobalTutorial.instance.IsTutorialControl == false)
                return true;
			
			bool retValue = true;
			switch(LanneBex.Tutorial.GlobalTutorial.instance.TutorialStep)
			{
				case 13:
				case 15:
				case 17:
				case 1:
				case 4:
				case 7:
				case 10:
				retValue = true;
				break;

				default:
				retValue = false;
				break;
			}

            return retValue;
        }

        /// <summary>
        /// Right-lever counterpart: during tutorial control, only steps 2, 3, 8, 9, 14 and 16 allow
        /// it.
        /// </summary>
        bool IsUseRightLever()
        {
            if( LanneBex.Tutorial.GlobalTutorial.instance.IsTutorialControl == false)
                return true;
			
			bool retValue = true;
			switch(LanneBex.Tutorial.GlobalTutorial.instance.TutorialStep)
			{
				case 2:
				case 3:
				case 8:
				case 9:
				case 14:
				case 16:
				retValue = true;
				break;

				default:
				retValue = false;
				break;
			}
            return retValue;
        }
        #endregion

        #region Action method
        public void OnLandingDragOut()
        {
            Debug.Log("1.OnLandingDragOut");
            // Counts only while a drag button is held; ReleaseFlightStop reads the flag.
            if (!isPressDragButton)
                return;

            isDragLanding = true;
        }

        public void OnLeftLeverDrag()
        {
            // Refused while this lever already has a finger, while a drag button is held, or when
            // the tutorial step forbids it.
            if (leftLever.IsDrag() || isPressDragButton || !IsUseLeftLever())
                return;

            // Fires before the touch search, so listeners are notified even if no touch lands in
            // the area.
            if( this.dragLeftLeverAction != null)
                this.dragLeftLeverAction();

            leftLeverLed.SetActive(true);

            // Converts each touch to world space with the UI camera. The first touch inside the
            // left area is handed to the lever, skipping the right lever's finger so one touch
            // can't drive both.
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                Vector3 vTouch = new Vector3(touch.position.x, touch.position.y, 0);
                vTouch = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(vTouch);
                Vector2 pos = new Vector2(vTouch.x, vTouch.y);

                if (leftLeverArea.GetComponent<Collider2D>().OverlapPoint(pos))
                {
                    if (touch.fingerId != rightLever.GetFingerID())
                    {
                        leftLever.OnLeverDrag(touch.fingerId, true, vTouch);
                        break;
                    }
                }
            }
        }

        public void OnLeftLeverRelease()
        {
            Vector3 vTouchZero = new Vector3(0, 0, 0);
            leftLever.OnLeverDrag(-1, false, vTouchZero); // 떼는건 무조건 -1 보낸다.

            // The LED is turned off whichever finger was released.
            leftLeverLed.SetActive(false);
        }

        public void OnRightLeverDrag()
        {
            if (rightLever.IsDrag() || isPressDragButton || !IsUseRightLever())
                return;

            if( this.dragRightLeverAction != null)
                this.dragRightLeverAction();

            rightLeverLed.SetActive(true);

            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch touch = Input.GetTouch(i);
                Vector3 vTouch = new Vector3(touch.position.x, touch.position.y, 0);
                vTouch = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(vTouch);
                Vector2 pos = new Vector2(vTouch.x, vTouch.y);

                // 조건추가: L 조이스틱에 fingerId=x 구간에서 R 조이스틱 fingerId=x를 선택하는 경우가 나타남.
                // 해결방법. L 조이스틱의 fingerID와 비교해서 다르면 체크.
                if (rightLeverArea.GetComponent<Collider2D>().OverlapPoint(pos))
                {
                    if (touch.fingerId != leftLever.GetFingerID())
                    {
                        rightLever.OnLeverDrag(touch.fingerId, true, vTouch);
                        break;
                    }
                }
            }
        }

        public void OnRightLeverRelease()
        {
            Vector3 vTouchZero = new Vector3(0, 0, 0);
            rightLever.OnLeverDrag(-1, false, vTouchZero); // 떼는건 무조건 -1 보낸다.

            rightLeverLed.SetActive(false);
        }

        public void OnStopDragOut()
        {
            // Same rule as the other drag-outs: ignored unless a drag button is held.
            if (!isPressDragButton)
                return;

            isDragStop = true;
        }

        public void OnTakeoffDragOut()
        {
            if (!isPressDragButton)
                return;
            isDragTakeoff = true;
        }

        /// <summary>
        /// Each clip name must exist on this object's Animation component.
        /// </summary>
        public void PlayLeverAction(LeverAction lever)
        {
            switch (lever)
            {
                case LeverAction.Lever_Up:
                    GetComponent<Animation>().Play("Lever_up");
                    break;
                case LeverAction.Lever_Down:
                    GetComponent<Animation>().Play("Lever_down");
                    break;
                case LeverAction.Lever_Forward:
                    GetComponent<Animation>().Play("Lever_forward");
                    break;
                case LeverAction.Lever_Backward:
                    GetComponent<Animation>().Play("Lever_backward");
                    break;
                case LeverAction.Lever_Left:
                    GetComponent<Animation>().Play("Lever_left");
                    break;
                case LeverAction.Lever_Right:
                    GetComponent<Animation>().Play("Lever_right");
                    break;
                case LeverAction.Lever_Yaw:
                    GetComponent<Animation>().Play("Lever_yaw");
                    break;
            }
        }

        public void PressFlightStop()
        {
            // Ignored once a stop or landing drag-out is recorded in the current press;
            // ReleaseFlightStop clears both flags.
            if (isDragStop == true || isDragLanding == true)
            {
                return;
            }

            if( this.pressStopAction != null)
                this.pressStopAction();
            
            isPressDragButton = true;
            m_DragStop.SetActive(true);
        }

        public void PressTakeoff()
        {
            // Ignored while isDragTakeoff is set, which lasts from the drag-out through flight
            // until DisableControl.
            if (isDragTakeoff)
                return;

            if( LanneBex.Tutorial.GlobalTutorial.instance.IsTutorialControl)
            {
                // Tutorial steps 5, 11 and 18 block takeoff.
                if(LanneBex.Tutorial.GlobalTutorial.instance.TutorialStep == 5 ||
                    LanneBex.Tutorial.GlobalTutorial.instance.TutorialStep == 11 ||
                    LanneBex.Tutorial.GlobalTutorial.instance.TutorialStep == 18)
                {
                    return;
                }
            }
            
            if( this.pressTakeoffAction != null)
                this.pressTakeoffAction();

            isPressDragButton = true;
            m_DragStart.SetActive(true);
        }

        /// <summary>
        /// Each call steps each counter one toward its target. A target of 3 reached from 0 lights
        /// segments 0, 1 and 2 over three calls and then holds.
        /// </summary>
        public void ProcLeverGauge()
        {
            if (isActivedGauge)
            {
                // Example: a LeverY of 60 gives (100 + 60) / 8 = 20 left segments. Right lever at
                // X -48, Y 20 gives side 12 and front 5, so the right target is 12.
                int nSpeed = (100 + leftLever.LeverY) / 8;
                int nSide = Mathf.Abs(rightLever.LeverX) / 4;
                int nFront = Mathf.Abs(rightLever.LeverY) / 4;
                int nDirection = (nSide > nFront) ? nSide : nFront;

                if (nCurrentLeftGauge < nSpeed)
                {
                    if (!m_LeftLeverGauge[nCurrentLeftGauge].activeSelf)
                    {
                        m_LeftLeverGauge[nCurrentLeftGauge].SetActive(true);
                    }
                    nCurrentLeftGauge++;
                    if (nCurrentLeftGauge > nGaugeMax) nCurrentLeftGauge = nGaugeMax;
                }
                else if (nCurrentLeftGauge > nSpeed)
                {
                    {
                        if (m_LeftLeverGauge[nCurrentLeftGauge].activeSelf)
                        {
                            m_LeftLeverGauge[nCurrentLeftGauge].SetActive(false);
                        }
                        nCurrentLeftGauge--;
                        if (nCurrentLeftGauge < 0) nCurrentLeftGauge = 0;
                    }
                }
                else if (nCurrentLeftGauge == nGaugeMax && !m_LeftLeverGauge[nCurrentLeftGauge].activeSelf)
                {
                    // Reached when the counter already equals its target. The top segment is lit
                    // if the gauge is full; the next branch turns segment 0 off when the target is
                    // zero.
                    m_LeftLeverGauge[nCurrentLeftGauge].SetActive(true);
                }
                else if (nCurrentLeftGauge == 0 && m_LeftLeverGauge[nCurrentLeftGauge].activeSelf)
                {
                    m_LeftLeverGauge[nCurrentLeftGauge].SetActive(false);
                }
				
                if (nCurrentRightGauge < nDirection)
                {
                    if (!m_RightLeverGauge[nCurrentRightGauge].activeSelf)
                    {
                        m_RightLeverGauge[nCurrentRightGauge].SetActive(true);
                    }
                    nCurrentRightGauge++;
                    if (nCurrentRightGauge > nGaugeMax) nCurrentRightGauge = nGaugeMax;
                }
                else if (nCurrentRightGauge > nDirection)
                {
                    {
                        if (m_RightLeverGauge[nCurrentRightGauge].activeSelf)
                        {
                            m_RightLeverGauge[nCurrentRightGauge].SetActive(false);
                        }
                        nCurrentRightGauge--;
                        if (nCurrentRightGauge < 0) nCurrentRightGauge = 0;
                    }
                }
                else if (nCurrentRightGauge == nGaugeMax && !m_RightLeverGauge[nCurrentRightGauge].activeSelf)
                {
                    m_RightLeverGauge[nCurrentRightGauge].SetActive(true);
                }
                else if (nCurrentRightGauge == 0 && m_RightLeverGauge[nCurrentRightGauge].activeSelf)
                {
                    m_RightLeverGauge[nCurrentRightGauge].SetActive(false);
                }
            }
            else
            {
                // With the gauge inactive, each call turns off one segment from the top down until
                // the counter passes 0.
                if (nCurrentLeftGauge >= 0)
                {
                    m_LeftLeverGauge[nCurrentLeftGauge].SetActive(false);
                    nCurrentLeftGauge--;
                }

                if (nCurrentRightGauge >= 0)
                {
                    m_RightLeverGauge[nCurrentRightGauge].SetActive(false);
                    nCurrentRightGauge--;
                }
            }
        }

        /// <summary>
        /// Does nothing unless flight control is enabled.
        /// </summary>
        public void ProcGyroIndicator()
        {
            if (m_isEnabled)
            {
                // Example: an attitude.x of -0.25 gives 530 * 0.5 = 265. A value of -0.6 gives
                // 636, which is clamped to 530 below.
                float fRoll = indicatorRollX * (-Input.gyro.attitude.x * 2f);
                float fPitch = indicatorPitchY * (Input.gyro.attitude.y * 2f);
                Quaternion q = ConvertRotation(Input.gyro.attitude) * GetRotFix();
                float pitch = q.eulerAngles.x;
                float roll = q.eulerAngles.y;
                float yaw = -q.eulerAngles.z + defaultYaw;

                float cos = Mathf.Cos(yaw * Mathf.Deg2Rad);
                float sin = Mathf.Sin(yaw * Mathf.Deg2Rad);

                float p = pitch * cos + roll * sin;

                vIndicatorRoll.x = fRoll > indicatorRollX ? indicatorRollX : fRoll < -indicatorRollX ? -indicatorRollX : fRoll;
                vIndicatorPitchUp.y = fPitch > indicatorPitchY ? indicatorPitchY : fPitch < -indicatorPitchY ? -indicatorPitchY : fPitch;
                // The pitch-down indicator mirrors the pitch-up one about the centre.
                vIndicatorPitchDown.y = -vIndicatorPitchUp.y;
                m_trIndicatorRoll.localPosition = vIndicatorRoll;
                m_trIndicatorPitchUp.localPosition = vIndicatorPitchUp;
                m_trIndicatorPitchDown.localPosition = vIndicatorPitchDown;
            }
        }

        public void ReleaseFlightStop()
        {
            // The press ends here whether or not a drag-out happened.
            isPressDragButton = false;
            m_DragStop.SetActive(false);
            // Only a stop or landing drag-out lands. DisableControl resets the mask to Default,
            // and the lever trees are moved back to Default so they respond again.
            if (isDragStop || isDragLanding)
            {
                isTakeoff = false;
                LanneBex.Tutorial.GlobalTutorial.instance.IsFlight = false;
                DisableControl();
                
                this.ChangeLayersRecursively(leftLever.transform, "Default");
                this.ChangeLayersRecursively(rightLever.transform, "Default");
            }
            // Cleared in every case, so the next press starts fresh.
            isDragStop = false;
            isDragLanding = false;
        }

        public void ReleaseTakeoff()
        {
            isPressDragButton = false;
            // m_DragStart must carry a DragButton component.
            m_DragStart.GetComponent<DragButton>().DisabledDrag();

            if (isDragTakeoff)
            {
                isTakeoff = true;
                LanneBex.Tutorial.GlobalTutorial.instance.IsFlight = true;
                // isTakeoff stays true for half a second.
                Invoke("EndTakeoff", 0.5f);
                EnabledControl();

                // The callback fires last, after control is enabled.
                if( this.releaseTakeoffAction != null)
                    this.releaseTakeoffAction();
            }
        }

        public void SetDefaultPosition()
        {
        }

        public void SetYaw(float yaw)
        {
            // Stores the z Euler angle of the corrected attitude as defaultYaw.
            Quaternion q = ConvertRotation(Input.gyro.attitude) * GetRotFix();
            defaultYaw = q.eulerAngles.z;
        }

        public void StopLeverAction()
        {
            GetComponent<Animation>().Stop();
        }

        public void VibrateAlram(int nLever)
        {
            // A value of 1 vibrates the right lever; any other value vibrates the left.
            if (nLever == 1) rightLever.SetVibrate(true);
            else leftLever.SetVibrate(true);
        }
        #endregion
    }
}
