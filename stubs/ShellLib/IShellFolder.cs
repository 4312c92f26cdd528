// Working replacement for the product's ShellLib library, which is not available (ShellLib): written from what the program calls.
using System;

namespace ShellLib
{
    // A shell folder that names the items ("pidl") the folder dialog reports.
    public interface IShellFolder
    {
        void GetDisplayNameOf(IntPtr pidl, uint flags, ref ShellApi.STRRET name);
    }
}
