using System;

namespace Syriren.Log
{
    /// <summary>
    /// Kinds of log entries. The code base spells several kinds in more than one way; each spelling is an alias
    /// of one value, so a filter on one spelling also shows the others.
    /// </summary>
    public enum LogType
    {
        Log = 0, message = Log, Output = Log, Runtime = Log, Loading = Log, FileAndWindow = Log,
        Error = 1, ERROR = Error, error = Error, Fatal = Error, Failure = Error,
        Warn = 2, WARN = Warn, warn = Warn, Warning = Warn, WARRING = Warn,
        Info = 3, INFO = Info, Inform = Info, INFORM = Info,
        Tip = 10, Tips = Tip,
        Event = 11,
        Success = 4, SUCCESS = Success, Successful = Success,
        Debug = 5, DEBUG = Debug, DBG = Debug,
        DLL = 6, INTERNAL = 7,
        Network = 8, NETWORK = Network,
        USER = 9,
    }

    /// <summary>Detail levels, L0 the most important. A panel shows entries whose level is at most its own.</summary>
    public enum LogLevel
    {
        L0 = 0, Error = L0,
        L1 = 1, W = L1,
        L2 = 2, Notice = L2, Info = L2,
        L3 = 3, Verbose = L3,
        L4 = 4, Debug = L4, DETAIL = L4, TRACE = L4,
    }

    public class LogEventArgs : EventArgs
    {
        public string Message { get; set; }
        public string Function { get; set; }
        public LogLevel Level { get; set; }
        public LogType Type { get; set; }
        public DateTime Time { get; set; }
    }

    public static class LogHelper
    {
        public static bool IsEnabled { get; set; } = true;

        public static event EventHandler<LogEventArgs> OneLog;

        public static void Log(string message)
        {
            Log(message, LogType.Log);
        }

        public static void Log(string message, LogType type)
        {
            Log(message, type, LogLevel.L2);
        }

        public static void Log(string message, LogType type, LogLevel level)
        {
            EventHandler<LogEventArgs> handler = OneLog;
            if (!IsEnabled || handler == null) return;
            handler(null, new LogEventArgs
            {
                Message = message,
                Function = string.Empty,
                Level = level,
                Type = type,
                Time = DateTime.Now,
            });
        }
    }
}
