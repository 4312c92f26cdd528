// Working replacement for the product's STUIComponents library, which is not available (STUIComponents.DataRestore): restores the files-and-folders backup (the data-backup store <destination>\<profile name>, read through its
// index file when there is one) into RestoreProfile.DestinationFolder\<profile name>\<path without the colon>:
// the saved files at or under the chosen ListFiles entries, and those of the chosen categories.
namespace STUIComponents.DataRestore
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using STUIComponents.DataBackup;
    using STUICore.Backup.DataBackup;
    using STUICore.Core;
    using STUICore.Restore.Common;
    using STUIViews;

    public class DataRestoreHandler
    {
        private volatile bool cancelled;

        public Action<ErrorCode> BackupEndFunc { get; set; }

        public Action<int> BackupProgressFunc { get; set; }

        public Action BackupStartFunc { get; set; }

        public void CancelBackup()
        {
            this.cancelled = true;
        }

        public void RestoreBackup(ProfileInfo profile, RestoreProfile restoreProfile)
        {
            this.cancelled = false;
            this.BackupStartFunc?.Invoke();
            var store = profile == null || string.IsNullOrEmpty(profile.DestinationFolder) ? null : Path.Combine(profile.DestinationFolder, profile.ProfileName ?? string.Empty);
            if (store == null || !Directory.Exists(store) || string.IsNullOrEmpty(restoreProfile.DestinationFolder))
            {
                this.BackupEndFunc?.Invoke(ErrorCode.TargetMissing);
                return;
            }

            var chosen = (restoreProfile.ListFiles ?? new List<object>()).Select(x => x is FileSystemInfo ? ((FileSystemInfo)x).FullName : Convert.ToString(x)).ToList();
            var extensions = new List<string>();
            if (restoreProfile.IsPicture) extensions.AddRange(FileCategories.Pictures);
            if (restoreProfile.IsAudio) extensions.AddRange(FileCategories.Audio);
            if (restoreProfile.IsVideo) extensions.AddRange(FileCategories.Videos);
            if (restoreProfile.IsDocument) extensions.AddRange(FileCategories.Documents);
            if (restoreProfile.IsEmail) extensions.AddRange(FileCategories.Emails);
            if (restoreProfile.IsFinancial) extensions.AddRange(FileCategories.Financial);

            var files = ArchiveIndex.SavedFiles(store).Where(x => chosen.Any(c => IsAtOrUnder(x.Key, c)) || extensions.Contains(Path.GetExtension(x.Key).ToLowerInvariant())).ToList();
            if (files.Count == 0)
            {
                this.BackupEndFunc?.Invoke(ErrorCode.Error);
                return;
            }

            var result = ErrorCode.Success;
            var target = Path.Combine(restoreProfile.DestinationFolder, profile.ProfileName ?? string.Empty);
            for (int i = 0; i < files.Count; i++)
            {
                if (this.cancelled)
                {
                    this.BackupEndFunc?.Invoke(ErrorCode.BackupCanceled);
                    return;
                }

                try
                {
                    var destination = Path.Combine(target, STUICore.Core.StoreLayout.RelativePath(files[i].Key));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Copy(files[i].Value, destination, true);
                }
                catch (Exception)
                {
                    result = ErrorCode.Error;
                }

                this.BackupProgressFunc?.Invoke((i + 1) * 100 / files.Count);
            }

            this.BackupEndFunc?.Invoke(result);
        }

        private static bool IsAtOrUnder(string path, string chosen)
        {
            chosen = chosen.TrimEnd('\\', '/');
            return string.Equals(path, chosen, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(chosen + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
