// Working replacement for the product's STUICore library, which is not available (STUICore.ActivityLog): written from what the program calls.
using STUICore.RecoveryMedia;
using STUIViews;

namespace STUICore.ActivityLog
{
    /// <summary>
    /// Activity-log record of recovery points archived to discs.
    /// </summary>
    public class ArchivingInfo : LogInfo
    {
        public MediaType MediaType { get; set; }

        public int NbMedia { get; set; }
    }
}
