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
