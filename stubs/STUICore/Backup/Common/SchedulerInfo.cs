// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Common): written from what the program calls.
using System;

namespace STUICore.Backup.Common
{
    // A backup schedule: its kind, its day (week day 1-7 or month day 1-28), its time of day, the last
    // backup and the next one.
    public class SchedulerInfo
    {
        public SchedulerInfo()
        {
        }

        public ScheduleType Type { get; set; }

        public int Day { get; set; }

        public DateTime Time { get; set; }

        public DateTime Last { get; set; }

        public DateTime Next { get; set; }
    }
}
