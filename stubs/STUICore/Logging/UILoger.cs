// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using WCFComm;

namespace STUICore.Logging
{
    public static class UILoger
    {
        public static void Log(string a0) { }
        public static void Log(string a0, object a1) { }
        public static void Log(string a0, object a1, int a2) { }
        public static void LogErrorStringFormatted(string a0, object a1) { }
        public static void LogErrorStringFormatted(string a0, object a1, string a2) { }
        public static void LogErrorStringFormatted(string a0, object a1, string a2, string a3) { }
        public static void LogStringFormatted(object a0, object a1, object a2, object a3) { }
        public static void LogStringFormatted(object a0, object a1, object a2, object a3, object a4) { }
        public static void LogStringFormatted(object a0, string a1, ReservedSpaceEnum a2, int a3, int a4, int a5) { }
        public static void LogStringFormatted(object a0, string a1, object a2) { }
        public static void LogVar(object a0) { }
    }
}
