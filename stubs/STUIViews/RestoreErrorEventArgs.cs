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
using WCFComm;

namespace STUIViews
{
    public class RestoreErrorEventArgs
    {
        public RestoreErrorEventArgs() { }
        public string ArchiveTargetFileName { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public byte ResponseCode { get; set; }
        public string RestoreTargetFileName { get; set; }
    }
}
