using STUICore.Backup.Common;

namespace STUIViews
{
    public static class SchedulingType
    {
        /// <summary>
        /// Has the same value as ESchedule.Random; both are ScheduleType.None.
        /// </summary>
        public const ScheduleType NONE = ScheduleType.None;
    }
}
