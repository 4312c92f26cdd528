// Working replacement for the product's ShellLib library, which is not available (ShellLib): written from what the program calls.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ShellLib
{
    public static class ShellFunctions
    {
        public static IShellFolder GetDesktopFolder()
        {
            return new DesktopFolder();
        }

        public static Type GetFolderFilterSiteType()
        {
            return typeof(IFolderFilterSite);
        }

        // The items the dialog reports are handles on their paths (see ShellBrowseForFolderDialog).
        private class DesktopFolder : IShellFolder
        {
            private const uint ForParsing = 0x8000;

            public void GetDisplayNameOf(IntPtr pidl, uint flags, ref ShellApi.STRRET name)
            {
                var path = pidl == IntPtr.Zero ? string.Empty : (string)GCHandle.FromIntPtr(pidl).Target;
                name.Value = (flags & ForParsing) != 0 || Path.GetPathRoot(path) == path ? path : Path.GetFileName(path);
            }
        }
    }
}
