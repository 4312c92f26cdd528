// Working replacement for the product's STUICore library, which is not available (STUICore.Logging): written from what the program calls.
namespace STUICore.Logging
{
    /// <summary>
    /// Level of a log entry. The callers use several spellings of the same level: each spelling is an alias
    /// of one of the six levels written in the log (TRACE, DEBUG, INFO, WARNING, ERROR, FATAL).
    /// </summary>
    public enum LogLevelEnum
    {
        Trace = 0, TRACE = Trace, Verbose = Trace, Low = Trace, MAX = Trace,
        Debug = 1, DEBUG = Debug, eDebug = Debug, Medium = Debug,
        Info = 2, INFO = Info, INF = Info, IFO = Info, I = Info, Notice = Info, Inference = Info,
        Warning = 3, WARNING = Warning, WARN = Warning, Warn = Warning, WRN = Warning, W = Warning, FORCED = Warning,
        Error = 4, ERROR = Error, ERR = Error, E = Error, E_ERROR = Error, Assertion = Error, IFACE = Error,
        Fatal = 5, FATAL = Fatal,
    }
}
