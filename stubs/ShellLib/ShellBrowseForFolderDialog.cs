// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace ShellLib
{
    public class ShellBrowseForFolderDialog
    {
        public ShellBrowseForFolderDialog() { }
        public event Action<ShellBrowseForFolderDialog, ShellBrowseForFolderDialog.IUnknownEventArgs> OnIUnknown;
        public event Action<ShellBrowseForFolderDialog, ShellBrowseForFolderDialog.SelChangedEventArgs> OnSelChanged;
        public void SetShowNetWorkDrive(bool a0) { }
        public void SetShowRemovableDrive(bool a0) { }
        public bool ShowDialog(bool a0) { throw new NotImplementedException(); }
        public ShellBrowseForFolderDialog.BrowseInfoFlag DetailsFlags { get; set; }
        public string FullName { get; set; }
        public ShellApi.CSIDL RootSpecialFolder { get; set; }
        public ShellBrowseForFolderDialog.RootTypeOptions RootType { get; set; }
        public string Title { get; set; }
        public IntPtr hwndOwner { get; set; }
        public static IntPtr PidlRoot { get; set; }

        public enum BrowseInfoFlag
        {
            BIF_EDITBOX,
            BIF_NEWDIALOGSTYLE,
            BIF_SHAREABLE,
        }

        public interface IUnknownEventArgs
        {
            IntPtr iunknown { get; }
        }

        public enum RootTypeOptions
        {
            BySpecialFolder,
        }

        public class SelChangedEventArgs
        {
            public IntPtr pidl { get; set; }
        }
    }
}
