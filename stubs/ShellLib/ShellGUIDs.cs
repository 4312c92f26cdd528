// Working replacement for the product's ShellLib library, which is not available (ShellLib): written from what the program calls.
using System;

namespace ShellLib
{
    public static class ShellGUIDs
    {
        public static Guid IID_IFolderFilterSite = new Guid("C0A651F5-B48B-11d2-B5ED-006097C686F6");
    }
}
