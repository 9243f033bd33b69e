/*
 * Drives the battle screen's twin on-screen levers and flight buttons and turns them into drone
 * control packets. Start wires up the camera, the control object and the lever vibration
 * callbacks. Update then reads the gyro every frame. While m_isEnabled is set, it also reshapes
 * throttle, yaw, pitch and roll by item effects and sends them at most every 0.05 seconds, then
 * refreshes the lever gauges. EnableControl, DisableControl, EnableTurnOver and AllDisable switch
 * which buttons show and set the flags that gate sending, shooting and the gauges. Button handlers
 * either invoke the assigned Action callbacks or send LED-plus-command packets through
 * PairingManager.
 */
namespace LanneBex.Control {
 using UnityEngine; 
 using System;
 using System.Collections.Generic;
 using Core.Lorvovan.Protocol;

 public class BattleFlightController : MonoBehaviour 
  { 
    public Action takeoffAction;
    public Action stopAction;
    public Action landingAction;
    public Action shootAction;
    public Action hideAction;
    public GameObject m_LeftLeverArea;
    public GameObject m_RightLeverArea;
    public GameObject buttonStart;
    public GameObject buttonLanding;
    public GameObject buttonStop;
    public GameObject buttonResetHeading;
    public GameObject buttonTurnOver;
    public Joystick m_LeftLever;
    public Joystick m_RightLever;
    public UISprite[] leftLeverGauge;
    public UISprite[] rightLeverGauge;
    public GameObject m_LeftGauge;
    public GameObject m_RightGauge;
    /// <summary>
    /// Segment count a fully deflected lever lights in ProcLeverGauge; the divisors there are
    /// 200/28 and 100/28.
    /// </summary>
    const int nGaugeMax = 28;
    UICamera m_Camera; 
    private Manager.SceneLevel m_SceneLevel;
    Control m_Control;
    List<byte[]> m_CommandDataArry;
    /// <summary>
    /// Flight control mode the lever sprites were last set for; ChangeLever compares against it to
    /// skip redundant sprite swaps.
    /// </summary>
    uint prevControlMode = 0;
    int nCurrentLeftGauge = 0;
    int nCurrentRightGauge = 0;
    int landingDragFingerId = -1;

    bool m_isEnabled;
    bool isDissconnected;
    /// <summary>
    /// Minimum gap in seconds between control packets, so at most 20 are sent per second.
    /// </summary>
    const float sendControlTime = 0.05f;
    float checkSendControlTime;
    bool isActivedGauge;
    bool isDragTakeoff;
    bool isDragStop;
    bool isDragLanding;
    bool isPressDragButton;
    bool isShoot;
    /// <summary>
    /// Cooldown in seconds after OnShoot before ResetOnShoot allows the next shot.
    /// </summary>
    const float shootDelayTime = 0.5f;
    bool isEnabledTurnOver;

    /// <summary>
    /// Per-send scratch values kept as int so rate multiplication can exceed ±100 and be clamped
    /// before narrowing to sbyte.
    /// </summary>
    int itemThrottleSpeed = 0;
    int itemYawSpeed = 0;
    int itemPitchSpeed = 0;
    int itemRollSpeed = 0;

    /// <summary>
    /// Device tilt in degrees from ProcGyro, each clamped to -40..40.
    /// </summary>
    float gyroRoll = 0;
    float gyroPitch = 0;

    // Use this for initialization
    void Start() { 
        // Requires a scene object named Camera carrying a UICamera; its Camera component is reused
        // for touch-to-world conversion in the lever drag handlers.
        m_Camera = GameObject.Find("Camera").GetComponent<UICamera>(); 
        m_Control = new Control();
        m_SceneLevel = (Manager.SceneLevel)Application.loadedLevel;
        m_CommandDataArry = new List<byte[]>();
        // prevControlMode is reset just before ChangeLever, so sprites are set here only if the
        // current mode differs from 0.
        prevControlMode = 0;
        ChangeLever();
        buttonResetHeading.SetActive(false);
        buttonTurnOver.SetActive (false);
        // Both levers report through one handler, which tells them apart by the lever number it
        // receives.
        m_LeftLever.m_VibrateAlramAction = VibrateAlram;
        m_RightLever.m_VibrateAlramAction = VibrateAlram;
        Application.targetFrameRate = 60;
    }

