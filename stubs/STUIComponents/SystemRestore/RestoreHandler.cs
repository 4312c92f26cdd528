// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUICore.Backup.SystemBackup;

namespace STUIComponents.SystemRestore
{
    public class RestoreHandler
    {
        public RestoreHandler() { }
        public Description GetFactoryRecoveryPointInfo() { throw new NotImplementedException(); }
        public void RestartComputer() { }
        public void SelectRecoveryPoint(int a0) { }
        public Action<bool, bool> GetSelectRecoveryPoint { get; set; }
        public static void ProtectAllSystemDiskPartitions(bool a0) { }
    }
}
