using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using ShellLib;

namespace WeldeVia
{
    /// <summary>
    /// Wraps the shell folder browser for a WPF owner window. The item filter and selection
    /// handlers are attached each time a dialog is shown.
    /// </summary>
    public class syrevanFolderBrowserDialog : IDisposable
    {
        private readonly string title;

        private ShellBrowseForFolderDialog folderDialog;

        private bool disposed;

        private Window owner;

        public syrevanFolderBrowserDialog(Window inOwner, string inTitle)
        {
            owner = inOwner;
            title = inTitle;
        }

        /// <summary>
        /// Gets the path chosen by the user.
        /// </summary>
        public string SelectedPath { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shows the folder browser.
        /// </summary>
        public bool? ShowDialog()
        {
            // The shell dialog needs a Win32 handle. WindowInteropHelper gives zero if the owner's
            // window has not been created yet.
            var ownerHandle = new WindowInteropHelper(owner).Handle;
            folderDialog = new ShellBrowseForFolderDialog
            {
                hwndOwner = ownerHandle,
                DetailsFlags = ShellBrowseForFolderDialog.BrowseInfoFlag.BIF_NEWDIALOGSTYLE,
                RootType = ShellBrowseForFolderDialog.RootTypeOptions.BySpecialFolder,
                RootSpecialFolder = ShellApi.CSIDL.CSIDL_DESKTOP,
                Title = title
            };
            folderDialog.OnIUnknown += FolderDialog_OnIUnknown;
            folderDialog.OnSelChanged += FolderDialog_OnSelChanged;

            // SelectedPath is set only when the user confirms. On cancel it keeps its previous
            // value and false is returned.
            if (folderDialog.ShowDialog(false))
            {
                SelectedPath = folderDialog.FullName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the folder browser, optionally listing removable and network drives.
        /// </summary>
        public bool? ShowDialog(bool showRemovableDrive, bool showNetworkDrive, bool useCurrentIdentity = false)
        {
            var ownerHandle = new WindowInteropHelper(owner).Handle;
            folderDialog = new ShellBrowseForFolderDialog();
            folderDialog.SetShowRemovableDrive(showRemovableDrive);
            folderDialog.SetShowNetWorkDrive(showNetworkDrive);
            folderDialog.hwndOwner = ownerHandle;

            // Shareable and edit-box flags are added only when removable or network drives are
            // listed.
            if (showNetworkDrive || showRemovableDrive)
            {
                folderDialog.DetailsFlags = ShellBrowseForFolderDialog.BrowseInfoFlag.BIF_SHAREABLE
                                            | ShellBrowseForFolderDialog.BrowseInfoFlag.BIF_NEWDIALOGSTYLE
                                            | ShellBrowseForFolderDialog.BrowseInfoFlag.BIF_EDITBOX;
            }
            else
            {
                folderDialog.DetailsFlags = ShellBrowseForFolderDialog.BrowseInfoFlag.BIF_NEWDIALOGSTYLE;
            }

            folderDialog.RootType = ShellBrowseForFolderDialog.RootTypeOptions.BySpecialFolder;
            folderDialog.RootSpecialFolder = ShellApi.CSIDL.CSIDL_DESKTOP;
            folderDialog.Title = title;
            folderDialog.OnIUnknown += FolderDialog_OnIUnknown;
            folderDialog.OnSelChanged += FolderDialog_OnSelChanged;

            if (folderDialog.ShowDialog(useCurrentIdentity))
            {
                SelectedPath = folderDialog.FullName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// References are released only on an explicit Dispose, and repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    folderDialog = null;
                    owner = null;
                    disposed = true;
                }
            }
        }

        private void FolderDialog_OnIUnknown(ShellBrowseForFolderDialog sender, ShellBrowseForFolderDialog.IUnknownEventArgs e)
        {
            // The shell may report no site, in which case no filter can be installed.
            if (e.iunknown == IntPtr.Zero)
            {
                return;
            }

            IntPtr filterSitePointer;
            // The dialog's site is queried for its filter site so StfFilter can decide which items
            // the dialog lists.
            Marshal.QueryInterface(e.iunknown, ref ShellGUIDs.IID_IFolderFilterSite, out filterSitePointer);
            var filterSiteObject = Marshal.GetTypedObjectForIUnknown(filterSitePointer, ShellFunctions.GetFolderFilterSiteType());
            var filterSite = (IFolderFilterSite)filterSiteObject;
            var filter = new StfFilter();
            filterSite.SetFilter(filter);
        }

        private void FolderDialog_OnSelChanged(ShellBrowseForFolderDialog sender, ShellBrowseForFolderDialog.SelChangedEventArgs e)
        {
            var strRet = default(ShellApi.STRRET);
            var desktopFolder = ShellFunctions.GetDesktopFolder();
            desktopFolder.GetDisplayNameOf(e.pidl, 32768u, ref strRet);
            string displayName = null;
            ShellApi.StrRetToBSTR(ref strRet, ShellBrowseForFolderDialog.PidlRoot, ref displayName);
        }
    }
}
