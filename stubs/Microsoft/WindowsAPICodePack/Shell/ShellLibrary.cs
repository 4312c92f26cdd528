// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellLibrary : IDisposable, IEnumerable<ShellFileSystemFolder>
    {
        public string GetDisplayName(DisplayNameType a0) { throw new NotImplementedException(); }
        public void Dispose() { }
        public IEnumerator<ShellFileSystemFolder> GetEnumerator() { throw new NotImplementedException(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public static ShellLibrary Load(string a0, string a1, bool a2) { throw new NotImplementedException(); }
    }
}
