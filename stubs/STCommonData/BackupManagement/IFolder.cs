using System;
using System.Collections.Generic;

namespace STCommonData.BackupManagement
{
    public interface IFolder
    {
        string FullPath { get; set; }
        string Name { get; set; }
    }
}
