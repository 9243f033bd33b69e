// Stands in for the Unity engine: the host side (not a Unity API) that runs frames and feeds the stand-in.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static class EngineHost
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
            public bool cancelled;
        }

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static readonly ConcurrentQueue<string[]> s_Messages = new ConcurrentQueue<string[]>();
        static readonly Dictionary<string, object> s_Plugins = new Dictionary<string, object>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static bool s_EncodingsRegistered;

        static EngineHost()
        {
            RegisterEncodings();
        }

        // Also when the stand-in assembly loads, before any engine class is touched.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void OnAssemblyLoad()
        {
            RegisterEncodings();
        }

        // Unity's Mono knows the legacy code pages (EUC-KR 51949 ...); .NET needs the provider registered.
        internal static void RegisterEncodings()
        {
            if (s_EncodingsRegistered)
                return;
            s_EncodingsRegistered = true;
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        // ---- frames ----

        public static float FrameTime = 1f / 30f;

        internal static double PreciseTime { get { return Time.s_Time; } }

        public static void Frame()
        {
            Time.s_FrameCount++;
            // Every frame lasts exactly FrameTime, 1/30 s by default, however long the work took.
            Time.s_DeltaTime = FrameTime;
            Time.s_Time += FrameTime;
            WebCamTexture.NoteFrame();

            RunDestroys();
            DeliverMessages();
            RunPosted();

            foreach (MonoBehaviour mb in LiveScripts())
            {
                if (mb.m_Enabled && !mb.m_Started && !mb.m_Destroyed && mb.gameObject.IsLive)
                {
                    mb.m_Started = true;
                    Messages.Call(mb, "Start");
                }
            }
            // FixedUpdate and Physics.Step run exactly once per frame with the frame's length;
            // Unity runs zero or more fixed steps per frame at its own fixed timestep.
            CallAll("FixedUpdate");
            Physics.Step(FrameTime);
            ResumeCoroutines(Coroutine.Wait.FixedUpdate);
            CallAll("Update");
            ResumeCoroutines(Coroutine.Wait.NextFrame);
            RunInvokes();
            CallAll("LateUpdate");
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            Input.EndFrame();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                Frame();
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            if (condition())
                return true;
            for (int i = 0; i < maxFrames; i++)
            {
                Frame();
                if (condition())
                    return true;
            }
            return false;
        }

        public static void Advance(float seconds)
        {
            double end = Time.s_Time + seconds - 1e-6;
            if (FrameTime <= 0f)
                throw new InvalidOperationException("FrameTime must be positive");
            while (Time.s_Time < end)
                Frame();
        }

        static List<MonoBehaviour> LiveScripts()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.SceneObjects())
            {
                if (!go.IsLive)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                        list.Add(mb);
                }
            }
            return list;
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in LiveScripts())
                if (mb.CanUpdate)
                    Messages.Call(mb, message);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(c);
            c.Step();
            if (c.m_Done)
                s_Coroutines.Remove(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && (match == null || match(c)))
                {
                    c.m_Done = true;
                    s_Coroutines.Remove(c);
                }
            }
        }

        static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.m_InScene)
                {
                    s_Coroutines.Remove(c);
                    continue;
                }
                bool resume;
                switch (c.m_Wait)
                {
                    case Coroutine.Wait.EndOfFrame:
                        resume = phase == Coroutine.Wait.EndOfFrame;
                        break;
                    case Coroutine.Wait.FixedUpdate:
                        resume = phase == Coroutine.Wait.FixedUpdate && Time.frameCount > c.m_YieldFrame;
                        break;
                    case Coroutine.Wait.Seconds:
                        resume = phase == Coroutine.Wait.NextFrame && Time.s_Time + 1e-6 >= c.m_ResumeAt;
                        break;
                    case Coroutine.Wait.Until:
                        resume = phase == Coroutine.Wait.NextFrame && Time.frameCount > c.m_YieldFrame && c.m_Until();
                        break;
                    default:
                        resume = phase == Coroutine.Wait.NextFrame && Time.frameCount > c.m_YieldFrame;
                        break;
                }
                if (!resume)
                    continue;
                c.Step();
                if (c.m_Done)
                    s_Coroutines.Remove(c);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner;
            e.method = method;
            e.due = Time.s_Time + time;
            e.repeat = repeat;
            s_Invokes.Add(e);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method))
                    e.cancelled = true;
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.cancelled || Time.s_Time + 1e-6 < e.due)
                    continue;
                if (e.owner.m_Destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.repeat > 0f)
                    e.due += e.repeat;
                else
                    e.cancelled = true;
                System.Reflection.MethodInfo m = Messages.Find(e.owner.GetType(), e.method, null);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Messages.Invoke(e.owner, m, null);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        // ---- delayed Destroy ----

        internal static void ScheduleDestroy(Object obj, double at)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, at));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> d in s_Destroys.ToArray())
            {
                if (Time.s_Time + 1e-6 >= d.Value)
                {
                    s_Destroys.Remove(d);
                    Object.DestroyNow(d.Key);
                }
            }
        }

        // ---- native callbacks ----

        // Thread-safe; delivered on the next Frame as GameObject.Find(objectName).SendMessage(method, message).
        public static void UnitySendMessage(string objectName, string method, string message)
        {
            s_Messages.Enqueue(new string[] { objectName, method, message });
        }

        static void DeliverMessages()
        {
            string[] m;
            while (s_Messages.TryDequeue(out m))
            {
                GameObject go = GameObject.Find(m[0]);
                if (go == null)
                {
                    Debug.Log("UnitySendMessage: object " + m[0] + " not found (" + m[1] + ")");
                    continue;
                }
                go.SendMessage(m[1], m[2]);
            }
        }

        // ---- work from other threads ----

        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();

        // Thread-safe; the action runs on the next Frame, before the scripts' Update (socket events).
        public static void Post(Action action)
        {
            s_Posted.Enqueue(action);
        }

        static void RunPosted()
        {
            Action a;
            while (s_Posted.TryDequeue(out a))
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // ---- addresses ----

        // Fixed host in the code (203.0.113.10, 192.168.100.1 ...) -> host to use instead; empty by default.
        // Applied where the stand-ins open connections (WWW, AsyncSocket). A value may carry a port
        // ("127.0.0.1:8080"): WWW uses it for the code's port-less URLs; socket callers give their own port.
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>();

        internal static string MapHost(string host)
        {
            string mapped;
            if (host == null || !HostMap.TryGetValue(host, out mapped))
                return host;
            int colon = mapped.IndexOf(':');
            return colon > 0 ? mapped.Substring(0, colon) : mapped;
        }

        // Only this machine is ever contacted: a host that HostMap does not send here is refused.
        internal static bool IsThisMachine(string host)
        {
            System.Net.IPAddress address;
            return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || (System.Net.IPAddress.TryParse(host, out address) && System.Net.IPAddress.IsLoopback(address));
        }

        internal static int MapPort(string host, int port)
        {
            string mapped;
            if (host == null || !HostMap.TryGetValue(host, out mapped))
                return port;
            int colon = mapped.IndexOf(':');
            return colon > 0 ? int.Parse(mapped.Substring(colon + 1)) : port;
        }

        // ---- levels ----

        public static string RequestedLevel;
        public static event Action<string> LevelRequested;
        public static string[] LevelNames;
        public static bool QuitRequested;

        internal static int s_LoadedLevel;

        /// <summary>
        /// Unlike Unity's LoadLevel, no scene changes here: the name is stored, logged and handed
        /// to LevelRequested, and the level loads only when the host calls SetLoadedLevel.
        /// </summary>
        internal static void RequestLevel(string name)
        {
            RequestedLevel = name;
            Debug.Log("Application.LoadLevel: " + name);
            Action<string> handler = LevelRequested;
            if (handler != null)
                handler(name);
        }

        internal static string LevelName(int index)
        {
            if (LevelNames != null && index >= 0 && index < LevelNames.Length && LevelNames[index] != null)
                return LevelNames[index];
            return index.ToString();
        }

        // A level load as Unity does it: every object not kept by DontDestroyOnLoad goes, then the
        // level's index and name are what Application.loadedLevel/loadedLevelName report.
        public static void SetLoadedLevel(int index, string name)
        {
            GameObject.UnloadScene();
            // Only the index is stored; the name argument is not kept.
            s_LoadedLevel = index;
        }

        // ---- Android plugins ----

        public static void RegisterAndroidPlugin(string javaName, object plugin)
        {
            lock (s_Plugins)
                s_Plugins[javaName] = plugin;
        }

        internal static bool TryGetPlugin(string javaName, out object plugin)
        {
            lock (s_Plugins)
                return s_Plugins.TryGetValue(javaName, out plugin);
        }

        // ---- resources ----

        public static string ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        // The prefab leaves the scene and becomes an asset, as a Unity prefab is. The path is a Resources
        // path, or a bundle's path as the code loads it (Path.Combine(BundlePath, "QuickMenu.unity3d")).
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            prefab.RemoveFromScene();
            s_Prefabs[path] = prefab;
        }

        internal static GameObject FindPrefab(string path)
        {
            GameObject go;
            return s_Prefabs.TryGetValue(path, out go) && go != null ? go : null;
        }

        // ---- camera ----

        public static void SetCameraFrame(Color32[] pixels, int width, int height)
        {
            WebCamTexture.SetFrame(pixels, width, height);
        }

        // ---- reset ----

        public static void Reset()
        {
            GameObject.DestroyAll();
            foreach (GameObject prefab in s_Prefabs.Values)
                Object.DestroyNow(prefab);
            s_Prefabs.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            string[] dropped;
            while (s_Messages.TryDequeue(out dropped))
            {
            }
            Action droppedAction;
            while (s_Posted.TryDequeue(out droppedAction))
            {
            }
            lock (s_Plugins)
                s_Plugins.Clear();
            RequestedLevel = null;
            QuitRequested = false;
            Time.s_Time = 0;
            Time.s_DeltaTime = 0f;
            Time.s_FrameCount = 0;
            Input.ResetAll();
            WebCamTexture.ResetAll();
            Physics.Reset();
        }
    }
}
