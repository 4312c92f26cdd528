// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Logging
{
    public enum LogLevelEnum
    {
        Assertion,
        DEBUG,
        Debug,
        E,
        ERR,
        ERROR,
        E_ERROR,
        Error,
        FATAL,
        FORCED,
        Fatal,
        I,
        IFACE,
        IFO,
        INF,
        INFO,
        Inference,
        Info,
        Low,
        MAX,
        Medium,
        Notice,
        TRACE,
        Trace,
        Verbose,
        W,
        WARN,
        WARNING,
        WRN,
        Warn,
        Warning,
        eDebug,
    }
}
