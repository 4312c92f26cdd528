// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STCommonData.BackupManagement;


namespace STUIViews
{
    public class LBFileVersion : IFileVersion
    {
        public LBFileVersion() { }
        public IBackup Backup { get; set; }
        public IFile File { get; set; }
        public int Id { get; set; }
        public object ModificationDateTime { get; set; }
    }
}
