// Working replacement for the product's STUICore library, which is not available (STUICore.Backup.DataBackup): written from what the program calls.
using System.Collections.Generic;
using System.IO;
using STUICore.Backup.Common;
using STUICore.Core;

namespace STUICore.Backup.DataBackup
{
    // The data backup profile: the selected files and folders, the destination folder and its volume,
    // the kinds of file chosen and the schedule.
    public class ProfileInfo
    {
        public ProfileInfo()
        {
            this.ListFiles = new List<FileSystemInfo>();
            this.SchedulerInfo = new SchedulerInfo { Type = ScheduleType.None, Day = 1 };
            this.VolumeMountPoint = string.Empty;
        }

        public static bool IsMultiplefiles { get; set; }

        public string ProfileName { get; set; }

        public string ProfileFilePath
        {
            get { return Path.Combine(ProfileManagement.GetProfilesFolderPath(), this.ProfileName + ".xml"); }
        }

        public string DestinationFolder { get; set; }

        // Volume ID of the destination's drive when the destination was chosen.
        public string VolumeMountPoint { get; internal set; }

        public List<FileSystemInfo> ListFiles { get; set; }

        public SchedulerInfo SchedulerInfo { get; set; }

        public bool IsAudio { get; set; }

        public bool IsDocument { get; set; }

        public bool IsEmail { get; set; }

        public bool IsFinancial { get; set; }

        public bool IsPicture { get; set; }

        public bool IsVideo { get; set; }

        public void SetVolumeInformation()
        {
            var volume = new VolumeDataEx();
            volume.Initialize(Path.GetPathRoot(this.DestinationFolder));
            this.VolumeMountPoint = volume.VolumeID ?? string.Empty;
        }
    }
}
