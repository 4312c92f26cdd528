namespace STUIViews.Backup.CloudBackup.Schedule
{
    using STUICore.Backup.Common;

    /// <summary>
    /// Schedule kinds as the cloud schedule screens name them
    /// </summary>
    public static class ESchedule
    {
        /// <summary>
        /// No fixed time: the cloud backup runs only when asked (no next backup to show)
        /// </summary>
        public const ScheduleType Random = ScheduleType.None;
    }
}
