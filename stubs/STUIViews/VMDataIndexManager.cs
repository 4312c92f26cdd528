// Working replacement for the product's STUIViews library, which is not available (STUIViews): the search over what the backups saved, and the lists built from its checked results: the restore basket
// (RestoreList) and, for the cloud, the list of files to delete. It reads the data-backup store
// (<destination>\<profile name>, through its index file when there is one), the local CDP store and the
// cloud store (DataFolder\CloudStore); a manager made for ManageTargetType.OLBackup reads the cloud store only.
namespace STUIViews
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using STCommonData.Context;
    using STUICore.Backup.Cdp;
    using STUICore.Backup.DataBackup;
    using STUICore.Core;

    public class VMDataIndexManager : INotifyPropertyChanged
    {
        public const string CdpArchive = "LD_ST_CDP";

        public const string OnlineArchive = "ONLINE";

        private readonly bool cloudOnly;

        private List<VMSavedItemTreeViewItem> saved = new List<VMSavedItemTreeViewItem>();

        public VMDataIndexManager()
            : this(null)
        {
        }

        // target: STUIViews.Manage.ManageTargetType (OLBackup: the cloud only).
        public VMDataIndexManager(object target)
        {
            this.cloudOnly = target != null && target.ToString() == "OLBackup";
            this.RestoreList = new List<IFileVersion>();
            this.SearchResult = new List<VMSavedItemTreeViewItem>();
            this.SearchRoot = new SearchRoot(this.Search);
            this.ReloadIndexManager();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object DeleteListFileAndFolder { get; set; }

        public bool IsBusy { get; set; }

        public List<IFileVersion> RestoreList { get; set; }

        public List<VMSavedItemTreeViewItem> SearchResult { get; set; }

        public SearchRoot SearchRoot { get; set; }

        // The Windows libraries (library file -> its folders), as IndexContentViewModel reads them: the search does not use them.
        public void SetLoadLibraryList(Dictionary<string, List<string>> libraryList)
        {
        }

        // Reads the stores again.
        public void ReloadIndexManager()
        {
            var sources = new List<VMSavedItemTreeViewItem>();
            if (!this.cloudOnly)
            {
                this.ReadDataBackup(sources);
                this.ReadStore(sources, "Continuous protection", CdpArchive, CdpStore);
            }

            this.ReadStore(sources, "Cloud", OnlineArchive, () => DataFolder.Combine("CloudStore"));
            this.saved = sources;
        }

        // Adds the checked versions of the search result to the restore basket.
        public void StartBuildRestoreList(bool keepList, bool notify)
        {
            if (!keepList)
            {
                this.RestoreList.Clear();
            }

            foreach (var version in this.CheckedVersions(this.SearchResult))
            {
                if (!this.RestoreList.Contains(version))
                {
                    this.RestoreList.Add(version);
                }
            }

            if (notify)
            {
                this.OnPropertyChanged("RestoreList");
            }
        }

        public void StartClearRestoreList()
        {
            this.ClearRestoreList();
        }

        public void ClearRestoreList()
        {
            this.RestoreList.Clear();
            this.OnPropertyChanged("RestoreList");
        }

        public void StartBuildDeleteList()
        {
            this.DeleteListFileAndFolder = this.CheckedVersions(this.SearchResult).Cast<object>().ToList();
            this.OnPropertyChanged("DeleteList");
        }

        // The versions an item stands for (itself, or all those under it).
        public List<object> StartBuildDeleteFile(VMSavedItemTreeViewItem item)
        {
            var versions = new List<object>();
            this.Collect(item, versions);
            return versions;
        }

        // Takes a deleted item out of the result tree.
        public void RefreshParentChildren(VMSavedItemTreeViewItem item)
        {
            if (item.Parent != null)
            {
                item.Parent.Children.Remove(item);
            }
            else
            {
                this.SearchResult.Remove(item);
            }

            this.OnPropertyChanged("SearchResult");
        }

        // The CDP store as IndexContentViewModel sets it in the work context, else the CDP profile's.
        private static string CdpStore()
        {
            string store;
            if (WorkContext.Instance.ContextSettings.TryGetValue("CDPTargetPath", out store) && !string.IsNullOrEmpty(store))
            {
                return store;
            }

            return CDPProfileManagement.LoadProfileInfo().DestinationFolder;
        }

        private static LBVolume VolumeOf(string path)
        {
            var volume = new LBVolume { MountPoint = Path.GetPathRoot(path), Media = new LBMedia() };
            try
            {
                var data = new VolumeDataEx();
                data.Initialize(volume.MountPoint);
                volume.VolumeID = data.VolumeID;
                volume.VolumeSN = data.VolumeSN.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var drive = new DriveInfo(volume.MountPoint);
                volume.Media.Name = drive.Name;
                volume.Media.Description = drive.VolumeLabel;
            }
            catch (Exception)
            {
                // a volume that cannot be read keeps its mount point only
            }

            return volume;
        }

        private static VMSavedItemTreeViewItem NewVersion(IBackup backup, string originalPath, string savedCopy)
        {
            var folder = Path.GetDirectoryName(originalPath);
            var file = new LBFile
            {
                Name = Path.GetFileName(originalPath),
                Extension = Path.GetExtension(originalPath),
                ParentFolder = new LBFolder { FullPath = folder, Name = Path.GetFileName(folder) }
            };
            var version = backup.ArchiveName == OnlineArchive ? new STUICore.OLFileVersion() : new LBFileVersion();
            version.Backup = backup;
            version.File = file;
            version.BackupPath = savedCopy;
            version.ModificationDateTime = File.GetLastWriteTime(savedCopy);
            return new VMSavedItemTreeViewItem { Name = file.Name, Version = version };
        }

        private void ReadDataBackup(List<VMSavedItemTreeViewItem> sources)
        {
            try
            {
                var profile = ProfileManagement.LoadProfileInfo();
                var root = Path.Combine(profile.DestinationFolder, profile.ProfileName);
                if (!Directory.Exists(root))
                {
                    return;
                }

                var source = new VMSavedItemTreeViewItem { Name = profile.ProfileName };
                var volume = VolumeOf(root);
                var index = ArchiveIndex.Find(root);
                var backup = new LBBackup { ArchiveName = index, TargetVolume = volume, Type = 1 };
                foreach (var entry in ArchiveIndex.SavedFiles(root))
                {
                    // the archive of a version must be a file: the index, else the saved copy itself
                    source.AddChild(NewVersion(index != null ? backup : new LBBackup { ArchiveName = entry.Value, TargetVolume = volume, Type = 1 }, entry.Key, entry.Value));
                }

                sources.Add(source);
            }
            catch (Exception)
            {
                // no data backup
            }
        }

        private void ReadStore(List<VMSavedItemTreeViewItem> sources, string name, string archive, Func<string> storeFolder)
        {
            try
            {
                var root = storeFolder();
                if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                {
                    return;
                }

                var source = new VMSavedItemTreeViewItem { Name = name };
                var backup = new LBBackup { ArchiveName = archive, TargetVolume = VolumeOf(root) };
                foreach (var entry in ArchiveIndex.SavedFiles(root))
                {
                    source.AddChild(NewVersion(backup, entry.Key, entry.Value));
                }

                sources.Add(source);
            }
            catch (Exception)
            {
                // no such store
            }
        }

        private void Search()
        {
            this.IsBusy = true;
            var result = new List<VMSavedItemTreeViewItem>();
            foreach (var source in this.saved)
            {
                var found = new VMSavedItemTreeViewItem { Name = source.Name };
                foreach (VMSavedItemTreeViewItem item in source.Children)
                {
                    var version = item.Version;
                    if (this.SearchRoot.Query.Matches(Path.Combine(version.File.ParentFolder.FullPath, version.File.Name)))
                    {
                        found.AddChild(new VMSavedItemTreeViewItem { Name = item.Name, Version = version });
                    }
                }

                if (found.Children.Count > 0)
                {
                    result.Add(found);
                }
            }

            this.SearchResult = result;
            this.IsBusy = false;
            this.OnPropertyChanged("SearchResult");
        }

        private List<IFileVersion> CheckedVersions(IEnumerable<MVVMTreeViewItemBase> items)
        {
            var versions = new List<IFileVersion>();
            foreach (var item in items)
            {
                var saved = item as VMSavedItemTreeViewItem;
                if (saved != null && saved.Version != null && saved.IsChecked == true)
                {
                    versions.Add(saved.Version);
                }

                versions.AddRange(this.CheckedVersions(item.Children));
            }

            return versions;
        }

        private void Collect(MVVMTreeViewItemBase item, List<object> versions)
        {
            var saved = item as VMSavedItemTreeViewItem;
            if (saved != null && saved.Version != null)
            {
                versions.Add(saved.Version);
            }

            foreach (var child in item.Children)
            {
                this.Collect(child, versions);
            }
        }

        private void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
