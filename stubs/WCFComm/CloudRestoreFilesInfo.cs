// Working replacement for the product's WCFComm library, which is not available (WCFComm): activity-log record of a restore of files from the cloud.
namespace WCFComm
{
    using STUIViews;

    public class CloudRestoreFilesInfo : LogInfo
    {
        public int nbFile { get; set; }

        public ulong TotalSize { get; set; }
    }
}
