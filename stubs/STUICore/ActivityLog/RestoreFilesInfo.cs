// Working replacement for the product's STUICore library, which is not available (STUICore.ActivityLog): written from what the program calls.
using STUIViews;

namespace STUICore.ActivityLog
{
    /// <summary>
    /// Activity-log record of a restore of files.
    /// </summary>
    public class RestoreFilesInfo : LogInfo
    {
        public int nbFile { get; set; }
    }
}
