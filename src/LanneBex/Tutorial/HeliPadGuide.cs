/*
 * Shows one arrow at a time to steer a drone toward a chosen helipad. Update works only after
 * SetFlight(true). While GlobalTutorial reports the drone inside a pad area with a pad number from
 * 0 to 7, DecideArrow compares the drone with that pad's stored position and height marker. It
 * picks up, down or a horizontal direction, and turns horizontal ones to match the camera yaw.
 * m_Type holds the newly chosen arrow and m_PrevType the arrow now showing, and SetGuide swaps
 * them only when they differ. SetFlightGuide must run before the first arrow, since every arrow
 * goes through m_Guide.
 */
using UnityEngine;

namespace LanneBex.Tutorial 
{
    /// <summary>
    /// Needs a HeliPad component on the same GameObject, which Start fetches. The drone and camera
    /// transforms come from the Inspector or from SetDrone and SetCamera.
    /// </summary>
    public class HeliPadGuide : MonoBehaviour
    {
        public Transform m_trDrone;
        public Transform m_trMainCamera;


        /// <summary>
        /// Set only through SetFlightGuide. Every SetGuide call with an arrow type dereferences it,
        /// so it must be set before the first arrow is shown.
        /// </summary>
        FlightGuide m_Guide;                                                                    // 가이드의 정보를 가지고 있는 FlightGuide instance의 참조
        /// <summary>
        /// Taken from this GameObject in Start. Its height entries give the vertical target for
        /// each pad index, so a pad index must also be valid there.
        /// </summary>
        HeliPad    m_Helipad;                                                                  // Drone과 HeliPad의 정보를 주고받는 Helipad instance의 참조

        HeliPadGuideType    m_Type;                                                             // 헬리패드 가이드의 Type (상,하,좌,우,전,후)
        /// <summary>
        /// Holds the arrow now playing, with GUIDE_NONE meaning none. Resetting it to GUIDE_NONE
        /// forces the next chosen arrow to play even if it repeats the last direction.
        /// </summary>
        HeliPadGuideType    m_PrevType;                                                         // 헬리패드 가이드의 이전 Type (이전 Type이 현재 Type과 다를때,
        bool        m_isFlight;                                                                 // 현재 드론이 헬리패드로 날아가는지의 여부
        /// <summary>
        /// When true, the CheckArrow methods band by the camera's local yaw; when false, by the
        /// drone's world yaw. Only SetAbsolute changes it.
        /// </summary>
        bool        m_isAbsolute;                                                               // 화살표 가이드가 상대 좌표를 따라가는지 절대좌표를 따라가는지
        /// <summary>
        /// Only indexes 0 to 7 are read here, through Update's guard and CheckDirection's loop.
        /// SetHeliPadPosition also accepts 8 and 9.
        /// </summary>
        Vector3[]   m_vHeliPadPos           = new Vector3[10];                                  // 1 ~ 8 헬리패드의 좌표를 가지고 있는 컨테이너
        /// <summary>
        /// Filled by CheckDirection with one entry for each pad from 0 to 7.
        /// </summary>
        HeliPadDirection[] m_Direction = new HeliPadDirection[8];                               // 현재 카메라와 헬리패드의 대각선방향 계산
        /// <summary>
        /// Read by SetArrowType in the order UP, DOWN, FRONT, BACK, LEFT, RIGHT. Entry 0 decides
        /// whether the other entries are looked at at all.
        /// </summary>
        float[]     m_fCheckDistance        = new float[6];                                     // 위치 계산


        /// <summary>
        /// Both types start at GUIDE_NONE, so the first chosen arrow always differs and is played.
        /// m_isFlight starts false, which keeps Update idle until SetFlight(true).
        /// </summary>
        void Start()
        {
            m_Type      = HeliPadGuideType.GUIDE_NONE;
            m_PrevType  = HeliPadGuideType.GUIDE_NONE;
            m_isFlight  = false;
            m_Helipad   = GetComponent<HeliPad>();
        }
        
