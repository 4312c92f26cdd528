// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace ShellLib
{
    public static class ShellFunctions
    {
        public static IShellFolder GetDesktopFolder() { throw new NotImplementedException(); }
        public static Type GetFolderFilterSiteType() { throw new NotImplementedException(); }
    }
}
