// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using WCFComm;

using STOLIndexManagement;

namespace STUICore.Logging
{
    public class OLBackupServiceManager
    {
        public OLBackupServiceManager() { }
        public event OLBackupServiceManager.BackupHandler OnBackupEnd;
        public event OLBackupServiceManager.ReportFileProgessInfoHandler OnNotifyFileProgressInfo;
        public event OLBackupServiceManager.ReportProgessInfoHandler OnNotifyProgressInfo;
        public event OLBackupServiceManager.GetStepHandler OnStepChanged;
        public bool CheckProxySettings(string a0, uint a1, string a2, string a3, string a4, int a5) { throw new NotImplementedException(); }
        public void NotifySettingsUpdate() { }
        public bool StartBackupNow() { throw new NotImplementedException(); }
        public void StartService() { }
        public void StopService() { }
        public enumOnlineBackupServiceState ServiceState { get; set; }

        public delegate void BackupHandler(KD_last_status_code a0);

        public delegate void GetStepHandler(string a0);

        public delegate void ReportFileProgessInfoHandler(int a0, string a1, TimeSpan a2);

        public delegate void ReportProgessInfoHandler(int a0, TimeSpan a1);
    }
}
