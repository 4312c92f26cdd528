// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;
using STUICore.Backup.Common;

namespace STUICore.Backup.DataBackup
{
    public class ProfileInfo
    {
        public void SetVolumeInformation() { }
        public string DestinationFolder { get; set; }
        public bool IsAudio { get; set; }
        public bool IsDocument { get; set; }
        public bool IsEmail { get; set; }
        public bool IsFinancial { get; set; }
        public bool IsPicture { get; set; }
        public bool IsVideo { get; set; }
        public List<FileSystemInfo> ListFiles { get; set; }
        public string ProfileFilePath { get; set; }
        public string ProfileName { get; set; }
        public SchedulerInfo SchedulerInfo { get; set; }
        public string VolumeMountPoint { get; set; }
        public static bool IsMultiplefiles { get; set; }
    }
}
