// Stands in for the Unity engine: coroutine yield instructions and the Coroutine handle.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Done from the start, so progress is 0 or 1 and, at this default, 1; Unity reports values
        /// in between while the operation runs.
        /// </summary>
        internal bool m_IsDone = true;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_IsDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            FixedUpdate,
            EndOfFrame,
            Until
        }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_YieldFrame;
        internal double m_ResumeAt;
        internal System.Func<bool> m_Until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        // Runs the routine to its next yield and notes what it waits for.
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                        m_Done = true;
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_YieldFrame = Time.frameCount;
                m_Until = null;
                if (current is WaitForSeconds)
                {
                    m_Wait = Wait.Seconds;
                    m_ResumeAt = EngineHost.PreciseTime + ((WaitForSeconds)current).m_Seconds;
                }
                else if (current is WaitForFixedUpdate)
                {
                    m_Wait = Wait.FixedUpdate;
                }
                else if (current is WaitForEndOfFrame)
                {
                    m_Wait = Wait.EndOfFrame;
                }
                else if (current is Coroutine)
                {
                    Coroutine other = (Coroutine)current;
                    m_Wait = Wait.Until;
                    m_Until = () => other.m_Done;
                }
                else if (current is WWW)
                {
                    WWW www = (WWW)current;
                    m_Wait = Wait.Until;
                    m_Until = () => www.isDone;
                }
                else if (current is AsyncOperation)
                {
                    AsyncOperation op = (AsyncOperation)current;
                    m_Wait = Wait.Until;
                    m_Until = () => op.isDone;
                }
                else
                {
                    m_Wait = Wait.NextFrame;
                }
                return;
            }
        }
    }
}
