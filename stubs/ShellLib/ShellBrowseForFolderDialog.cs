// Working replacement for the product's ShellLib library, which is not available (ShellLib): written from what the program calls.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ShellLib
{
    // The folder dialog, through the folder browser of Windows Forms. A folder on a removable or network drive is
    // refused unless such drives are shown.
    public class ShellBrowseForFolderDialog
    {
        private readonly StfFilter filter = new StfFilter();

        /// <summary>
        /// Never raised in this stub, whereas the Windows browse dialog hands over its IUnknown
        /// through the BFFM_IUNKNOWN callback message.
        /// </summary>
        public event Action<ShellBrowseForFolderDialog, IUnknownEventArgs> OnIUnknown;

        public event Action<ShellBrowseForFolderDialog, SelChangedEventArgs> OnSelChanged;

        [Flags]
        public enum BrowseInfoFlag : uint
        {
            BIF_EDITBOX = 0x0010,
            BIF_NEWDIALOGSTYLE = 0x0040,
            BIF_SHAREABLE = 0x8000
        }

        public enum RootTypeOptions
        {
            BySpecialFolder
        }

        public interface IUnknownEventArgs
        {
            IntPtr iunknown { get; }
        }

        public static IntPtr PidlRoot
        {
            get { return IntPtr.Zero; }
        }

        public IntPtr hwndOwner { get; set; }

        public BrowseInfoFlag DetailsFlags { get; set; }

        public RootTypeOptions RootType { get; set; }

        public ShellApi.CSIDL RootSpecialFolder { get; set; }

        public string Title { get; set; }

        public string FullName { get; private set; }

        public void SetShowRemovableDrive(bool show)
        {
            this.filter.ShowRemovableDrive = show;
        }

        public void SetShowNetWorkDrive(bool show)
        {
            this.filter.ShowNetworkDrive = show;
        }

        // Shows the dialog in the identity of the current user (the only one here).
        public bool ShowDialog(bool useCurrentIdentity)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = this.Title;
                dialog.RootFolder = Environment.SpecialFolder.Desktop;
                dialog.ShowNewFolderButton = (this.DetailsFlags & BrowseInfoFlag.BIF_NEWDIALOGSTYLE) != 0;
                var owner = new NativeWindow();
                owner.AssignHandle(this.hwndOwner);
                try
                {
                    if (dialog.ShowDialog(owner) != DialogResult.OK || !this.filter.ShouldShow(dialog.SelectedPath))
                    {
                        return false;
                    }
                }
                finally
                {
                    owner.ReleaseHandle();
                }

                this.FullName = dialog.SelectedPath;
                var handle = GCHandle.Alloc(this.FullName);
                try
                {
                    var selChanged = this.OnSelChanged;
                    if (selChanged != null)
                    {
                        // pidl is a GCHandle to the path string, not a shell item ID list as the
                        // Windows dialog passes, and it is freed as soon as the handlers return.
                        selChanged(this, new SelChangedEventArgs { pidl = GCHandle.ToIntPtr(handle) });
                    }
                }
                finally
                {
                    handle.Free();
                }

                return true;
            }
        }

        public class SelChangedEventArgs
        {
            public IntPtr pidl { get; set; }
        }
    }
}
