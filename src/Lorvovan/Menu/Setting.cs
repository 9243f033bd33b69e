/*
 * Runs a settings panel with four pages (control, speed, trim and color), each with a drive and a
 * flight variant; edits are held in working fields, and only ButtonApply writes them to the saved
 * settings. Start copies every saved value from SecurityPlayerPrefs.Instance.saveDroneSetting into
 * those fields, sets the Off/On toggle objects and slider positions to match, and opens the drive
 * or flight tab according to PairingManager's mode. The button and slider handlers change a field,
 * refresh its toggles and light the apply buttons. Color slider changes are also sent live to a
 * paired device, at most once per 0.05 seconds. ButtonApply writes the fields to the saved prefs
 * and to GlobalInstance.Instance.droneSetting, saves, and calls PairingManager.SendSetting;
 * ButtonBack resends the applied colors, so the device drops any unapplied previews.
 */
using LanneBex.Global;
using LanneBex.Manager;
using LanneBex.Security;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Lorvovan.Menu
{

    /// <summary>
    /// Besides its Inspector references, this component needs a StringManager and an Animation on
    /// the same GameObject, because Start and the navigation handlers fetch them with GetComponent.
    /// It also needs a scene object named Camera that carries a UICamera.
    /// </summary>
    public class Setting : MonoBehaviour
    {
        /// <summary>
        /// Pages of the panel in their animation order, from control to color; currentScene holds
        /// one of them.
        /// </summary>
        enum SettingScene
        {
            Setting_Control,
            Setting_Speed,
            Setting_Trim,
            Setting_Color,
            Setting_Max
        }

        /// <summary>
        /// Value that a speed reset writes to every speed field and speed slider. The slide
        /// handlers store a speed as the slider's integer text times 0.01, so 0.7 matches a slider
        /// text of 70.
        /// </summary>
        const float defaultSpeed = 0.7f;
        /// <summary>
        /// Slider position for zero trim. TrimToSlideValue maps trim 0 to (0 / step + 50) * 0.01 =
        /// 0.5 whatever the maximum, so the trim resets put the slider here and set the trim fields
        /// to 0.
        /// </summary>
        const float defaultTrim = 0.5f;
        /// <summary>
        /// Minimum gap in seconds, measured with Time.time, between two live LED color sends from
        /// the color slide handlers.
        /// </summary>
        const float changeLedColorTime = 0.05f;

        /// <summary>
        /// Callback run by CloseView; the code that creates the panel assigns it, and CloseView
        /// does nothing while it is null.
        /// </summary>
        public System.Action m_DestorySettingAction;

        /// <summary>
        /// The four page roots. ButtonBack activates only the one that matches currentScene before
        /// it plays the close animation.
        /// </summary>
        [SerializeField]
        public GameObject controlView;

        [SerializeField]
        public GameObject speedView;

        [SerializeField]
        public GameObject trimView;

        [SerializeField]
        public GameObject colorView;

        /// <summary>
        /// Tab highlight objects. EnableDriveView, EnableFlightView and EnableCameraView switch
        /// them so that on each page the highlighted tab matches tabMode. Only the control page has
        /// a camera tab.
        /// </summary>
        [SerializeField]
        public GameObject controlTabFlightOn;
        [SerializeField]
        public GameObject controlTabDriveOn;
        [SerializeField]
        public GameObject controlTabCameraOn;

        [SerializeField]
        public GameObject speedTabFlightOn;
        [SerializeField]
        public GameObject speedTabDriveOn;

        [SerializeField]
        public GameObject TrimTabFlightOn;
        [SerializeField]
        public GameObject TrimTabDriveOn;

        [SerializeField]
        public GameObject ColorTabFlightOn;
        [SerializeField]
        public GameObject ColorTabDriveOn;

        /// <summary>
        /// Per-tab content of each page. After any Enable*View call, exactly one of the control
        /// page's three panels and one of each other page's two panels is active. The camera tab
        /// reuses the flight content on the speed, trim and color pages.
        /// </summary>
        [SerializeField]
        public GameObject controlFlight;
        [SerializeField]
        public GameObject controlDrive;
        [SerializeField]
        public GameObject controlCamera;

        [SerializeField]
        public GameObject speedFlight;
        [SerializeField]
        public GameObject speedDrive;

        [SerializeField]
        public GameObject trimFlight;
        [SerializeField]
        public GameObject trimDrive;

        [SerializeField]
        public GameObject ColorFlight;
        [SerializeField]
        public GameObject ColorDrive;

        /// <summary>
        /// Highlighted apply buttons, one per page. EnableApplyButtonOn shows all four at once and
        /// ButtonApply hides all four, so every page shows that an edit made on another page is
        /// unsaved.
        /// </summary>
        [SerializeField]
        public GameObject buttonControlApplyOn;
        [SerializeField]
        public GameObject buttonSpeedApplyOn;
        [SerializeField]
        public GameObject buttonTrimApplyOn;
        [SerializeField]
        public GameObject buttonColorApplyOn;

        /// <summary>
        /// Off/On pairs for the resolution choice. ChangeResolution keeps exactly one On object
        /// active, chosen from nResolution.
        /// </summary>
        [SerializeField]
        public GameObject cameraHDOff;
        [SerializeField]
        public GameObject cameraHDOn;
        [SerializeField]
        public GameObject cameraVGAOff;
        [SerializeField]
        public GameObject cameraVGAOn;
        [SerializeField]
        public GameObject cameraSDOff;
        [SerializeField]
        public GameObject cameraSDOn;

        /// <summary>
        /// Mode buttons that show whether drive modes can be picked through their UISprite tint,
        /// not through their active state; Enable/DisableDriveControlMode set the tint to
        /// colorEnable or colorDisable.
        /// </summary>
        [SerializeField]
        public GameObject controlDriveModeOne;
        [SerializeField]
        public GameObject controlDriveModeTwo;
        [SerializeField]
        public GameObject controlDriveModeThree;

        /// <summary>
        /// Off/On pairs for the three drive modes. ChangeDriveControlMode sets them so that only
        /// the selected mode shows its On object.
        /// </summary>
        [SerializeField]
        public GameObject controlDriveModeOneOff;
        [SerializeField]
        public GameObject controlDriveModeOneOn;
        [SerializeField]
        public GameObject controlDriveModeTwoOff;
        [SerializeField]
        public GameObject controlDriveModeTwoOn;
        [SerializeField]
        public GameObject controlDriveModeThreeOff;
        [SerializeField]
        public GameObject controlDriveModeThreeOn;

        /// <summary>
        /// Flight counterparts of the mode buttons; ChangeFlightControlType sets their tint from
        /// nFlightControlType.
        /// </summary>
        [SerializeField]
        public GameObject controlFlightModeOne;
        [SerializeField]
        public GameObject controlFlightModeTwo;

        [SerializeField]
        public GameObject controlFlightModeOneOff;
        [SerializeField]
        public GameObject controlFlightModeOneOn;
        [SerializeField]
        public GameObject controlFlightModeTwoOff;
        [SerializeField]
        public GameObject controlFlightModeTwoOn;

        /// <summary>
        /// Off/On pairs for the motion or joystick choice of each vehicle, set by
        /// ChangeDriveControlType and ChangeFlightControlType.
        /// </summary>
        [SerializeField]
        public GameObject controlDriveMotionOff;
        [SerializeField]
        public GameObject controlDriveMotionOn;
        [SerializeField]
        public GameObject controlDriveJoystickOff;
        [SerializeField]
        public GameObject controlDriveJoystickOn;
        [SerializeField]
        public GameObject controlFlightMotionOff;
        [SerializeField]
        public GameObject controlFlightMotionOn;
        [SerializeField]
        public GameObject controlFlightJoystickOff;
        [SerializeField]
        public GameObject controlFlightJoystickOn;

        /// <summary>
        /// Off/On pairs for the RC or absolute choice, set from nFlightMode by ChangeFlightMode.
        /// </summary>
        [SerializeField]
        public GameObject controlRCOff;
        [SerializeField]
        public GameObject controlRCOn;
        [SerializeField]
        public GameObject controlAbsoluteOff;
        [SerializeField]
        public GameObject controlAbsoluteOn;

        /// <summary>
        /// Sliders that mirror the working fields. Start and the default resets write their values,
        /// and their text callbacks feed the Slide* handlers that update the fields. Speed sliders
        /// hold the field value directly, trim sliders go through TrimToSlideValue, and color
        /// sliders go through ColorToSlideValue.
        /// </summary>
        [SerializeField]
        public UISlider speedDrivePitchSlider;
        [SerializeField]
        public UISlider speedDriveRollSlider;
        [SerializeField]
        public UISlider speedFlightPitchSlider;
        [SerializeField]
        public UISlider speedFlightRollSlider;
        [SerializeField]
        public UISlider speedFlightThrottleSlider;
        [SerializeField]
        public UISlider speedFlightYawSlider;
        [SerializeField]
        public UISlider trimDriveRollSlider;
        [SerializeField]
        public UISlider trimFlightPitchSlider;
        [SerializeField]
        public UISlider trimFlightRollSlider;
        [SerializeField]
        public UISlider trimFlightThrottleSlider;
        [SerializeField]
        public UISlider trimFlightYawSlider;
        [SerializeField]
        public UISlider colorDriveEyeRedSlider;
        [SerializeField]
        public UISlider colorDriveEyeGreenSlider;
        [SerializeField]
        public UISlider colorDriveEyeBlueSlider;
        [SerializeField]
        public UISlider colorDriveArmRedSlider;
        [SerializeField]
        public UISlider colorDriveArmGreenSlider;
        [SerializeField]
        public UISlider colorDriveArmBlueSlider;
        [SerializeField]
        public UISlider colorFlightEyeRedSlider;
        [SerializeField]
        public UISlider colorFlightEyeGreenSlider;
        [SerializeField]
        public UISlider colorFlightEyeBlueSlider;
        [SerializeField]
        public UISlider colorFlightArmRedSlider;
        [SerializeField]
        public UISlider colorFlightArmGreenSlider;
        [SerializeField]
        public UISlider colorFlightArmBlueSlider;

        /// <summary>
        /// UI camera whose eventReceiverMask the navigation buttons narrow to the Loading layer
        /// while a page animation plays; EndMoveAni switches it back to SubMenu1.
        /// </summary>
        UICamera m_Camera;
        /// <summary>
        /// Vehicle mode set by Start or SetModeVehicle; this class assigns it only Drive or Flight.
        /// ButtonBack uses it to choose which applied color set to resend.
        /// </summary>
        Core.Lorvovan.Protocol.ModeLorvovan modeLorvovan;
        /// <summary>
        /// Tab now shown: Drive, Flight, or None for the camera tab. The default buttons and the
        /// Update*Slide methods test it for Drive and take their flight branch for both Flight and
        /// None.
        /// </summary>
        Core.Lorvovan.Protocol.ModeLorvovan tabMode;

        /// <summary>
        /// Page the panel is on or animating toward. The navigation buttons set it before their
        /// animation plays; ButtonBack reads it, and so do the tab switches when they apply pending
        /// defaults.
        /// </summary>
        SettingScene currentScene;

        /// <summary>
        /// Receives the text asset loaded by LoadTextData.
        /// </summary>
        StringManager textManager;

        /// <summary>
        /// Tints for the mode buttons: white at 30% opacity when the control type does not allow a
        /// mode choice, fully opaque otherwise.
        /// </summary>
        Color colorDisable = new Color(1f, 1f, 1f, 0.3f);
        Color colorEnable = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Working copies of the control settings; they change only inside this panel until
        /// ButtonApply writes them out. Values this class compares: control type 2 is what the
        /// joystick buttons store, flight control type 1 means flight motion, flight mode 1 is RC
        /// and 2 is absolute, and resolutions 1, 2 and 3 select the HD, VGA and SD toggles.
        /// </summary>
        uint nDriveControlMode;
        uint nFlightControlMode;
        uint nDriveControlType;
        uint nFlightControlType;
        uint nFlightMode;
        uint nResolution;

        /// <summary>
        /// Speed working copies; the slide handlers derive each one as the slider's integer text
        /// times 0.01.
        /// </summary>
        float driveSpeedPitch;
        float driveSpeedRoll;
        float flightSpeedThrottle;
        float flightSpeedPitch;
        float flightSpeedRoll;
        float flightSpeedYaw;

        /// <summary>
        /// Trim working copies, held as short. Start narrows the saved values with a cast, and the
        /// slide handlers parse the slider text with Convert.ToInt16.
        /// </summary>
        short driveTrimWheel;
        short flightTrimThrottle;
        short flightTrimPitch;
        short flightTrimRoll;
        short flightTrimYaw;

        /// <summary>
        /// Eye and arm color working copies, 0 to 255 per channel. They are kept separately for
        /// drive and flight so each tab has its own LED colors.
        /// </summary>
        byte driveEyeColorRed;
        byte driveEyeColorGreen;
        byte driveEyeColorBlue;
        byte driveArmColorRed;
        byte driveArmColorGreen;
        byte driveArmColorBlue;

        byte flightEyeColorRed;
        byte flightEyeColorGreen;
        byte flightEyeColorBlue;
        byte flightArmColorRed;
        byte flightArmColorGreen;
        byte flightArmColorBlue;

        /// <summary>
        /// Time.time of the last throttled live LED send. All twelve color slide handlers share it,
        /// so a single 0.05 second gap covers changes on any channel of either vehicle.
        /// </summary>
        float checkChangeLedColorTime = 0f;

        /// <summary>
        /// True while edits are unsaved. It stops EnableApplyButtonOn from re-activating the
        /// buttons on every change, and only ButtonApply clears it.
        /// </summary>
        bool isApply = false;

        /// <summary>
        /// Pending default resets, which the default buttons set in pairs. Each ChangeDefault*
        /// method clears its own flag, so a flag stays set only for the tab that was not shown when
        /// the button was pressed; a matching tab switch or ButtonApply then applies it.
        /// </summary>
        bool isDefaultColorDrive = false;
        bool isDefaultColorFlight = false;
        bool isDefaultSpeedDrive = false;
        bool isDefaultSpeedFlight = false;
        bool isDefaultTrimDrive = false;
        bool isDefaultTrimFlight = false;

        /// <summary>
        /// Loads every saved setting into the working fields, then brings the toggle objects and
        /// sliders into line with them. The Change* calls must come after the loads because they
        /// only read the fields. Each of them sets both halves of its Off/On pairs, so their order
        /// among themselves does not matter.
        /// </summary>
        void Start()
        {
            // If no object is named Camera, Find returns null and the GetComponent call throws. A
            // camera passed earlier through SetUICamera is replaced here.
            m_Camera = GameObject.Find("Camera").GetComponent<UICamera>();
            textManager = GetComponent<StringManager>();

            nDriveControlMode = SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlMode.Value;
            nFlightControlMode = SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlMode.Value;
            nDriveControlType = SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlType.Value;
            nFlightControlType = SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlType.Value;
            nFlightMode = SecurityPlayerPrefs.Instance.saveDroneSetting.flightMode.Value;
            nResolution = SecurityPlayerPrefs.Instance.saveDroneSetting.resolution.Value;

            driveSpeedPitch = SecurityPlayerPrefs.Instance.saveDroneSetting.driveSpeedPitch.Value;
            driveSpeedRoll = SecurityPlayerPrefs.Instance.saveDroneSetting.driveSpeedRoll.Value;
            flightSpeedThrottle = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedThrottle.Value;
            flightSpeedPitch = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedPitch.Value;
            flightSpeedRoll = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedRoll.Value;
            flightSpeedYaw = SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedYaw.Value;

            driveTrimWheel = (short)SecurityPlayerPrefs.Instance.saveDroneSetting.driveTrimWheel.Value;
            flightTrimThrottle = (short)SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimThrottle.Value;
            flightTrimPitch = (short)SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimPitch.Value;
            flightTrimRoll = (short)SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimRoll.Value;
            flightTrimYaw = (short)SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimYaw.Value;

            driveEyeColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorRed.Value;
            driveEyeColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorGreen.Value;
            driveEyeColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorBlue.Value;
            driveArmColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorRed.Value;
            driveArmColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorGreen.Value;
            driveArmColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorBlue.Value;

            flightEyeColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorRed.Value;
            flightEyeColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorGreen.Value;
            flightEyeColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorBlue.Value;
            flightArmColorRed = SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorRed.Value;
            flightArmColorGreen = SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorGreen.Value;
            flightArmColorBlue = SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorBlue.Value;

            ChangeDriveControlType();
            ChangeDriveControlMode();
            ChangeFlightControlType();
            ChangeFlightControlMode();
            ChangeFlightMode();
            ChangeResolution();

            //// Speed
            speedDrivePitchSlider.value = driveSpeedPitch;
            // Speed sliders take the stored speed unchanged, so a speed of 0.7 puts a slider at
            // 0.7 of its range.
            speedDriveRollSlider.value = driveSpeedRoll;
            speedFlightPitchSlider.value = flightSpeedPitch;
            speedFlightRollSlider.value = flightSpeedRoll;
            speedFlightThrottleSlider.value = flightSpeedThrottle;
            speedFlightYawSlider.value = flightSpeedYaw;


            //// Trim
            trimDriveRollSlider.value = TrimToSlideValue(driveTrimWheel, trimDriveRollSlider.parameterMaxValue);
            // Trim sliders need the signed trim mapped onto 0..1 around a 0.5 center, scaled by
            // each slider's parameterMaxValue; see TrimToSlideValue for the arithmetic.
            trimFlightPitchSlider.value = TrimToSlideValue(flightTrimPitch, trimFlightPitchSlider.parameterMaxValue);
            trimFlightRollSlider.value = TrimToSlideValue(flightTrimRoll, trimFlightRollSlider.parameterMaxValue);
            trimFlightThrottleSlider.value = TrimToSlideValue(flightTrimThrottle, trimFlightThrottleSlider.parameterMaxValue);
            trimFlightYawSlider.value = TrimToSlideValue(flightTrimYaw, trimFlightYawSlider.parameterMaxValue);

            //// Color
            colorDriveEyeRedSlider.value = ColorToSlideValue(driveEyeColorRed, colorDriveEyeRedSlider.parameterMaxValue);
            // Color bytes become slider positions through ColorToSlideValue; for example 128 gives
            // about 0.502 and 255 gives exactly 1.
            colorDriveEyeGreenSlider.value = ColorToSlideValue(driveEyeColorGreen, colorDriveEyeGreenSlider.parameterMaxValue);
            colorDriveEyeBlueSlider.value = ColorToSlideValue(driveEyeColorBlue, colorDriveEyeBlueSlider.parameterMaxValue);
            colorDriveArmRedSlider.value = ColorToSlideValue(driveArmColorRed, colorDriveArmRedSlider.parameterMaxValue);
            colorDriveArmGreenSlider.value = ColorToSlideValue(driveArmColorGreen, colorDriveArmGreenSlider.parameterMaxValue);
            colorDriveArmBlueSlider.value = ColorToSlideValue(driveArmColorBlue, colorDriveArmBlueSlider.parameterMaxValue);

            colorFlightEyeRedSlider.value = ColorToSlideValue(flightEyeColorRed, colorFlightEyeRedSlider.parameterMaxValue);
            colorFlightEyeGreenSlider.value = ColorToSlideValue(flightEyeColorGreen, colorFlightEyeGreenSlider.parameterMaxValue);
            colorFlightEyeBlueSlider.value = ColorToSlideValue(flightEyeColorBlue, colorFlightEyeBlueSlider.parameterMaxValue);
            colorFlightArmRedSlider.value = ColorToSlideValue(flightArmColorRed, colorFlightArmRedSlider.parameterMaxValue);
            colorFlightArmGreenSlider.value = ColorToSlideValue(flightArmColorGreen, colorFlightArmGreenSlider.parameterMaxValue);
            colorFlightArmBlueSlider.value = ColorToSlideValue(flightArmColorBlue, colorFlightArmBlueSlider.parameterMaxValue);

            // Refreshes the slider set chosen by tabMode after the values above were assigned.
            UpdateColorSlide();
            UpdateSpeedSlide();
            UpdateTrimSlide();

            // The panel opens on the control page.
            currentScene = SettingScene.Setting_Control;

            // DriveFPV counts as Drive; every other mode, None included, opens the flight tabs.
            // SetModeVehicle repeats this choice for a mode given later.
            if (PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Drive || PairingManager.instance.m_ModeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV)
            {
                tabMode = Core.Lorvovan.Protocol.ModeLorvovan.Drive;
                modeLorvovan = Core.Lorvovan.Protocol.ModeLorvovan.Drive;
                EnableDriveView();
            }
            else
            {
                tabMode = Core.Lorvovan.Protocol.ModeLorvovan.Flight;
                modeLorvovan = Core.Lorvovan.Protocol.ModeLorvovan.Flight;
                EnableFlightView();
            }

            // Text loads in a coroutine, so the labels may get their text some frames after Start
            // returns.
            StartCoroutine(LoadTextData());
        }

        /// <summary>
        /// Stores flight mode 2, which ChangeFlightMode shows as absolute. Like the other control
        /// buttons, it changes only the working field and marks the settings unsaved.
        /// </summary>
        public void ButtonAbsolute()
        {
            nFlightMode = 2;
            ChangeFlightMode();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Commits every working field in this order: pending default resets, saved prefs, the
        /// shared GlobalInstance settings, a save to storage, and a send to the device. The pending
        /// resets must run first because they rewrite fields that are saved below, which is how a
        /// default pressed on the other tab is stored even if that tab was never opened.
        /// </summary>
        public void ButtonApply()
        {
            if (isDefaultColorDrive)
            {
                ChangeDefaultColorDrive();
            }
            if (isDefaultColorFlight)
            {
                ChangeDefaultColorFlight();
            }
            if (isDefaultSpeedDrive)
            {
                ChangeDefaultSpeedDrive();
            }
            if (isDefaultSpeedFlight)
            {
                ChangeDefaultSpeedFlight();
            }
            if (isDefaultTrimDrive)
            {
                ChangeDefaultTrimDrive();
            }
            if (isDefaultTrimFlight)
            {
                ChangeDefaultTrimFlight();
            }

            SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlMode.Value = nDriveControlMode;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlMode.Value = nFlightControlMode;
            SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlType.Value = nDriveControlType;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlType.Value = nFlightControlType;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightMode.Value = nFlightMode;

            // Resolution is handled apart from the rest: only a changed value is written, copied
            // to GlobalInstance and passed to PairingManager.ChangeResolution. For example, a
            // saved value of 1 with nResolution 1 skips the block, while nResolution 3 runs it.
            if (SecurityPlayerPrefs.Instance.saveDroneSetting.resolution.Value != nResolution)
            {
                SecurityPlayerPrefs.Instance.saveDroneSetting.resolution.Value = nResolution;

                GlobalInstance.Instance.droneSetting.resolution = nResolution;
                PairingManager.instance.ChangeResolution();
            }

            SecurityPlayerPrefs.Instance.saveDroneSetting.driveSpeedPitch.Value = driveSpeedPitch;
            SecurityPlayerPrefs.Instance.saveDroneSetting.driveSpeedRoll.Value = driveSpeedRoll;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedThrottle.Value = flightSpeedThrottle;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedPitch.Value = flightSpeedPitch;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedRoll.Value = flightSpeedRoll;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightSpeedYaw.Value = flightSpeedYaw;

            SecurityPlayerPrefs.Instance.saveDroneSetting.driveTrimWheel.Value = driveTrimWheel;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimThrottle.Value = flightTrimThrottle;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimPitch.Value = flightTrimPitch;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimRoll.Value = flightTrimRoll;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightTrimYaw.Value = flightTrimYaw;

            SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorRed.Value = driveEyeColorRed;
            SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorGreen.Value = driveEyeColorGreen;
            SecurityPlayerPrefs.Instance.saveDroneSetting.driveEyeColorBlue.Value = driveEyeColorBlue;
            SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorRed.Value = driveArmColorRed;
            SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorGreen.Value = driveArmColorGreen;
            SecurityPlayerPrefs.Instance.saveDroneSetting.driveArmColorBlue.Value = driveArmColorBlue;

            SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorRed.Value = flightEyeColorRed;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorGreen.Value = flightEyeColorGreen;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightEyeColorBlue.Value = flightEyeColorBlue;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorRed.Value = flightArmColorRed;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorGreen.Value = flightArmColorGreen;
            SecurityPlayerPrefs.Instance.saveDroneSetting.flightArmColorBlue.Value = flightArmColorBlue;

            // GlobalInstance keeps a second copy of the settings. ButtonBack resends colors from
            // this copy, so after Apply the device keeps the new colors when the panel closes.
            GlobalInstance.Instance.droneSetting.driveControlMode = nDriveControlMode;
            GlobalInstance.Instance.droneSetting.flightControlMode = nFlightControlMode;
            GlobalInstance.Instance.droneSetting.driveControlType = nDriveControlType;
            GlobalInstance.Instance.droneSetting.flightControlType = nFlightControlType;
            GlobalInstance.Instance.droneSetting.flightMode = nFlightMode;

            GlobalInstance.Instance.droneSetting.driveSpeedPitch = driveSpeedPitch;
            GlobalInstance.Instance.droneSetting.driveSpeedRoll = driveSpeedRoll;
            GlobalInstance.Instance.droneSetting.flightSpeedThrottle = flightSpeedThrottle;
            GlobalInstance.Instance.droneSetting.flightSpeedPitch = flightSpeedPitch;
            GlobalInstance.Instance.droneSetting.flightSpeedRoll = flightSpeedRoll;
            GlobalInstance.Instance.droneSetting.flightSpeedYaw = flightSpeedYaw;

            GlobalInstance.Instance.droneSetting.driveTrimwheel = driveTrimWheel;
            GlobalInstance.Instance.droneSetting.flightTrimThrottle = flightTrimThrottle;
            GlobalInstance.Instance.droneSetting.flightTrimPitch = flightTrimPitch;
            GlobalInstance.Instance.droneSetting.flightTrimRoll = flightTrimRoll;
            GlobalInstance.Instance.droneSetting.flightTrimYaw = flightTrimYaw;

            GlobalInstance.Instance.droneSetting.driveEyeColorRed = driveEyeColorRed;
            GlobalInstance.Instance.droneSetting.driveEyeColorGreen = driveEyeColorGreen;
            GlobalInstance.Instance.droneSetting.driveEyeColorBlue = driveEyeColorBlue;
            GlobalInstance.Instance.droneSetting.driveArmColorRed = driveArmColorRed;
            GlobalInstance.Instance.droneSetting.driveArmColorGreen = driveArmColorGreen;
            GlobalInstance.Instance.droneSetting.driveArmColorBlue = driveArmColorBlue;

            GlobalInstance.Instance.droneSetting.flightEyeColorRed = flightEyeColorRed;
            GlobalInstance.Instance.droneSetting.flightEyeColorGreen = flightEyeColorGreen;
            GlobalInstance.Instance.droneSetting.flightEyeColorBlue = flightEyeColorBlue;
            GlobalInstance.Instance.droneSetting.flightArmColorRed = flightArmColorRed;
            GlobalInstance.Instance.droneSetting.flightArmColorGreen = flightArmColorGreen;
            GlobalInstance.Instance.droneSetting.flightArmColorBlue = flightArmColorBlue;

            Debug.Log("2.ButtonApply flightEyeColorRed : " + flightEyeColorRed);

            // The storage write comes after both copies are updated, so the stored data matches
            // what was just applied.
            SecurityPlayerPrefs.Instance.SaveDroneSetting();

            // Clears the unsaved state on all four pages so that the next edit lights the apply
            // buttons again.
            isApply = false;
            buttonControlApplyOn.SetActive(false);
            buttonSpeedApplyOn.SetActive(false);
            buttonTrimApplyOn.SetActive(false);
            buttonColorApplyOn.SetActive(false);

            // The device receives the settings last, after local state and storage are already
            // updated.
            PairingManager.instance.SendSetting();
        }

        /// <summary>
        /// Closes the panel. It shows only the page in currentScene so the close animation starts
        /// from that page, plays Setting_close, and, if a device is paired, resends the applied LED
        /// colors from GlobalInstance for the vehicle in modeLorvovan. The color slide handlers
        /// send unsaved values live, so this resend puts the device back on the applied colors when
        /// edits were not applied.
        /// </summary>
        public void ButtonBack()
        {
            // Any scene other than control, speed or trim, Setting_Max included, falls through to
            // the color page.
            if (currentScene == SettingScene.Setting_Control)
            {
                controlView.SetActive(true);
                speedView.SetActive(false);
                trimView.SetActive(false);
                colorView.SetActive(false);
            }
            else if (currentScene == SettingScene.Setting_Speed)
            {
                speedView.SetActive(true);
                controlView.SetActive(false);
                trimView.SetActive(false);
                colorView.SetActive(false);
            }
            else if (currentScene == SettingScene.Setting_Trim)
            {
                trimView.SetActive(true);
                controlView.SetActive(false);
                speedView.SetActive(false);
                colorView.SetActive(false);
            }
            else
            {
                colorView.SetActive(true);
                controlView.SetActive(false);
                speedView.SetActive(false);
                trimView.SetActive(false);
            }

            GetComponent<Animation>().Play("Setting_close");

            // Skips the resend when pairingMode is None, the same test that the live color sends
            // use.
            if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
            {
                // Tests modeLorvovan rather than tabMode, so the colors sent belong to the
                // connected vehicle even if the other tab or the camera tab was showing.
                if (modeLorvovan == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            GlobalInstance.Instance.droneSetting.driveEyeColorRed,
                            GlobalInstance.Instance.droneSetting.driveEyeColorGreen,
                            GlobalInstance.Instance.droneSetting.driveEyeColorBlue,
                            GlobalInstance.Instance.droneSetting.driveArmColorRed,
                            GlobalInstance.Instance.droneSetting.driveArmColorGreen,
                            GlobalInstance.Instance.droneSetting.driveArmColorBlue
                        );
                }
                else
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            GlobalInstance.Instance.droneSetting.flightEyeColorRed,
                            GlobalInstance.Instance.droneSetting.flightEyeColorGreen,
                            GlobalInstance.Instance.droneSetting.flightEyeColorBlue,
                            GlobalInstance.Instance.droneSetting.flightArmColorRed,
                            GlobalInstance.Instance.droneSetting.flightArmColorGreen,
                            GlobalInstance.Instance.droneSetting.flightArmColorBlue
                        );
                }
            }
        }

        /// <summary>
        /// Each navigation button sets currentScene to the target page before starting its
        /// animation, then limits UI events to the Loading layer so that no other button reacts
        /// during the animation; EndMoveAni lifts the limit. Shifting 1 left by the layer index
        /// builds a single-bit mask; for example, layer 8 gives 256.
        /// </summary>
        public void ButtonColorToTrim()
        {
            Debug.Log("1.ButtonColorToTrim");
            currentScene = SettingScene.Setting_Trim;
            GetComponent<Animation>().Play("Setting_colorTotrim");
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
        }

        /// <summary>
        /// Control page to speed page, with the same navigation pattern as ButtonColorToTrim.
        /// </summary>
        public void ButtonControlToSpeed()
        {
            Debug.Log("1.ButtonControlToSpeed");
            currentScene = SettingScene.Setting_Speed;
            GetComponent<Animation>().Play("Setting_controlTospeed");
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
        }

        /// <summary>
        /// Marks both color sets for reset but resets only the one on the shown tab right away;
        /// that reset clears its own flag and leaves the other set pending. On the camera tab,
        /// where tabMode is None, the flight set is the one reset immediately.
        /// </summary>
        public void ButtonDefaultColor()
        {
            isDefaultColorDrive = true;
            isDefaultColorFlight = true;

            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                ChangeDefaultColorDrive();
            }
            else
            {
                ChangeDefaultColorFlight();
            }

            EnableApplyButtonOn();
        }

        /// <summary>
        /// Resets the control page: drive mode Mode1, flight control mode 2, both control types 2
        /// (the joystick value) and flight mode 1 (RC). Unlike the other defaults it changes both
        /// vehicles at once without a pending flag, and it leaves nResolution unchanged.
        /// </summary>
        public void ButtonDefaultControl()
        {
            nDriveControlMode = (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1;
            nFlightControlMode = 2;
            nDriveControlType = 2;
            nFlightControlType = 2;
            nFlightMode = 1;

            ChangeDriveControlType();
            ChangeDriveControlMode();
            ChangeFlightControlType();
            ChangeFlightControlMode();
            ChangeFlightMode();

            EnableDriveControlMode();
            EnableFlightControlMode();

            EnableApplyButtonOn();
        }

        /// <summary>
        /// Same pending scheme as ButtonDefaultColor for the speed fields. Both flags are set, the
        /// shown tab's speeds become 0.7 at once, and the other set waits for a tab switch made
        /// while on the speed page, or for ButtonApply.
        /// </summary>
        public void ButtonDefaultSpeed()
        {
            isDefaultSpeedDrive = true;
            isDefaultSpeedFlight = true;

            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                ChangeDefaultSpeedDrive();
            }
            else
            {
                ChangeDefaultSpeedFlight();
            }

            EnableApplyButtonOn();
        }

        /// <summary>
        /// Same pending scheme for trims; the shown tab's trims become 0 and its sliders 0.5.
        /// </summary>
        public void ButtonDefaultTrim()
        {
            isDefaultTrimDrive = true;
            isDefaultTrimFlight = true;

            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                ChangeDefaultTrimDrive();
            }
            else
            {
                ChangeDefaultTrimFlight();
            }

            EnableApplyButtonOn();
        }

        /// <summary>
        /// Drive mode buttons work only while the drive control type is 2, the joystick value. With
        /// motion selected the buttons are tinted as disabled, and a press changes nothing, not
        /// even the unsaved state.
        /// </summary>
        public void ButtonDriveModeOne()
        {
            if (nDriveControlType != 2) return;

            nDriveControlMode = (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1;
            ChangeDriveControlMode();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Stores 3. ChangeDriveControlMode has no explicit case for it; because it is neither
        /// Mode1 nor Mode2, it falls to the last branch and shows mode three.
        /// </summary>
        public void ButtonDriveModeThree()
        {
            if (nDriveControlType != 2) return;

            nDriveControlMode = 3;
            ChangeDriveControlMode();
            EnableApplyButtonOn();
        }

        public void ButtonDriveModeTwo()
        {
            if (nDriveControlType != 2) return;

            nDriveControlMode = (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode2;
            ChangeDriveControlMode();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Flight mode choice is likewise locked unless nFlightControlType is 2.
        /// </summary>
        public void ButtonFlightModeOne()
        {
            if (nFlightControlType != 2) return;

            nFlightControlMode = (uint)LanneBex.Etc.NativeMainBridge.FlightControlMode.Mode1;
            ChangeFlightControlMode();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Stores 2; ChangeFlightControlMode shows any value other than Mode1 as mode two.
        /// </summary>
        public void ButtonFlightModeTwo()
        {
            if (nFlightControlType != 2) return;

            nFlightControlMode = 2;
            ChangeFlightControlMode();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// The resolution buttons store 1, 2 or 3, which ChangeResolution matches to the HD, VGA
        /// and SD toggles. The device hears of the change only on Apply, and only when the value
        /// differs from the saved one.
        /// </summary>
        public void ButtonHD()
        {
            nResolution = 1;
            ChangeResolution();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Switching to joystick re-enables the drive mode buttons through ChangeDriveControlType;
        /// the stored drive mode is kept.
        /// </summary>
        public void ButtonDriveJoystick()
        {
            nDriveControlType = 2;
            ChangeDriveControlType();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Motion greys out the drive mode buttons but keeps nDriveControlMode, so switching back
        /// to joystick restores the earlier mode choice.
        /// </summary>
        public void ButtonDriveMotion()
        {
            nDriveControlType = (uint)LanneBex.Etc.NativeMainBridge.DriveControlType.Type1;
            ChangeDriveControlType();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Flight counterpart of ButtonDriveJoystick; 2 re-enables the flight mode buttons.
        /// </summary>
        public void ButtonFlightJoystick()
        {
            nFlightControlType = 2;
            ChangeFlightControlType();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Stores 1, the value ChangeFlightControlType treats as motion; the flight mode buttons
        /// are greyed out and the stored flight control mode is kept.
        /// </summary>
        public void ButtonFlightMotion()
        {
            nFlightControlType = 1;
            ChangeFlightControlType();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Stores 1, the RC case in ChangeFlightMode.
        /// </summary>
        public void ButtonRC()
        {
            nFlightMode = 1;
            ChangeFlightMode();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Speed page back to control page, with the same navigation pattern as ButtonColorToTrim.
        /// </summary>
        public void ButtonSpeedToControl()
        {
            Debug.Log("1.ButtonSpeedToControl");
            currentScene = SettingScene.Setting_Control;
            GetComponent<Animation>().Play("Setting_speedTocontrol");
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
        }

        /// <summary>
        /// Speed page to trim page, with the same navigation pattern.
        /// </summary>
        public void ButtonSpeedToTrim()
        {
            Debug.Log("1.ButtonSpeedToTrim");
            currentScene = SettingScene.Setting_Trim;
            GetComponent<Animation>().Play("Setting_speedTotrim");
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
        }

        public void ButtonTrimToColor()
        {
            currentScene = SettingScene.Setting_Color;
            GetComponent<Animation>().Play("Setting_trimTocolor");
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
        }

        /// <summary>
        /// Trim page back to speed page, with the same navigation pattern.
        /// </summary>
        public void ButtonTrimToSpeed()
        {
            Debug.Log("1.ButtonTrimToSpeed");
            currentScene = SettingScene.Setting_Speed;
            GetComponent<Animation>().Play("Setting_trimTospeed");
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("Loading");
        }

        public void ButtonVGA()
        {
            nResolution = 2;
            ChangeResolution();
            EnableApplyButtonOn();
        }

        public void ButtonSD()
        {
            nResolution = 3;
            ChangeResolution();
            EnableApplyButtonOn();
        }

        /// <summary>
        /// Resets the drive colors to channel values 0, 0, 255 for both eyes and arms, with the
        /// sliders at 0, 0, 1, which is what ColorToSlideValue gives for those bytes. Sliders and
        /// fields are written separately, so both must change together if the defaults change.
        /// Clearing isDefaultColorDrive stops ButtonApply and the tab switches from repeating the
        /// reset.
        /// </summary>
        void ChangeDefaultColorDrive()
        {
            colorDriveEyeRedSlider.value = 0f;
            colorDriveEyeGreenSlider.value = 0f;
            colorDriveEyeBlueSlider.value = 1f;
            colorDriveArmRedSlider.value = 0f;
            colorDriveArmGreenSlider.value = 0f;
            colorDriveArmBlueSlider.value = 1f;

            driveEyeColorRed = 0;
            driveEyeColorGreen = 0;
            driveEyeColorBlue = 255;

            driveArmColorRed = 0;
            driveArmColorGreen = 0;
            driveArmColorBlue = 255;

            isDefaultColorDrive = false;

            UpdateColorSlide();
        }

        /// <summary>
        /// Resets the flight colors to 255, 0, 0 for both eyes and arms, with sliders at 1, 0, 0
        /// and the same flag handling as the drive reset.
        /// </summary>
        void ChangeDefaultColorFlight()
        {
            colorFlightEyeRedSlider.value = 1.0f;
            colorFlightEyeGreenSlider.value = 0f;
            colorFlightEyeBlueSlider.value = 0f;
            colorFlightArmRedSlider.value = 1.0f;
            colorFlightArmGreenSlider.value = 0f;
            colorFlightArmBlueSlider.value = 0f;

            flightEyeColorRed = 255;
            flightEyeColorGreen = 0;
            flightEyeColorBlue = 0;

            flightArmColorRed = 255;
            flightArmColorGreen = 0;
            flightArmColorBlue = 0;

            isDefaultColorFlight = false;

            UpdateColorSlide();
        }

        /// <summary>
        /// Writes 0.7 to both drive speed sliders and fields and clears the pending flag.
        /// UpdateSpeedSlide then refreshes the slider set picked by tabMode, which is the drive set
        /// when this runs from the drive tab.
        /// </summary>
        void ChangeDefaultSpeedDrive()
        {
            speedDrivePitchSlider.value = defaultSpeed;
            speedDriveRollSlider.value = defaultSpeed;

            driveSpeedPitch = defaultSpeed;
            driveSpeedRoll = defaultSpeed;

            isDefaultSpeedDrive = false;

            UpdateSpeedSlide();
        }

        /// <summary>
        /// Writes 0.7 to all four flight speed axes, to both the sliders and the fields, and clears
        /// the pending flag.
        /// </summary>
        void ChangeDefaultSpeedFlight()
        {
            speedFlightPitchSlider.value = defaultSpeed;
            speedFlightRollSlider.value = defaultSpeed;
            speedFlightThrottleSlider.value = defaultSpeed;
            speedFlightYawSlider.value = defaultSpeed;

            flightSpeedPitch = defaultSpeed;
            flightSpeedRoll = defaultSpeed;
            flightSpeedThrottle = defaultSpeed;
            flightSpeedYaw = defaultSpeed;

            isDefaultSpeedFlight = false;

            UpdateSpeedSlide();
        }

        /// <summary>
        /// Sets trim 0 on the field and 0.5 on the slider, the same point TrimToSlideValue gives
        /// for zero trim.
        /// </summary>
        void ChangeDefaultTrimDrive()
        {
            trimDriveRollSlider.value = defaultTrim;

            driveTrimWheel = 0;

            isDefaultTrimDrive = false;

            UpdateTrimSlide();
        }

        /// <summary>
        /// Same reset as the drive trim, applied to the four flight axes.
        /// </summary>
        void ChangeDefaultTrimFlight()
        {
            trimFlightPitchSlider.value = defaultTrim;
            trimFlightRollSlider.value = defaultTrim;
            trimFlightThrottleSlider.value = defaultTrim;
            trimFlightYawSlider.value = defaultTrim;

            flightTrimPitch = 0;
            flightTrimRoll = 0;
            flightTrimThrottle = 0;
            flightTrimYaw = 0;

            isDefaultTrimFlight = false;

            UpdateTrimSlide();
        }

        /// <summary>
        /// Only the Type1 value selects motion; every other value, including 2 from the joystick
        /// button, takes the joystick branch and enables the drive mode buttons.
        /// </summary>
        void ChangeDriveControlType()
        {
            if (nDriveControlType == (uint)LanneBex.Etc.NativeMainBridge.DriveControlType.Type1)
            {
                controlDriveMotionOff.SetActive(false);
                controlDriveMotionOn.SetActive(true);
                controlDriveJoystickOff.SetActive(true);
                controlDriveJoystickOn.SetActive(false);

                DisableDriveControlMode();
            }
            else
            {
                controlDriveJoystickOff.SetActive(false);
                controlDriveJoystickOn.SetActive(true);
                controlDriveMotionOff.SetActive(true);
                controlDriveMotionOn.SetActive(false);

                EnableDriveControlMode();
            }
        }

        /// <summary>
        /// The flight version tests the literal 1 instead of an enum member; any other value
        /// selects joystick.
        /// </summary>
        void ChangeFlightControlType()
        {
            if (nFlightControlType == 1)
            {
                controlFlightMotionOff.SetActive(false);
                controlFlightMotionOn.SetActive(true);
                controlFlightJoystickOff.SetActive(true);
                controlFlightJoystickOn.SetActive(false);

                DisableFlightControlMode();
            }
            else
            {
                controlFlightJoystickOff.SetActive(false);
                controlFlightJoystickOn.SetActive(true);
                controlFlightMotionOff.SetActive(true);
                controlFlightMotionOn.SetActive(false);

                EnableFlightControlMode();
            }
        }

        /// <summary>
        /// Mode1 and Mode2 are matched against the enum, and any other value, such as the 3 stored
        /// by ButtonDriveModeThree, lights mode three. Each branch sets all six objects so no
        /// earlier selection stays lit.
        /// </summary>
        void ChangeDriveControlMode()
        {
            if (nDriveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode1)
            {
                controlDriveModeOneOff.SetActive(false);
                controlDriveModeOneOn.SetActive(true);
                controlDriveModeTwoOff.SetActive(true);
                controlDriveModeThreeOff.SetActive(true);
                controlDriveModeTwoOn.SetActive(false);
                controlDriveModeThreeOn.SetActive(false);
            }
            else if (nDriveControlMode == (uint)LanneBex.Etc.NativeMainBridge.DriveControlMode.Mode2)
            {
                controlDriveModeTwoOff.SetActive(false);
                controlDriveModeTwoOn.SetActive(true);
                controlDriveModeOneOff.SetActive(true);
                controlDriveModeThreeOff.SetActive(true);
                controlDriveModeOneOn.SetActive(false);
                controlDriveModeThreeOn.SetActive(false);
            }
            else
            {
                controlDriveModeThreeOff.SetActive(false);
                controlDriveModeThreeOn.SetActive(true);
                controlDriveModeOneOff.SetActive(true);
                controlDriveModeTwoOff.SetActive(true);
                controlDriveModeOneOn.SetActive(false);
                controlDriveModeTwoOn.SetActive(false);
            }
        }

        /// <summary>
        /// Two-way choice: any value other than Mode1 shows mode two.
        /// </summary>
        void ChangeFlightControlMode()
        {
            if (nFlightControlMode == (uint)LanneBex.Etc.NativeMainBridge.FlightControlMode.Mode1)
            {
                controlFlightModeOneOff.SetActive(false);
                controlFlightModeOneOn.SetActive(true);
                controlFlightModeTwoOff.SetActive(true);
                controlFlightModeTwoOn.SetActive(false);
            }
            else
            {
                controlFlightModeTwoOff.SetActive(false);
                controlFlightModeTwoOn.SetActive(true);
                controlFlightModeOneOff.SetActive(true);
                controlFlightModeOneOn.SetActive(false);
            }
        }

        /// <summary>
        /// 1 shows RC; any other value, such as the 2 from ButtonAbsolute, shows absolute.
        /// </summary>
        void ChangeFlightMode()
        {
            if (nFlightMode == 1)
            {
                controlRCOff.SetActive(false);
                controlRCOn.SetActive(true);
                controlAbsoluteOff.SetActive(true);
                controlAbsoluteOn.SetActive(false);
            }
            else
            {
                controlAbsoluteOff.SetActive(false);
                controlAbsoluteOn.SetActive(true);
                controlRCOff.SetActive(true);
                controlRCOn.SetActive(false);
            }
        }

        /// <summary>
        /// 1 lights HD, 2 lights VGA, and any other value, including the 3 from ButtonSD, lights
        /// SD. Every branch sets all six objects.
        /// </summary>
        void ChangeResolution()
        {
            if (nResolution == 1)
            {
                cameraHDOff.SetActive(false);
                cameraHDOn.SetActive(true);
                cameraVGAOff.SetActive(true);
                cameraVGAOn.SetActive(false);
                cameraSDOff.SetActive(true);
                cameraSDOn.SetActive(false);
            }
            else if (nResolution == 2)
            {
                cameraHDOff.SetActive(true);
                cameraHDOn.SetActive(false);
                cameraVGAOff.SetActive(false);
                cameraVGAOn.SetActive(true);
                cameraSDOff.SetActive(true);
                cameraSDOn.SetActive(false);
            }
            else
            {
                cameraVGAOff.SetActive(true);
                cameraVGAOn.SetActive(false);
                cameraHDOff.SetActive(true);
                cameraHDOn.SetActive(false);
                cameraSDOff.SetActive(false);
                cameraSDOn.SetActive(true);
            }
        }

        /// <summary>
        /// Leaves closing to whatever m_DestorySettingAction holds; this method destroys nothing
        /// itself.
        /// </summary>
        public void CloseView()
        {
            if (m_DestorySettingAction != null)
            {
                m_DestorySettingAction();
            }
        }

        /// <summary>
        /// Greys out the three drive mode sprites. The mode buttons still receive clicks, which
        /// their handlers ignore while the drive control type is not 2.
        /// </summary>
        void DisableDriveControlMode()
        {
            controlDriveModeOne.GetComponent<UISprite>().color = colorDisable;
            controlDriveModeTwo.GetComponent<UISprite>().color = colorDisable;
            controlDriveModeThree.GetComponent<UISprite>().color = colorDisable;
        }

        /// <summary>
        /// Greys out the two flight mode sprites; their handlers ignore presses while
        /// nFlightControlType is not 2.
        /// </summary>
        void DisableFlightControlMode()
        {
            controlFlightModeOne.GetComponent<UISprite>().color = colorDisable;
            controlFlightModeTwo.GetComponent<UISprite>().color = colorDisable;
        }

        /// <summary>
        /// Activates the four apply buttons only on the first change after a load or an apply;
        /// later changes find isApply set and do nothing.
        /// </summary>
        void EnableApplyButtonOn()
        {
            if (!isApply)
            {
                isApply = true;
                buttonControlApplyOn.SetActive(true);
                buttonSpeedApplyOn.SetActive(true);
                buttonTrimApplyOn.SetActive(true);
                buttonColorApplyOn.SetActive(true);
            }
        }

        /// <summary>
        /// Restores full opacity on the drive mode sprites once joystick control is selected.
        /// </summary>
        void EnableDriveControlMode()
        {
            controlDriveModeOne.GetComponent<UISprite>().color = colorEnable;
            controlDriveModeTwo.GetComponent<UISprite>().color = colorEnable;
            controlDriveModeThree.GetComponent<UISprite>().color = colorEnable;
        }

        void EnableFlightControlMode()
        {
            controlFlightModeOne.GetComponent<UISprite>().color = colorEnable;
            controlFlightModeTwo.GetComponent<UISprite>().color = colorEnable;
        }

        /// <summary>
        /// Camera tab. Only the control page has camera content, so the speed, trim and color pages
        /// show their flight content and flight highlight. tabMode is None at this point, so
        /// default resets and slider refreshes on those pages act on the flight set, which matches
        /// what is shown.
        /// </summary>
        void EnableCameraView()
        {
            controlDrive.SetActive(false);
            controlFlight.SetActive(false);
            controlCamera.SetActive(true);

            speedDrive.SetActive(false);
            speedFlight.SetActive(true);

            trimDrive.SetActive(false);
            trimFlight.SetActive(true);

            ColorDrive.SetActive(false);
            ColorFlight.SetActive(true);

            controlTabDriveOn.SetActive(false);
            controlTabFlightOn.SetActive(false);
            controlTabCameraOn.SetActive(true);

            speedTabDriveOn.SetActive(false);
            speedTabFlightOn.SetActive(true);

            TrimTabDriveOn.SetActive(false);
            TrimTabFlightOn.SetActive(true);

            ColorTabDriveOn.SetActive(false);
            ColorTabFlightOn.SetActive(true);
        }

        /// <summary>
        /// Drive tab on all four pages. Every object is set explicitly, so switching from any tab
        /// leaves one content panel and one highlight per page.
        /// </summary>
        void EnableDriveView()
        {
            controlDrive.SetActive(true);
            controlFlight.SetActive(false);
            controlCamera.SetActive(false);

            speedDrive.SetActive(true);
            speedFlight.SetActive(false);

            trimDrive.SetActive(true);
            trimFlight.SetActive(false);

            ColorDrive.SetActive(true);
            ColorFlight.SetActive(false);

            controlTabDriveOn.SetActive(true);
            controlTabFlightOn.SetActive(false);
            controlTabCameraOn.SetActive(false);

            speedTabDriveOn.SetActive(true);
            speedTabFlightOn.SetActive(false);

            TrimTabDriveOn.SetActive(true);
            TrimTabFlightOn.SetActive(false);

            ColorTabDriveOn.SetActive(true);
            ColorTabFlightOn.SetActive(false);
        }

        /// <summary>
        /// Mirror of EnableDriveView for the flight tab.
        /// </summary>
        void EnableFlightView()
        {
            controlDrive.SetActive(false);
            controlFlight.SetActive(true);
            controlCamera.SetActive(false);

            speedDrive.SetActive(false);
            speedFlight.SetActive(true);

            trimDrive.SetActive(false);
            trimFlight.SetActive(true);

            ColorDrive.SetActive(false);
            ColorFlight.SetActive(true);

            controlTabDriveOn.SetActive(false);
            controlTabFlightOn.SetActive(true);
            controlTabCameraOn.SetActive(false);

            speedTabDriveOn.SetActive(false);
            speedTabFlightOn.SetActive(true);

            TrimTabDriveOn.SetActive(false);
            TrimTabFlightOn.SetActive(true);

            ColorTabDriveOn.SetActive(false);
            ColorTabFlightOn.SetActive(true);
        }

        /// <summary>
        /// Restores UI input after a page animation by limiting the camera to the SubMenu1 layer.
        /// Until it runs, the mask set by the navigation buttons lets only Loading-layer objects
        /// receive events.
        /// </summary>
        public void EndMoveAni()
        {
            Debug.Log("1.EndMoveAni");
            m_Camera.eventReceiverMask = 1 << LayerMask.NameToLayer("SubMenu1");
        }

        /// <summary>
        /// Reloads the five control values from the saved prefs and refreshes their toggles, which
        /// discards unsaved control edits. Resolution, speed, trim and color fields stay as they
        /// are, and isApply is not cleared.
        /// </summary>
        void InitSetting()
        {
            nDriveControlMode = SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlMode.Value;
            nFlightControlMode = SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlMode.Value;
            nDriveControlType = SecurityPlayerPrefs.Instance.saveDroneSetting.driveControlType.Value;
            nFlightControlType = SecurityPlayerPrefs.Instance.saveDroneSetting.flightControlType.Value;
            nFlightMode = SecurityPlayerPrefs.Instance.saveDroneSetting.flightMode.Value;

            ChangeDriveControlMode();
            ChangeFlightControlMode();
            ChangeDriveControlType();
            ChangeFlightControlType();
            ChangeFlightMode();
        }

        /// <summary>
        /// Loads the Setting text bundle from GlobalInstance.Instance.BundlePath through WWW and
        /// waits until the download finishes. On success it copies the bundle's main asset, unloads
        /// the bundle while keeping loaded objects, and hands the copy to textManager; on error the
        /// text stays untouched. The WWW is disposed in both cases.
        /// </summary>
        IEnumerator LoadTextData()
        {
            var stpath = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Setting.unity3d");

            var wData = new WWW(stpath);
            yield return wData;

            if (wData.error == null)
            {
                //Bundle에 포함된 ressource들 해제
                Resources.UnloadUnusedAssets();

                // Instantiate makes a copy that outlives the bundle unload below. If the main
                // asset is not a TextAsset, the as cast yields null and null is passed on.
                var textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;

                // Unload(false) frees the bundle but keeps objects already loaded from it,
                // including the copy made above.
                wData.assetBundle.Unload(false);

                textManager.SetTextAsset(textAsset);
            }

            wData.Dispose();
        }

        /// <summary>
        /// Picks the tab for a new vehicle mode with the same rule as Start. It switches views
        /// only; unlike the tab buttons, it does not refresh sliders, apply pending defaults or
        /// resend LED colors.
        /// </summary>
        public void SetModeVehicle(Core.Lorvovan.Protocol.ModeLorvovan mode)
        {
            if (mode == Core.Lorvovan.Protocol.ModeLorvovan.Drive || mode == Core.Lorvovan.Protocol.ModeLorvovan.DriveFPV)
            {
                tabMode = Core.Lorvovan.Protocol.ModeLorvovan.Drive;
                modeLorvovan = Core.Lorvovan.Protocol.ModeLorvovan.Drive;
                EnableDriveView();
            }
            else
            {
                tabMode = Core.Lorvovan.Protocol.ModeLorvovan.Flight;
                modeLorvovan = Core.Lorvovan.Protocol.ModeLorvovan.Flight;
                EnableFlightView();
            }
        }

        /// <summary>
        /// Only replaces the camera reference. Start overwrites it with the object named Camera, so
        /// a call made before Start has no lasting effect.
        /// </summary>
        public void SetUICamera(UICamera camera)
        {
            m_Camera = camera;
        }

        /// <summary>
        /// The color slide handlers parse the slider text as a byte, and text that is not a number
        /// or is outside 0..255 makes Convert.ToByte throw. A new value updates the field and marks
        /// the settings unsaved. If a device is paired and at least 0.05 s have passed since the
        /// last send by any color handler, it sends all six colors of the vehicle. For example,
        /// with the last send at 10.00 s, a change at 10.03 s is stored but not sent, and a change
        /// at 10.06 s sends all current values, the earlier change included.
        /// </summary>
        public void SlideDriveArmColorBlue(string sValue)
        {
            byte blueColor = System.Convert.ToByte(sValue);

            if (blueColor != driveArmColorBlue)
            {
                driveArmColorBlue = blueColor;

                EnableApplyButtonOn();

                // checkChangeLedColorTime moves forward only when a send happens, so continuous
                // dragging sends at most about 20 times a second.
                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            driveEyeColorRed,
                            driveEyeColorGreen,
                            driveEyeColorBlue,
                            driveArmColorRed,
                            driveArmColorGreen,
                            driveArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Same flow as SlideDriveArmColorBlue for the drive arm green channel.
        /// </summary>
        public void SlideDriveArmColorGreen(string sValue)
        {
            byte greenColor = System.Convert.ToByte(sValue);

            if (greenColor != driveArmColorGreen)
            {
                driveArmColorGreen = greenColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            driveEyeColorRed,
                            driveEyeColorGreen,
                            driveEyeColorBlue,
                            driveArmColorRed,
                            driveArmColorGreen,
                            driveArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Same flow for the drive arm red channel.
        /// </summary>
        public void SlideDriveArmColorRed(string sValue)
        {
            byte redColor = System.Convert.ToByte(sValue);

            if (redColor != driveArmColorRed)
            {
                driveArmColorRed = redColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            driveEyeColorRed,
                            driveEyeColorGreen,
                            driveEyeColorBlue,
                            driveArmColorRed,
                            driveArmColorGreen,
                            driveArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Same flow for the drive eye blue channel; the full drive set of six channels is sent
        /// each time.
        /// </summary>
        public void SlideDriveEyeColorBlue(string sValue)
        {
            byte blueColor = System.Convert.ToByte(sValue);

            if (blueColor != driveEyeColorBlue)
            {
                driveEyeColorBlue = blueColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            driveEyeColorRed,
                            driveEyeColorGreen,
                            driveEyeColorBlue,
                            driveArmColorRed,
                            driveArmColorGreen,
                            driveArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        public void SlideDriveEyeColorGreen(string sValue)
        {
            byte greenColor = System.Convert.ToByte(sValue);

            if (greenColor != driveEyeColorGreen)
            {
                driveEyeColorGreen = greenColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            driveEyeColorRed,
                            driveEyeColorGreen,
                            driveEyeColorBlue,
                            driveArmColorRed,
                            driveArmColorGreen,
                            driveArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        public void SlideDriveEyeColorRed(string sValue)
        {
            byte redColor = System.Convert.ToByte(sValue);

            if (redColor != driveEyeColorRed)
            {
                driveEyeColorRed = redColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            driveEyeColorRed,
                            driveEyeColorGreen,
                            driveEyeColorBlue,
                            driveArmColorRed,
                            driveArmColorGreen,
                            driveArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Cuts one trailing character off the speed slider text before parsing, and the rest must
        /// be an integer; for example, 70 followed by one character gives 70 * 0.01 = 0.7. Empty
        /// text makes Substring throw, and text of a single character leaves an empty string that
        /// Convert.ToInt32 rejects.
        /// </summary>
        public void SlideDriveSpeedPitch(string sValue)
        {
            string strValue = sValue.Substring(0, sValue.Length - 1);

            float speedValue = (float)System.Convert.ToInt32(strValue) * 0.01f;

            if (speedValue != driveSpeedPitch)
            {
                driveSpeedPitch = speedValue;

                EnableApplyButtonOn();
            }
        }

        /// <summary>
        /// Same parsing as SlideDriveSpeedPitch for drive roll.
        /// </summary>
        public void SlideDriveSpeedRoll(string sValue)
        {
            string strValue = sValue.Substring(0, sValue.Length - 1);

            float speedValue = (float)System.Convert.ToInt32(strValue) * 0.01f;

            if (speedValue != driveSpeedRoll)
            {
                driveSpeedRoll = speedValue;

                EnableApplyButtonOn();
            }
        }

        /// <summary>
        /// Parses trim text straight to a short with no scaling, so the field holds the slider's
        /// displayed number; text outside -32768..32767 makes the conversion throw. Nothing reaches
        /// the device until Apply.
        /// </summary>
        public void SlideDriveTrimRoll(string sValue)
        {
            short r = System.Convert.ToInt16(sValue);

            if (r != driveTrimWheel)
            {
                driveTrimWheel = r;

                EnableApplyButtonOn();
            }
        }

        /// <summary>
        /// The flight color handlers always send the flight color set, whatever tabMode or the
        /// connected vehicle mode is, and share the same 0.05 s throttle as the drive handlers.
        /// </summary>
        public void SlideFlightArmColorBlue(string sValue)
        {
            byte blueColor = System.Convert.ToByte(sValue);

            if (blueColor != flightArmColorBlue)
            {
                flightArmColorBlue = blueColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            flightEyeColorRed,
                            flightEyeColorGreen,
                            flightEyeColorBlue,
                            flightArmColorRed,
                            flightArmColorGreen,
                            flightArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        public void SlideFlightArmColorGreen(string sValue)
        {
            byte greenColor = System.Convert.ToByte(sValue);

            if (greenColor != flightArmColorGreen)
            {
                flightArmColorGreen = greenColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            flightEyeColorRed,
                            flightEyeColorGreen,
                            flightEyeColorBlue,
                            flightArmColorRed,
                            flightArmColorGreen,
                            flightArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        public void SlideFlightArmColorRed(string sValue)
        {
            byte redColor = System.Convert.ToByte(sValue);

            if (redColor != flightArmColorRed)
            {
                flightArmColorRed = redColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            flightEyeColorRed,
                            flightEyeColorGreen,
                            flightEyeColorBlue,
                            flightArmColorRed,
                            flightArmColorGreen,
                            flightArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        public void SlideFlightEyeColorBlue(string sValue)
        {
            byte blueColor = System.Convert.ToByte(sValue);

            if (blueColor != flightEyeColorBlue)
            {
                flightEyeColorBlue = blueColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            flightEyeColorRed,
                            flightEyeColorGreen,
                            flightEyeColorBlue,
                            flightArmColorRed,
                            flightArmColorGreen,
                            flightArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        public void SlideFlightEyeColorGreen(string sValue)
        {
            byte greenColor = System.Convert.ToByte(sValue);

            if (greenColor != flightEyeColorGreen)
            {
                flightEyeColorGreen = greenColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            flightEyeColorRed,
                            flightEyeColorGreen,
                            flightEyeColorBlue,
                            flightArmColorRed,
                            flightArmColorGreen,
                            flightArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        public void SlideFlightEyeColorRed(string sValue)
        {
            byte redColor = System.Convert.ToByte(sValue);

            if (redColor != flightEyeColorRed)
            {
                flightEyeColorRed = redColor;

                EnableApplyButtonOn();

                if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None &&
                    Time.time - checkChangeLedColorTime >= changeLedColorTime)
                {
                    PairingManager.instance.SendChangeLedColor
                        (
                            flightEyeColorRed,
                            flightEyeColorGreen,
                            flightEyeColorBlue,
                            flightArmColorRed,
                            flightArmColorGreen,
                            flightArmColorBlue
                        );

                    checkChangeLedColorTime = Time.time;
                }
            }
        }

        /// <summary>
        /// Same suffix-stripping and 0.01 scaling as SlideDriveSpeedPitch, for flight pitch.
        /// </summary>
        public void SlideFlightSpeedPitch(string sValue)
        {
            string strValue = sValue.Substring(0, sValue.Length - 1);

            float speedValue = (float)System.Convert.ToInt32(strValue) * 0.01f;

            if (speedValue != flightSpeedPitch)
            {
                flightSpeedPitch = speedValue;

                EnableApplyButtonOn();
            }
        }

        public void SlideFlightSpeedRoll(string sValue)
        {
            string strValue = sValue.Substring(0, sValue.Length - 1);

            float speedValue = (float)System.Convert.ToInt32(strValue) * 0.01f;

            if (speedValue != flightSpeedRoll)
            {
                flightSpeedRoll = speedValue;

                EnableApplyButtonOn();
            }
        }

        /// <summary>
        /// Same parsing for flight throttle.
        /// </summary>
        public void SlideFlightSpeedThrottle(string sValue)
        {
            string strValue = sValue.Substring(0, sValue.Length - 1);

            float speedValue = (float)System.Convert.ToInt32(strValue) * 0.01f;

            if (speedValue != flightSpeedThrottle)
            {
                flightSpeedThrottle = speedValue;

                EnableApplyButtonOn();
            }
        }

        public void SlideFlightSpeedYaw(string sValue)
        {
            string strValue = sValue.Substring(0, sValue.Length - 1);

            float speedValue = (float)System.Convert.ToInt32(strValue) * 0.01f;

            if (speedValue != flightSpeedYaw)
            {
                flightSpeedYaw = speedValue;

                EnableApplyButtonOn();
            }
        }

        /// <summary>
        /// Same direct short parsing as SlideDriveTrimRoll, for flight pitch.
        /// </summary>
        public void SlideFlightTrimPitch(string sValue)
        {
            short p = System.Convert.ToInt16(sValue);

            if (p != flightTrimPitch)
            {
                flightTrimPitch = p;

                EnableApplyButtonOn();
            }
        }

        public void SlideFlightTrimRoll(string sValue)
        {
            short r = System.Convert.ToInt16(sValue);

            if (r != flightTrimRoll)
            {
                flightTrimRoll = r;

                EnableApplyButtonOn();
            }
        }

        public void SlideFlightTrimThrottle(string sValue)
        {
            short t = System.Convert.ToInt16(sValue);

            if (t != flightTrimThrottle)
            {
                flightTrimThrottle = t;

                EnableApplyButtonOn();
            }
        }

        /// <summary>
        /// Same parsing for flight yaw; like the other trim handlers it only marks the settings
        /// unsaved.
        /// </summary>
        public void SlideFlightTrimYaw(string sValue)
        {
            short y = System.Convert.ToInt16(sValue);

            if (y != flightTrimYaw)
            {
                flightTrimYaw = y;

                EnableApplyButtonOn();
            }
        }

        /// <summary>
        /// Ignored when the camera tab is already shown; otherwise it sets tabMode to None and
        /// shows the camera layout. Unlike the drive and flight tabs, it applies no pending
        /// defaults and sends no LED colors.
        /// </summary>
        public void TabControlCamera()
        {
            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.None) return;

            tabMode = Core.Lorvovan.Protocol.ModeLorvovan.None;

            EnableCameraView();
        }

        /// <summary>
        /// Switches to the drive tab, applies a pending drive default only for the page in
        /// currentScene, and, if a device is paired, shows the drive colors on it. Example: on the
        /// speed page with the flight tab shown, ButtonDefaultSpeed resets flight at once and
        /// leaves isDefaultSpeedDrive set, and tapping this tab then resets the drive speeds. If
        /// the user had moved to the trim page first, the drive speed reset would wait for
        /// ButtonApply.
        /// </summary>
        public void TabControlDrive()
        {
            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Drive) return;

            tabMode = Core.Lorvovan.Protocol.ModeLorvovan.Drive;
            EnableDriveView();
            
            // At most one pending default is applied per switch, the one for the current page. The
            // control page has no branch because its default uses no flag.
            if (currentScene == SettingScene.Setting_Color && isDefaultColorDrive)
            {
                ChangeDefaultColorDrive();
            }
            else if (currentScene == SettingScene.Setting_Speed && isDefaultSpeedDrive)
            {
                ChangeDefaultSpeedDrive();
            }
            else if (currentScene == SettingScene.Setting_Trim && isDefaultTrimDrive)
            {
                ChangeDefaultTrimDrive();
            }

            // Sends the working drive colors, unsaved ones included, so the device matches the tab
            // now shown.
            if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
            {
                PairingManager.instance.SendChangeLedColor
                    (
                        driveEyeColorRed,
                        driveEyeColorGreen,
                        driveEyeColorBlue,
                        driveArmColorRed,
                        driveArmColorGreen,
                        driveArmColorBlue
                    );
            }
        }

        /// <summary>
        /// Mirror of TabControlDrive for the flight tab and the flight color set.
        /// </summary>
        public void TabControlFlight()
        {
            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Flight) return;

            tabMode = Core.Lorvovan.Protocol.ModeLorvovan.Flight;
            EnableFlightView();

            if (currentScene == SettingScene.Setting_Color && isDefaultColorFlight)
            {
                ChangeDefaultColorFlight();
            }
            else if (currentScene == SettingScene.Setting_Speed && isDefaultSpeedFlight)
            {
                ChangeDefaultSpeedFlight();
            }
            else if (currentScene == SettingScene.Setting_Trim && isDefaultTrimFlight)
            {
                ChangeDefaultTrimFlight();
            }

            if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
            {
                PairingManager.instance.SendChangeLedColor
                    (
                        flightEyeColorRed,
                        flightEyeColorGreen,
                        flightEyeColorBlue,
                        flightArmColorRed,
                        flightArmColorGreen,
                        flightArmColorBlue
                    );
            }
        }

        /// <summary>
        /// Maps a color byte to 0..1 by multiplying it by 0.00392156. 255 is special-cased to
        /// return exactly 1, because 255 times the factor is about 0.99999. Examples: 128 gives
        /// about 0.502 and 0 gives 0.
        /// </summary>
        float ColorToSlideValue(byte colorValue, float colorMaxValue)
        {
            float slideTempValue = 1.0f;

            if (colorValue != 255)
            {
                slideTempValue = colorValue * 0.00392156f;// (1 / 255);
            }

            return slideTempValue;
        }

        /// <summary>
        /// Maps a trim in -max..max to 0..1 with 0.5 at zero. The step is max / 50, the trim
        /// divided by the step lies in -50..50, adding 50 gives 0..100, and multiplying by 0.01
        /// gives 0..1. With max 100, trim 20 gives step 2, then 10, then 60, then 0.6, and trim
        /// -100 gives 0. A max of 0 divides by zero in float, giving an infinite or NaN position.
        /// </summary>
        float TrimToSlideValue(float trimValue, float trimMaxValue)
        {
            float pVlue = trimMaxValue / 50f;
            float value = trimValue / pVlue;
            value += 50;
            value *= 0.01f;

            return value;
        }

        /// <summary>
        /// Refreshes the six drive color sliders when tabMode is Drive, and the flight ones
        /// otherwise, camera tab included.
        /// </summary>
        void UpdateColorSlide()
        {
            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                colorDriveEyeRedSlider.ForceUpdate();
                colorDriveEyeGreenSlider.ForceUpdate();
                colorDriveEyeBlueSlider.ForceUpdate();
                colorDriveArmRedSlider.ForceUpdate();
                colorDriveArmGreenSlider.ForceUpdate();
                colorDriveArmBlueSlider.ForceUpdate();
            }
            else
            {
                colorFlightEyeRedSlider.ForceUpdate();
                colorFlightEyeGreenSlider.ForceUpdate();
                colorFlightEyeBlueSlider.ForceUpdate();
                colorFlightArmRedSlider.ForceUpdate();
                colorFlightArmGreenSlider.ForceUpdate();
                colorFlightArmBlueSlider.ForceUpdate();
            }
        }

        /// <summary>
        /// Refreshes the two drive speed sliders on the drive tab, and the four flight ones
        /// otherwise.
        /// </summary>
        void UpdateSpeedSlide()
        {
            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                speedDrivePitchSlider.ForceUpdate();
                speedDriveRollSlider.ForceUpdate();
            }
            else
            {
                speedFlightPitchSlider.ForceUpdate();
                speedFlightRollSlider.ForceUpdate();
                speedFlightThrottleSlider.ForceUpdate();
                speedFlightYawSlider.ForceUpdate();
            }
        }

        /// <summary>
        /// Refreshes the single drive trim slider on the drive tab, and the four flight trim
        /// sliders otherwise.
        /// </summary>
        void UpdateTrimSlide()
        {
            if (tabMode == Core.Lorvovan.Protocol.ModeLorvovan.Drive)
            {
                trimDriveRollSlider.ForceUpdate();
            }
            else
            {
                trimFlightPitchSlider.ForceUpdate();
                trimFlightRollSlider.ForceUpdate();
                trimFlightThrottleSlider.ForceUpdate();
                trimFlightYawSlider.ForceUpdate();
            }
        }
    }

}
