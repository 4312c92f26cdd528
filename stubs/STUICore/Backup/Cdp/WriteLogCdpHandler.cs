// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cdp): activity-log entries of local continuous data protection (turned on or off).
using System;
using STUICore.ActivityLog;
using STUIViews;

namespace STUICore.Backup.Cdp
{
    public static class WriteLogCdpHandler
    {
        public static void AddActivitylog(string message, bool enabled, bool disabled)
        {
            ActivityLogHandler.Instance.AddActivity(new LogInfo
            {
                ComponentID = Component.FILE_FOLDER_BACKUP,
                Date = DateTime.Now,
                ErrorMessage = message,
                Success = enabled || disabled
            });
        }
    }
}
