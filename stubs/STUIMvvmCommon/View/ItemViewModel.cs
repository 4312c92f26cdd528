// Working replacement for the product's selection-tree control, which is not available (STUIMvvmCommon.View): a node of the file-and-folder selection tree (the computer, its drives, folders and files). Children load
// when first asked for and take their parent's check state; checking a node checks all below it, and a parent
// is checked when all its children are, unchecked when none is, else undetermined (null).
namespace STUIMvvmCommon.View
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using eu_me_Class_Lib.IViewModel;
    using eu_me_UserControlWPF.Core;

    public class ItemViewModel : IItemViewModel, INotifyPropertyChanged
    {
        private ObservableCollection<ItemViewModel> children;

        private bool? isChecked = false;

        // The computer: its ready drives.
        public ItemViewModel()
        {
            this.Name = Environment.MachineName;
        }

        public ItemViewModel(FileSystemInfo fileInfo, ItemViewModel parent)
        {
            this.FileInfo = fileInfo;
            this.Name = fileInfo.Name;
            this.Parent = parent;
            if (parent != null)
            {
                this.isChecked = parent.isChecked ?? false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public FileSystemInfo FileInfo { get; set; }

        public string Name { get; set; }

        public ItemViewModel Parent { get; private set; }

        public ObservableCollection<ItemViewModel> Children
        {
            get
            {
                if (this.children == null)
                {
                    this.children = new ObservableCollection<ItemViewModel>(this.LoadChildren());
                }

                return this.children;
            }
        }

        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                this.SetChecked(value, true, true);
            }
        }

        // selectedItems: the checked files and folders (a checked folder stands for all it holds);
        // partlySelectedItems: the folders only part of which is checked.
        public void GetSelectedItems(ref List<FileSystemInfo> selectedItems, ref List<FileSystemInfo> partlySelectedItems)
        {
            selectedItems = selectedItems ?? new List<FileSystemInfo>();
            partlySelectedItems = partlySelectedItems ?? new List<FileSystemInfo>();
            if (this.isChecked == true && this.FileInfo != null)
            {
                selectedItems.Add(this.FileInfo);
                return;
            }

            if (this.isChecked != false || this.FileInfo == null)
            {
                if (this.isChecked == null && this.FileInfo != null)
                {
                    partlySelectedItems.Add(this.FileInfo);
                }

                foreach (var child in this.children ?? Enumerable.Empty<ItemViewModel>())
                {
                    child.GetSelectedItems(ref selectedItems, ref partlySelectedItems);
                }
            }
        }

        // The default selection: the user's Documents, Pictures, Music, Videos and Desktop folders and the
        // folders of the libraries, nothing else.
        public void DoDefaultPreSelectionItem(object parameter)
        {
            this.IsChecked = false;
            var folders = new List<string>
            {
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)
            };
            folders.AddRange(NodeInformationHelper.GetInstance.LibraryMSList.Values.SelectMany(x => x).Select(x => x.FileInfo.FullName));
            foreach (var folder in folders.Where(x => !string.IsNullOrEmpty(x) && Directory.Exists(x)))
            {
                var node = this.Find(folder);
                if (node != null)
                {
                    node.IsChecked = true;
                }
            }
        }

        // The node of a path below this one, loading the folders on the way.
        public ItemViewModel Find(string path)
        {
            path = path.TrimEnd('\\', '/');
            if (this.FileInfo != null && string.Equals(this.FileInfo.FullName.TrimEnd('\\', '/'), path, StringComparison.OrdinalIgnoreCase))
            {
                return this;
            }

            var next = this.Children
                .Where(x => IsUnder(path, x.FileInfo.FullName))
                .OrderByDescending(x => x.FileInfo.FullName.Length)
                .FirstOrDefault();
            return next == null ? null : next.Find(path);
        }

        private static bool IsUnder(string path, string folder)
        {
            folder = folder.TrimEnd('\\', '/');
            return string.Equals(path, folder, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                || (folder.Length == 0 && path.StartsWith(Path.DirectorySeparatorChar.ToString()));
        }

        private IEnumerable<ItemViewModel> LoadChildren()
        {
            try
            {
                if (this.FileInfo == null)
                {
                    return DriveInfo.GetDrives().Where(x => x.IsReady).Select(x => new ItemViewModel(x.RootDirectory, this)).ToList();
                }

                var folder = this.FileInfo as DirectoryInfo;
                if (folder != null)
                {
                    return folder.GetFileSystemInfos()
                        .OrderBy(x => x is FileInfo)
                        .ThenBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
                        .Select(x => new ItemViewModel(x, this))
                        .ToList();
                }
            }
            catch (Exception)
            {
                // an unreadable folder shows empty
            }

            return new List<ItemViewModel>();
        }

        private void SetChecked(bool? value, bool down, bool up)
        {
            if (value == this.isChecked)
            {
                return;
            }

            this.isChecked = value;
            if (down && value.HasValue && this.children != null)
            {
                foreach (var child in this.children)
                {
                    child.SetChecked(value, true, false);
                }
            }

            if (up && this.Parent != null)
            {
                var states = this.Parent.Children.Select(x => x.isChecked).Distinct().ToList();
                this.Parent.SetChecked(states.Count == 1 ? states[0] : null, false, true);
            }

            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
        }
    }
}
