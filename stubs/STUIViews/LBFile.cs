// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STCommonData.BackupManagement;


namespace STUIViews
{
    public class LBFile : IFile
    {
        public LBFile() { }
        public string Extension { get; set; }
        public MachineInfo Machine { get; set; }
        public string Name { get; set; }
        public IFolder ParentFolder { get; set; }
    }
}
