// Stands in for the Unity engine: GameObject with a live registry of scene objects, components and activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        // Every object of the running scene in creation order; prefabs (assets) are not in it.
        static readonly List<GameObject> s_Scene = new List<GameObject>();

        readonly Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_InScene;
        internal bool m_DontDestroyOnLoad;

        public int layer;
        /// <summary>
        /// Any string can be set as the tag in this stub, unlike Unity, which throws when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
            : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, true)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (inScene)
            {
                m_InScene = true;
                s_Scene.Add(this);
            }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed)
                    return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        // True when the object takes part in the frame loop.
        internal bool IsLive { get { return m_InScene && activeInHierarchy; } }

        internal static List<GameObject> SceneObjects()
        {
            return new List<GameObject>(s_Scene);
        }

        internal List<Component> ComponentsSnapshot()
        {
            return new List<Component>(m_Components);
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
                return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            bool isLive = IsLive;
            if (wasLive != isLive)
                HierarchyLiveChanged(isLive);
        }

        // Runs Awake/OnEnable or OnDisable down the part of the hierarchy whose state changed.
        internal void HierarchyLiveChanged(bool live)
        {
            if (m_Destroyed)
                return;
            foreach (Component c in ComponentsSnapshot())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.m_Destroyed)
                    continue;
                if (live)
                    b.OnBecameLive();
                else
                    b.OnBecameDead();
            }
            foreach (Transform child in new List<Transform>(m_Transform.m_Children))
                if (child.gameObject.m_ActiveSelf)
                    child.gameObject.HierarchyLiveChanged(live);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent req = (RequireComponent)attr;
                foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null)
                        AddComponent(t);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null && IsLive)
                b.OnBecameLive();
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T)
                    found.Add((T)(object)c);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        // This object first, then its children depth first; inactive ones only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T)
                    found.Add((T)(object)c);
            foreach (Transform child in m_Transform.m_Children)
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            // This stub walks all parents, inactive ones included, unlike Unity, whose
            // GetComponentInParent by default returns only components on active objects.
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }

        internal void DestroyComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
                b.OnDestroyed(IsLive);
            c.m_Destroyed = true;
            m_Components.Remove(c);
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls the method on every script of this object (private ones too); inactive objects get nothing.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in ComponentsSnapshot())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed && Messages.Send(mb, methodName, value))
                        received = true;
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----

        // Finds an active scene object by name, or by an "A/B" path ("/A/B": A must be a root).
        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in s_Scene)
                    if (go.name == name && go.activeInHierarchy)
                        return go;
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in s_Scene)
            {
                if (go.name != first || (rootOnly && go.transform.parent != null))
                    continue;
                Transform t = rest == null ? go.transform : go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }

        // ---- engine side ----

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                    continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = clone;
                if (c is Behaviour)
                    ((Behaviour)nc).m_Enabled = ((Behaviour)c).m_Enabled;
                clone.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject cc = CloneHierarchy(child.gameObject, map);
                cc.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(cc.transform);
            }
            return clone;
        }

        // Brings a cloned hierarchy into the scene: registers it, then Awake/OnEnable where active.
        internal void ActivateClone()
        {
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(all);
            foreach (GameObject go in all)
            {
                go.m_InScene = true;
                s_Scene.Add(go);
            }
            if (IsLive)
                HierarchyLiveChanged(true);
        }

        // Takes a hierarchy out of the scene (a prefab asset): no frames, not found.
        internal void RemoveFromScene()
        {
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour)
                        ((MonoBehaviour)c).StopEverything();
                go.m_InScene = false;
                s_Scene.Remove(go);
            }
        }

        internal void CollectHierarchy(List<GameObject> all)
        {
            all.Add(this);
            foreach (Transform child in m_Transform.m_Children)
                child.gameObject.CollectHierarchy(all);
        }

        internal void DestroyGameObject()
        {
            if (m_Destroyed)
                return;
            if (IsLive)
                HierarchyLiveChanged(false);
            List<GameObject> all = new List<GameObject>();
            CollectHierarchy(all);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.ComponentsSnapshot())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null)
                        b.OnDestroyed(false);
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
                s_Scene.Remove(go);
            }
            Transform p = m_Transform.m_Parent;
            if (p != null)
            {
                p.m_Children.Remove(m_Transform);
                m_Transform.m_Parent = null;
            }
        }

        // Unity's level load: every root not kept by DontDestroyOnLoad goes.
        internal static void UnloadScene()
        {
            foreach (GameObject go in SceneObjects())
                if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad)
                    DestroyNow(go);
        }

        internal static void DestroyAll()
        {
            foreach (GameObject go in SceneObjects())
                if (!go.m_Destroyed && go.transform.parent == null)
                    DestroyNow(go);
            s_Scene.Clear();
        }
    }
}
