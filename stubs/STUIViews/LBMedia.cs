// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.SystemBackup;

namespace STUIViews
{
    public class LBMedia
    {
        public LBMedia() { }
        public string Description { get; set; }
        public string Name { get; set; }
    }
}