        // 드론이 헬리패드의 콜라이더에 진입하였는지 체크
        void Update()
        {
            if (!m_isFlight)
                return;
            // Pad numbers outside 0 to 7 are ignored, and the current arrow stays as it is.
            if (GlobalTutorial.instance.CheckHeliPadArea)
            {
                if (GlobalTutorial.instance.HeliPadNum >= 0 && GlobalTutorial.instance.HeliPadNum < 8)
                {
                    DecideArrow(GlobalTutorial.instance.HeliPadNum);
                }
            }
            else
            {
                // Stops whatever arrow is showing. Once both types are GUIDE_NONE, this still runs
                // every frame outside the area, but it matches no SetGuide case and does nothing.
                SetGuide(m_PrevType, false);
                if (m_PrevType != HeliPadGuideType.GUIDE_NONE)
                {
                    SetGuide(HeliPadGuideType.GUIDE_STOP, true);
                    // Resetting both types means that re-entering an area replays the arrow, even
                    // if the direction has not changed.
                    m_Type = HeliPadGuideType.GUIDE_NONE;
                    m_PrevType = HeliPadGuideType.GUIDE_NONE;
                }
            }
        }



        // 드론과 헬리패드의 거리를 계산
        void CalculateDistance( int nIndex )
        {
            
            // Builds the same offsets as DecideArrow but only logs a direction label. It changes
            // neither m_Type nor m_fCheckDistance.
            Transform   tTransform  = m_trDrone;
            Vector3     vDir        = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3     vUp         = new Vector3(0.0f, 0.0f, 0.0f);

            //1. 가이드 화살표들의 X, Y, Z 축 각각의 거리
            vDir     = m_vHeliPadPos[nIndex] - m_trDrone.position;
            // The vertical offset comes from the pad's height marker, not from the stored pad
            // position's y, so the target altitude can differ from the pad point.
            vDir.y = m_Helipad.height[nIndex].position.y - m_trDrone.position.y;
            //2. 가이드 화살표들의 X, Y, Z 축 각각의 절대값
            Vector3 vAbs = new Vector3(0.0f, 0.0f, 0.0f);
            vAbs.x  = Mathf.Abs( vDir.x );
            vAbs.y  = Mathf.Abs( vDir.y );
            vAbs.z  = Mathf.Abs( vDir.z );
            
            
            Debug.Log("y : " + ( m_Helipad.height[nIndex].position.y) + " / y : " + m_trDrone.position.y );
            
            // Label rules: a negative y offset logs UP, and an offset above the stored pad y plus
            // 0.7 logs DOWN. Otherwise the larger horizontal axis wins, with ties going to z.
            if ( vDir.y < 0.0f)
            {
                Debug.Log("UP : " + vDir.y );
            }


            else if( vDir.y > m_vHeliPadPos[nIndex].y + 0.7f )
            {
                Debug.Log( "DOWN : " + vDir.y);

            }
            //3. X , Z 값을 비교하여 절대값이 큰 값을 찾고 부호에 따라 방향 결정
            else if ( vAbs.x > vAbs.z )
            {
                if ( vDir.x < 0.0f )
                    Debug.Log( "LEFT : " + vDir.x);

                else
                {
                    Debug.Log( "RIGHT : " + vDir.x);

                }

            }
            

            else if ( vDir.z < 0.0f )
            {
                Debug.Log( "BACK : " + vDir.z);

            }
            else
            {
                Debug.Log( "FRONT : " + vDir.z);

            }
        }

        
        //카메라의 방향이 시계 반대 방향으로 90'회정시 가이드의 방향도 회전
        void ChangeDirection()
        {
            // Remaps a horizontal arrow by the camera's world yaw quadrant. For example, at yaw 90
            // FRONT becomes LEFT, at 180 it becomes BACK, and at 270 it becomes RIGHT. Yaw at or
            // below 45, at or above 315, or exactly 135 or 225 leaves m_Type unchanged, because
            // every test is strict.
            if (m_trMainCamera.eulerAngles.y > 45.0f)
            {
                if (m_trMainCamera.eulerAngles.y < 135.0f)
                {
                    // The final else maps every other value to FRONT. From DecideArrow only RIGHT
                    // reaches it, since UP and DOWN skip this method.
                    m_Type  = (m_Type == HeliPadGuideType.GUIDE_FRONT) ? HeliPadGuideType.GUIDE_LEFT : (m_Type == HeliPadGuideType.GUIDE_BACK) ? HeliPadGuideType.GUIDE_RIGHT : (m_Type == HeliPadGuideType.GUIDE_LEFT) ? HeliPadGuideType.GUIDE_BACK : HeliPadGuideType.GUIDE_FRONT;
                    return;
                }
            }


            if (m_trMainCamera.eulerAngles.y > 135.0f)
            {
                if (m_trMainCamera.eulerAngles.y < 225.0f)
                {
                    m_Type  = (m_Type == HeliPadGuideType.GUIDE_FRONT) ? HeliPadGuideType.GUIDE_BACK : (m_Type == HeliPadGuideType.GUIDE_BACK) ? HeliPadGuideType.GUIDE_FRONT : (m_Type == HeliPadGuideType.GUIDE_LEFT) ? HeliPadGuideType.GUIDE_RIGHT : HeliPadGuideType.GUIDE_LEFT;
                    return;
                }
            }

            if (m_trMainCamera.eulerAngles.y > 225.0f)
            {
                if (m_trMainCamera.eulerAngles.y < 315.0f)
                {
                    m_Type  = (m_Type == HeliPadGuideType.GUIDE_FRONT) ? HeliPadGuideType.GUIDE_RIGHT : (m_Type == HeliPadGuideType.GUIDE_BACK) ? HeliPadGuideType.GUIDE_LEFT : (m_Type == HeliPadGuideType.GUIDE_LEFT) ? HeliPadGuideType.GUIDE_FRONT : HeliPadGuideType.GUIDE_BACK;
                }
            }
        }


