// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;
using STUICore.Backup.Common;

namespace STUICore.Backup.Cdp
{
    public class CDPProfileInfo
    {
        public int DelayBetweenVersions { get; set; }
        public string DestinationFolder { get; set; }
        public IEnumerable<string> ExcludedExtensions { get; set; }
        public bool IsAudio { get; set; }
        public bool IsDocument { get; set; }
        public bool IsEmail { get; set; }
        public bool IsFinancial { get; set; }
        public bool IsMultiplefiles { get; set; }
        public bool IsPicture { get; set; }
        public bool IsVideo { get; set; }
        public List<FileSystemInfo> ListFiles { get; set; }
        public object SchedulerInfo { get; set; }
        public object VersionsToSave { get; set; }
    }
}
