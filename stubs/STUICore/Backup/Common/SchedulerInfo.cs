// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STUICore.Backup.Common
{
    public class SchedulerInfo
    {
        public SchedulerInfo() { }
        public int Day { get; set; }
        public DateTime Last { get; set; }
        public DateTime Next { get; set; }
        public DateTime Time { get; set; }
        public ScheduleType Type { get; set; }
    }
}