    void Update ()
    {
        // Runs every frame; ProcGyro checks m_isEnabled itself.
        ProcGyro ();

        if( m_isEnabled ) {
            // Limits sending: with 60 fps targeted, roughly every third frame passes this check.
            if( ( Time.time - checkSendControlTime ) >= sendControlTime ) {
                // Mode1 puts throttle on the right lever's Y and pitch on the left lever's Y;
                // other modes swap them. Yaw stays on left X and roll on right X in both.
                if( Global.GlobalInstance.Instance.droneSetting.flightControlMode == (uint)Etc.NativeMainBridge.FlightControlMode.Mode1 ) {
                    m_Control.throttle = ( sbyte )( m_RightLever.LeverY * Global.GlobalInstance.Instance.droneSetting.flightSpeedThrottle );
                    m_Control.yaw = ( sbyte )( m_LeftLever.LeverX * Global.GlobalInstance.Instance.droneSetting.flightSpeedYaw );
                    m_Control.pitch = ( sbyte )( m_LeftLever.LeverY * Global.GlobalInstance.Instance.droneSetting.flightSpeedPitch );
                    m_Control.roll = ( sbyte )( m_RightLever.LeverX * Global.GlobalInstance.Instance.droneSetting.flightSpeedRoll );
                }
                else {
                    m_Control.throttle = ( sbyte )( m_LeftLever.LeverY * Global.GlobalInstance.Instance.droneSetting.flightSpeedThrottle );
                    m_Control.yaw = ( sbyte )( m_LeftLever.LeverX * Global.GlobalInstance.Instance.droneSetting.flightSpeedYaw );
                    m_Control.pitch = ( sbyte )( m_RightLever.LeverY * Global.GlobalInstance.Instance.droneSetting.flightSpeedPitch );
                    m_Control.roll = ( sbyte )( m_RightLever.LeverX * Global.GlobalInstance.Instance.droneSetting.flightSpeedRoll );
                }

                // A locked axis is zeroed here, but a nonzero fixed item speed below still
                // replaces it; for example ThrottleLock with ThrottleSpeed 30 sends 30.
                m_Control.throttle = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleLock ? (sbyte)0 : m_Control.throttle;
                m_Control.yaw = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.YawLock ? (sbyte)0 : m_Control.yaw;
                m_Control.pitch = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchLock ? (sbyte)0 : m_Control.pitch;
                m_Control.roll = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.RollLock ? (sbyte)0 : m_Control.roll;

                // A nonzero item speed overrides the stick value outright.
                itemThrottleSpeed = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleSpeed; 
                itemYawSpeed      = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeed;       
                itemPitchSpeed    = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchSpeed;     
                itemRollSpeed     = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.RollSpeed;      

                // Zero means no fixed speed, so the stick value is scaled by the rate instead:
                // throttle 50 at rate 1.5 gives 75, at rate 3 gives 150, which the clamp below
                // cuts to 100.
                itemThrottleSpeed = itemThrottleSpeed == 0 ? (int)(m_Control.throttle * Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleSpeedRate) : itemThrottleSpeed;
                itemYawSpeed      = itemYawSpeed      == 0 ? (int)(m_Control.yaw      * Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.YawSpeedRate     ) : itemYawSpeed     ;
                itemPitchSpeed    = itemPitchSpeed    == 0 ? (int)(m_Control.pitch    * Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchSpeedRate   ) : itemPitchSpeed   ;
                itemRollSpeed     = itemRollSpeed     == 0 ? (int)(m_Control.roll     * Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.RollSpeedRate    ) : itemRollSpeed    ;

                // Clamp to -100..100 while still int; narrowing 150 straight to sbyte would wrap
                // it negative.
                m_Control.throttle = itemThrottleSpeed > 100 ? (sbyte)100 : itemThrottleSpeed < -100 ? (sbyte)(-100) : (sbyte)itemThrottleSpeed;
                m_Control.yaw      = itemYawSpeed      > 100 ? (sbyte)100 : itemYawSpeed      < -100 ? (sbyte)(-100) : (sbyte)itemYawSpeed     ;
                m_Control.pitch    = itemPitchSpeed    > 100 ? (sbyte)100 : itemPitchSpeed    < -100 ? (sbyte)(-100) : (sbyte)itemPitchSpeed   ;
                m_Control.roll     = itemRollSpeed     > 100 ? (sbyte)100 : itemRollSpeed     < -100 ? (sbyte)(-100) : (sbyte)itemRollSpeed    ;

                // Any direction value other than 1 reverses the axis; the clamp above keeps the
                // negation within sbyte range.
                m_Control.throttle = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.ThrottleDirection == 1 ? m_Control.throttle : (sbyte)(-m_Control.throttle);
                m_Control.yaw      = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.YawDirection      == 1 ? m_Control.yaw      : (sbyte)(-m_Control.yaw);
                m_Control.pitch    = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.PitchDirection    == 1 ? m_Control.pitch    : (sbyte)(-m_Control.pitch);
                m_Control.roll     = Global.GlobalBattle.instance.m_BuffPlayer.itemEffect.RollDirection     == 1 ? m_Control.roll     : (sbyte)(-m_Control.roll);

                // The timestamp is taken after sending, so the next packet waits a full interval
                // from this frame.
                Manager.PairingManager.instance.SendData( m_Control.ToTransferDataBlock() );
                checkSendControlTime = Time.time;
            }
        }

        // Gauge refresh sits outside the enabled check; isActivedGauge gates it instead.
        ProcLeverGauge ();
      }

