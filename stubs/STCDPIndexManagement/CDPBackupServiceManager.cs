// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;

namespace STCDPIndexManagement
{
    public class CDPBackupServiceManager
    {
        public CDPBackupServiceManager() { }
        public void NotifySettingsUpdate() { }
        public void StartService() { }
        public void StopService() { }
        public enumCDPBackupServiceState ServiceState { get; set; }
    }
}
