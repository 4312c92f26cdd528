// Working replacement for the product's STUICore library, which is not available (STUICore.Core): written from what the program calls.
namespace STUICore.Core
{
    using System;
    using STUICore.ActivityLog;

    /// <summary>
    /// Activity-log entries of the cloud backups and of the cloud continuous protection (file backups to the cloud)
    /// </summary>
    public static class WriteLogCloudHandler
    {
        public static void AddActivitylog(string message, bool success, bool isScheduled)
        {
            Add(message, success, isScheduled);
        }

        public static void AddCloudCdpActivitylog(string message, bool success, bool isScheduled)
        {
            Add(message, success, isScheduled);
        }

        private static void Add(string message, bool success, bool isScheduled)
        {
            ActivityLogHandler.Instance.AddActivity(new BackupFFBInfo
            {
                ComponentID = Component.FILE_FOLDER_BACKUP,
                Date = DateTime.Now,
                ErrorMessage = message,
                Success = success,
                IsScheduled = isScheduled,
            });
        }
    }
}
