// Stands in for the Unity engine: MonoBehaviour (script messages by reflection, Invoke, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableSent;

        public bool useGUILayout = true;

        // ---- lifecycle (called by GameObject and the frame loop) ----

        internal override void OnBecameLive()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Messages.Call(this, "Awake");
            }
            if (m_Enabled && !m_EnableSent && !m_Destroyed && m_GameObject.IsLive)
            {
                m_EnableSent = true;
                Messages.Call(this, "OnEnable");
            }
        }

        internal override void OnBecameDead()
        {
            if (m_EnableSent)
            {
                m_EnableSent = false;
                Messages.Call(this, "OnDisable");
            }
            EngineHost.StopCoroutines(this, null);
        }

        internal override void EnabledChanged(bool enabled)
        {
            if (enabled && m_Awoken && !m_EnableSent)
            {
                m_EnableSent = true;
                Messages.Call(this, "OnEnable");
            }
            else if (!enabled && m_EnableSent)
            {
                m_EnableSent = false;
                Messages.Call(this, "OnDisable");
            }
        }

        internal override void OnDestroyed(bool wasLive)
        {
            if (m_EnableSent)
            {
                m_EnableSent = false;
                Messages.Call(this, "OnDisable");
            }
            StopEverything();
            if (m_Awoken)
                Messages.Call(this, "OnDestroy");
        }

        internal void StopEverything()
        {
            EngineHost.StopCoroutines(this, null);
            EngineHost.CancelInvokes(this, null);
        }

        // Update runs for enabled scripts of active scene objects once Start has run.
        internal bool CanUpdate { get { return m_Enabled && m_Started && !m_Destroyed && m_GameObject.IsLive; } }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineHost.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.CancelInvokes(this, methodName);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutineNamed(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = (IEnumerator)Messages.Invoke(this, m, value);
            return StartCoroutineNamed(routine, methodName);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this, null);
        }

        Coroutine StartCoroutineNamed(IEnumerator routine, string methodName)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine, methodName);
        }
    }

    // Finds and calls script methods by name, private ones and base-class ones too.
    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo[]> s_Cache = new Dictionary<string, MethodInfo[]>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            lock (s_Cache)
            {
                MethodInfo[] found;
                if (s_Cache.TryGetValue(key, out found))
                    return found;
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                            list.Add(m);
                }
                found = list.ToArray();
                s_Cache[key] = found;
                return found;
            }
        }

        // A one-parameter method that takes the value, else a parameterless one.
        internal static MethodInfo Find(Type type, string name, object value)
        {
            MethodInfo noArg = null;
            MethodInfo oneArg = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (noArg == null)
                        noArg = m;
                }
                else if (oneArg == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                {
                    oneArg = m;
                }
            }
            if (value != null)
                return oneArg ?? noArg;
            return noArg ?? oneArg;
        }

        internal static object Invoke(object target, MethodInfo m, object value)
        {
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Calls a parameterless message if the script has it; an IEnumerator Start runs as a coroutine.
        internal static void Call(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, null);
            if (m == null || m.GetParameters().Length != 0)
                return;
            object result = Invoke(target, m, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && name == "Start" && !target.m_Destroyed && target.gameObject.IsLive)
                EngineHost.StartCoroutine(target, routine, null);
        }

        internal static bool Send(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, value);
            if (m == null)
                return false;
            Invoke(target, m, value);
            return true;
        }
    }
}
