/*
 * Offers platform services through one persistent singleton that forwards each call to an
 * ADMainBridge: permissions, Google login, motion sensors, voice recognition, vibration, serial
 * control data and file storage. Requests that expect a reply store a callback and pass this
 * GameObject's name. Replies arrive through public methods such as OnGoogleLogin or VoiceResult,
 * whose string argument ParseMessage splits into fields before the stored callback runs. While no
 * bridge exists, every forwarding method returns a neutral value (nothing, false, 0, -1 or null).
 */
using System;
using UnityEngine;

namespace LanneBex.Etc
{
public class NativeMainBridge : MonoBehaviour
{
    // Saved-setting codes (SecurityPlayerPrefs defaults). Pairing: 2 is Wi-Fi.
    public enum ConnectType { DEVICE = 1 }
    // Control types: 1 is motion, 2 the joystick.
    public enum DriveControlType { Type1 = 1, ARM = 2 }
    public enum FlightControlType { MODE_TWO = 2 }
    // Stick layouts (Joystick, FollowMeFlightController): the numbers the controllers test with == 1 / == 2.
    public enum DriveControlMode { Mode1 = 1, Mode2 = 2 }
    public enum FlightControlMode { Mode1 = 1 }
    // Flight mode: 1 is RC (2 absolute).
    public enum LorvovanMode { FLIGHT = 1 }
    // Camera: 1 HD, 2 VGA, 3 SD.
    public enum Resolution { LOW = 3 }
    // Voice commands: 9 marks registration done, so ON asks for it.
    public enum VoiceRegist { ON = 1 }

    static private NativeMainBridge _instance = null;
    private ADMainBridge bridge;

    private static object _lock = new object();
    /// <summary>
    /// Finds an existing component or creates a "Main Bridge" GameObject, then calls init on every
    /// access; the lock keeps two threads from creating it at once.
    /// </summary>
    public static NativeMainBridge Instance
    {
        get
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(NativeMainBridge)) as NativeMainBridge;

                    if (_instance == null)
                    {
                        GameObject bridgeObject = new GameObject("Main Bridge");
                        _instance = bridgeObject.AddComponent<NativeMainBridge>();
                    }
                }
                _instance.init();

