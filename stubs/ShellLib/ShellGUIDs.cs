// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace ShellLib
{
    public static class ShellGUIDs
    {
        public static Guid IID_IFolderFilterSite;
    }
}
