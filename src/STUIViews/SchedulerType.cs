/*
 * Gives the views ScheduleType.None under the name NONE.
 */
using STUICore.Backup.Common;

namespace STUIViews
{
    public static class SchedulerType
    {
        public const ScheduleType NONE = ScheduleType.None;
    }
}