      /// <summary>
      /// m_CommandDataArry is created in Start, so calls before Start hit a null list.
      /// </summary>
      public void AddCommandData(byte[] dataArray)
      {
        Debug.Log("1.AddCommandData");
        m_CommandDataArry.Add(dataArray);
      }

      /// <summary>
      /// Depth-first: sets the layer on the given transform and every descendant.
      /// </summary>
      void ChangeLayersRecursively(Transform trans, string name) {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans) {
          ChangeLayersRecursively(child, name);
        }
      }

      /// <summary>
      /// Unlike DisableControl, this also hides the start button and narrows UI input to the
      /// Default layer. It leaves the turn-over and reset-heading buttons and the gauge sprites
      /// alone.
      /// </summary>
      public void AllDisable()
      {
        m_LeftLever.Disable();
        m_RightLever.Disable();
        buttonStart.SetActive(false);
        buttonLanding.SetActive(false);
        buttonStop.SetActive(false);
        m_isEnabled = false;
        isDragTakeoff = false;
        isActivedGauge = false;

        // The mask holds only the Default layer's bit, so the UI camera delivers touch events only
        // to objects on that layer.
        m_Camera.eventReceiverMask =  1<<LayerMask.NameToLayer("Default");
      }

      /// <summary>
      /// Each button handler forwards to its Action only when one is assigned, so unwired buttons
      /// do nothing.
      /// </summary>
      public void ButtonEmergency()
      {
        if(stopAction != null) {
          stopAction();
        }
      }
      public void ButtonLanding()
      {
        if(landingAction != null) {
          landingAction();
        }
      }
      /// <summary>
      /// One packet pairs a violet double arm flicker, two repeats at 200 ms, with the ResetHeading
      /// command.
      /// </summary>
      public void ButtonResetHeading()
      {
        LedEventCommand ledCommand = new LedEventCommand();
        ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmFlickerDouble;
        ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Violet;
        ledCommand.ledEvent.interval = 200; //200ms
        ledCommand.ledEvent.repeat = 2;
        ledCommand.command.commandType = CommandType.ResetHeading;
        ledCommand.command.option = 0;

        Manager.PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
      }
      public void ButtonTakeoff()
      {
        if(takeoffAction != null) {
          takeoffAction();
        }
      }
      /// <summary>
      /// Sends FlightEvent option 1 alongside a steady red arm LED, with no interval or repeat.
      /// </summary>
      public void ButtonTurnover()
      {
        LedEventCommand ledCommand = new LedEventCommand();
        ledCommand.ledEvent.ledEvent = Core.Lorvovan.Protocol.Light.Mode.ArmHold;
        ledCommand.ledEvent.color = Core.Lorvovan.Protocol.Light.Colors.Red;
        ledCommand.ledEvent.interval = 0;
        ledCommand.ledEvent.repeat = 0;
        ledCommand.command.commandType = CommandType.FlightEvent;
        ledCommand.command.option = 1;

        Manager.PairingManager.instance.SendData(ledCommand.ToTransferDataBlock());
      }

      /// <summary>
      /// Only the stop button's root layer is checked. When it is already Flight nothing changes;
      /// otherwise the whole stop button hierarchy moves to layerName.
      /// </summary>
      public void ChangeLayerStopButton( string layerName ) {
        if( buttonStop.layer != LayerMask.NameToLayer( "Flight" ) ) {
          ChangeLayersRecursively( buttonStop.transform, layerName );
        }
      }

