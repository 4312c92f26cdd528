// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using STUICore.Backup.Common;

namespace STUICore.Backup.Cloud
{
    public class CloudProfileInfo
    {
        public object Clone() { throw new NotImplementedException(); }
        public bool CloudBackupEnabled { get; set; }
        public CloudBackupCPUAllocation CloudCPUAllocation { get; set; }
        public string EnableBrowser { get; set; }
        public List<FileSystemInfo> FolderInfo { get; set; }
        public bool IsAudio { get; set; }
        public bool IsDocument { get; set; }
        public bool IsEmail { get; set; }
        public bool IsFinancial { get; set; }
        public bool IsMultiplefiles { get; set; }
        public bool IsPicture { get; set; }
        public bool IsVideo { get; set; }
        public List<FileSystemInfo> ListFiles { get; set; }
        public string MachineAuth { get; set; }
        public string ProxyHost { get; set; }
        public string ProxyPort { get; set; }
        public string ProxyUserLogin { get; set; }
        public SecureString ProxyUserPwd { get; set; }
        public object Pwd { get; set; }
        public SchedulerInfo SchedulerInfo { get; set; }
        public List<string> SelectionList { get; set; }
        public object ServerURL { get; set; }
        public string TempFolderPath { get; set; }
        public string UseProxy { get; set; }
        public string UserName { get; set; }
        public int VersionCount { get; set; }
        public int VersionDelayOF { get; set; }
        public bool bUseProxy { get; set; }
        public bool[] hours { get; set; }
    }
}
