// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIViews;

namespace STUICore.ActivityLog
{
    public class ActivityLogHandler
    {
        public void AddActivity(object a0) { }
        public void ClearLog() { }
        public void ReadActivityLog() { }
        public List<LogInfo> LogInfos { get; set; }
        public static ActivityLogHandler Instance { get; set; }
    }
}
