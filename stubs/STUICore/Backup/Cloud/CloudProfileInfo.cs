// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.Cloud): the cloud backup profile: account binding, what the scheduled backup (ListFiles) and the continuous backup
// (FolderInfo) contain, schedule, continuous-backup settings, proxy and CPU use. Saved by CloudProfileManagement.
namespace STUICore.Backup.Cloud
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Security;
    using STUICore.Backup.Common;

    public class CloudProfileInfo
    {
        private string serverUrl;

        public CloudProfileInfo()
        {
            this.ListFiles = new List<FileSystemInfo>();
            this.FolderInfo = new List<FileSystemInfo>();
            this.hours = new bool[24 * 7];
            this.VersionCount = 3;
            this.CloudCPUAllocation = CloudBackupCPUAllocation.Medium;
            this.UseProxy = "0";
            this.SchedulerInfo = new SchedulerInfo { Type = ScheduleType.None, Day = 1, Time = DateTime.Today.AddHours(12) };
        }

        public string UserName { get; set; }

        public object Pwd { get; set; }

        public string MachineAuth { get; set; }

        /// <summary>
        /// Gets or sets the online backup server; the app setting "OnlineBackupDefaultServerURL" when none is set
        /// </summary>
        public string ServerURL
        {
            get { return string.IsNullOrEmpty(this.serverUrl) ? ConfigurationManager.AppSettings["OnlineBackupDefaultServerURL"] : this.serverUrl; }
            set { this.serverUrl = value; }
        }

        public bool CloudBackupEnabled { get; set; }

        public CloudBackupCPUAllocation CloudCPUAllocation { get; set; }

        public string EnableBrowser { get; set; }

        /// <summary>
        /// Gets or sets what the scheduled cloud backup contains
        /// </summary>
        public List<FileSystemInfo> ListFiles { get; set; }

        /// <summary>
        /// Gets or sets what the continuous cloud backup protects
        /// </summary>
        public List<FileSystemInfo> FolderInfo { get; set; }

        public List<string> SelectionList
        {
            get { return this.FolderInfo.Select(f => f.FullName).ToList(); }
        }

        public bool IsMultiplefiles { get; set; }

        public bool IsPicture { get; set; }

        public bool IsAudio { get; set; }

        public bool IsVideo { get; set; }

        public bool IsDocument { get; set; }

        public bool IsEmail { get; set; }

        public bool IsFinancial { get; set; }

        public SchedulerInfo SchedulerInfo { get; set; }

        public string TempFolderPath { get; set; }

        public int VersionCount { get; set; }

        public int VersionDelayOF { get; set; }

        /// <summary>
        /// Gets or sets the block-out hours of the continuous backup, 24 per day from Sunday
        /// </summary>
        public bool[] hours { get; set; }

        /// <summary>
        /// Gets or sets "1" when the proxy is used
        /// </summary>
        public string UseProxy { get; set; }

        public bool bUseProxy
        {
            get { return this.UseProxy == "1" || string.Equals(this.UseProxy, bool.TrueString, StringComparison.OrdinalIgnoreCase); }
        }

        public string ProxyHost { get; set; }

        public string ProxyPort { get; set; }

        public string ProxyUserLogin { get; set; }

        public SecureString ProxyUserPwd { get; set; }

        public object Clone()
        {
            var copy = (CloudProfileInfo)this.MemberwiseClone();
            copy.ListFiles = new List<FileSystemInfo>(this.ListFiles);
            copy.FolderInfo = new List<FileSystemInfo>(this.FolderInfo);
            copy.hours = (bool[])this.hours.Clone();
            if (this.SchedulerInfo != null)
            {
                copy.SchedulerInfo = new SchedulerInfo { Type = this.SchedulerInfo.Type, Day = this.SchedulerInfo.Day, Time = this.SchedulerInfo.Time };
            }

            return copy;
        }
    }
}
