// SKELETON (generated from the inventory): to be written for real.
using System;
using System.Collections.Generic;
using STUIComponents.DataBackup;
using STUIComponents.Indexer;
using STUIComponents.RecoveryMedia;
using STUIComponents.RescueDisk;
using STUIComponents.SystemBackup;
using STUIComponents.Upgrade;
using STUIViews.Restore;

namespace STUIComponents.FactorySetup
{
    public class FactorySetupHandler
    {
        public FactorySetupHandler() { }
        public void SplitBaseWim() { }
        public void WinReCfg() { }
        public int ErrorCode { get; set; }
        public FactorySetupHandler.ProgessionReportCallBack ProgessionReport { get; set; }
        public static bool IsWimTooLarge() { throw new NotImplementedException(); }

        public delegate void ProgessionReportCallBack(int a0);
    }
}
