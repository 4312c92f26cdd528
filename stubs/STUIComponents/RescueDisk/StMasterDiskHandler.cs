// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.IO;
using STUICore;
using STUICore.Backup.SystemBackup;

namespace STUIComponents.RescueDisk
{
    public class StMasterDiskHandler
    {
        public StMasterDiskHandler() { }
        public object AddEntryForCurrentComputer() { throw new NotImplementedException(); }
        public object CheckCurrentMasterDisk() { throw new NotImplementedException(); }
        public object CopyAdrToMasterDisk() { throw new NotImplementedException(); }
        public object CopyFactoryToMasterDisk() { throw new NotImplementedException(); }
        public object CreateBackupDisk(string a0) { throw new NotImplementedException(); }
        public void GetDisksList() { }
        public void GetDriveFullPath() { }
        public object GetEntriesList(BkpDrvInfo a0) { throw new NotImplementedException(); }
        public void OperationCancelled() { }
        public object RelinkEntryForCurrentComputer() { throw new NotImplementedException(); }
        public object RemoveEntryByComputerName(object a0) { throw new NotImplementedException(); }
        public object SetStMasterDiskLetter(string a0) { throw new NotImplementedException(); }
        public void UpdateAfterUpgradeToWin81() { }
        public Action<ErrorCode, long> CheckDiskMasterDoneCallBack { get; set; }
        public Action<int> ContentCopyProgressionReport { get; set; }
        public Action<int> DiskCreationProgressionReport { get; set; }
        public Action<string> DriveInfo { get; set; }
        public Action<List<ComputerInfo>> GetEntriesListDone { get; set; }
    }
}
