// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.Cdp
{
    public static class CDPProfileManagement
    {
        public static void CleanupDatabase(string a0, bool a1) { }
        public static string GetProfilesFolderPath() { throw new NotImplementedException(); }
        public static CDPProfileInfo LoadProfileInfo() { throw new NotImplementedException(); }
        public static void SaveProfileInfo(CDPProfileInfo a0) { }
        public static void UpdatePulseInformation() { }
    }
}
