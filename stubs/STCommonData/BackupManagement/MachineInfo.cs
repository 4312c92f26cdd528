using System;
using System.Collections.Generic;

namespace STCommonData.BackupManagement
{
    public class MachineInfo
    {
        public string Name { get; set; }
    }
}
