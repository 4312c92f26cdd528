// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cdp): written from what the program calls.
using System.Collections.Generic;
using System.IO;
using STUICore.Backup.Common;

namespace STUICore.Backup.Cdp
{
    // The local continuous data protection profile: the protected files and folders, the destination,
    // the versions to keep and the delay in hours between versions (0: continuous).
    public class CDPProfileInfo
    {
        public CDPProfileInfo()
        {
            this.ListFiles = new List<FileSystemInfo>();
            this.ExcludedExtensions = new List<string>();
            this.SchedulerInfo = new SchedulerInfo { Type = ScheduleType.None };
            this.VersionsToSave = 3;
        }

        public string DestinationFolder { get; set; }

        public List<FileSystemInfo> ListFiles { get; set; }

        public IEnumerable<string> ExcludedExtensions { get; set; }

        public SchedulerInfo SchedulerInfo { get; set; }

        public int VersionsToSave { get; set; }

        public int DelayBetweenVersions { get; set; }

        public bool IsMultiplefiles { get; set; }

        public bool IsAudio { get; set; }

        public bool IsDocument { get; set; }

        public bool IsEmail { get; set; }

        public bool IsFinancial { get; set; }

        public bool IsPicture { get; set; }

        public bool IsVideo { get; set; }
    }
}