        void CheckArrowBack()
        {
            // Turns a BACK target into a screen arrow by yaw band. Yaw under 45 or over 315 keeps
            // BACK, and each further 90 degrees gives RIGHT, FRONT, then LEFT, so yaw 100 gives
            // RIGHT. Exactly 45 falls in the second band, and exactly 315 in the last.
            float fVal = m_trMainCamera.localEulerAngles.y;
            if (m_isAbsolute)
            {
                m_Type  = ( fVal < 45.0f || fVal > 315.0f )     ? HeliPadGuideType.GUIDE_BACK :
                          ( fVal < 135.0f )                     ? HeliPadGuideType.GUIDE_RIGHT :
                          ( fVal < 225.0f )                     ? HeliPadGuideType.GUIDE_FRONT :
                                                                  HeliPadGuideType.GUIDE_LEFT;
            }
            else
            {
                m_Type = (m_trDrone.eulerAngles.y < 45.0f || m_trDrone.eulerAngles.y > 315.0f) ? HeliPadGuideType.GUIDE_BACK :
                          (m_trDrone.eulerAngles.y < 135.0f) ? HeliPadGuideType.GUIDE_RIGHT :
                          (m_trDrone.eulerAngles.y < 225.0f) ? HeliPadGuideType.GUIDE_FRONT :
                                                                  HeliPadGuideType.GUIDE_LEFT;
            }
        
        }

        void CheckArrowFront()
        {
            // Uses the same bands as CheckArrowBack, starting from FRONT. For example, yaw 200
            // gives BACK.
            float fVal = m_trMainCamera.localEulerAngles.y;
            if (m_isAbsolute)
            {
                m_Type  = ( fVal < 45.0f || fVal > 315.0f )     ? HeliPadGuideType.GUIDE_FRONT :
                          ( fVal < 135.0f )                     ? HeliPadGuideType.GUIDE_LEFT :
                          ( fVal < 225.0f )                     ? HeliPadGuideType.GUIDE_BACK :
                                                                  HeliPadGuideType.GUIDE_RIGHT;
            }
            else
            {
                m_Type = (m_trDrone.eulerAngles.y < 45.0f || m_trDrone.eulerAngles.y > 315.0f) ? HeliPadGuideType.GUIDE_FRONT :
                          (m_trDrone.eulerAngles.y < 135.0f) ? HeliPadGuideType.GUIDE_LEFT :
                          (m_trDrone.eulerAngles.y < 225.0f) ? HeliPadGuideType.GUIDE_BACK :
                                                                  HeliPadGuideType.GUIDE_RIGHT;
            }
        }

