// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;

namespace STUIMvvmCommon.View
{
    public class ItemViewModel
    {
        public FileSystemInfo FileInfo { get; set; }
        public string Name { get; set; }
    }
}
