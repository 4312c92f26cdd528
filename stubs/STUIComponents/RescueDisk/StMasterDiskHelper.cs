// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using STUICore.Backup.SystemBackup;

namespace STUIComponents.RescueDisk
{
    public class StMasterDiskHelper
    {
        public StMasterDiskHelper() { }
        public void GetAvailableDrivesList(long a0) { }
        public void GetMasterDiskDrivesList() { }
        public void GetRescueDiskLetter() { }
        public bool IsMasterDiskForCurrentComputerPlugged() { throw new NotImplementedException(); }
        public void IsSelectedDiskMasterDisk(BkpDrvInfo a0) { }
        public bool IsThereAnStMasterDiskAlreadyMade() { throw new NotImplementedException(); }
        public void OperationCancelled() { }
        public void RetrieveContentSize() { }
        public Action<ObservableCollection<BkpDrvInfo>> GetAvailableDrivesListDone { get; set; }
        public Action<long> GetContentSizeDone { get; set; }
        public Action<string> GetLetter { get; set; }
        public Action<bool> IsDiskMasterDiskDone { get; set; }
    }
}
