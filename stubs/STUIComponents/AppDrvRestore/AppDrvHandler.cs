// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIComponents.DataBackup;
using STUIComponents.Indexer;
using STUIComponents.RecoveryMedia;
using STUIComponents.RescueDisk;
using STUIComponents.SystemBackup;
using STUIComponents.Upgrade;
using STUICore.RecoveryMedia.Adr;

namespace STUIComponents.AppDrvRestore
{
    public class AppDrvHandler
    {
        public AppDrvHandler() { }
        public event AppDrvHandler.GetRecoveryInfosDoneFunction GetApplicationsInfosDoneFunc;
        public event AppDrvHandler.GetRecoveryInfosDoneFunction GetDriversInfosDoneFunc;
        public event AppDrvHandler.GetRecoveryInfosDoneFunction GetUtilitiesInfosDoneFunc;
        public void GetApplications() { }
        public int GetApplicationsCount() { throw new NotImplementedException(); }
        public void GetDrivers(DriverType a0) { }
        public int GetDriversCount() { throw new NotImplementedException(); }
        public Dictionary<DriverType, int> GetDriversNumber() { throw new NotImplementedException(); }
        public void GetUtilities() { }
        public int GetUtilitiesCount() { throw new NotImplementedException(); }
        public void Initialize() { }
        public STUIViews.Restore.ErrorCode InstallApplication(object a0) { throw new NotImplementedException(); }
        public STUIViews.Restore.ErrorCode InstallDriver(object a0) { throw new NotImplementedException(); }
        public STUIViews.Restore.ErrorCode InstallUtility(object a0) { throw new NotImplementedException(); }
        public Action<InstallationStatus> InstallationDoneFunc { get; set; }

        public delegate void GetRecoveryInfosDoneFunction(List<RecoveryItem> a0);
    }
}
