// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STCommonData.BackupManagement;


namespace STUIViews
{
    public class LBFolder : IFolder
    {
        public LBFolder() { }
        public string FullPath { get; set; }
        public string Name { get; set; }
    }
}
