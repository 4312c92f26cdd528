// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.Common;

namespace STUICore.Core
{
    public static class SchedulerManagement
    {
        public static SchedulerInfo LoadSchedulerInfo() { throw new NotImplementedException(); }
        public static void UpdateLastBackupDate(DateTime a0) { }
    }
}
