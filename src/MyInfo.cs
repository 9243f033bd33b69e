/*
 * Runs a profile screen with four tabs and fills it from login data, downloaded tables and device
 * counters. Start finds the UI root and camera, calls SendBLELookup and shows the profile tab. It
 * then starts two coroutines that share the isDataLoading flag: LoadTextData loads a string table
 * and a level table from asset bundles, and WaitLoadScene waits for that flag before it fills the
 * profile labels. When a device is paired, the drive and flight tabs request counters and show an
 * input-blocking loading bar, and they switch tabs only when the reply callback runs. Closing
 * plays an animation and then calls the owner's destoryAction.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Core.Lorvovan.Protocol;

using LanneBex.Etc;
using LanneBex.Global;
using LanneBex.Manager;

public class MyInfo : MonoBehaviour
{
    /// <summary>
    /// 정보 설정 화면 텍스트 정의
    /// </summary>
    enum TextMyInfo
    {
        /// <summary>
        /// 패배, 승리, 비김 부분 텍스트 위치
        /// </summary>
        TextMyInfo_Record = 11,

        /// <summary>
        /// 주행 시간, 비행 시간 텍스트 위치 ( ## 시간 ## 분 )
        /// </summary>
        TextMyinfo_Time = 12,

        TextMyInfo_Max
    };

    /// <summary>
    /// Any value that is not Drive, Flight or MyInfo, Tab_Max included, falls into ChangeTab's last
    /// branch and shows the sensor panel.
    /// </summary>
    private enum TabInfo
    {
        Tab_MyInfo,
        Tab_Flight,
        Tab_Drive,
        Tab_Sensor,

        Tab_Max
    };

#region Public

    /// <summary>
    /// Must be set by whoever opens this screen, because DestroyMyInfo calls it without a null
    /// check and would throw NullReferenceException.
    /// </summary>
    public System.Action destoryAction;

    public GameObject myInfo;
    public GameObject flightInfo;
    public GameObject driveInfo;
    public GameObject sensorInfo;

    public GameObject tabMyInfoOn;
    public GameObject tabMyInfoOff;

    public GameObject tabFlightOn;
    public GameObject tabFlightOff;

    public GameObject tabDriveOn;
    public GameObject tabDriveOff;

    public GameObject tabSensorOn;
    public GameObject tabSensorOff;

    public GameObject sensorGyroOn;
    public GameObject sensorGyroOff;
    public GameObject sensorCameraOn;
    public GameObject sensorCameraOff;
    public GameObject sensorPressureOn;
    public GameObject sensorPressureOff;

    public GameObject firmwarePopup;
    public GameObject firmwarePopupButton;
    public GameObject firmwarePopupFPV;

    public UILabel infoNickLabel;
    public UILabel infoLevelLabel;
    public UILabel infoExpLabel;
    public UILabel infoRecordLabel;
    public UILabel infoFlightTimeLabel;
    public UILabel infoDriveTimeLabel;
    public UILabel infoFirmVerLabel;

    public UILabel flightTakeoffLabel;
    public UILabel flightLandingLabel;
    public UILabel flightCrashLabel;
    public UILabel flightTimeLabel;

    public UILabel driveTimeLabel;
    public UILabel driveCrashLabel;

#endregion

#region Private

    /// <summary>
    /// Holds the single loading-bar instance. Being non-null both blocks a second bar and marks
    /// that the event mask was changed and must be rolled back.
    /// </summary>
    GameObject m_LoadingBar;

    /// <summary>
    /// Maps a user level to the exp value shown after the slash on the profile tab. It is filled
    /// from every data row of the level table and read in WaitLoadScene.
    /// </summary>
    Dictionary<int, uint> levelDataDic = new Dictionary<int, uint>();

    Transform trUiRoot;
    UICamera uiCamera;

    StringManager textManager;

    /// <summary>
    /// The tab waiting for a device reply. CompleteLorvovanInfo reads it to choose both the panel
    /// to show and the labels to fill.
    /// </summary>
    TabInfo tabInfo;

    /// <summary>
    /// Set inside LoadTextData before its first yield and cleared at its end whether or not the
    /// bundles loaded, so waiters never block forever on a failed download.
    /// </summary>
    bool isDataLoading;
    /// <summary>
    /// Cleared before each request and set by the reply, so the one-second CheckReadInfo timer can
    /// tell whether the reply came first.
    /// </summary>
    bool isCompleteReadInfo;

#endregion

#region Unity

    // Use this for initialization
    void Start()
    {
        trUiRoot = GameObject.Find("UI Root").transform;
        uiCamera = trUiRoot.FindChild("Camera").GetComponent<UICamera>();

        PairingManager.instance.SendBLELookup();

        textManager = GetComponent<StringManager>();

        firmwarePopup.SetActive(false);

        // The profile tab is shown at once, even though its labels stay unset until the data
        // coroutines finish.
        ChangeTab(TabInfo.Tab_MyInfo);

        // StartCoroutine runs LoadTextData up to its first yield, which sets isDataLoading to
        // true. Started in the other order, WaitLoadScene would find the flag still false and read
        // an empty level table.
        StartCoroutine(LoadTextData());

        StartCoroutine(WaitLoadScene());
    }

#endregion

#region Event

    public void ButtonClose()
    {
        GetComponent<Animation>().Play("MyInfo_close");

        // The 0.1 second delay lets the close animation start before the owner tears the screen
        // down. Invoke finds the method by its name as a string, so renaming DestroyMyInfo would
        // quietly break closing.
        Invoke("DestroyMyInfo", 0.1f);
    }

    public void ButtonDrive()
    {
        // Unpaired, the tab opens at once with no device read. Paired, the counters are requested
        // first, and the tab switches only in CompleteLorvovanInfo.
        if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
        {   
            ChangeTab(TabInfo.Tab_Drive);
        }
        else
        {
            // Remembered here so CompleteLorvovanInfo knows which tab to open and fill when the
            // reply arrives.
            tabInfo = TabInfo.Tab_Drive;
            isCompleteReadInfo = false;

            CreateLoadingBar();
            // The counter type picks which values the device is asked for. CompleteLorvovanInfo is
            // passed as the callback that ends the wait.
            PairingManager.instance.SendLorvovanInfo(DataType.CountDrive, CompleteLorvovanInfo);

            // A safety timer: if no reply has come within one second, CheckReadInfo removes the
            // loading bar so input is not left blocked.
            Invoke("CheckReadInfo", 1.0f);
        }
    }

    public void ButtonFlight()
    {
        if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
        {   
            ChangeTab(TabInfo.Tab_Flight);
        }
        else
        { 
            // Same flow as ButtonDrive, but the stored tab and the requested counter type are for
            // flight.
            tabInfo = TabInfo.Tab_Flight;
            isCompleteReadInfo = false; 

            CreateLoadingBar();
            PairingManager.instance.SendLorvovanInfo(DataType.CountFlight, CompleteLorvovanInfo);

            Invoke("CheckReadInfo", 1.0f);
        }
    }

    public void ButtonMyInfo()
    {
        ChangeTab(TabInfo.Tab_MyInfo);
    }

    public void ButtonSensor()
    {
        // The sensor tab is never opened from here; a "coming soon" popup is shown in its place.
        PopupManager.instance.CreatePopup(PopupMessage.ComingSoon, uiCamera, trUiRoot, null, null, null);
    }

#endregion

#region Operation

    void ChangeTab (TabInfo tbInfo)
    {
        // Each branch turns on one content panel and turns off the other three, then sets the
        // On/Off image pair of all four tabs, so exactly one tab looks selected.
        if (tbInfo == TabInfo.Tab_Drive)
        {
            driveInfo.SetActive(true);
            myInfo.SetActive(false);
            flightInfo.SetActive(false);
            sensorInfo.SetActive(false);

            tabDriveOn.SetActive(true);
            tabDriveOff.SetActive(false);

            tabFlightOn.SetActive(false);
            tabFlightOff.SetActive(true);

            tabMyInfoOn.SetActive(false);
            tabMyInfoOff.SetActive(true);

            tabSensorOn.SetActive(false);
            tabSensorOff.SetActive(true);
        }
        else if (tbInfo == TabInfo.Tab_Flight)
        {   
            flightInfo.SetActive(true);
            driveInfo.SetActive(false);
            myInfo.SetActive(false);
            sensorInfo.SetActive(false);

            tabFlightOn.SetActive(true);
            tabFlightOff.SetActive(false);

            tabDriveOn.SetActive(false);
            tabDriveOff.SetActive(true);

            tabMyInfoOn.SetActive(false);
            tabMyInfoOff.SetActive(true);

            tabSensorOn.SetActive(false);
            tabSensorOff.SetActive(true);
        }
        else if (tbInfo == TabInfo.Tab_MyInfo)
        {   
            firmwarePopupButton.SetActive(true);

            // With no device paired there is no firmware to update, so the firmware button is
            // hidden. When paired, it is shown only once both firmware info objects have arrived.
            if (PairingManager.instance.pairingMode == PairingManager.PairingMode.None)
            {
                if (firmwarePopupButton != null)
                { 
                    firmwarePopupButton.SetActive(false);
                }
            }
            else if (PairingManager.instance.FirmwareUpdateMainInfomation != null && PairingManager.instance.FirmwareUpdateSubInfomation != null && firmwarePopupButton != null)
            {
                firmwarePopupButton.SetActive(true);
            }

            myInfo.SetActive(true);
            flightInfo.SetActive(false);
            driveInfo.SetActive(false);
            sensorInfo.SetActive(false);

            tabMyInfoOn.SetActive(true);
            tabMyInfoOff.SetActive(false);

            tabFlightOn.SetActive(false);
            tabFlightOff.SetActive(true);

            tabDriveOn.SetActive(false);
            tabDriveOff.SetActive(true);

            tabSensorOn.SetActive(false);
            tabSensorOff.SetActive(true);
        }
        else
        {
            sensorInfo.SetActive(true);
            myInfo.SetActive(false);
            flightInfo.SetActive(false);
            driveInfo.SetActive(false);

            tabSensorOn.SetActive(true);
            tabSensorOff.SetActive(false);

            tabMyInfoOn.SetActive(false);
            tabMyInfoOff.SetActive(true);

            tabFlightOn.SetActive(false);
            tabFlightOff.SetActive(true);

            tabDriveOn.SetActive(false);
            tabDriveOff.SetActive(true);
        }
    }

#endregion

#region Firmware Popup

    public void ButtonFirmware()
    {
        // Guards the popup against pairing having been lost after the profile tab was drawn.
        if (PairingManager.instance.pairingMode != PairingManager.PairingMode.None)
        {
            firmwarePopup.SetActive(true);
        }   
    }

#endregion
    
#region Manage Lorvovan Info

    /// <summary>
    /// Timeout path: it only hides the loading bar. A reply that arrives later still switches the
    /// tab through CompleteLorvovanInfo.
    /// </summary>
    void CheckReadInfo()
    {
        if (!isCompleteReadInfo)
        { 
            DestroyLoadingBar();
        }
    }

    /// <summary>
    /// Reply path: the flag stops CheckReadInfo, then the stored tab is shown and its labels filled
    /// from lorvovanInfo.
    /// </summary>
    void CompleteLorvovanInfo()
    {
        isCompleteReadInfo = true; 
        DestroyLoadingBar();
        ChangeTab(tabInfo);
        SetInfoLabel(tabInfo);
    }

    void CreateLoadingBar()
    {
        // Repeated taps while a request is pending reuse the existing bar. Without this guard the
        // event mask would be changed twice but rolled back only once.
        if (m_LoadingBar != null)
            return;

        m_LoadingBar = Instantiate(Resources.Load("Common/LoadingBar")) as GameObject;
        // Switches the UI camera to the "Loading" event mask, so taps are limited while the bar is
        // up. DestroyLoadingBar undoes this.
        GlobalInstance.Instance.ChangeEventMask(uiCamera, "Loading");

        // The bar is parented under this screen, so it is destroyed along with the screen if the
        // screen closes first.
        m_LoadingBar.transform.parent = this.transform;
        m_LoadingBar.transform.localScale = new Vector3(1, 1, 1);
        m_LoadingBar.transform.localPosition = new Vector3(0, 0, -700);
    }

    void DestroyLoadingBar()
    {
        // Safe to call twice. The timeout and a late reply may both reach this, and only the first
        // call destroys the bar and restores the mask.
        if (m_LoadingBar != null)
        {
            Destroy(m_LoadingBar);
            m_LoadingBar = null;
            GlobalInstance.Instance.RollBackEventMask(uiCamera);
        }
    }

#endregion

#region Data

    void DestroyMyInfo()
    {
        destoryAction();
    }

    IEnumerator LoadLevelData ()
    {
        while (isDataLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }

        string path = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Level.unity3d");
        WWW wLevel = new WWW(path);
        yield return wLevel;

        if (wLevel.error == null)
        {
            // Unload(false) frees the bundle but keeps the copy already made here, so the copy
            // must be taken before unloading.
            TextAsset _levelAsset = Instantiate(wLevel.assetBundle.mainAsset) as TextAsset;
            wLevel.assetBundle.Unload(false);
            ReadLevelData(_levelAsset);
        }

        wLevel.Dispose();
    }

    IEnumerator LoadTextData ()
    {
        isDataLoading = true;

        string path = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/MyInfo.unity3d");
        WWW wData = new WWW(path);
        yield return wData;
        
        if (wData.error == null)
        {
            // Frees assets no longer referenced before the new table is instantiated. If either
            // download fails, its step is skipped: the text manager stays unset or the level table
            // stays empty.
            Resources.UnloadUnusedAssets();

            TextAsset _textAsset = Instantiate(wData.assetBundle.mainAsset) as TextAsset;
            wData.assetBundle.Unload(false);
            textManager.SetTextAsset(_textAsset);
        }
        wData.Dispose();

        yield return null;

        // The level table loads only after the text table, and isDataLoading stays true until both
        // attempts have finished.
        path = System.IO.Path.Combine(GlobalInstance.Instance.BundlePath, "Data/Level.unity3d");
        WWW wLevel = new WWW(path);
        yield return wLevel;
        
        if (wLevel.error == null)
        {
            TextAsset _levelAsset = Instantiate(wLevel.assetBundle.mainAsset) as TextAsset;
            wLevel.assetBundle.Unload(false);
            ReadLevelData(_levelAsset);
        }
        wLevel.Dispose();

        isDataLoading = false;
    }

    void ReadLevelData(TextAsset ta)
    {
        ExcelReader rd = new ExcelReader();

        // A table that fails to load leaves levelDataDic unchanged.
        if (!rd.LoadAsset(ta))
            return;

        int[] levels = new int[5];
        uint[] exps = new uint[5];

        // Row 0 is skipped as a header. Each later row holds five level/exp pairs in columns 0–9,
        // so every row adds five entries.
        for (int i = 1; i < rd.RowsCount; i++)
        {
            // int.Parse and uint.Parse throw on an empty or non-numeric cell, which stops reading
            // the rest of the table.
            levels[0] = int.Parse(rd.GetString(i, 0));
            exps[0] = uint.Parse(rd.GetString(i, 1));
            levels[1] = int.Parse(rd.GetString(i, 2));
            exps[1] = uint.Parse(rd.GetString(i, 3));
            levels[2] = int.Parse(rd.GetString(i, 4));
            exps[2] = uint.Parse(rd.GetString(i, 5));
            levels[3] = int.Parse(rd.GetString(i, 6));
            exps[3] = uint.Parse(rd.GetString(i, 7));
            levels[4] = int.Parse(rd.GetString(i, 8));
            exps[4] = uint.Parse(rd.GetString(i, 9));

            for (int j = 0; j < levels.Length; j++)
            {
                // Dictionary.Add throws ArgumentException if a level number is already present,
                // whether it repeats within a row or across rows.
                levelDataDic.Add(levels[j], exps[j]);
            }
        }
    }

    void SetInfoLabel(TabInfo tbInfo)
    {
        if (tbInfo == TabInfo.Tab_Drive)
        {   
            // The raw counter is divided by 1000 before being split into hours, minutes and
            // seconds. For example, 3,725,000 becomes 3725, giving hour 1, min 2, sec 5 and the
            // text "1 Hour 2 Min 5 Sec".
            ulong driveSecond = GlobalInstance.Instance.lorvovanInfo.driveTime / 1000;
            uint hour = (uint)(driveSecond / 3600);
            uint min = (uint)((driveSecond % 3600) / 60);
            uint sec = (uint)((driveSecond % 3600) % 60);
            
            // Leading zero units are left out: 45 gives "45 Sec" and 125 gives "2 Min 5 Sec".
            if (hour == 0 && min == 0)
            {
                driveTimeLabel.text = sec.ToString() + " Sec";
            }
            else if (hour == 0)
            {
                driveTimeLabel.text = string.Format("{0} Min {1} Sec", min.ToString(), sec.ToString());
            }
            else
            {
                driveTimeLabel.text = string.Format("{0} Hour {1} Min {2} Sec", hour.ToString(), min.ToString(), sec.ToString());
            }
            driveCrashLabel.text = GlobalInstance.Instance.lorvovanInfo.driveCrash.ToString();
        }
        else if (tbInfo == TabInfo.Tab_Flight)
        {
            // Same split as the drive branch, applied to the flight counter; 59,000 gives "59
            // Sec".
            ulong flightSecond = GlobalInstance.Instance.lorvovanInfo.flightTime / 1000;
            uint hour = (uint)(flightSecond / 3600);
            uint min = (uint)((flightSecond % 3600) / 60);
            uint sec = (uint)((flightSecond % 3600) % 60);

            if (hour == 0 && min == 0)
            {
                flightTimeLabel.text = sec.ToString() + " Sec";
            }
            else if (hour == 0)
            {
                flightTimeLabel.text = string.Format("{0} Min {1} Sec", min.ToString(), sec.ToString());
            }
            else
            {
                flightTimeLabel.text = string.Format("{0} Hour {1} Min {2} Sec", hour.ToString(), min.ToString(), sec.ToString());
            }
            flightTakeoffLabel.text = GlobalInstance.Instance.lorvovanInfo.flightTakeoff.ToString();
            flightLandingLabel.text = GlobalInstance.Instance.lorvovanInfo.flightLanding.ToString();
            flightCrashLabel.text = GlobalInstance.Instance.lorvovanInfo.flightCrash.ToString();
        }
        else if (tbInfo == TabInfo.Tab_Sensor)
        {
            sensorGyroOn.SetActive(true);
            sensorGyroOff.SetActive(false);

            sensorCameraOn.SetActive(true);
            sensorCameraOff.SetActive(false);
             
            sensorPressureOn.SetActive(true);
            sensorPressureOff.SetActive(false);
        }
    }

    void SetTransform(Transform trans)
    {
        trans.parent = trUiRoot;
        trans.localScale = new Vector3(1, 1, 1);
        trans.localPosition = new Vector3(0, 0, 0);
    }
#endregion

#region Load Scene

    IEnumerator WaitLoadScene()
    {
        while (isDataLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        if (GlobalInstance.Instance.IsLogin)
        {
            // The indexer throws KeyNotFoundException if the user's level is not in the table, for
            // example when the level bundle failed to load. That ends the coroutine before any
            // label below, the firmware label included, is set.
            uint exp = levelDataDic[(int)GlobalInstance.Instance.m_Login.UserLv];
            int hour = 0;
            int min = 0;

            infoNickLabel.text = GlobalInstance.Instance.m_Login.NickName;
            
            infoLevelLabel.text = GlobalInstance.Instance.m_Login.UserLv.ToString();
            // Shown as current exp over the table value for the user's level, for example "120 /
            // 300".
            infoExpLabel.text = GlobalInstance.Instance.m_Login.UserExp.ToString() + " / " + exp.ToString();
            // The record format string takes wins, losses and draws as arguments {0}, {1} and {2},
            // in that order.
            infoRecordLabel.text = string.Format(textManager.GetString((int)TextMyInfo.TextMyInfo_Record), GlobalInstance.Instance.m_Login.BattleWin, GlobalInstance.Instance.m_Login.BattleLose, GlobalInstance.Instance.m_Login.BattleDraw);
            
            // The stored time is split by 60 into the two values of the time format string, so 135
            // gives 2 and 15.
            hour = (int)(GlobalInstance.Instance.m_Login.FlightTime / 60);
            min = (int)(GlobalInstance.Instance.m_Login.FlightTime % 60);
            infoFlightTimeLabel.text = string.Format(textManager.GetString((int)TextMyInfo.TextMyinfo_Time), hour, min);

            hour = (int)(GlobalInstance.Instance.m_Login.DriveTime / 60);
            min = (int)(GlobalInstance.Instance.m_Login.DriveTime % 60);
            infoDriveTimeLabel.text = string.Format(textManager.GetString((int)TextMyInfo.TextMyinfo_Time), hour, min);
        }

        if (PairingManager.instance.FirmwareUpdateMainInfomation != null && PairingManager.instance.FirmwareUpdateSubInfomation != null)
        {
            // The version reads main image version, then a dot, then sub image version, and needs
            // both info objects.
            infoFirmVerLabel.text = PairingManager.instance.FirmwareUpdateMainInfomation.imageVersion + "." + PairingManager.instance.FirmwareUpdateSubInfomation.imageVersion;
        }
        else
        {
            // When either firmware info object is missing, a placeholder is shown and the lookup
            // is sent again. This method sets the label only this once.
            infoFirmVerLabel.text = "?";
            PairingManager.instance.SendBLELookup();
        }
    }

#endregion
}