        void CheckArrowLeft()
        {
            // Uses the same bands starting from LEFT. For example, yaw 100 gives BACK.
            float fVal = m_trMainCamera.localEulerAngles.y;
            if (m_isAbsolute)
            {
                m_Type  = ( fVal < 45.0f || fVal > 315.0f )     ? HeliPadGuideType.GUIDE_LEFT :
                          ( fVal < 135.0f )                     ? HeliPadGuideType.GUIDE_BACK :
                          ( fVal < 225.0f )                     ? HeliPadGuideType.GUIDE_RIGHT :
                                                                  HeliPadGuideType.GUIDE_FRONT;
            }
            else
            {
                m_Type = (m_trDrone.eulerAngles.y < 45.0f || m_trDrone.eulerAngles.y > 315.0f) ? HeliPadGuideType.GUIDE_LEFT :
                          (m_trDrone.eulerAngles.y < 135.0f) ? HeliPadGuideType.GUIDE_BACK :
                          (m_trDrone.eulerAngles.y < 225.0f) ? HeliPadGuideType.GUIDE_RIGHT :
                                                                  HeliPadGuideType.GUIDE_FRONT;
            }
        }

        void CheckArrowRight()
        {
            // Uses the same bands starting from RIGHT. For example, yaw 100 gives FRONT.
            float fVal = m_trMainCamera.localEulerAngles.y;
            if (m_isAbsolute)
            {
                m_Type  = ( fVal < 45.0f || fVal > 315.0f )     ? HeliPadGuideType.GUIDE_RIGHT :
                          ( fVal < 135.0f )                     ? HeliPadGuideType.GUIDE_FRONT :
                          ( fVal < 225.0f )                     ? HeliPadGuideType.GUIDE_LEFT :
                                                                  HeliPadGuideType.GUIDE_BACK;
            }
            else
            {
                m_Type = (m_trDrone.eulerAngles.y < 45.0f || m_trDrone.eulerAngles.y > 315.0f) ? HeliPadGuideType.GUIDE_RIGHT :
                          (m_trDrone.eulerAngles.y < 135.0f) ? HeliPadGuideType.GUIDE_FRONT :
                          (m_trDrone.eulerAngles.y < 225.0f) ? HeliPadGuideType.GUIDE_LEFT :
                                                                  HeliPadGuideType.GUIDE_BACK;
            }
        }


        /// <summary>
        /// Sorts each pad from 0 to 7 into a quadrant around the camera by the signs of its x and z
        /// offsets, ignoring y. Zero x counts as left and zero z as front, so a pad level with the
        /// camera on both axes gets DIR_LF.
        /// </summary>
        public void CheckDirection()
        {
            for (int i = 0; i < 8; ++i)
            {
                Vector3 vDir = m_vHeliPadPos[i] - m_trMainCamera.position;
                if ( vDir.x <= 0.0f && vDir.z >= 0.0f)
                {
                    m_Direction[i] = HeliPadDirection.DIR_LF;
                    continue;
                }
                else if ( vDir.x <= 0.0f && vDir.z < 0.0f)
                {
                    m_Direction[i] = HeliPadDirection.DIR_LB;
                    continue;
                }
                else if ( vDir.x > 0.0f && vDir.z >= 0.0f)
                {
                    m_Direction[i] = HeliPadDirection.DIR_RF;
                    continue;
                }
                else
                {
                    m_Direction[i] = HeliPadDirection.DIR_RB;
                    continue;
                }
            }
        }


        void CheckHeliPadOne()
        {
            // Unlike DecideArrow, this picks the arrow from m_fCheckDistance through SetArrowType;
            // CalculateDistance here only logs. The CheckHeliPad methods that follow repeat this
            // for pad indexes 1 to 7.
            CalculateDistance(0);
            SetArrowType();

            // Swaps arrows only on a change, so an arrow already playing is not restarted on every
            // call.
            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }

        void CheckHeliPadTwo()
        {
            CalculateDistance(1);
            SetArrowType();
            
            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }

        void CheckHeliPadThree()
        {
            // Same as CheckHeliPadOne, for pad index 2.
            CalculateDistance(2);
            SetArrowType();

            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }

        void CheckHeliPadFour()
        {
            CalculateDistance(3);
            SetArrowType();

            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }


        void CheckHeliPadFive()
        {
            CalculateDistance(4);
            SetArrowType();

            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }

        void CheckHeliPadSix()
        {
            CalculateDistance(5);
            SetArrowType();
            
            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }

