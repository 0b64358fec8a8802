// Stand-in for the Unity engine (UnityEngine.Debug): log lines printed to standard output; raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's LogType also has Assert = 1, which this stub leaves out.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.ToString());
        }

        /// <summary>
        /// Output goes to standard output here, not Unity's console, and an exception prints only
        /// its ToString().
        /// </summary>
        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (stackTrace == null)
            {
                stackTrace = type == LogType.Log ? "" : Environment.StackTrace;
            }
            switch (type)
            {
                case LogType.Log:
                    Console.WriteLine(text);
                    break;
                case LogType.Warning:
                    Console.WriteLine("Warning: " + text);
                    break;
                case LogType.Exception:
                    Console.WriteLine(stackTrace);
                    break;
                default:
                    Console.WriteLine(type + ": " + text);
                    break;
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
