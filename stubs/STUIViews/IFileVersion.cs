// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STCommonData.BackupManagement;

namespace STUIViews
{
    public interface IFileVersion
    {
        IBackup Backup { get; }
        IFile File { get; set; }
        int Id { get; }
        object ModificationDateTime { get; }
    }
}