      /// <summary>
      /// Reads the mode from droneSetting on each call and swaps both lever backgrounds only on a
      /// change; prevControlMode is updated either way.
      /// </summary>
      public void ChangeLever() {
        if( prevControlMode != Global.GlobalInstance.Instance.droneSetting.flightControlMode ) {
          if( Global.GlobalInstance.Instance.droneSetting.flightControlMode == (uint)Etc.NativeMainBridge.FlightControlMode.Mode1 ) {
            m_LeftLever.SetSpriteName( "Flight_leverone_left_bg" );
            m_RightLever.SetSpriteName( "Flight_leverone_right_bg" );
          }
          else {
            m_LeftLever.SetSpriteName( "Flight_levertwo_left_bg" );
            m_RightLever.SetSpriteName( "Flight_levertwo_right_bg" );
          }
        }

        prevControlMode = Global.GlobalInstance.Instance.droneSetting.flightControlMode;
      }

      /// <summary>
      /// Negating z and w gives the same rotation as negating x and y, since q and -q describe one
      /// orientation.
      /// </summary>
      Quaternion ConvertRotation(Quaternion q)
      {
        return new Quaternion(q.x, q.y, -q.z, -q.w);
      }

      /// <summary>
      /// While the player is dead isShoot stays set, so OnShoot keeps returning early.
      /// </summary>
      void ResetOnShoot()
      {
        if(Global.GlobalBattle.instance.isDead)
            return;

        isShoot = false;
      }

      void DidWriteShootAction(string peripheralId, string service, string characteristic)
      {
      }

      /// <summary>
      /// Returns to the pre-takeoff state: only the start button shows, and sending, gauges and
      /// turn-over are off. The loop indexes rightLeverGauge with leftLeverGauge's length, so the
      /// right array must be at least as long.
      /// </summary>
      public void DisableControl()
      {
        Debug.Log("1.DisableControl");
        m_LeftLever.Disable();
        m_RightLever.Disable();
        buttonStart.SetActive(true);
        buttonLanding.SetActive(false);
        buttonStop.SetActive(false);
        buttonTurnOver.SetActive(false);
        buttonResetHeading.SetActive(false);
        m_isEnabled = false;
        isActivedGauge = false;
        isEnabledTurnOver = false;

        for(int i=0; i<leftLeverGauge.Length; i++)
        {
            leftLeverGauge[i].enabled = false;
            rightLeverGauge[i].enabled = false;
        }
      }

      /// <summary>
      /// No-op unless turn-over mode is on; otherwise swaps the turn-over button back for the start
      /// button.
      /// </summary>
      public void DisableTurnOver()
      {
        if(!isEnabledTurnOver) {
          return;
        }

        isEnabledTurnOver = false;
        buttonTurnOver.SetActive(false);
        buttonStart.SetActive(true);
      }

      /// <summary>
      /// Reset-heading is offered unless flightMode is 1. Setting checkSendControlTime to now
      /// delays the first control packet by one send interval.
      /// </summary>
      public void EnableControl(){
        buttonStart.SetActive(false);
        buttonLanding.SetActive(true);
        buttonStop.SetActive(true);
        buttonTurnOver.SetActive(false);
        if(Global.GlobalInstance.Instance.droneSetting.flightMode != 1)
        {
            buttonResetHeading.SetActive(true);
        }
        m_isEnabled = true;
        isActivedGauge = true;
        isEnabledTurnOver = false;
        nCurrentLeftGauge = 0;
        nCurrentRightGauge = 0;
        checkSendControlTime = Time.time;
      }

      /// <summary>
      /// Calls DisableControl first, which clears isEnabledTurnOver and shows the start button. The
      /// lines after it must therefore follow it, to set turn-over mode and hide start again.
      /// </summary>
      public void EnableTurnOver()
      {
        if(isEnabledTurnOver){
          return;
        }
        DisableControl();

        isEnabledTurnOver = true;
        buttonTurnOver.SetActive(true);
        buttonStart.SetActive(false);
        buttonLanding.SetActive(false);
        buttonStop.SetActive(false);
        buttonResetHeading.SetActive(false);
      }

      /// <summary>
      /// Uses the same input mask as AllDisable: only Default-layer objects receive UI events.
      /// </summary>
      public void EndFlightReadyAni()
      {
        m_Camera.eventReceiverMask =  1<<LayerMask.NameToLayer("Default");
      }

