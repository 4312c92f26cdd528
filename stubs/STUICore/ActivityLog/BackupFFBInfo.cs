// Working replacement for the product's STUICore library, which is not available (STUICore.ActivityLog): written from what the program calls.
using STUICore.Backup.DataBackup;
using STUIViews;

namespace STUICore.ActivityLog
{
    /// <summary>
    /// Activity-log record of a files-and-folders (data) backup.
    /// </summary>
    public class BackupFFBInfo : LogInfo
    {
        public string Frequency { get; set; }

        public bool IsScheduled { get; set; }

        public long NbFileBackedUp { get; set; }

        public ProfileInfo Profile { get; set; }
    }
}
