// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace ShellLib
{
    public interface IShellFolder
    {
        void GetDisplayNameOf(IntPtr a0, uint a1, ref ShellApi.STRRET a2);
    }
}
