// Stands in for the Unity engine: Input, fed by the host (touches, acceleration, gyro, keys, axes, mouse, joysticks).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRate { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<string> s_ButtonsDown = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        // Host-set state; it stays until the host changes it.
        public static Touch[] touches = new Touch[0];
        public static Vector3 acceleration;
        public static Gyroscope gyro = new Gyroscope();
        public static Vector3 mousePosition;
        public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
        // Names of the connected joysticks (gamepads).
        public static string[] joystickNames = new string[0];

        public static int touchCount { get { return touches == null ? 0 : touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static string[] GetJoystickNames()
        {
            return joystickNames;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_KeysDown.Contains(key);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return s_ButtonsDown.Contains(buttonName);
        }

        /// <summary>
        /// An axis name that was never set gives 0 here, and an unknown button name gives false,
        /// unlike Unity, which throws for an axis or button not defined in the input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        // Host side: a key or button pressed counts as "down" during the next frame only.
        public static void PressKey(KeyCode key)
        {
            s_KeysDown.Add(key);
        }

        public static void PressButton(string buttonName)
        {
            s_ButtonsDown.Add(buttonName);
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            s_ButtonsDown.Clear();
        }

        internal static void ResetAll()
        {
            EndFrame();
            s_Axes.Clear();
            touches = new Touch[0];
            acceleration = Vector3.zero;
            gyro = new Gyroscope();
            mousePosition = Vector3.zero;
            deviceOrientation = DeviceOrientation.LandscapeLeft;
            joystickNames = new string[0];
        }
    }
}
