// Stand-in for the app's Android activity (com.unity3d.player.UnityPlayer.currentActivity) as
// the native bridge (LanneBex.Etc.ADMainBridge) calls it: files, permissions, sensors, voice
// recognition, a DroneFighter serial controller, network state and vibration. Callbacks go back the Unity way, by UnitySendMessage
// to the named GameObject on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Stubs.Devices
{
    public class AndroidActivity
    {
        public const string JavaName = "com.unity3d.player.UnityPlayer.currentActivity";

        // Android API level that getAndroidOs reports.
        public int OsVersion = 30;

        // Sensors started, by kind ("accel", "angle", "gyro"), with the object to report to.
        readonly Dictionary<string, string> sensors = new Dictionary<string, string>();

        string voiceObject;
        bool listening;
        bool repeatVoice;

        // Vibrations asked for, in milliseconds, oldest first.
        public readonly List<float> Vibrations = new List<float>();

        /// <summary>Registers a new activity with the engine stand-in and returns it.</summary>
        public static AndroidActivity Register()
        {
            AndroidActivity activity = new AndroidActivity();
            EngineHost.RegisterAndroidPlugin(JavaName, activity);
            return activity;
        }

        static string FullPath(string name)
        {
            return Path.IsPathRooted(name) ? name : Path.Combine(Application.persistentDataPath, name);
        }

        // Native messages: "<count>:" then "<length>:<text>" per value.
        static string Format(params string[] values)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(values.Length).Append(':');
            foreach (string v in values)
            {
                sb.Append(v.Length).Append(':').Append(v);
            }
            return sb.ToString();
        }

        static void Send(string objectName, string method, string message)
        {
            EngineHost.UnitySendMessage(objectName, method, message);
        }

        #region files

        public int isFileExist(string name)
        {
            return File.Exists(FullPath(name)) ? 1 : 0;
        }

        public byte[] loadFile(string name)
        {
            string path = FullPath(name);
            if (!File.Exists(path))
                return null;
            byte[] data = File.ReadAllBytes(path);
            Debug.Log("[activity] loadFile " + path + " (" + data.Length + " bytes)");
            return data;
        }

        public int saveFile(string name, byte[] data)
        {
            try
            {
                string path = FullPath(name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
                Debug.Log("[activity] saveFile " + path + " (" + data.Length + " bytes)");
                return 1;
            }
            catch (IOException e)
            {
                Debug.Log("saveFile " + name + " : " + e.Message);
                return 0;
            }
        }

        #endregion

        #region permissions (all granted)

        public int checkBluetoothPermission() { return 1; }
        public int checkCameraPermission() { return 1; }
        public int checkVoicePermission() { return 1; }

        public void requestBluetoothPermissions(string objectName) { Send(objectName, "OnRequestPermissionsResult", "1"); }
        public void requestCameraPermissions(string objectName) { Send(objectName, "OnRequestPermissionsResult", "1"); }
        public void requestVoicePermission(string objectName) { Send(objectName, "OnRequestPermissionsResult", "1"); }

        #endregion

        #region device state

        public int getAndroidOs() { return OsVersion; }

        public int isBluetoothOn() { return 1; }

        public int setBluetooth(bool isEnabled) { return 1; }

        // The phone's network state, as the host sets it (not this machine's).
        public bool NetworkOn = true;

        public int IsNetworkOn()
        {
            return NetworkOn ? 1 : 0;
        }

        public void setVibrate(string millisecond)
        {
            Vibrations.Add(Convert.ToSingle(millisecond));
            Debug.Log("[activity] vibrate " + millisecond + " ms");
        }

        #endregion

        #region google sign-in (never signed in)

        public int IsGoogleLogin() { return 0; }

        public void googleLogin(string objectName) { Send(objectName, "OnGoogleLogin", Format("none")); }

        #endregion

        #region sensors

        public void initSensor() { }

        public void startAccelSensor(string objectName) { sensors["accel"] = objectName; }
        public void startAngleSensor(string objectName) { sensors["angle"] = objectName; }
        public void startGyroSensor(string objectName) { sensors["gyro"] = objectName; }

        public void stopSensor() { sensors.Clear(); }

        public bool IsSensorOn(string kind) { return sensors.ContainsKey(kind); }

        /// <summary>Host side: a sensor reading, sent on if that sensor is started.</summary>
        public void PushSensor(string kind, float x, float y, float z)
        {
            string objectName;
            if (!sensors.TryGetValue(kind, out objectName))
                return;

            string method = kind == "accel" ? "OnChangeSensorAccel" : kind == "angle" ? "OnChangeSensorAngle" : "OnChangeSensorGyro";
            Send(objectName, method, Format(x.ToString(), y.ToString(), z.ToString()));
        }

        #endregion

        #region DroneFighter serial controller (fed by the host)

        // Whether a DroneFighter controller is plugged in; none unless the host attaches one.
        public bool DroneFighterAttached;
        string droneFighterObject;

        public int isDroneFighterAvailable(string objectName) { return DroneFighterAttached ? 1 : 0; }
        public void startDroneFighterControl(string objectName) { droneFighterObject = DroneFighterAttached ? objectName : null; }
        public void stopDroneFighterControl() { droneFighterObject = null; }

        public bool IsDroneFighterStarted { get { return droneFighterObject != null; } }

        /// <summary>
        /// Host side: one serial report of the controller, its fields in order (the code reads the event
        /// at 1 and the sticks at 3 to 6, raw -128..127); a single field reports it unplugged. Sent as
        /// ReceiveSerialData while control is started.
        /// </summary>
        public void PushSerial(params string[] fields)
        {
            if (droneFighterObject == null)
                return;
            string objectName = droneFighterObject;
            if (fields.Length == 1)
            {
                DroneFighterAttached = false;
                droneFighterObject = null;
            }
            Send(objectName, "ReceiveSerialData", Format(fields));
        }

        #endregion

        #region voice recognition (fed by the host)

        public int recognitionAvailable() { return 1; }

        public void createVoice(string objectName) { voiceObject = objectName; }

        public void startVoice() { listening = true; }

        public void startRepeatVoice() { repeatVoice = true; listening = true; }

        public void stopRepeatVoice() { repeatVoice = false; listening = false; }

        public void stopVoice(bool isDestroy)
        {
            listening = false;
            if (isDestroy)
                voiceObject = null;
        }

        public bool IsListening { get { return listening; } }

        /// <summary>Host side: what was heard, best candidate first. Sent only while listening.</summary>
        public void Hear(params string[] candidates)
        {
            if (!listening || voiceObject == null)
                return;

            listening = repeatVoice;
            Send(voiceObject, "VoiceResult", Format(candidates));
        }

        #endregion
    }
}
