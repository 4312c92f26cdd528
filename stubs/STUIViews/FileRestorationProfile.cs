// Working replacement for the product's STUIViews library, which is not available (STUIViews): what to restore (the chosen versions), how (RestorationType) and where (TargetPath: a folder, or
// "ORIGINAL_LOCATION" for where the files came from).
namespace STUIViews
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using STUIMvvmCommon.ViewModel;

    public class FileRestorationProfile
    {
        public FileRestorationProfile()
        {
            this.VersionsToRestore = new List<IFileVersion>();
        }

        public RestorationTypeEnum RestorationType { get; set; }

        public string TargetPath { get; set; }

        public List<IFileVersion> VersionsToRestore { get; set; }

        // One profile per archive, in the order the archives first appear.
        public List<FileRestorationProfile> SplitByArchivePath()
        {
            return this.VersionsToRestore
                .GroupBy(x => x.Backup.ArchiveName)
                .Select(g => new FileRestorationProfile { RestorationType = this.RestorationType, TargetPath = this.TargetPath, VersionsToRestore = g.ToList() })
                .ToList();
        }

        internal List<RestoreEngine.RestoreItem> Items(Func<string, string> savedCopyOf)
        {
            var items = new List<RestoreEngine.RestoreItem>();
            foreach (var version in this.VersionsToRestore)
            {
                var original = Path.Combine(version.File.ParentFolder.FullPath, version.File.Name);
                var saved = (version as LBFileVersion)?.BackupPath;
                items.Add(new RestoreEngine.RestoreItem
                {
                    OriginalPath = original,
                    SavedCopy = string.IsNullOrEmpty(saved) ? savedCopyOf(original) : saved,
                    Date = version.ModificationDateTime is DateTime date ? date : DateTime.MinValue
                });
            }

            return items;
        }
    }
}
