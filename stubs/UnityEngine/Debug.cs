// Stands in for the Unity engine: Debug (to the console) and UnityException.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            Write(Console.Out, message);
        }

        public static void LogError(object message)
        {
            Write(Console.Error, "Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Write(Console.Error, exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }

        static void Write(System.IO.TextWriter writer, object message)
        {
            lock (s_Lock)
                writer.WriteLine(message == null ? "Null" : message.ToString());
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Time is simulated: it moves only by EngineHost.FrameTime on each Frame, while Unity's time
    /// and deltaTime follow the real clock.
    /// </summary>
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static int frameCount { get { return s_FrameCount; } }
    }
}
