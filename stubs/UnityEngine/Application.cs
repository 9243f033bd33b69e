// Stands in for the Unity engine: Application, Screen, Handheld and GL, with settings the host may change.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        Japanese = 22,
        Korean = 23
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        static string s_PersistentDataPath;
        static string s_StreamingAssetsPath;
        static string s_DataPath;

        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static string version = "1.0";
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Settable; by default a temp folder made on first use.
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "lorvovan-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                    Directory.CreateDirectory(s_PersistentDataPath);
                }
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { return s_StreamingAssetsPath ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
            set { s_StreamingAssetsPath = value; }
        }

        public static string dataPath
        {
            get { return s_DataPath ?? AppContext.BaseDirectory.TrimEnd('/', '\\'); }
            set { s_DataPath = value; }
        }

        public static int loadedLevel { get { return EngineHost.s_LoadedLevel; } }

        public static void LoadLevel(string name)
        {
            EngineHost.RequestLevel(name);
        }

        public static void LoadLevel(int index)
        {
            EngineHost.RequestLevel(EngineHost.LevelName(index));
        }

        public static void Quit()
        {
            // This only logs and raises the host's QuitRequested flag, whereas Unity closes the
            // player.
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // This only logs, whereas Unity hands the URL to the operating system to open.
            Debug.Log("Application.OpenURL: " + url);
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        Landscape = 3
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Handheld.Vibrate");
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }
    }

    public static class GL
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void RenderEvent(int eventID);

        // Runs the plugin's render function, then takes back the textures it may have written.
        public static void IssuePluginEvent(IntPtr callback, int eventID)
        {
            if (callback == IntPtr.Zero)
                return;
            // The render function runs at once on the calling thread, whereas Unity queues it for
            // the render thread.
            Marshal.GetDelegateForFunctionPointer<RenderEvent>(callback)(eventID);
            Texture2D.ReadBackNative();
        }
    }
}
