// Stand-in for the backup engine's data backup (files and folders): it copies each file the profile
// selects to <destination>\<profile name>\<path of the file without the colon>, a file whose copy is
// already there with the same size and date being left as it is. It reports the number of files copied
// and notes the date of the backup in the profile.
// CreateBackup is synchronous: the view model calls it on its background worker.
using System;
using System.IO;
using System.Linq;
using STUICore.Backup.Common;
using STUICore.Backup.DataBackup;
using STUICore.Core;

namespace STUIComponents.DataBackup
{
    public class DataBackupHandler
    {
        private volatile bool cancelled;

        public DataBackupHandler()
        {
        }

        public Action BackupStartFunc { get; set; }

        public Action<int> BackupProgressFunc { get; set; }

        public Action<string> BackupFileReportFunc { get; set; }

        public Action<ErrorCode, long> BackupEndFunc { get; set; }

        public static string GetExclusionsFilePath()
        {
            return DataFolder.Combine("Profiles", "DataBackupExclusions.xml");
        }

        public static string GetBasePreselectionFilePath()
        {
            return DataFolder.Combine("Profiles", "DataBackupPreselection.xml");
        }

        // Where the backup of a file is kept under a backup folder.
        internal static string StorePath(string backupFolder, string file)
        {
            return Path.Combine(backupFolder, StoreLayout.RelativePath(file));
        }

        public void CancelBackup()
        {
            this.cancelled = true;
        }

        public void CreateBackup(ProfileInfo profile)
        {
            if (this.BackupStartFunc != null)
            {
                this.BackupStartFunc();
            }

            if (string.IsNullOrEmpty(profile.DestinationFolder) || !Directory.Exists(profile.DestinationFolder))
            {
                this.BackupEndFunc(ErrorCode.TargetMissing, 0);
                return;
            }

            var backupFolder = Path.Combine(profile.DestinationFolder, profile.ProfileName);
            var toCopy = ProfileSelection.Files(profile.ListFiles).Where(f => IsChanged(f, StorePath(backupFolder, f.FullName))).ToList();
            var drive = VolumeDataEx.FindDrive(profile.DestinationFolder);
            if (drive != null && toCopy.Sum(f => f.Length) > drive.AvailableFreeSpace)
            {
                this.BackupEndFunc(ErrorCode.NotEnoughSpace, 0);
                return;
            }

            long copied = 0;
            foreach (var file in toCopy)
            {
                if (this.cancelled)
                {
                    this.BackupEndFunc(ErrorCode.BackupCanceled, copied);
                    return;
                }

                if (this.BackupFileReportFunc != null)
                {
                    this.BackupFileReportFunc(file.FullName);
                }

                var target = StorePath(backupFolder, file.FullName);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                file.CopyTo(target, true);
                File.SetLastWriteTimeUtc(target, file.LastWriteTimeUtc);
                copied++;
                if (this.BackupProgressFunc != null)
                {
                    this.BackupProgressFunc((int)(copied * 100 / toCopy.Count));
                }
            }

            // the date of the last backup, which the every-2-weeks schedule and the protection index go by
            profile.SchedulerInfo.Last = DateTime.Now;
            ProfileManagement.SaveProfileInfo(profile);
            this.BackupEndFunc(ErrorCode.Success, copied);
        }

        private static bool IsChanged(FileInfo file, string copy)
        {
            var existing = new FileInfo(copy);
            return !existing.Exists || existing.Length != file.Length || existing.LastWriteTimeUtc != file.LastWriteTimeUtc;
        }
    }
}