        void CheckHeliPadSeven()
        {
            CalculateDistance(6);
            SetArrowType();

            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }

        void CheckHeliPadEight()
        {
            // Same as CheckHeliPadOne, for the last pad index, 7.
            CalculateDistance(7);
            SetArrowType();

            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }



        void DecideArrow( int nIndex )
        {
            
            Transform   tTransform  = m_trDrone;
            Vector3     vDir        = new Vector3(0.0f, 0.0f, 0.0f);
            Vector3     vUp         = new Vector3(0.0f, 0.0f, 0.0f);


            //1. 가이드 화살표들의 X, Y, Z 축 각각의 거리
            vDir     = m_vHeliPadPos[nIndex] - m_trDrone.position;
            // The x and z of vDir run from the drone to the stored pad position. Its y is replaced
            // by the gap to the pad's height marker, which is positive when the marker is above
            // the drone.
            vDir.y = m_Helipad.height[nIndex].position.y - m_trDrone.position.y;
            //2. 가이드 화살표들의 X, Y, Z 축 각각의 절대값
            Vector3 vAbs = new Vector3(0.0f, 0.0f, 0.0f);
            vAbs.x  = Mathf.Abs( vDir.x );
            // The 0.15 padding lets a descent win against horizontal gaps that are slightly larger
            // than the raw height gap.
            vAbs.y  = Mathf.Abs( vDir.y ) + 0.15f;
            vAbs.z  = Mathf.Abs( vDir.z );


            // 위치가 드론보다 헬리패드가 높을때 순위값 1
            if ( vDir.y > 0.0f)
            {
                // Any positive gap, however small, picks UP before horizontal distance is
                // considered.
                m_Type = HeliPadGuideType.GUIDE_UP;
            }
            // 위치가 드론보다 헬리패드가 낮을때 순위값 2
            else if ( vAbs.y > vAbs.x && vAbs.y > vAbs.z && vDir.y < -0.15f )
            {
                // Example: vDir (1, -2, 0.5) gives vAbs (1, 2.15, 0.5). 2.15 beats both horizontal
                // values and -2 < -0.15, so the result is DOWN. With y at -0.1 it falls through to
                // the horizontal test instead.
                m_Type = HeliPadGuideType.GUIDE_DOWN;
            }
            //3. X , Z 값을 비교하여 절대값이 큰 값을 찾고 부호에 따라 방향 결정
            else if ( vAbs.x > vAbs.z )
            {
                // Equal |x| and |z| fall to the z branch. With vDir (1, -0.1, 0.5), |x| wins and x
                // > 0, so the result is RIGHT.
                if ( vDir.x < 0.0f )
                {
                    m_Type = HeliPadGuideType.GUIDE_LEFT;
                }
                else
                {
                    m_Type = HeliPadGuideType.GUIDE_RIGHT;
                }
            }
            else if ( vDir.z < 0.0f )
            {
                // A z of exactly zero counts as FRONT.
                m_Type = HeliPadGuideType.GUIDE_BACK;
            }
            else
            {
                m_Type = HeliPadGuideType.GUIDE_FRONT;
            }


            // Only horizontal arrows are turned to match the camera; UP and DOWN stay as chosen.
            if (m_Type != HeliPadGuideType.GUIDE_UP && m_Type != HeliPadGuideType.GUIDE_DOWN)
            {
                ChangeDirection();
            }




            // After this block m_PrevType equals m_Type. InitGuide relies on that when it tests
            // m_Type but stops m_PrevType.
            if (m_PrevType != m_Type)
            {
                SetGuide(m_PrevType, false);
                SetGuide(m_Type, true);
                m_PrevType = m_Type;
            }
        }

        public void InitGuide()
        {
            // Clearing the shared area flag makes the next Update take its leaving branch instead
            // of steering. The arrow is stopped here directly.
            GlobalTutorial.instance.CheckHeliPadArea = false;
            if (m_Type != HeliPadGuideType.GUIDE_NONE)
            {
                SetGuide(m_PrevType, false);
                m_Type = HeliPadGuideType.GUIDE_NONE;
                m_PrevType = HeliPadGuideType.GUIDE_NONE;
            }
        }

        public void SetAbsolute(bool isAbs)
        {
            m_isAbsolute = isAbs;
        }