      /// <summary>
      /// Reached by Invoke from HideControl. The stop button is reactivated before this object is
      /// deactivated, so it shows again the next time the controller is activated; hideAction fires
      /// last.
      /// </summary>
      void EndHideControlAni()
      {
        buttonStop.SetActive(true);
        gameObject.SetActive(false);

        if(hideAction != null) {
          hideAction();
        }
      }

      /// <summary>
      /// Byte 0 is the type tag. For Ack the remaining bytes go to Ack.parse, so [Ack, a, b] parses
      /// [a, b]. Other types return null, and an empty array throws on the index.
      /// </summary>
      Ack GetAckData(byte[] data)
      {
        DataType type = (DataType)data[0];
        if(type != DataType.Ack)
            return null;

        byte[] pureData = new byte[data.Length-1];
        Array.Copy(data, 1, pureData, 0, data.Length-1);

        return Ack.parse(pureData);
      }

      /// <summary>
      /// Logs the type tag only and returns null for every input.
      /// </summary>
      byte[] GetCommandData(byte[] data)
      {
        DataType type = (DataType)data[0];
        Debug.Log("1.GetCommandData : " + type);

        return null;
      }

      /// <summary>
      /// Maps screen orientation to a Z-axis correction: LandscapeLeft -90 degrees, LandscapeRight
      /// 90, PortraitUpsideDown 180, and identity for Portrait or anything else.
      /// </summary>
      Quaternion GetRotFix()
      {
        if(Screen.orientation == ScreenOrientation.Portrait)
          return Quaternion.identity;
        if(Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
          return Quaternion.Euler(0, 0, -90);
        if(Screen.orientation == ScreenOrientation.LandscapeRight)
          return Quaternion.Euler(0, 0, 90);
        if(Screen.orientation == ScreenOrientation.PortraitUpsideDown)
          return Quaternion.Euler(0, 0, 180);

        return Quaternion.identity;
      }

      /// <summary>
      /// Plays the four hide clips, hides the stop button at once and schedules EndHideControlAni
      /// 0.3 seconds later. Invoke finds that method by name, so renaming it breaks the hide.
      /// </summary>
      public void HideControl()
      {
        m_LeftLever.GetComponent<Animation>().Play("Single_leftlever_hide");
        m_RightLever.GetComponent<Animation>().Play("Single_rightlever_hide");
        m_LeftGauge.GetComponent<Animation>().Play("Single_leftgauge_hide");
        m_RightGauge.GetComponent<Animation>().Play("Single_rightgauge_hide");

        buttonStop.SetActive(false);
        Invoke("EndHideControlAni", 0.3f);
      }

      public void InitLeverGaugeValue()
      {
        nCurrentLeftGauge = 0;
        nCurrentRightGauge = 0;
      }

      public bool IsEnabled(){ 
        return m_isEnabled; 
      }

      public bool IsEnabledTurnOver()
      {
        return isEnabledTurnOver;
      }

      /// <summary>
      /// Ignored while the left lever already holds a finger. Otherwise it scans the touches and
      /// converts each to world space through the UI camera. The left lever gets the first touch
      /// inside its area collider that the right lever doesn't own, so one finger can't drive both
      /// levers.
      /// </summary>
      public void OnLeftLeverDrag()
      {
        Debug.Log("1.OnLeftLeverDrag");
        if( m_LeftLever.IsDrag() )
          return;

        for (int i = 0; i < Input.touchCount; ++i)
        {
          Touch detectedTouch = Input.GetTouch(i);

          Vector3 nowTouchPos = new Vector3(detectedTouch.position.x, detectedTouch.position.y, 0);
          nowTouchPos = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(nowTouchPos);
          Vector2 touchPos = new Vector2(nowTouchPos.x, nowTouchPos.y);

          if (m_LeftLeverArea.GetComponent<Collider2D>().OverlapPoint(touchPos))
          {
            if( detectedTouch.fingerId != m_RightLever.GetFingerID() ) {
              m_LeftLever.OnLeverDrag( detectedTouch.fingerId, true, nowTouchPos );
              break;
            }
          }
        }
      }

      /// <summary>
      /// Finger id -1 with the drag flag false tells the lever its touch has ended.
      /// </summary>
      public void OnLeftLeverRelease()
      {
        Vector3 nowTouchPos = new Vector3(0, 0, 0);
        m_LeftLever.OnLeverDrag( -1, false, nowTouchPos );
      }

      /// <summary>
      /// Mirror of OnLeftLeverDrag for the right lever and its area.
      /// </summary>
      public void OnRightLeverDrag()
      {
        if( m_RightLever.IsDrag() )
          return;

        for (int i = 0; i < Input.touchCount; ++i)
        {
          Touch detectedTouch = Input.GetTouch(i);

          Vector3 nowTouchPos = new Vector3(detectedTouch.position.x, detectedTouch.position.y, 0);
          nowTouchPos = m_Camera.GetComponent<Camera>().ScreenToWorldPoint(nowTouchPos);
          Vector2 touchPos = new Vector2(nowTouchPos.x, nowTouchPos.y);

          if (m_RightLeverArea.GetComponent<Collider2D>().OverlapPoint(touchPos) )
          {
            if( detectedTouch.fingerId != m_LeftLever.GetFingerID() ) {
              m_RightLever.OnLeverDrag( detectedTouch.fingerId, true, nowTouchPos );
              break;
            }
          }
        }
      }

      public void OnRightLeverRelease()
      {
        Vector3 nowTouchPos = new Vector3(0, 0, 0);
        m_RightLever.OnLeverDrag( -1, false, nowTouchPos );
      }

      /// <summary>
      /// Fires shootAction at most once per shootDelayTime while controls are enabled. isShoot
      /// blocks repeats until ResetOnShoot runs, and Invoke locates that method by name.
      /// </summary>
      public void OnShoot()
      {
        if(!m_isEnabled)
          return;
        if(isShoot)
          return;

        if(shootAction != null)
            shootAction();

        isShoot = true;
        Invoke("ResetOnShoot", shootDelayTime);
      }

      /// <summary>
      /// Swaps y and z of the gyro attitude with sign flips, then rotates it 180 degrees about Y.
      /// Euler angles come back in 0..360: x above 180 becomes x-360 (350 gives -10). z is mirrored
      /// instead (350 gives 10, 20 gives -20), so roll's sign is inverted relative to pitch. Both
      /// are then clamped to ±40.
      /// </summary>
      void ProcGyro()
      {
        if( m_isEnabled ) {
          Quaternion quater = Input.gyro.attitude;
          quater = Quaternion.Euler(0, 180, 0) * new Quaternion(-quater.x, -quater.z, -quater.y, quater.w);
          Vector3 v = quater.eulerAngles;
          if( v.x > 180.0f ) {
            v.x = v.x - 360;
          }
          if( v.z > 180.0f ) {
            v.z = 360 - v.z;
          }
          else {
            v.z = -v.z;
          }
          gyroRoll  = ( v.z > 40.0f ) ? 40.0f : ( ( v.z < -40.0f ) ? -40.0f : v.z );
          gyroPitch = ( v.x > 40.0f ) ? 40.0f : ( ( v.x < -40.0f ) ? -40.0f : v.x );
        }
      }

      /// <summary>
      /// The left bar shows the vertical position offset by 100, the right bar the larger absolute
      /// deflection. With LeverY 0 the left bar lights 14 segments, and at 100 it lights 28. Right
      /// X 30 and Y -60 give 8 and 16, so 16 light. Like DisableControl, the loop needs
      /// rightLeverGauge at least as long as leftLeverGauge.
      /// </summary>
      void ProcLeverGauge()
      {
          if( isActivedGauge )
          {
            int nCountLeftV = (int)((100+m_LeftLever.LeverY) / 7.1428f);
            int nCountRightX = (int)(System.Math.Abs( m_RightLever.LeverX ) / 3.5714f);
            int nCountRightY = (int)(System.Math.Abs( m_RightLever.LeverY ) / 3.5714f);
            int nCountRight = (nCountRightX > nCountRightY) ? nCountRightX : nCountRightY;

            for(int i = 0; i < leftLeverGauge.Length; i++ ) {
              if( i < nCountLeftV )
                  leftLeverGauge[i].enabled = true;
              else
                  leftLeverGauge[i].enabled = false;

              if( i < nCountRight )
                  rightLeverGauge[i].enabled = true;
              else
                  rightLeverGauge[i].enabled = false;
            }
          }
      }


      /// <summary>
      /// Lever number 1 vibrates the right lever; any other value vibrates the left.
      /// </summary>
      public void VibrateAlram(int nLever)
      {
        if( nLever == 1 ) {
          m_RightLever.SetVibrate( true );
        }
        else {
          m_LeftLever.SetVibrate( true );
        }
      }
    }
}
