// Stand-in for the game engine (UnityEngine): Debug and its logger; every message goes to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
    }

    sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
    }

    public static class Debug
    {
        static readonly Logger logger = new Logger();

        public static ILogger unityLogger { get { return logger; } }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        /// <summary>
        /// The context object is ignored in this stub, as it also is in LogException, while Unity
        /// passes it on to its logger.
        /// </summary>
        public static void LogError(object message, Object context) { Write(LogType.Error, message, null); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        static void Write(LogType type, object message, string stackTrace)
        {
            if (!logger.logEnabled || (type != LogType.Exception && type > logger.filterLogType)) return;
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine(type + ": " + text + (stackTrace == null ? "" : "\n" + stackTrace));
            Application.RaiseLog(text, stackTrace ?? string.Empty, type);
        }
    }
}
