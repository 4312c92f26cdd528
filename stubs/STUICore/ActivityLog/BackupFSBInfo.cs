// Working replacement for the product's STUICore library, which is not available (STUICore.ActivityLog): written from what the program calls.
using STUIViews;

namespace STUICore.ActivityLog
{
    /// <summary>
    /// Activity-log record of a full system backup (or of the move of the system backups).
    /// </summary>
    public class BackupFSBInfo : LogInfo
    {
        public ExclusionInfo ExclusionRules { get; set; }

        public bool IsScheduled { get; set; }
    }
}
