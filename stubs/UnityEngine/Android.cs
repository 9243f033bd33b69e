// Stands in for the Unity engine: AndroidJavaClass/AndroidJavaObject/AndroidJNI, calling the plugin objects
// the host registered (EngineHost.RegisterAndroidPlugin) by member name.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message)
            : base(message)
        {
        }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// This always returns 0 and attaches nothing, whereas Unity attaches the current thread to
        /// the Java VM and returns the JNI result code.
        /// </summary>
        public static int AttachCurrentThread()
        {
            return 0;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        internal readonly string m_ClassName;
        internal readonly object m_Target;

        // A registered Type is constructed with the arguments; any other registered object is the instance.
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            object plugin = Lookup(className);
            Type type = plugin as Type;
            m_Target = type != null ? Activator.CreateInstance(type, Unwrap(args)) : plugin;
        }

        internal AndroidJavaObject(string className, object target, bool wrap)
        {
            m_ClassName = className;
            m_Target = target;
        }

        internal static object Lookup(string className)
        {
            object plugin;
            if (!EngineHost.TryGetPlugin(className, out plugin))
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return plugin;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Convert<T>(Invoke(methodName, args));
        }

        /// <summary>
        /// Call and CallStatic both go through Invoke here. Either one picks the first method of
        /// that name, static or instance, whose parameters fit the arguments, while Unity's
        /// CallStatic reaches only static Java methods.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Convert<T>(Invoke(methodName, args));
        }

        public T Get<T>(string fieldName)
        {
            return Convert<T>(GetMember(fieldName));
        }

        public T GetStatic<T>(string fieldName)
        {
            object registered;
            if (EngineHost.TryGetPlugin(m_ClassName + "." + fieldName, out registered))
                return Convert<T>(registered);
            return Convert<T>(GetMember(fieldName));
        }

        public void Set<T>(string fieldName, T val)
        {
            SetMember(fieldName, val);
        }

        /// <summary>
        /// This releases nothing, whereas Unity's Dispose frees the underlying Java reference.
        /// </summary>
        public void Dispose()
        {
        }

        Type TargetType { get { return m_Target as Type ?? (m_Target != null ? m_Target.GetType() : null); } }
        object Instance { get { return m_Target is Type ? null : m_Target; } }

        object Invoke(string methodName, object[] args)
        {
            object[] plain = Unwrap(args ?? new object[0]);
            Type type = TargetType;
            if (type != null)
            {
                foreach (MethodInfo m in type.GetMethods(Members))
                {
                    if (m.Name != methodName || (!m.IsStatic && Instance == null))
                        continue;
                    object[] converted;
                    if (!TryConvertArgs(m.GetParameters(), plain, out converted))
                        continue;
                    try
                    {
                        return m.Invoke(m.IsStatic ? null : Instance, converted);
                    }
                    catch (TargetInvocationException e)
                    {
                        ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                    }
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + methodName + "' in class " + m_ClassName);
        }

        object GetMember(string name)
        {
            Type type = TargetType;
            if (type != null)
            {
                FieldInfo f = type.GetField(name, Members);
                if (f != null)
                    return f.GetValue(f.IsStatic ? null : Instance);
                PropertyInfo p = type.GetProperty(name, Members);
                if (p != null && p.CanRead)
                    return p.GetValue(p.GetGetMethod(true).IsStatic ? null : Instance);
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + m_ClassName);
        }

        void SetMember(string name, object value)
        {
            Type type = TargetType;
            object plain = value is AndroidJavaObject ? ((AndroidJavaObject)value).m_Target : value;
            if (type != null)
            {
                FieldInfo f = type.GetField(name, Members);
                if (f != null)
                {
                    f.SetValue(f.IsStatic ? null : Instance, plain);
                    return;
                }
                PropertyInfo p = type.GetProperty(name, Members);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(p.GetSetMethod(true).IsStatic ? null : Instance, plain);
                    return;
                }
            }
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no field with name='" + name + "' in class " + m_ClassName);
        }

        static object[] Unwrap(object[] args)
        {
            if (args == null)
                return new object[0];
            object[] plain = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                plain[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).m_Target : args[i];
            return plain;
        }

        static bool TryConvertArgs(ParameterInfo[] ps, object[] args, out object[] converted)
        {
            converted = null;
            if (ps.Length != args.Length)
                return false;
            object[] result = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type pt = ps[i].ParameterType;
                object a = args[i];
                if (a == null)
                {
                    if (pt.IsValueType)
                        return false;
                }
                else if (!pt.IsInstanceOfType(a))
                {
                    if (!pt.IsPrimitive || !(a is IConvertible))
                        return false;
                    try
                    {
                        a = System.Convert.ChangeType(a, pt);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                result[i] = a;
            }
            converted = result;
            return true;
        }

        T Convert<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                if (value == null)
                    return default(T);
                AndroidJavaObject wrapped = value as AndroidJavaObject ?? new AndroidJavaObject(value.GetType().FullName, value, true);
                return (T)(object)wrapped;
            }
            if (value == null)
                return default(T);
            if (value is T)
                return (T)value;
            return (T)System.Convert.ChangeType(value, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        // The class's static side: the registered plugin; UnityPlayer exists on every Android player.
        public AndroidJavaClass(string className)
            : base(className, LookupClass(className), true)
        {
        }

        static object LookupClass(string className)
        {
            object plugin;
            if (EngineHost.TryGetPlugin(className, out plugin))
                return plugin;
            // When no plugin is registered, UnityPlayer gets a null target. Call and Get on it
            // then throw NoSuchMethodError or NoSuchFieldError, and only GetStatic with a
            // registered "class.field" key returns a value.
            if (className == "com.unity3d.player.UnityPlayer")
                return null;
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }
    }
}