        public void SetCamera(Transform trCamera)
        {
            m_trMainCamera = trCamera;
        }

        public void SetDrone(Transform trDrone)
        {
            m_trDrone = trDrone;
        }

        public void SetFlightGuide(FlightGuide guide)
        {
            m_Guide = guide;
        }

        /// <summary>
        /// While this is false, Update returns at once, so any arrow showing stays on until
        /// InitGuide runs or a later flight frame stops it.
        /// </summary>
        public void SetFlight(bool isEnable)
        {
            m_isFlight = isEnable;
        }

        /// <summary>
        /// Plays or stops the FlightGuide arrow for a type. Types without a case, such as
        /// GUIDE_NONE, do nothing, so callers can pass m_PrevType without checking it.
        /// </summary>
        void SetGuide(HeliPadGuideType nType, bool isEnable)
        {
            switch (nType)
            {
                case HeliPadGuideType.GUIDE_UP:
                    if (isEnable)
                        m_Guide.PlayArrow( m_Guide.arrowUP);
                    else
                        m_Guide.StopArrow( m_Guide.arrowUP);
                    break;

                case HeliPadGuideType.GUIDE_DOWN:
                    if (isEnable)
                        m_Guide.PlayArrow( m_Guide.arrowDown);
                    else
                        m_Guide.StopArrow( m_Guide.arrowDown);
                    break;

                case HeliPadGuideType.GUIDE_FRONT:
                    if (isEnable)
                        m_Guide.PlayArrow( m_Guide.arrowFront);
                    else
                        m_Guide.StopArrow( m_Guide.arrowFront);
                    break;

                case HeliPadGuideType.GUIDE_BACK:
                    if (isEnable)
                        m_Guide.PlayArrow( m_Guide.arrowBack);
                    else
                        m_Guide.StopArrow( m_Guide.arrowBack);
                    break;

                case HeliPadGuideType.GUIDE_LEFT:
                    if (isEnable)
                        m_Guide.PlayArrow( m_Guide.arrowLeft);
                    else
                        m_Guide.StopArrow( m_Guide.arrowLeft);
                    break;

                case HeliPadGuideType.GUIDE_RIGHT:
                    if (isEnable)
                        m_Guide.PlayArrow( m_Guide.arrowRight);
                    else
                        m_Guide.StopArrow( m_Guide.arrowRight);
                    break;
            }
        }

        /// <summary>
        /// nMaxIndex only changes when entry 0 is exactly 0. It then becomes the first later entry that
        /// is strictly larger than that running largest value. With all entries at 0 it stays 0 and
        /// the result is UP.
        /// </summary>
        void SetArrowType()
        {
            int nMaxIndex = 0;
        
            // UP, DOWN, FRONT, BACK, LEFT, RIGHT
            
            float fLargest    = m_fCheckDistance[0];
            
            if (m_fCheckDistance[0] == 0.0f)
            {
                for (int i = 1; i < 6; i++)
                {
                    if ( m_fCheckDistance[i] > fLargest)
                    {
                        nMaxIndex = i;
                        fLargest = m_fCheckDistance[i];
                    }
                }
            }
            
            // Indexes 0 and 1 set UP or DOWN directly. Indexes 2 to 5 go through CheckArrowFront,
            // CheckArrowBack, CheckArrowLeft and CheckArrowRight, which turn the target by yaw.
            if ( nMaxIndex == 0)
            {
                m_Type = HeliPadGuideType.GUIDE_UP;
            }
            else if ( nMaxIndex == 1)
            {
                m_Type = HeliPadGuideType.GUIDE_DOWN;
            }
            else if ( nMaxIndex == 2)
            {
                CheckArrowFront();
            }
            else if ( nMaxIndex == 3)
            {
                CheckArrowBack();
            }
            else if ( nMaxIndex == 4)
            {
                CheckArrowLeft();
            }
            else
            {
                // Reached only for index 5, the largest index the loop can pick.
                CheckArrowRight();
            }
        }


        public void SetHeliPadPosition( int nIndex, Vector3 tVec )
        {
            // Accepts indexes 0 to 9, of which the guide reads only 0 to 7. Any other index throws
            // IndexOutOfRangeException.
            m_vHeliPadPos[nIndex] = tVec;
        }


    }
}
