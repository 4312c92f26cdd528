// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace ShellLib
{
    public static class ShellApi
    {
        public static void StrRetToBSTR(ref ShellApi.STRRET a0, IntPtr a1, ref string a2) { }

        public enum CSIDL
        {
            CSIDL_DESKTOP,
        }

        public struct STRRET
        {
        }
    }
}
