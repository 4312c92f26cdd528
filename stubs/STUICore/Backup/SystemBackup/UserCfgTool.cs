// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.SystemBackup
{
    public static class UserCfgTool
    {
        public static bool GetShowArchiveAlert() { throw new NotImplementedException(); }
        public static bool GetShowMergeAlert() { throw new NotImplementedException(); }
        public static void UpdateLastArchiveDate(DateTime a0) { }
        public static void UpdateLastMergeDate(DateTime a0) { }
        public static void UpdateShowArchiveAlert(bool a0) { }
        public static void UpdateShowMergeAlert(bool a0) { }
    }
}
