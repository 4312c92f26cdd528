// Working replacement for the product's ShellLib library, which is not available (ShellLib): written from what the program calls.
using System;

namespace ShellLib
{
    public static class ShellApi
    {
        // Roots of the folder dialog.
        public enum CSIDL
        {
            CSIDL_DESKTOP = 0x0000
        }

        // A display name handed back by a shell folder.
        public struct STRRET
        {
            public string Value;
        }

        public static void StrRetToBSTR(ref STRRET strret, IntPtr pidl, ref string name)
        {
            name = strret.Value;
        }
    }
}