                return _instance;
            }
        }
    }

    /// <summary>
    /// Static, so only the first init of any instance creates an ADMainBridge and marks its
    /// GameObject DontDestroyOnLoad; a later component's init returns early and leaves its bridge
    /// null.
    /// </summary>
    private static bool _isInitComplete = false;

    public void init()
    {
        if (_isInitComplete == true)
            return;

        _isInitComplete = true;
        bridge = new ADMainBridge();
        bridge.init();

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Sets up a component placed in a scene even if Instance is never read.
    /// </summary>
    private void Awake()
    {
        init();
    }

    #region -------------------------------- permissions --------------------------------

    public void BluetoothRequestPermissions(Action<string> action)
    {
        if (bridge == null) return;
        // Only one permission callback is kept, so a new request of any kind replaces one still
        // pending.
        permissionsResultAction = action;
        bridge.BluetoothRequestPermissions(gameObject.name);
    }

    public void CameraRequestPermissions(Action<string> action)
    {
        if (bridge == null) return;
        permissionsResultAction = action;
        bridge.CameraRequestPermissions(gameObject.name);
    }

    public void VoiceRequestPermissions(Action<string> action)
    {
        if (bridge == null) return;
        permissionsResultAction = action;
        bridge.VoiceRequestPermissions(gameObject.name);
    }

    public bool CheckBluetoothPermission()
    {
        if(bridge == null) return false;
        return bridge.CheckBluetoothPermission();
    }

    public bool CheckCameraPermission()
    {
        if (bridge == null) return false;
        return bridge.CheckCameraPermission();
    }

    public bool CheckVoicePermission()
    {
        if (bridge == null) return false;
        return bridge.CheckVoicePermission();
    }
    #endregion
    
    #region parsing messages
    /// <summary>
    /// Reads one token of the form "&lt;length&gt;:&lt;text&gt;" at startIndex and reports in
    /// stopIndex where the next one begins. Example: for "5:hello3:abc" at 0, the ':' is at 1, the
    /// token is "hello" and stopIndex = 1 + 1 + 5 + 0 = 7, where "3:abc" starts.
    /// </summary>
    private string getToken(string currentString, int startIndex, out int stopIndex)
    {
        string rValue = string.Empty;
        int length = 0;

        try
        {
            // 공통 문자열 생성
            string rest = currentString.Substring(startIndex);

            // 문자열 길이값 가져옴
            length = rest.IndexOf(":");
            if (length < 0)
            {
                // Without a ':' the token is empty and stopIndex moves forward by one.
                length = 0;
            }
            else
            {
                string numString = rest.Substring(0, length);
                int tokenLength = int.Parse(numString);
                rValue = rest.Substring(length + 1, tokenLength);
            }
        }
        catch (System.Exception e)
        {
            // On a bad length or a token running past the end, rValue stays empty and stopIndex
            // still moves past the ':'.
            Debug.Log("2. e : " + e.Message);
        }

        stopIndex = length + 1 + rValue.Length + startIndex;

        return rValue;
    }
    #endregion


    public int GetOsVersion()
    {
        if (bridge == null) return 0;
        return bridge.GetOsVersion();
    }

    #region -------------------------------- google api --------------------------------

    public void GoogleLogin(Action<string[]> action)
    {
        if (bridge == null) return;
        googleLoginAction = action;
        bridge.GoogleLogin(gameObject.name);
    }

    public void InitSensor()
    {
        if (bridge == null) return;
        bridge.InitSensor();
    }

    public bool IsDroneFighterAvailable()
    {
        if (bridge == null) return false;
        return bridge.IsDroneFighterAvailable(gameObject.name);
    }

    /// <summary>
    /// Returns -1 without a bridge; otherwise whatever ADMainBridge reports.
    /// </summary>
    public int IsFileExist(string _name)
    {
        if (bridge == null) return -1;
        return bridge.IsFileExist(_name);
    }

    public bool IsGoogleLogin()
    {
        if (bridge == null) return false;
        return bridge.IsGoogleLogin();
    }

    public bool IsNetworkOn()
    {
        if (bridge == null) return false;
        return bridge.IsNetworkOn();
    }

    public bool IsVoiceAvailable()
    {
        if (bridge == null) return false;
        return bridge.IsVoiceAvailable();
    }

    public void OnChangeSensorAccel(string message)
    {
        string[] values = ParseMessage(message);
        if (null != accelSensorChangedAction) accelSensorChangedAction(values);
    }

    public void OnChangeSensorAngle(string message)
    {
        string[] values = ParseMessage(message);
        if (null != angleSensorChangedAction) angleSensorChangedAction(values);

    }

    public void OnChangeSensorGyro(string message)
    {
        string[] values = ParseMessage(message);
        if (null != gyroSensorChangedAction) gyroSensorChangedAction(values);

    }

    public void OnGoogleLogin(string message)
    {
        string[] values = ParseMessage(message);
        if (null != googleLoginAction) googleLoginAction(values);
    }

    /// <summary>
    /// Passed on unparsed, unlike the other replies.
    /// </summary>
    public void OnRequestPermissionsResult(string message)
    {
        if (null != permissionsResultAction) permissionsResultAction(message);
    }

    /// <summary>
    /// Splits "&lt;count&gt;:" followed by count length-prefixed tokens. Example: "2:5:hello3:abc"
    /// gives count 2, then "hello" read from index 2 (next index 9) and "abc". A message with no
    /// ':' makes the first Substring throw, since only getToken catches errors.
    /// </summary>
    private string[] ParseMessage(string message)
    {
        int startIndex = 0;

        int lengthIndex = message.IndexOf(":");
        string numString = message.Substring(0, lengthIndex);
        int count = int.Parse(numString);
        string[] values = new string[count];
        startIndex = lengthIndex + 1;

        for (int i = 0; i < count; i++)
        {
            values[i] = getToken(message, startIndex, out startIndex);
        }

        return values;
    }


    #endregion

    #region -------------------------------- external storage --------------------------------

    public int SaveFile(string _name, byte[] pData)
    {
        if (bridge == null) return -1;

        return bridge.SaveFile(_name, pData);
    }

    public byte[] LoadFile(string _name)
    {
        if (bridge == null) return null;
        return bridge.LoadFile(_name);
    }

    /// <summary>
    /// Set by the matching Start or request method and invoked by the receiving methods; when one
    /// is null its reply is parsed and then dropped.
    /// </summary>
    public Action<string[]> accelSensorChangedAction                        = null;
    public Action<string[]> angleSensorChangedAction                        = null;
    public Action<string[]> gyroSensorChangedAction                         = null;
    public Action<string[]> ReceiveSerialDataAction                         = null;

    public Action<string[]> googleLoginAction                               = null;
    public Action<string>   permissionsResultAction                         = null;


    #endregion


    #region -------------------------------- main voice --------------------------------

    

    /// <summary>
    /// StartVoice and StartRepeatVoice take no callback, so speech results reach a caller only
    /// after CreateVoice has stored one.
    /// </summary>
    public void CreateVoice(Action<string[]> action)
    {
        if (bridge == null) return;
        m_SpeechResultAction = action;
        bridge.CreateVoice(gameObject.name);
    }

    public Action<string[]> m_SpeechResultAction = null;
    public void VoiceResult(string message)
    {
        string[] values = ParseMessage(message);
        if (null != m_SpeechResultAction) m_SpeechResultAction(values);
    }

    public void ReceiveSerialData(string message)
    {
        string[] values = ParseMessage(message);
        if (null != ReceiveSerialDataAction) ReceiveSerialDataAction(values);
    }


    public void StartRepeatVoice()
    {
        if (bridge == null) return;
        bridge.StartRepeatVoice();
    }

    public void StartVoice()
    {
        if (bridge == null) return;
        bridge.StartVoice();
    }

    public void StopRepeatVoice()
    {
        if (bridge == null) return;
        bridge.StopRepeatVoice();
    }

    public void StopVoice(bool isDestroy)
    {
        if (bridge == null) return;
        bridge.StopVoice(isDestroy);
    }

    #endregion


    #region -------------------------------- sensor --------------------------------

    public void StartAccelSensor(Action<string[]> action)
    {
        if (bridge == null) return;
        accelSensorChangedAction = action;
        bridge.StartAccelSensor(this.gameObject.name);
    }

    public void StartAngleSensor(Action<string[]> action)
    {
        if (bridge == null) return;
        angleSensorChangedAction = action;
        bridge.StartAngleSensor(this.gameObject.name);
    }

    /// <summary>
    /// Serial data from the native side arrives through ReceiveSerialData and is passed to this
    /// callback.
    /// </summary>
    public void StartDroneFighterControl(Action<string[]> action)
    {
        if (bridge == null) return;
        ReceiveSerialDataAction = action;
        bridge.StartDroneFighterControl(this.gameObject.name);
    }

    public void StartGyroSensor(Action<string[]> action)
    {
        if (bridge == null) return;
        gyroSensorChangedAction = action;
        bridge.StartGyroSensor(this.gameObject.name);
    }

    public void StopDroneFighterControl()
    {
        if (bridge == null) return;
        bridge.StopDroneFighterControl();
    }

    public void StopSensor()
    {
        if (bridge == null) return;
        bridge.StopSensor();
    }

    public void Vibrate(float millisecond)
    {
        if (bridge == null) return;
        bridge.Vibrate(millisecond);
    }

    #endregion
}
}
