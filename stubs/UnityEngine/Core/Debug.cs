// Stand-in for Unity's logging (Debug, Logger, ILogHandler), written for this project from the scripts' calls:
// each message goes to standard error as "[type] message" and reaches Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            // A format with no args is printed as it stands, so braces in it are kept, where Unity
            // runs string.Format on it in any case and throws for an unmatched placeholder.
            string message = args == null || args.Length == 0 ? format : string.Format(format, args);
            Console.Error.WriteLine("[" + logType + "] " + message);
            Application.Report(message, string.Empty, logType);
        }

        public void LogException(Exception exception, Object context)
        {
            Console.Error.WriteLine("[" + LogType.Exception + "] " + exception);
            Application.Report(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    public class Logger
    {
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;

        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }

        // Unity's order: Error, Assert, Warning, Log; a type passes when it is no less severe than the filter.
        public bool IsLogTypeAllowed(LogType logType)
        {
            return logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);
        }

        public void Log(LogType logType, object message)
        {
            // A null message prints as an empty string here, while Unity's logger prints it as
            // "Null".
            if (IsLogTypeAllowed(logType))
                logHandler.LogFormat(logType, null, "{0}", message);
        }

        public void Log(object message) { Log(LogType.Log, message); }

        public void LogException(Exception exception, Object context = null)
        {
            if (logEnabled)
                logHandler.LogException(exception, context);
        }
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger(new ConsoleLogHandler());

        public static void Log(object message) { unityLogger.Log(LogType.Log, message); }

        /// <summary>
        /// The context is dropped in this stub, while Unity passes it on to the log handler with
        /// the message.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }

        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message); }

        public static void LogWarning(object message, Object context) { LogWarning(message); }

        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }

        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception) { unityLogger.LogException(exception, null); }
    }
}
