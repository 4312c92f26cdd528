// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Core
{
    public static class Helper
    {
        public static bool CheckSdrFile(List<string> a0) { throw new NotImplementedException(); }
        public static bool DslUsageExist() { throw new NotImplementedException(); }
        public static bool GetDslUsage() { throw new NotImplementedException(); }
        public static string GetTranslatedPath(string a0) { throw new NotImplementedException(); }
        public static string GetVersion() { throw new NotImplementedException(); }
        public static void OpenUrl(Uri a0) { }
    }
}
