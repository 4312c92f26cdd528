// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFileSystemFolder
    {
        public string Path { get; set; }
    }
}
